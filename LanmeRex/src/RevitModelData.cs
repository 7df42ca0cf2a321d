/*
 * Captures the active UI document, its document and the UI application from a command's data once,
 * at construction, so later code shares one snapshot.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanmeRex
{
    public class RevitModelData
    {
        public readonly Document RvtDocument;
        public readonly UIApplication UiApplication;
        public readonly UIDocument UiDocument;


        public RevitModelData(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UiDocument = commandData.Application.ActiveUIDocument;
            // Needs an open project; with no active UI document this line throws.
            RvtDocument = UiDocument.Document;
            UiApplication = commandData.Application;
        }


    }
}
