// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A model held in memory: its elements by id. A new document has project information and one
    /// 3D view, which is active.
    /// </summary>
    public class Document
    {
        private SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private int nextId = 1;
        internal ApplicationServices.Application Application;

        public Document(string pathName)
        {
            PathName = pathName ?? string.Empty;
            ProjectInformation = new ProjectInfo(this);
            ActiveView = new View3D(this, "{3D}");
            Create = new DocumentCreation(this);
        }

        public string PathName { get; }
        public View ActiveView { get; internal set; }
        public ProjectInfo ProjectInformation { get; }
        public SiteLocation SiteLocation { get; } = new SiteLocation();
        public DocumentCreation Create { get; }

        internal IEnumerable<Element> Elements => elements.Values.ToList();

        internal ElementId Add(Element element)
        {
            elements.Add(nextId, element);
            return new ElementId(nextId++);
        }

        internal SortedDictionary<int, Element> TakeSnapshot()
        {
            return new SortedDictionary<int, Element>(elements);
        }

        internal void Restore(SortedDictionary<int, Element> snapshot)
        {
            elements = snapshot;
        }

        public Element GetElement(ElementId id)
        {
            return id != null && elements.TryGetValue(id.IntegerValue, out var element) ? element : null;
        }

        public Element GetElement(Reference reference)
        {
            return GetElement(reference.ElementId);
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            return elementIds.Where(id => elements.Remove(id.IntegerValue)).ToList();
        }

        /// <summary>
        /// Nothing is derived from the elements here, so there is nothing to bring up to date.
        /// </summary>
        public void Regenerate()
        {
        }

        public bool Close(bool saveModified)
        {
            return Application != null && Application.OpenDocuments.Remove(this);
        }

        /// <summary>
        /// Makes a family of the file: one type named like the file, its category the file's text
        /// (generic model when empty). Gives false and null when that family is already loaded.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            var name = Path.GetFileNameWithoutExtension(filename);
            family = null;
            if (Elements.OfType<Family>().Any(f => f.Name == name))
                return false;
            var text = File.ReadAllText(filename).Trim();
            var category = text.Length == 0 ? BuiltInCategory.OST_GenericModel : (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), text);
            family = new Family(this, name, category);
            return true;
        }

        /// <summary>
        /// Writes one text file per view into the folder: name.dwg for a single view, otherwise
        /// name-viewname.dwg. Each names its view and the ids of the elements visible in it.
        /// </summary>
        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options)
        {
            foreach (var view in views.Select(GetElement).Cast<View>())
            {
                var fileName = views.Count == 1 ? name : name + "-" + view.Name;
                var ids = new FilteredElementCollector(this, view.Id).ToElementIds();
                File.WriteAllText(Path.Combine(folder, fileName + ".dwg"),
                    "View: " + view.Name + Environment.NewLine + "Elements: " + string.Join(" ", ids) + Environment.NewLine);
            }
            return true;
        }
    }

    /// <summary>
    /// Document.Create: makes instances in the document.
    /// </summary>
    public class DocumentCreation
    {
        private readonly Document document;

        internal DocumentCreation(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Places an instance of the symbol at the location, hosted by the element that owns the
        /// face. The reference direction gives the instance its orientation, so it must not be
        /// zero.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            if (!symbol.IsActive)
                throw new InvalidOperationException("The family symbol is not active.");
            if (referenceDirection.IsZeroLength())
                throw new ArgumentException("The reference direction is zero.", nameof(referenceDirection));
            return new FamilyInstance(document, symbol, location, document.GetElement(reference));
        }
    }

    /// <summary>
    /// Latitude and longitude in radians.
    /// </summary>
    public class SiteLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class DWGExportOptions
    {
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal readonly List<DB.Document> OpenDocuments = new List<DB.Document>();

        /// <summary>
        /// A copy of the open documents, so that one may be closed while they are listed.
        /// </summary>
        public IEnumerable<DB.Document> Documents => OpenDocuments.ToList();
    }
}
