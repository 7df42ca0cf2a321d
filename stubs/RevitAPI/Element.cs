// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// An element belongs to the document it is made in and gets its id there. An element without
    /// a name of its own is named like its type.
    /// </summary>
    public abstract class Element
    {
        private string name;

        protected Element(Document document, string name = null, ElementId typeId = null, BuiltInCategory? category = null)
        {
            Document = document;
            this.name = name;
            TypeId = typeId ?? ElementId.InvalidElementId;
            Category = category;
            Id = document.Add(this);
        }

        public ElementId Id { get; }
        internal Document Document { get; }
        internal ElementId TypeId { get; }
        internal BuiltInCategory? Category { get; }
        public IList<Parameter> Parameters { get; } = new List<Parameter>();

        public virtual string Name
        {
            get => name ?? Document.GetElement(TypeId)?.Name ?? string.Empty;
            set => name = value;
        }

        /// <summary>
        /// Elements that a view shows: those with a category that are neither types nor views.
        /// </summary>
        internal bool IsModelElement => Category != null && !(this is ElementType) && !(this is View);

        /// <summary>
        /// The faces of the element's geometry; none unless the element has a shape.
        /// </summary>
        internal virtual IList<Face> Faces => new List<Face>();

        public ElementId GetTypeId()
        {
            return TypeId;
        }

        public Parameter LookupParameter(string name)
        {
            return Parameters.FirstOrDefault(p => p.Name == name);
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            return reference.ElementId == Id ? reference.GeometryObject : null;
        }

        /// <summary>
        /// One solid of the element's faces; the same face objects on every call.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            return new GeometryElement(new Solid(Faces));
        }
    }

    public abstract class ElementType : Element
    {
        protected ElementType(Document document, string name, BuiltInCategory? category) : base(document, name, null, category)
        {
        }
    }

    public class Parameter
    {
        private readonly string value;

        public Parameter(string name, string value)
        {
            Name = name;
            this.value = value;
        }

        public string Name { get; }

        public string AsString()
        {
            return value;
        }
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document, string.Empty)
        {
        }

        public string Author { get; set; }
        public string BuildingName { get; set; }
        public string IssueDate { get; set; }
        public string ClientName { get; set; }
    }

    public class Level : Element
    {
        public Level(Document document, string name) : base(document, name)
        {
        }
    }
}
