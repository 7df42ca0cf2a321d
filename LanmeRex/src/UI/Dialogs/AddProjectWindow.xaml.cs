/*
 * Dialog that lets the user pick one of their projects fetched from the REST service, or create a
 * new one prefilled from the Revit model. Once loaded, it fills the combo box with the user's
 * projects plus a trailing "Create new project" entry. Choosing a project shows its fields
 * read-only; choosing the create entry makes them editable and fills them from the view model. Add
 * validates the input, then sets Ok and ProjectResponse for the caller to read after the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanmeRex.Helpers;
using System.Windows.Input;
using LanmeRex.API;
using LanmeRex.API.Responses;
using LanmeRex.UI.ViewModels;

namespace LanmeRex.UI.Dialogs
{
    public partial class AddProjectWindow : Window
    {
        /// <summary>
        /// Stays false unless Add succeeds, so closing the window any other way leaves Ok false and
        /// ProjectResponse null.
        /// </summary>
        public bool Ok { get; private set; } = false;
        public ProjectResponse ProjectResponse { get; private set; }
        /// <summary>
        /// Projects from the last fetch; null when the response carried no data.
        /// </summary>
        private List<ProjectResponse> projectResponses;
        /// <summary>
        /// Captured at construction so the wait cursor set while projects load can be put back.
        /// </summary>
        private readonly Cursor defaultCursor;
        private readonly ProjectInfoViewModel projectInfoViewModel;
        public AddProjectWindow(ProjectInfoViewModel projectInfoViewModel)
        {
            InitializeComponent();
            this.defaultCursor = this.Cursor;
            // Projects are fetched only once the window has loaded, not in the constructor.
            this.Loaded += AddProjectWindow_Loaded;
            this.projectInfoViewModel = projectInfoViewModel;
        }

        private void ComboBoxCreateOrSelectProj_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fetched projects are the non-string items; the create entry is the one string item,
            // and index -1 means nothing is selected.
            if(comboBoxCreateOrSelectProj.SelectedIndex != -1 && !(comboBoxCreateOrSelectProj.SelectedItem is string))
            {
                UpdateView();
                EnableDisableControls(false);
            }
            else
            {
                // In create mode, ClearUI's texts are all overwritten by the model values right
                // after it; what remains of ClearUI is that the lat/long box ends up disabled even
                // though the line before enabled it.
                EnableDisableControls(true);
                ClearUI();
                SetValuesFromRevitModel();                
            }
        }

        private void AddProjectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateComboBox();            
        }
        private void btnAddProject_Click(object sender, RoutedEventArgs e)
        {
            if(comboBoxCreateOrSelectProj.SelectedIndex == -1)
            {
                MessageHelper.ShowInformation("Please, create new or select existing project first!");
                return;
            }
            if (!IsValidInput())
                return;
            Ok = true;
            // The create entry builds a new response from the text boxes; otherwise the selected
            // project is returned as it is.
            if (comboBoxCreateOrSelectProj.SelectedItem is string)
                ProjectResponse = CreateProjectResponse();
            else
                ProjectResponse = comboBoxCreateOrSelectProj.SelectedItem as ProjectResponse;

            Close();
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private ProjectResponse CreateProjectResponse()
        {
            // Coordinates come from the view model, not from the lat/long box. ToString formats in
            // the current culture and commas become dots, so a latitude formatted as "48,137" is
            // sent as "48.137".
            return new ProjectResponse
            {
                name = txtProjectName.Text,
                client = txtClient.Text,
                issueDate = txtIssueDate.Text,
                description = txtDescription.Text,
                buildingName = txtBuldingName.Text,
                author = txtAuthor.Text,
                size = txtSize.Text,
                coordinates = new API.RequestBodies.Coordinates
                {
                    lat =projectInfoViewModel.Latitude.ToString().Replace(',','.'),
                    lng = projectInfoViewModel.Longitude.ToString().Replace(',', '.')
                }
            };
        }
        private void SetValuesFromRevitModel()
        {
            
            txtProjectName.Text = projectInfoViewModel.ProjectName;
            txtClient.Text = projectInfoViewModel.ClientName;
            txtIssueDate.Text = projectInfoViewModel.IssueDate.ToShortDateString();
            txtDescription.Text = projectInfoViewModel.BuildingDescription;
            txtBuldingName.Text = projectInfoViewModel.BuildingName;
            txtAuthor.Text = projectInfoViewModel.Author;
            // Size has no model value and starts at "0", which IsValidInput rejects until the user
            // clears the box or enters 3 or more.
            txtSize.Text = "0";
            txtLatAndLong.Text = $"{projectInfoViewModel.Latitude}, {projectInfoViewModel.Longitude}";
        }

        private void EnableDisableControls(bool enable)
        {
            txtProjectName.IsEnabled = enable;
            txtClient.IsEnabled = enable;
            txtIssueDate.IsEnabled = enable;
            txtDescription.IsEnabled = enable;
            txtBuldingName.IsEnabled = enable;
            txtAuthor.IsEnabled = enable;
            txtSize.IsEnabled = enable;
            txtLatAndLong.IsEnabled = enable;
        }
        private void ClearUI()
        {
            txtProjectName.Text = string.Empty;
            txtClient.Text = string.Empty;
            txtIssueDate.Text = DateTime.Now.ToShortDateString();
            txtDescription.Text = string.Empty;
            txtBuldingName.Text = string.Empty;
            txtAuthor.Text = string.Empty;
            txtSize.Text = string.Empty;
            txtLatAndLong.Text = $"{projectInfoViewModel.Latitude}, {projectInfoViewModel.Longitude}";
            txtLatAndLong.IsEnabled = false;
        }
        private void UpdateView()
        {
            var project = comboBoxCreateOrSelectProj.SelectedItem as ProjectResponse;
            txtProjectName.Text = project.name;
            txtClient.Text = project.client;
            txtIssueDate.Text = project.issueDate;
            txtDescription.Text = project.description;
            txtBuldingName.Text = project.buildingName;
            txtAuthor.Text = project.author;
            txtSize.Text = project.size?.ToString();
            txtLatAndLong.Text = project.coordinates?.ToString();
        }
        /// <summary>
        /// Runs without being awaited from the Loaded handler; the wait cursor shows until the
        /// fetch and any login are done.
        /// </summary>
        private async void PopulateComboBox()
        {
            this.Cursor = Cursors.Wait;
            var response = await SGRestClient.Instance.GetUserProjectsAsync();
            // A timeout or a refused connection closes the dialog at once, leaving Ok false.
            if(response.ResponseStatus == RestSharp.ResponseStatus.TimedOut || response.ErrorMessage == "Unable to connect to the remote server")
            {
                MessageHelper.ShowError("Connection timedout!\nThere is no internet connection.\nPlease check your internet connection and try later.");
                Close();
                return;
            }
            // An invalid token marks the user logged out and asks for a new login; projects are
            // fetched again and listed only after a successful login, otherwise the combo box
            // stays empty.
            if (!SGRestClient.Instance.GetTokenIsValid())
            {
                QuaterexFlatRoofExternalApp.LoggedIn = false;
                Login loginDialog = new Login(SGRestClient.Instance);
                loginDialog.ShowDialog();
                if (loginDialog.SuccessfulLogin)
                {
                    response = await SGRestClient.Instance.GetUserProjectsAsync();
                    AddProjectsToComboBox(response);
                }
            }
            else if (QuaterexFlatRoofExternalApp.LoggedIn)
            {
                AddProjectsToComboBox(response);
            }
            this.Cursor = defaultCursor;
        }
        /// <summary>
        /// Projects go in first, and the create entry is appended last and selected, which raises
        /// SelectionChanged and puts the dialog in create mode. With two projects, they take
        /// indices 0 and 1 and the create entry takes index 2.
        /// </summary>
        private void AddProjectsToComboBox(RestSharp.IRestResponse<GetProjectsResponse> response)
        {
            // A failed fetch has no data, and leaves only the create entry.
            projectResponses = response.Data?.result;
            if (projectResponses != null)
            {
                foreach (var proj in projectResponses)
                {
                    comboBoxCreateOrSelectProj.Items.Add(proj);
                }
            }
            if (projectResponses == null || projectResponses.Count == 0)
            {
                // With no projects the combo box is disabled, leaving create as the only choice.
                comboBoxCreateOrSelectProj.IsEnabled = false;
            }
            int index = comboBoxCreateOrSelectProj.Items.Add("Create new project");
            comboBoxCreateOrSelectProj.SelectedIndex = index;
        }

        private bool IsValidInput()
        {
            // A chosen existing project skips every check, since its fields are disabled.
            if (comboBoxCreateOrSelectProj.SelectedIndex != -1 && comboBoxCreateOrSelectProj.SelectedItem is ProjectResponse)
                return true;
            // Project name, building name and author must each be 3 to 256 characters inclusive:
            // "AB" fails, "ABC" passes, and 257 characters fail.
            if (txtProjectName.Text.Length < 3)
            {
                MessageHelper.ShowInformation("Project name must be at least three characters long!");
                return false;
            }
            if (txtProjectName.Text.Length > 256)
            {
                MessageHelper.ShowInformation("Project name must be shorter than 256 characters!");
                return false;
            }
            if (txtBuldingName.Text.Length < 3)
            {
                MessageHelper.ShowInformation("Building name must be at least three characters long!");
                return false;
            }
            if (txtBuldingName.Text.Length > 256)
            {
                MessageHelper.ShowInformation("Building name must be shorter than 256 characters!");
                return false;
            }
            if (txtAuthor.Text.Length < 3)
            {
                MessageHelper.ShowInformation("Author name must be at least three characters long!");
                return false;
            }
            if (txtAuthor.Text.Length > 256)
            {
                MessageHelper.ShowInformation("Author name must be shorter than 256 characters!");
                return false;
            }
            if (txtDescription.Text.Length < 1)
            {
                MessageHelper.ShowInformation("Description must be at least one character long!");
                return false;
            }
            // The size is optional: a blank size returns true without the checks below.
            if (string.IsNullOrWhiteSpace(txtSize.Text))
                return true;
            // Parsed in the current culture; any text that is not a number fails with the same
            // message as a size below 3.
            if(!double.TryParse(txtSize.Text, out double size))
            {
                MessageHelper.ShowInformation("Size must be positive number greater than or equal to three!");
                return false;
            }
            if(size < 3)
            {
                MessageHelper.ShowInformation("Size must be positive number greater than or equal to three!");
                return false;
            }
            return true;
        }
    }
}
