/*
 * Opens the main validation dialog in U-value mode, listing the roofs of the active view with the
 * selected ones flagged, and returns Succeeded without reading any outcome from the dialog.
 */
using Autodesk.Revit.UI;
using LanmeRex.Helpers;
using LanmeRex.Interfaces;
using LanmeRex.UI.Dialogs;
using static LanmeRex.QuaterexFlatRoofExternalApp;

namespace LanmeRex.Handlers
{
    internal class UValueHandler
    {
        internal static Result ValidateUValue(RevitModelData revitModelData, IValidationFactory validationFactory)
        {
            ExternalApp.ShowForm(revitModelData.UiApplication, revitModelData, new MainValidationDialog(RevitModelReader.GetRoofsForUI(revitModelData), validationFactory, Validation.Uvalue));
            return Result.Succeeded;
        }
    }
}
