/*
 * Static helpers that bring a Revit element into view by its integer id and make it the only
 * selected element in the UI.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;


namespace LanmeRex.Helpers
{
    class SelectionHelper
    {
        public static void SelectElement(RevitModelData revitModelData, int id)
        {
            revitModelData.UiDocument
                .Selection
                .SetElementIds(new List<ElementId>() {new ElementId(id) });
        }

        public static void ShowElement(RevitModelData revitModelData, int id)
        {
            revitModelData.UiDocument.
                ShowElements(new List<ElementId>() { new ElementId(id) });
        }

        /// <summary>
        /// Shows the element first, then replaces the current selection with it.
        /// </summary>
        public static void ShowAndSelectElement (RevitModelData revitModelData, int id)
        {
            ShowElement(revitModelData, id);
            SelectElement(revitModelData, id);
        }
    }
}
