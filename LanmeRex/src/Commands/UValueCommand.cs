/*
 * Revit command for the U-value check; after the base class's login and 3D-view checks it
 * delegates to the U-value handler and returns its result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using LanmeRex.Helpers;
using LanmeRex.Handlers;

namespace LanmeRex.Commands
{
    [Transaction(TransactionMode.Manual)]
    class UValueCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, Interfaces.IValidationFactory validationFactory)
        {
            return UValueHandler.ValidateUValue(RevitModelData, validationFactory);
        }
    }
}
