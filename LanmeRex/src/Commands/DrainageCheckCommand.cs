/*
 * Revit command for the drainage check: once the base class has passed login and the 3D-view
 * check, it hands the model data and validation factory to the drainage handler and returns its
 * result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using LanmeRex.Helpers;
using Autodesk.Revit.UI.Selection;
using LanmeRex.Handlers;
using LanmeRex.UI.ViewModels;

namespace LanmeRex.Commands
{
    [Transaction(TransactionMode.Manual)]
    class DrainageCheckCommand : ExternalCommandBase
    {
        public override Result HandleCommand(RevitModelData revitModelData, Interfaces.IValidationFactory validationFactory)
        {
            return DrainageCheckHandler.ValidateDrainage(RevitModelData, validationFactory);
        }
    }
}
