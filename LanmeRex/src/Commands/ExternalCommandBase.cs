/*
 * Shared entry point for the plugin's Revit commands. Execute builds the model data and a roof
 * validation factory, and stores them in the properties. It then makes sure the user is logged in
 * to the REST service and that the active view is 3D. Only then does it call the subclass's
 * HandleCommand with those two objects, turning any exception into an error dialog.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using LanmeRex.Helpers;
using LanmeRex.UI.Dialogs;
using LanmeRex.API;
using System.Windows;
using LanmeRex.Interfaces;

namespace LanmeRex.Commands
{
    abstract class ExternalCommandBase : IExternalCommand
    {
        protected RevitModelData RevitModelData { get; private set; }
        protected IValidationFactory RoofValidationFactory { get; private set; }
        public abstract Result HandleCommand(RevitModelData revitModelData, IValidationFactory validationFactory);
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            RevitModelData = new RevitModelData(commandData, ref message, elements);
            RoofValidationFactory = new RoofValidationFactory(RevitModelData);
            QuaterexFlatRoofExternalApp.ActiveDocumentHashCode = RevitModelData.RvtDocument.GetHashCode();
            if(!QuaterexFlatRoofExternalApp.LoggedIn)
            {
                Login loginDialog = new Login(SGRestClient.Instance);
                loginDialog.ShowDialog();
                QuaterexFlatRoofExternalApp.LoggedIn = loginDialog.SuccessfulLogin;
                // A closed or failed login ends the command as Succeeded without running any
                // check, so Revit reports no failure.
                if (!loginDialog.SuccessfulLogin)
                    return Result.Succeeded;
            }
            else
            {
                SGRestClient.Instance.RefreshToken();
            }
            if (RevitModelData.RvtDocument.ActiveView.ViewType != ViewType.ThreeD)
            {
                MessageHelper.ShowInformation("Please open 3D view first and try again!");
                return Result.Failed;
            }
            // An exception leaves res at Succeeded, so Revit sees success after the error dialog;
            // the message and stack trace are also put on the clipboard.
            Result res = Result.Succeeded;
            try
            {
                res = HandleCommand(RevitModelData, RoofValidationFactory);
            }
            catch (System.Exception ex)
            {
                MessageHelper.ShowFullError("Unexpected error occurred. Please, contact support for help. Error message text is copied to clipboard.", ex);
                Clipboard.SetText(ex.Message + "\n" + ex.StackTrace);
            }
            return res;
        }
    }
}
