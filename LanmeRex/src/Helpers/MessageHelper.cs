/*
 * Shows information and error dialogs through CustomMessageBox, each owned by the main validation
 * form and titled with the app caption followed by the Revit version.
 */
using LanmeRex.UI.Dialogs;
using static LanmeRex.QuaterexFlatRoofExternalApp;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace LanmeRex.Helpers
{
    internal class MessageHelper
    {

        internal static void ShowInformation(string info)
        {
            CustomMessageBox.Show(ExternalApp.MainValidationForm, info, MessageTitle, MessageBoxImage.Information);
        }
        internal static void ShowError(string errorInfo, Exception e)
        {
            CustomMessageBox.Show(ExternalApp.MainValidationForm, errorInfo + "\n" + e.Message, MessageTitle, MessageBoxImage.Error);
        }
        internal static void ShowFullError(string errorInfo, Exception e)
        {
            CustomMessageBox.Show(ExternalApp.MainValidationForm, errorInfo + "\n" + e.Message + $"\n{e.StackTrace}", MessageTitle, MessageBoxImage.Error);
        }
        internal static void ShowError(Exception e)
        {
            // A null message becomes an empty string; the ShowFullError variants also append the
            // stack trace after a line break.
            CustomMessageBox.Show(ExternalApp.MainValidationForm, e.Message ?? "", MessageTitle, MessageBoxImage.Error);
        }
        internal static void ShowFullError(Exception e)
        {
            CustomMessageBox.Show(ExternalApp.MainValidationForm, e.Message + $"\n{e.StackTrace}", MessageTitle, MessageBoxImage.Error);
        }
        internal static void ShowError(string errorInfo)
        {
            CustomMessageBox.Show(ExternalApp.MainValidationForm, errorInfo ?? "", MessageTitle, MessageBoxImage.Error);
        }
        /// <summary>
        /// The form's controls are disabled before the modal dialog opens, and the form's
        /// OnClosedCallBack is handed to the dialog along with the formatted inlines.
        /// </summary>
        internal static void ShowError(List<Inline> formattedMessages)
        {
            ExternalApp.MainValidationForm.EnableControls(false);
            CustomMessageBox.ShowModal(ExternalApp.MainValidationForm, formattedMessages, MessageTitle, MessageBoxImage.Error, ExternalApp.MainValidationForm.OnClosedCallBack);
        }

        internal static readonly string ApplicationName = "Roof designer";
        /// <summary>
        /// Built once when the class is first used, so it holds the Revit version known at that
        /// moment.
        /// </summary>
        static readonly string MessageTitle = $"{QuaterexAppInfo.MESSAGE_DIALOG_CAPTION} {RevitClientInfo.RevitVersion}";

    }
}
