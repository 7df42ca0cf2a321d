// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class HostObject : Element
    {
        private readonly IList<Face> topFaces;

        protected HostObject(Document document, ElementId typeId, BuiltInCategory category, IList<Face> topFaces)
            : base(document, null, typeId, category)
        {
            this.topFaces = topFaces;
            foreach (var face in topFaces)
                face.Reference = new Reference(Id, face);
        }

        internal override IList<Face> Faces => topFaces;
    }

    public static class HostObjectUtils
    {
        public static IList<Reference> GetTopFaces(HostObject hostObject)
        {
            return hostObject.Faces.Select(f => f.Reference).ToList();
        }
    }

    /// <summary>
    /// A roof made of its top faces. SlabShapeEditor stays null unless the roof's shape was edited.
    /// </summary>
    public class RoofBase : HostObject
    {
        public RoofBase(Document document, RoofType roofType, ElementId levelId, IList<Face> topFaces)
            : base(document, roofType.Id, BuiltInCategory.OST_Roofs, topFaces)
        {
            LevelId = levelId;
        }

        public ElementId LevelId { get; }
        public SlabShapeEditor SlabShapeEditor { get; set; }
        public RoofType RoofType => (RoofType)Document.GetElement(TypeId);
    }

    public class RoofType : ElementType
    {
        private readonly CompoundStructure compoundStructure;

        public RoofType(Document document, string name, CompoundStructure compoundStructure, double thermalResistance)
            : base(document, name, BuiltInCategory.OST_Roofs)
        {
            this.compoundStructure = compoundStructure;
            // ThermalResistance is stored here as a fixed number passed in at construction and has
            // no link to the layers, whereas Revit works a roof type's thermal resistance out from
            // its layers and their materials.
            ThermalProperties = new ThermalProperties { ThermalResistance = thermalResistance };
        }

        public ThermalProperties ThermalProperties { get; }

        public CompoundStructure GetCompoundStructure()
        {
            return compoundStructure;
        }
    }

    public class ThermalProperties
    {
        public double ThermalResistance { get; set; }
    }

    /// <summary>
    /// Layers from top to bottom; each gets its index as layer id. VariableLayerIndex is -1 when
    /// no layer varies in thickness.
    /// </summary>
    public class CompoundStructure
    {
        private readonly IList<CompoundStructureLayer> layers;

        public CompoundStructure(IList<CompoundStructureLayer> layers, int variableLayerIndex = -1)
        {
            this.layers = layers;
            VariableLayerIndex = variableLayerIndex;
            for (var i = 0; i < layers.Count; i++)
                layers[i].LayerId = i;
        }

        public int VariableLayerIndex { get; }

        /// <summary>
        /// Returns the structure's own list, so changing it changes this structure; Revit's
        /// GetLayers hands back a copy, and edits only take effect through SetLayers.
        /// </summary>
        public IList<CompoundStructureLayer> GetLayers()
        {
            return layers;
        }
    }

    public enum MaterialFunctionAssignment
    {
        Structure,
        Insulation,
        Membrane
    }

    /// <summary>
    /// Width is in feet.
    /// </summary>
    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; }
        public MaterialFunctionAssignment Function { get; }
        public ElementId MaterialId { get; }
        public int LayerId { get; internal set; }
    }

    public class SlabShapeEditor
    {
        public SlabShapeEditor(IEnumerable<XYZ> vertexPositions)
        {
            SlabShapeVertices = vertexPositions.Select(p => new SlabShapeVertex(p)).ToList();
        }

        public IList<SlabShapeVertex> SlabShapeVertices { get; }
    }

    public class SlabShapeVertex
    {
        internal SlabShapeVertex(XYZ position)
        {
            Position = position;
        }

        public XYZ Position { get; }
    }

    /// <summary>
    /// ThermalAssetId is the id of a PropertySetElement, or InvalidElementId when the material has
    /// no thermal asset.
    /// </summary>
    public class Material : Element
    {
        public Material(Document document, string name) : base(document, name)
        {
        }

        public ElementId ThermalAssetId { get; set; } = ElementId.InvalidElementId;
    }

    public class PropertySetElement : Element
    {
        private readonly ThermalAsset thermalAsset;

        public PropertySetElement(Document document, ThermalAsset thermalAsset) : base(document, thermalAsset.Name)
        {
            this.thermalAsset = thermalAsset;
        }

        public ThermalAsset GetThermalAsset()
        {
            return thermalAsset;
        }
    }

    public class ThermalAsset
    {
        public ThermalAsset(string name, double thermalConductivity)
        {
            Name = name;
            ThermalConductivity = thermalConductivity;
        }

        public string Name { get; }
        public double ThermalConductivity { get; }
    }
}
