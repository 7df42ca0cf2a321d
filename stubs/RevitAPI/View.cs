// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        FloorPlan,
        ThreeD
    }

    public enum ViewDuplicateOption
    {
        Duplicate
    }

    /// <summary>
    /// A view shows every model element of its document, unless elements were isolated in it.
    /// View names are unique within the document.
    /// </summary>
    public class View : Element
    {
        private ICollection<ElementId> isolated;
        private ICollection<ElementId> temporarilyIsolated;

        public View(Document document, ViewType viewType, string name) : base(document)
        {
            ViewType = viewType;
            Name = name;
        }

        public ViewType ViewType { get; }

        public override string Name
        {
            get => base.Name;
            set
            {
                if (Document.Elements.OfType<View>().Any(v => v != this && v.Name == value))
                    throw new ArgumentException("The name \"" + value + "\" is already in use.");
                base.Name = value;
            }
        }

        internal bool Shows(Element element)
        {
            return element.IsModelElement && (isolated == null || isolated.Contains(element.Id))
                && (temporarilyIsolated == null || temporarilyIsolated.Contains(element.Id));
        }

        /// <summary>
        /// A new view of the same kind showing the same elements, named like this one with a
        /// copy number.
        /// </summary>
        public ElementId Duplicate(ViewDuplicateOption option)
        {
            var number = 1;
            while (Document.Elements.OfType<View>().Any(v => v.Name == Name + " Copy " + number))
                number++;
            var copy = this is View3D ? new View3D(Document, Name + " Copy " + number) : new View(Document, ViewType, Name + " Copy " + number);
            copy.isolated = isolated?.ToList();
            copy.temporarilyIsolated = temporarilyIsolated?.ToList();
            return copy.Id;
        }

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            temporarilyIsolated = elementIds.ToList();
        }

        public void ConvertTemporaryHideIsolateToPermanent()
        {
            if (temporarilyIsolated == null)
                return;
            isolated = isolated == null ? temporarilyIsolated : isolated.Intersect(temporarilyIsolated).ToList();
            temporarilyIsolated = null;
        }
    }

    public class View3D : View
    {
        public View3D(Document document, string name) : base(document, ViewType.ThreeD, name)
        {
        }
    }
}
