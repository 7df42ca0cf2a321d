/*
 * External-event handler that, when Revit runs it, exports the roof view models it was built with
 * to DWG using the model data fixed at construction, then calls the optional
 * ExecuteActionAfterCreatingFiles callback.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.Helpers;
using LanmeRex.UI.ViewModels;
using System;
using System.Collections.Generic;

namespace LanmeRex.Handlers
{
    internal class SGExportViewsHandler : IExternalEventHandler
    {
        public Action ExecuteActionAfterCreatingFiles { get; set; }

        public RevitModelData RevitModelData { get; private set; }

        public List<RoofViewModel> RoofViewModels { get; private set; }

        public SGExportViewsHandler(RevitModelData revitModelData, List<RoofViewModel> roofViewModels)
        {
            RevitModelData = revitModelData;
            RoofViewModels = roofViewModels;
        }

        public void Execute(UIApplication app)
        {
            ExportViewHelper.ExportRoofsToDWG(RevitModelData, RoofViewModels);
            // Runs only after the export call has returned; if no callback is assigned, this step
            // is skipped.
            ExecuteActionAfterCreatingFiles?.Invoke();
        }

        public string GetName() => "Roof Designer-SGExportViewsHandler " + RevitClientInfo.RevitVersion;
    }
}
