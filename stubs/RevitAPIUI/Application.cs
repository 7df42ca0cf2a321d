// Stand-in for Revit's API (RevitAPIUI.dll): Revit is a CAD host and is not rebuilt here. It
// holds only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded,
        Failed
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    /// <summary>
    /// The running session: its open documents, one of them active. The last one made is the one
    /// that external events run in.
    /// </summary>
    public class UIApplication
    {
        internal static UIApplication Running;
        private readonly Dictionary<Document, UIDocument> uiDocuments = new Dictionary<Document, UIDocument>();

        public UIApplication(Document activeDocument)
        {
            Open(activeDocument);
            Running = this;
        }

        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
        public UIDocument ActiveUIDocument { get; private set; }
        public IntPtr MainWindowHandle => IntPtr.Zero;

        public event EventHandler<IdlingEventArgs> Idling;

        private UIDocument Open(Document document)
        {
            if (!Application.OpenDocuments.Contains(document))
            {
                Application.OpenDocuments.Add(document);
                document.Application = Application;
                uiDocuments[document] = new UIDocument(document);
            }
            return ActiveUIDocument = uiDocuments[document];
        }

        /// <summary>
        /// Activates the open document with that path, or opens the file as a new document: each
        /// non-empty line of its text names a roof type, and one flat roof of that type stands in
        /// the new document's 3D view.
        /// </summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var document = Application.OpenDocuments.FirstOrDefault(d => d.PathName == fileName);
            if (document == null && !File.Exists(fileName))
                throw new FileNotFoundException("The model file does not exist.", fileName);
            if (document == null)
            {
                document = new Document(fileName);
                foreach (var name in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    var layers = new List<CompoundStructureLayer> { new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) };
                    var type = new RoofType(document, name, new CompoundStructure(layers), 5.0);
                    var face = new PlanarFace(new[] { new XYZ(0, 0, 10), new XYZ(10, 0, 10), new XYZ(10, 10, 10), new XYZ(0, 10, 10) });
                    new RoofBase(document, type, ElementId.InvalidElementId, new List<Face> { face });
                }
            }
            return Open(document);
        }
    }

    public class UIDocument
    {
        internal UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();

        public View ActiveView
        {
            get => Document.ActiveView;
            set => Document.ActiveView = value;
        }

        /// <summary>
        /// There is no screen to bring the elements into; only their ids are checked.
        /// </summary>
        public void ShowElements(ICollection<ElementId> elementIds)
        {
            if (elementIds.Any(id => Document.GetElement(id) == null))
                throw new ArgumentException("An element to show is not in the document.");
        }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    /// <summary>
    /// Raise runs the handler at once, in the running application.
    /// </summary>
    public class ExternalEvent : IDisposable
    {
        private IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            return new ExternalEvent(handler);
        }

        public void Raise()
        {
            if (handler == null)
                throw new ObjectDisposedException(nameof(ExternalEvent));
            handler.Execute(UIApplication.Running);
        }

        public void Dispose()
        {
            handler = null;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> elementIds = new List<ElementId>();

        public ICollection<ElementId> GetElementIds()
        {
            return elementIds.ToList();
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            this.elementIds = elementIds.ToList();
        }
    }
}
