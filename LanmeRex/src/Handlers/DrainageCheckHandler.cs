/*
 * Opens the main validation dialog in drainage mode, listing the roofs of the active view with the
 * selected ones flagged, and returns Succeeded without reading any outcome from the dialog.
 */
using Autodesk.Revit.UI;
using LanmeRex.Helpers;
using LanmeRex.Interfaces;
using LanmeRex.UI.Dialogs;
using static LanmeRex.QuaterexFlatRoofExternalApp;

namespace LanmeRex.Handlers
{
    internal class DrainageCheckHandler
    {
        internal static Result ValidateDrainage(RevitModelData revitModelData, IValidationFactory validationFactory)
        {
            ExternalApp.ShowForm(revitModelData.UiApplication, revitModelData, new MainValidationDialog(RevitModelReader.GetRoofsForUI(revitModelData), validationFactory, Validation.Drainage));
            return Result.Succeeded;
        }
    }
}
