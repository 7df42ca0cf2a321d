/*
 * Shows a message dialog whose caption, icon key and message text are properties of the window
 * itself, each raising PropertyChanged when set so the XAML view refreshes. The static Show
 * overloads build the window, map a MessageBoxImage to an icon key, and set the caption and the
 * text, either as a plain string or as styled inlines added straight into MessageTextBlock. They
 * then cap the size to a fraction of the screen working area, choose a startup location and block
 * in ShowDialog. ShowModal follows the same steps but returns at once and reports closing through
 * a caller-supplied callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace LanmeRex.UI.Dialogs
{
    public partial class CustomMessageBox : Window, INotifyPropertyChanged
    {
        private string caption = "Quaterex designer 2019";

        /// <summary>
        /// Fractions of the working area used for the maximum width and height; they are public and
        /// mutable, so SetDialogSizes clamps whatever they hold into 0.2 to 1 before using them.
        /// </summary>
        public static double MAX_WIDTH_FACTOR = 0.7;
        public static double MAX_HEIGHT_FACTOR = 0.9;

        private string image;
        private string messageText;

        public CustomMessageBox(Window window)
        {
            // Makes the window its own binding source, so the XAML reads Caption, MBoxImage and
            // MessageText from these properties.
            DataContext = this;
            InitializeComponent();
            Owner = window;
        }

        public string MBoxImage
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("MBoxImage");
            }
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnPropertyChanged("Caption");
            }
        }

        /// <summary>
        /// Called once from OnClosed with a new EventArgs, not the close event's own arguments.
        /// </summary>
        public Action<EventArgs> OnClosedDelegate { get; set; }

        public CustomMessageBox CustomMBox => this;

        public string MessageText
        {
            get { return messageText; }
            set
            {
                messageText = value;
                OnPropertyChanged("MessageText");
            }
        }

        /// <summary>
        /// A left-button press that no child handles drags the whole window; the event is marked
        /// handled for every button.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
            e.Handled = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs the callback before base.OnClosed raises Closed, so it fires ahead of any
            // Closed subscribers.
            OnClosedDelegate?.Invoke(new EventArgs());
            base.OnClosed(e);
        }

        public static void Show(Window owner, string text, string caption, MessageBoxImage icon)
        {
            var w = new CustomMessageBox(owner);
            w.ShowInTaskbar = false;
            w.SetImage(icon);
            w.Caption = caption;
            w.MessageText = text;
            SetDialogSizes(w);

            // Only a missing owner changes the startup location; with an owner the window keeps
            // its default.
            SetDialogStartPosition(w, owner);
            // Blocks the caller until the box is closed.
            w.ShowDialog();
        }

        public static void Show(Window owner, List<Inline> formattedMessages, string caption, MessageBoxImage icon)
        {
            var w = new CustomMessageBox(owner);
            w.ShowInTaskbar = false;
            w.SetImage(icon);
            w.Caption = caption;
            w.MessageTextBlock.Inlines.AddRange(formattedMessages); //Set MessageText via this way because we need to use the TextBlock which enables the styling options
            SetDialogSizes(w);

            SetDialogStartPosition(w, owner);
            w.ShowDialog();
        }

        public static void ShowModal(Window owner, List<Inline> formattedMessages, string caption, MessageBoxImage icon,
            Action<EventArgs> onCloseDelegate)
        {
            var customMessageBox = new CustomMessageBox(owner);
            customMessageBox.ShowInTaskbar = false;
            customMessageBox.SetImage(icon);
            customMessageBox.Caption = caption;
            customMessageBox.MessageTextBlock.Inlines.AddRange(formattedMessages); //Set MessageText via this way because we need to use the TextBlock which enables the styling options
            SetDialogSizes(customMessageBox);

            SetDialogStartPosition(customMessageBox, owner);

            // On a new instance the delegate is still null, so this leaves onCloseDelegate as the
            // only callback.
            customMessageBox.OnClosedDelegate += onCloseDelegate;
            // Show returns immediately instead of blocking like ShowDialog; the caller learns of
            // closing only through onCloseDelegate.
            customMessageBox.Show();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Because Error and Stop share Hand's value, Warning shares Exclamation's and Information
        /// shares Asterisk's, those map to the same keys; Question, None and any other value give
        /// null.
        /// </summary>
        public void SetImage(MessageBoxImage icon)
        {
            switch (icon)
            {
                case System.Windows.MessageBoxImage.Hand:
                    MBoxImage = "error";
                    break;
                case System.Windows.MessageBoxImage.Exclamation:
                    MBoxImage = "warning";
                    break;
                case System.Windows.MessageBoxImage.Asterisk:
                    MBoxImage = "info";
                    break;
                default:
                    MBoxImage = null;
                    break;
            }
        }

        private static void SetDialogStartPosition(CustomMessageBox customMessageBox, Window owner)
        {
            if (owner == null)
            {
                customMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private static void SetDialogSizes(CustomMessageBox customMessageBox)
        {
            // With a primary-screen working area of 1920x1040 and the default factors, MaxWidth =
            // 1920*0.7 = 1344 and MaxHeight = 1040*0.9 = 936; Convert.ToInt32 rounds to the
            // nearest whole number.
            customMessageBox.MaxWidth = System.Convert.ToInt32(Forms.SystemInformation.WorkingArea.Width * GetCorrectedWorkingAreaFactor(MAX_WIDTH_FACTOR));
            customMessageBox.MaxHeight = System.Convert.ToInt32(Forms.SystemInformation.WorkingArea.Height * GetCorrectedWorkingAreaFactor(MAX_HEIGHT_FACTOR));
        }

        /// <summary>
        /// Clamps the factor into 0.2 to 1, e.g. 0.05 becomes 0.2 and 1.5 becomes 1, so the dialog
        /// is never capped below a fifth of the screen or above all of it.
        /// </summary>
        private static double GetCorrectedWorkingAreaFactor(double workingAreaFactor)
        {
            if (workingAreaFactor < 0.2)
                return 0.2;
            else if (workingAreaFactor > 1)
                return 1;
            else
                return workingAreaFactor;
        }
    }
}
