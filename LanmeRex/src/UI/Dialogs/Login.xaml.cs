/*
 * Runs a login window that checks the email and password locally, then sends them through the
 * supplied REST client. On a successful response it sets SuccessfulLogin and the app's static
 * logged-in flag, then closes. The email is prefilled from user settings and written back when the
 * window closes. A plain text box can reveal the password, and any edit made in it is copied back
 * into the password box.
 */
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.ComponentModel;
using LanmeRex.API.RequestBodies;
using LanmeRex.API;
using LanmeRex.Helpers;
using RestSharp;
using LanmeRex.API.Responses;
using System.Windows.Controls;

namespace LanmeRex.UI.Dialogs
{
    public partial class Login : Window
    {
        /// <summary>
        /// Read by the caller after the window closes; it stays false when the window is closed by
        /// the close button or after failed attempts.
        /// </summary>
        public bool SuccessfulLogin { get; private set; } = false;

        readonly SGRestClient restApiHandler;

        public Login(SGRestClient restApiHandler)
        {
            InitializeComponent();
            this.restApiHandler = restApiHandler;
            txtEmail.Text = Properties.Settings.Default.Email;
        }

        public Login()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Saves the email on every close with a non-blank field, whether or not the login
            // succeeded.
            if (string.IsNullOrWhiteSpace(txtEmail.Text) == false)
            {
                Properties.Settings.Default.Email = txtEmail.Text;
                Properties.Settings.Default.Save();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSeePassword_Click(object sender, RoutedEventArgs e)
        {
            // Hiding leaves the text box's content in place; showing refreshes it from the
            // password box first, which also fires TextChanged and writes back the same value.
            if (textBoxPassword.Visibility == Visibility.Visible)
            {
                textBoxPassword.Visibility = Visibility.Hidden;
            }
            else
            {
                textBoxPassword.Text = txtPassword.Password;
                textBoxPassword.Visibility = Visibility.Visible;
            }
        }

        private void lblForgotPassword_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(QuaterexConstants.ForgotPasswordLinkAddress);
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (!IsValidInput())
                return;

            IRestResponse<LoginResponse> loginResponse = restApiHandler.LoginUser(new LoginRequestBody
            {
                username = txtEmail.Text,
                password = txtPassword.Password,
                options = new Options()
            });

            // A null response and a non-success status are both reported as bad credentials, and
            // the window stays open for another try.
            if (loginResponse != null && loginResponse.IsSuccessful)
            {
                SuccessfulLogin = true;
                QuaterexFlatRoofExternalApp.LoggedIn = true;
                Close();
            }
            else
            {
                MessageHelper.ShowInformation("Username or password invalid, please try again!");
            }
        }

        private void TextBoxPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the password box current, since BtnLogin_Click reads only txtPassword.
            txtPassword.Password = textBoxPassword.Text;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows a message. The email only
        /// needs to contain '@' and '.', so "a.b@c" passes and "a@b" fails. Emails of up to 256
        /// characters pass, and passwords must be 8 to 256 characters long.
        /// </summary>
        private bool IsValidInput()
        {
            if (!txtEmail.Text.Contains("@") || !txtEmail.Text.Contains("."))
            {
                MessageHelper.ShowInformation("Email adress format is not valid!");
                return false;
            }
            if (txtEmail.Text.Length > 256)
            {
                MessageHelper.ShowInformation("Email must be shorter than 256 characters!");
                return false;
            }
            if (txtPassword.Password.Length < 8)
            {
                MessageHelper.ShowInformation("Password must be at least five characters long!");
                return false;
            }
            if (txtPassword.Password.Length > 256)
            {
                MessageHelper.ShowInformation("Password must be shorter than 256 characters!");
                return false;
            }
            return true;
        }
    }
}
