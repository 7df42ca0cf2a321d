/*
 * Checks that every top face of a roof has a slope strictly between MINSLOPE and MAXSLOPE, and
 * records the failing faces for each roof. ValidateRoofs resets the shared invalidRoofFaces list
 * and validates the roofs through ValidateRoof, which delegates to ValidateRoofHelper and appends
 * any failures. Only afterwards does it build an SGPlaceFamilyEventHandler from that list and
 * raise the external event. When the handler reports placed pins, a callback turns each pin into
 * an inline error that links back to the element through SelectElement.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using LanmeRex.Handlers;
using LanmeRex.Interfaces;
using LanmeRex.UI.ViewModels;
using static LanmeRex.QuaterexFlatRoofExternalApp;
using System.Collections.ObjectModel;
using System.Windows;

namespace LanmeRex.Helpers
{
    internal class RoofSlopeValidationHelper : MultipleErrorsHandler, IValidateRoof
    {
        private readonly RevitModelData revitModelData;

        /// <summary>
        /// Slopes are rise over run; a face passes only when its slope is above 0.0245 and below
        /// 0.0255, for example 0.025, which is 2.5 percent.
        /// </summary>
        internal const double MINSLOPE = 0.0245;
        internal const double MAXSLOPE = 0.0255;

        /// <summary>
        /// Filled by ValidateRoof and reset only at the start of ValidateRoofs, so single
        /// ValidateRoof calls made outside it accumulate here.
        /// </summary>
        private List<RoofFace> invalidRoofFaces = new List<RoofFace>();

        internal RoofSlopeValidationHelper(RevitModelData revitModelData)
        {
            this.revitModelData = revitModelData ?? throw new ArgumentNullException(nameof(revitModelData));
        }

        public ValidationStatus ValidateRoof(int roofId,
            object payload = null)
        {
            var roofFace = new RoofFace();
            var result = ValidateRoofHelper(roofId, ref roofFace);

            if (result == ValidationStatus.Invalid)
                invalidRoofFaces.Add(roofFace);

            return result;
        }

        public ValidationStatus ValidateRoof(RoofViewModel roofViewModel,
            object payload = null)
        {
            var roofFace = new RoofFace();
            var result = ValidateRoofHelper(roofViewModel.RoofId, ref roofFace);

            if (result == ValidationStatus.Invalid)
                invalidRoofFaces.Add(roofFace);

            return result;
        }

        public void ValidateRoofs(ObservableCollection<RoofViewModel> roofList,
            bool validateOnlyChecked = true, object payload = null)
        {
            // A fresh list keeps faces from an earlier run out of this run's placing handler.
            invalidRoofFaces = new List<RoofFace>();

            if (validateOnlyChecked)
            {
                foreach (var roofViewModel in roofList)
                {
                    // Unchecked roofs keep whatever RoofSlopeValid value they already had.
                    if (roofViewModel.Checked) roofViewModel.RoofSlopeValid = ValidateRoof(roofViewModel);
                }
            }
            else
            {
                foreach (var roofViewModel in roofList)
                {
                    roofViewModel.RoofSlopeValid = ValidateRoof(roofViewModel);
                }
            }

            // The handler is built after all roofs are validated, so it receives every failing
            // face of this run.
            var sgPlaceFamilyHandler = new SGPlaceFamilyEventHandler(invalidRoofFaces);

            // Assigned before the event is raised, so the shared external event handler runs this
            // placement action.
            QuaterexFlatRoofExternalApp.SGExternalEventHandler.ExecuteAction = sgPlaceFamilyHandler;
            // Runs after instances are placed; each placed pin becomes one inline error naming its
            // roof, and ShowErrors is called only when PinElementIds holds at least one entry.
            sgPlaceFamilyHandler.ExecuteActionAfterPlacingInstances += () =>
            {
                if (sgPlaceFamilyHandler.PinElementIds.Count > 0)
                {
                    foreach (var roofPin in sgPlaceFamilyHandler.PinElementIds)
                    {
                        var r = RevitModelReader.GetRoof(revitModelData, roofPin.RoofId);

                        if (roofPin.PinIds.Count > 0)
                        {
                            foreach (var elementId in roofPin.PinIds)
                            {
                                ErrorsInline.Add(InlineMessageHelper.CreatePinWireframePlacedError(SelectElement, elementId.IntegerValue, r.Name));
                            }
                        }
                    }

                    ShowErrors();
                }
            };

            ExternalEvent.Raise();
            RaiseExternalEventASAP.RaiseExternalEvent(revitModelData.UiApplication);
        }

        /// <summary>
        /// Reads the roof's top faces and tests each one; roofFace is filled only when at least one
        /// face fails, so for a valid roof it keeps RoofId 0 and null Faces.
        /// </summary>
        private ValidationStatus ValidateRoofHelper(int roofId, ref RoofFace roofFace)
        {
            var revitRoof = RevitModelReader.GetRoof(revitModelData, roofId);
            var faces = RevitModelReader.GetAllTopFacesFromRoof(revitModelData, revitRoof);

            var invalidFaces = new List<Face>();

            foreach (var face in faces)
            {
                // A face that is neither planar nor ruled keeps slope 0 and fails.
                double slope = 0.0;
                var planarFace = face as PlanarFace;

                if (planarFace == null)
                {
                    var ruledFace = face as RuledFace;

                    if (ruledFace != null)
                    {
                        var normal = ruledFace.ComputeNormal(new UV());
                        // The angle between the face normal and vertical equals the face's tilt,
                        // so its tangent is rise over run; a ruled face is sampled only at UV
                        // (0,0).
                        slope = Math.Tan(normal.AngleTo(XYZ.BasisZ));
                    }
                }
                else
                    slope = Math.Tan(planarFace.FaceNormal.AngleTo(XYZ.BasisZ));

                // Both bounds are excluded: a slope of exactly 0.0245 or 0.0255 fails, as does a
                // flat face with slope 0.
                if (slope <= MINSLOPE || slope >= MAXSLOPE)
                {
                    invalidFaces.Add(face);
                }
            }

            if (invalidFaces.Count > 0)
            {
                roofFace.RoofId = roofId;
                roofFace.Faces = invalidFaces;

                return ValidationStatus.Invalid;
            }

            return ValidationStatus.Valid;
        }

        private void SelectElement(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as System.Windows.Documents.Hyperlink;
            // The hyperlink's CommandParameter is converted to an integer element id, and that
            // element is then shown and selected.
            SelectionHelper.ShowAndSelectElement(revitModelData,Convert.ToInt32(hyperlink.CommandParameter));
        }
    }

    public class RoofFace
    {
        public int RoofId { get; set; }
        public List<Face> Faces { get; set; }
    }

    public class RoofPin
    {
        public int RoofId { get; set; }
        public List<ElementId> PinIds { get; set; }
    }
}
