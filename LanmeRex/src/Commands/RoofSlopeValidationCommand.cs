/*
 * Revit command for the roof slope check; once the base class has passed login and the 3D-view
 * check, it returns whatever the slope handler returns.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using LanmeRex.Helpers;
using LanmeRex.Handlers;

namespace LanmeRex.Commands
{
    [Transaction(TransactionMode.Manual)]
    class RoofSlopeValidationCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, Interfaces.IValidationFactory validationFactory)
        {
            return RoofSlopeHandler.ValidateRoofSlope(RevitModelData, validationFactory);
        }
    }
}
