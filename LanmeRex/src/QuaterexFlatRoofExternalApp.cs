/*
 * Revit add-in entry point that builds the ribbon at startup and manages one modeless validation
 * dialog. ShowForm creates a fresh external event and handler, subscribes to Idling and shows the
 * dialog, or activates it if it is already open. While the dialog lives, each Idling pass disables
 * its controls outside 3D views. It closes the dialog when no document is open or when the active
 * document's hash code differs from the stored one. Shutdown closes the dialog, drops the Idling
 * subscription and disposes the event.
 */
using LanmeRex.RevitAppMenu;
using LanmeRex.Handlers;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using LanmeRex.UI.Dialogs;

namespace LanmeRex
{
    class QuaterexFlatRoofExternalApp : IExternalApplication
    {
        internal UI.Dialogs.MainValidationDialog MainValidationForm;

        /// <summary>
        /// Other code assigns the action this handler runs before raising ExternalEvent; both are
        /// replaced each time ShowForm opens a new dialog.
        /// </summary>
        internal static SGExternalEventHandler SGExternalEventHandler { get; private set; }
        internal static ExternalEvent ExternalEvent { get; private set; }
        internal static QuaterexFlatRoofExternalApp ExternalApp = null;

        internal static bool LoggedIn { get; set; }  = false;

        /// <summary>
        /// Stays -1 until it is set; Idling closes the dialog whenever the active document's hash
        /// code differs from this value.
        /// </summary>
        internal static int ActiveDocumentHashCode { get; set; } = -1;

        //Called when Revit close
        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            if (MainValidationForm != null && MainValidationForm.IsVisible)
            {
                MainValidationForm.Close();
            }
            application.Idling -= Uiapp_Idling;
            if (ExternalEvent != null)
                ExternalEvent.Dispose();
            return Result.Succeeded;
        }
        //Called when Revit loads Addin
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            MainValidationForm = null;
            ExternalApp = this;
            MenuHelper.CreateMenu(application);

            return Result.Succeeded;
        }


        public void ShowForm(UIApplication uiapp, RevitModelData revitModelData, MainValidationDialog mainValidationDialog)
        {
            // A closed dialog is replaced by the one passed in; an open one is only brought
            // forward, so in that case the passed dialog is not shown.
            if (MainValidationForm == null || MainValidationForm.IsDialogClosed)
            {
                SGExternalEventHandler = new SGExternalEventHandler();
                if (ExternalEvent != null)
                    ExternalEvent.Dispose();
                ExternalEvent = ExternalEvent.Create(SGExternalEventHandler);
                // Subscribed once per new dialog; the handler removes itself on the first pass
                // after the dialog closes.
                uiapp.Idling += Uiapp_Idling;

                MainValidationForm = mainValidationDialog;
                MainValidationForm.Show();
            }
            else if(!MainValidationForm.IsActive)
                MainValidationForm.Activate();
        }

        private void Uiapp_Idling(object sender, IdlingEventArgs e)
        {
            UIApplication uiApp = sender as UIApplication;
            if (MainValidationForm.IsDialogClosed)
            {
                uiApp.Idling -= Uiapp_Idling;
            }
            // With no project open there is no document to validate, so the dialog is closed.
            else if (uiApp.ActiveUIDocument == null)
            {
                MainValidationForm.Close();
            }
            else //Use functionalities
            {
                if (uiApp.ActiveUIDocument.Document.ActiveView.ViewType != Autodesk.Revit.DB.ViewType.ThreeD)
                {
                    MainValidationForm.EnableControls(false); // This is to avoid Data Validation on non valid views
                }
                else
                {
                    // Controls stay disabled while the dialog owns child windows, even in a 3D
                    // view.
                    if (MainValidationForm.OwnedWindows.Count == 0)
                    {
                        MainValidationForm.EnableControls(true);
                    }
                }
                //Close dialog form if the document is not the same as when dialog was opened
                if (ActiveDocumentHashCode != uiApp.ActiveUIDocument.Document.GetHashCode())
                {
                    MainValidationForm.Close();
                }
            }
        }

        public void WakeFormUp()
        {
            if (MainValidationForm != null)
            {
            }
        }
    }
}
