using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanmeRex.Handlers
{
    /// <summary>
    /// Places pin families on RoofFace when Revit runs the external event. The placed pins are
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

        public List<RoofFace> RoofFace
        {
            get => roofFace;
            set
            {
                roofFace = value;
            }
        }

        private List<RoofPin> pinElementIds = new List<RoofPin>();

        private List<RoofFace> roofFace = new List<RoofFace>();

        /// <summary>
        /// This constructor leaves RoofFace as an empty list, so Execute places nothing unless
        /// RoofFace is assigned later.
        /// </summary>
        public SGPlaceFamilyEventHandler(RoofBase roof, List<Face> face)
        {
            Roof = roof;
            FaceList = face;
        }

        public SGPlaceFamilyEventHandler(List<RoofFace> roofFace)
        {
            this.roofFace = roofFace;
        }

        public RoofBase Roof { get; }

        public List<Face> FaceList { get; }

        public void Execute(UIApplication app)
        {
            // With no faces, nothing is placed and the callback is not invoked.
            if (RoofFace.Any())
            {
                PinElementIds = PlaceFamilyHelper.PlacePinFamilyOnFace(app.ActiveUIDocument.Document, roofFace);
                ExecuteActionAfterPlacingInstances?.Invoke();
            }
        }

        public string GetName() => "Roof Designer-SGPlaceFamilyEventHandler " + RevitClientInfo.RevitVersion;
    }
}
