// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A loaded family with its one type, named like the family.
    /// </summary>
    public class Family : Element
    {
        private readonly ElementId symbolId;

        internal Family(Document document, string name, BuiltInCategory category) : base(document, name)
        {
            FamilyCategoryId = new ElementId(category);
            symbolId = new FamilySymbol(document, name, category).Id;
        }

        public ElementId FamilyCategoryId { get; }

        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId> { symbolId };
        }
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document document, string name, BuiltInCategory category) : base(document, name, category)
        {
        }

        public bool IsActive { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }
    }

    /// <summary>
    /// An instance is named like its symbol and stands at a point on its host.
    /// </summary>
    public class FamilyInstance : Element
    {
        internal FamilyInstance(Document document, FamilySymbol symbol, XYZ point, Element host)
            : base(document, null, symbol.Id, symbol.Category)
        {
            Location = new LocationPoint(point);
            Host = host;
        }

        public Location Location { get; }
        public Element Host { get; }
    }

    public abstract class Location
    {
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; }
    }

    public class CopyPasteOptions
    {
    }

    public class Transform
    {
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Copies roofs into the other document, with their types: a type of the same name that
        /// is already there is used, otherwise the type is copied too. The transform is not
        /// applied; only null (no move) is passed.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy,
            Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            var copiedIds = new List<ElementId>();
            foreach (var roof in elementsToCopy.Select(sourceDocument.GetElement).Cast<RoofBase>())
            {
                var type = roof.RoofType;
                var copiedType = destinationDocument.Elements.OfType<RoofType>().FirstOrDefault(t => t.Name == type.Name)
                    ?? new RoofType(destinationDocument, type.Name, type.GetCompoundStructure(), type.ThermalProperties.ThermalResistance);
                var faces = roof.Faces.Select(f => f.Copy()).ToList();
                copiedIds.Add(new RoofBase(destinationDocument, copiedType, ElementId.InvalidElementId, faces) { SlabShapeEditor = roof.SlabShapeEditor }.Id);
            }
            return copiedIds;
        }
    }
}
