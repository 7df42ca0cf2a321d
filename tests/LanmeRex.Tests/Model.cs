using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex;

namespace LanmeRex.Tests
{
    /// <summary>
    /// Builds small models in the Revit stand-in, the way Revit would hand them to the add-in.
    /// Lengths are in feet.
    /// </summary>
    internal static class Model
    {
        internal static RevitModelData Open(Document document)
        {
            var message = string.Empty;
            return new RevitModelData(new ExternalCommandData(new UIApplication(document)), ref message, new ElementSet());
        }

        internal static RoofType RoofType(Document document, string name = "Warm roof")
        {
            var layers = new List<CompoundStructureLayer> { new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) };
            return new RoofType(document, name, new CompoundStructure(layers), 5.0);
        }

        /// <summary>
        /// A square roof of the given size whose corner is at (x, 0, z), falling 2.5% (or the slope
        /// given) towards x.
        /// </summary>
        internal static RoofBase SlopedRoof(Document document, RoofType type, ElementId levelId, double x, double size, double z = 10, double slope = 0.025)
        {
            var fall = size * slope;
            var face = new PlanarFace(new[]
            {
                new XYZ(x, 0, z), new XYZ(x + size, 0, z + fall), new XYZ(x + size, size, z + fall), new XYZ(x, size, z)
            });
            return new RoofBase(document, type, levelId, new List<Face> { face });
        }
    }
}
