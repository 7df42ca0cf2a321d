using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanmeRex.Handlers
{
    /// <summary>
    /// Places pin families on RoofFaces when Revit runs the external event. The placed pins are
    /// stored in PinElementIds before the callback runs.
    /// </summary>
    internal class SGPlaceFamilyEventHandler : IExternalEventHandler
    {
        public Action ExecuteActionAfterPlacingInstances { get; set; }

        public List<RoofPin> PinElementIds
        {
            get => pinElementIds;
            set
            {
                pinElementIds = value;
            }
        }

        public List<RoofFace> RoofFaces
        {
            get => roofFaces;
            set
            {
                roofFaces = value;
            }
        }

        private List<RoofPin> pinElementIds = new List<RoofPin>();

        private List<RoofFace> roofFaces = new List<RoofFace>();

        /// <summary>
        /// This constructor leaves RoofFaces as an empty list, so Execute places nothing unless
        /// RoofFaces is assigned later.
        /// </summary>
        public SGPlaceFamilyEventHandler(RoofBase roof, List<Face> faces)
        {
            Roof = roof;
            FaceList = faces;
        }

        public SGPlaceFamilyEventHandler(List<RoofFace> roofFaces)
        {
            this.roofFaces = roofFaces;
        }

        public RoofBase Roof { get; }

        public List<Face> FaceList { get; }

        public void Execute(UIApplication app)
        {
            // With no faces, nothing is placed and the callback is not invoked.
            if (RoofFaces.Any())
            {
                PinElementIds = PlaceFamilyHelper.PlacePinFamilyOnFace(app.ActiveUIDocument.Document, roofFaces);
                ExecuteActionAfterPlacingInstances?.Invoke();
            }
        }

        public string GetName() => "Roof Designer-SGPlaceFamilyEventHandler " + RevitClientInfo.RevitVersion;
    }
}
