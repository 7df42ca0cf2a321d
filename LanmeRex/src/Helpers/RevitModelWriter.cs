/*
 * Replaces or trims the current Revit UI selection from element ids, given as ElementId or integer
 * ids. Every method writes through the UIDocument selection held in RevitModelData and changes no
 * model elements.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace LanmeRex.Helpers
{
    internal class RevitModelWriter
    {
        /// <summary>
        /// Whatever was selected before is replaced by this one element.
        /// </summary>
        internal static void SelectElement(RevitModelData revitModelData, ElementId elementId)
        {
            revitModelData.UiDocument.Selection.SetElementIds(new List<ElementId> { elementId });
        }

        internal static void SelectElements(RevitModelData revitModelData, ICollection<ElementId> elementIds)
        {
            revitModelData.UiDocument.Selection.SetElementIds(elementIds);
        }

        internal static void SelectElements(RevitModelData revitModelData, ICollection<int> elementIds)
        {
            // Integer ids become ElementId instances first; e.g. {5, 9} selects exactly elements 5
            // and 9, dropping anything selected before.
            var ids = elementIds.Select(x => new ElementId(x)).ToList();
            revitModelData.UiDocument.Selection.SetElementIds(ids);
        }

        internal static void DeselectElements(RevitModelData revitModelData, ICollection<ElementId> elementIds)
        {
            // Only these elements leave the selection; the rest stay selected.
            revitModelData.UiDocument.Selection.SetElementIds(revitModelData.UiDocument.Selection.GetElementIds().Except(elementIds).ToList());
        }
    }
}
