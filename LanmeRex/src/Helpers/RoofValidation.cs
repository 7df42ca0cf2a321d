/*
 * Supplies roof validators by kind and implements the drainage check among them.
 * RoofValidationFactory builds one validator each for slope, U-value and drainage over a shared
 * RevitModelData and hands them out by Validation key. The drainage validator walks the roofs, and
 * for each drain instance hosted on a roof finds the top faces around the roof vertex nearest the
 * drain, treats them as that drain's region, rejects overlapping regions and compares the region's
 * area in square meters with PMin and PMax. Failures are collected as inline messages whose links
 * call SelectElement to show the element.
 */
using LanmeRex.Handlers;
using LanmeRex.Interfaces;
using LanmeRex.UI.UserControls;
using LanmeRex.UI.ViewModels;
using Autodesk.Revit.DB;
using RevitShared.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace LanmeRex.Helpers
{
    internal class RoofValidationFactory : IValidationFactory
    {
        private readonly RevitModelData revitModelData;
        private Dictionary<Validation, IValidateRoof> Validators { get; set; }

        public RevitModelData RevitModelData { get { return revitModelData; } }
        public RoofValidationFactory(RevitModelData revitModelData)
        {
            this.revitModelData = revitModelData;
            Validators = new Dictionary<Validation, IValidateRoof>
            {
                { Validation.Slope, new RoofSlopeValidationHelper(revitModelData) },
                { Validation.Uvalue, new UValueValidationHelper(revitModelData) },
                { Validation.Drainage, new DrainageCheckValidationHelper(revitModelData) }
            };
        }


        /// <summary>
        /// Keys not registered in the constructor raise a plain Exception rather than returning
        /// null.
        /// </summary>
        public IValidateRoof GetValidator(Validation validation)
        {
            if (Validators.ContainsKey(validation))
                return Validators[validation];
            else
                throw new Exception("There is no supported validator! Please add it!");
        }

        /// <summary>
        /// Returns the live dictionary, so callers' changes affect later GetValidator calls.
        /// </summary>
        public Dictionary<Validation, IValidateRoof> GetValidators()
        {
            return Validators;
        }
    }





    /// <summary>
    /// Drainage point in Pmin and Pmax validation
    /// </summary>
    internal class DrainageCheckValidationHelper : MultipleErrorsHandler, IValidateRoof
    {
        #region Fields
        private readonly RevitModelData revitModelData;
        /// <summary>
        /// Used only as the family name shown in error messages; the family lookup itself goes
        /// through RevitModelReader.
        /// </summary>
        private string QuaterexDorraVelDrainPositionFullName = @"Quaterex_DorraVel_Drain-Position";
        #endregion
        #region Ctor

        public DrainageCheckValidationHelper(RevitModelData revitModelData)
        {
            this.revitModelData = revitModelData ?? throw new ArgumentNullException(nameof(revitModelData));
        }
        #endregion

        #region Methods

        public ValidationStatus ValidateRoof(int roofId, object payload = null)
        {
            // payload must be a DrainageAreaData or null; any other type makes the cast throw.
            DrainageAreaData drainageAreaData = (DrainageAreaData)payload;
            return ValidateRoofHelper(roofId, drainageAreaData);
        }

        public ValidationStatus ValidateRoof(RoofViewModel roofViewModel, object payload = null)
        {
            return ValidateRoof(roofViewModel.RoofId, payload);
        }

        public void ValidateRoofs(ObservableCollection<RoofViewModel> roofList, bool validateOnlyChecked = true, object payload = null)
        {
            // Unchecked roofs keep their previous DrainAreaValid value when only checked ones are
            // validated.
            if (validateOnlyChecked)
            {
                foreach (RoofViewModel roof in roofList)
                {
                    if (roof.Checked)
                        roof.DrainAreaValid = ValidateRoof(roof, payload);
                }
            }
            else
            {
                foreach (RoofViewModel roof in roofList)
                {
                    roof.DrainAreaValid = ValidateRoof(roof, payload);
                }
            }
            // Runs once after the loop, when the messages from every roof of this pass are in
            // ErrorsInline.
            ShowErrors();
        }

        /// <summary>
        /// Is roof valid based on drainage area check validation
        /// </summary>
        /// <param name="roofId">Roof ID</param>
        /// <param name="drainageAreaData">User checkbox values for (PMin,PMax) full flow/percent flow</param>
        /// <returns></returns>
        private ValidationStatus ValidateRoofHelper(int roofId, DrainageAreaData drainageAreaData)
        {
            // This model-wide check repeats for each roof, so with the family absent each roof
            // adds the same message and gets None rather than Invalid.
            if (!RevitModelReader.IsDrainageFamilyPlacedInModel(revitModelData))
            {
                ErrorsInline.Add(InlineMessageHelper.CreateDrainageFamilyNotLoadedError(QuaterexDorraVelDrainPositionFullName));
                return ValidationStatus.None;
            }

            var roofBase = RevitModelReader.GetRoof(revitModelData, roofId);
            List<FamilyInstance> allDrainFamilyInstances = RevitModelReader.GetAllDrainageFamilyInstances(revitModelData).Cast<FamilyInstance>().ToList();
            Dictionary<ElementId, List<Face>> drainagesAndFaces = new Dictionary<ElementId, List<Face>>();

            var roofInfo = new RoofInfo(roofBase, revitModelData);
            if (!roofInfo.IsValid)
            {
                ErrorsInline.Add(InlineMessageHelper.CreateDrainageWireframeMissingError(SelectElement, roofInfo.Roof.Id.IntegerValue, roofInfo.Roof.Name));
                return ValidationStatus.Invalid;
            }

            // Only drain instances hosted by this roof count.
            var drainFamilyInstancesOnSelectedRoof = allDrainFamilyInstances.Where(x => x.Host.Id == roofBase.Id).ToList();

            if (drainFamilyInstancesOnSelectedRoof == null || drainFamilyInstancesOnSelectedRoof.Count == 0)
            {
                ErrorsInline.Add(InlineMessageHelper.CreateDrainageFamilyMissingError(SelectElement, roofInfo.Roof.Id.IntegerValue, roofInfo.Roof.Name, QuaterexDorraVelDrainPositionFullName));
                return ValidationStatus.Invalid;
            }

            //Foreach drainage point on Roof
            foreach (var drainFamilyInstance in drainFamilyInstancesOnSelectedRoof)
            {
                var point = (drainFamilyInstance.Location as LocationPoint).Point;
                // Item1 of the result is the vertex used as the region's anchor, not the drain's
                // own location.
                var closestPoint = roofInfo.GetClosestVertexToPoint(point).Item1;

                var allFacesClosestToDrainPoint = RevitModelReader.GetAllTopFacesIntersectingWithPoint(revitModelData, roofInfo.Roof, closestPoint);

                // Restricts the found faces to this roof's top faces; an empty result means the
                // drain has no region and the roof fails.
                var facesList = roofInfo.RoofTopFaces.Intersect(allFacesClosestToDrainPoint).ToList();

                if (facesList.Count == 0)
                {
                    ErrorsInline.Add(InlineMessageHelper.CreateDrainageIntersectError(SelectElement, roofInfo.Roof.Id.IntegerValue, roofInfo.Roof.Name));
                    return ValidationStatus.Invalid;
                }

                // The region is stored before the overlap check, so the check compares it against
                // the regions of drains already processed on this roof.
                drainagesAndFaces.Add(drainFamilyInstance.Id, facesList);

                //check roof design
                if (!CheckRoofDesign(drainagesAndFaces))
                {
                    ErrorsInline.Add(InlineMessageHelper.CreateDrainageMultipleDrainPointsError(SelectElement, roofInfo.Roof.Id.IntegerValue, roofInfo.Roof.Name));
                    return ValidationStatus.Invalid;
                }

                // Worked example: with PMin 10 and PMax 50, an area of 5 reports too small, 60
                // reports too big, and 10 or 50 pass since both bounds are inclusive.
                double area = GetTotalFaceAreaInSquareMeters(facesList);
                if (drainageAreaData.PMin > area || area > drainageAreaData.PMax)
                {
                    if (drainageAreaData.PMin > area)
                    {
                        ErrorsInline.Add(InlineMessageHelper.CreateDrainageAreaTooSmallError(SelectElement, roofInfo.Roof.Id.IntegerValue, drainFamilyInstance.Id.IntegerValue, roofInfo.Roof.Name));
                    }
                    else
                    {
                        ErrorsInline.Add(InlineMessageHelper.CreateDrainageAreaTooBigError(SelectElement, roofInfo.Roof.Id.IntegerValue, drainFamilyInstance.Id.IntegerValue, roofInfo.Roof.Name));
                    }
                    // The first failing drain ends the roof's check, so later drains on the same
                    // roof are not reported.
                    return ValidationStatus.Invalid;
                }
            }

            return ValidationStatus.Valid;
        }

        /// <summary>
        /// Total area of geometry faces in square meters
        /// </summary>
        /// <param name="facesList"></param>
        /// <returns></returns>
        private double GetTotalFaceAreaInSquareMeters(List<Face> facesList)
        {
            // Face.Area is in Revit's internal square feet and is converted once after summing.
            return Units.ConvertFromInternalUnits(facesList.Sum(x => x.Area), RevitShared.Helpers.QuaterexUnits.SquareMeters);
        }

        /// <summary>
        /// Current drainage region should not have any intersections with other regions
        /// </summary>
        /// <param name="drainagesAndFaces"></param>
        /// <returns></returns>
        private bool CheckRoofDesign(Dictionary<ElementId, List<Face>> drainagesAndFaces)
        {
            if (drainagesAndFaces.Count == 1)
                return true;
            for (int i = 0; i < drainagesAndFaces.Count; i++)
            {
                // The inner loop stops when j reaches i, so each unordered pair is compared once;
                // with three regions the pairs are (1,0), (2,0) and (2,1), and i = 0 compares
                // nothing.
                for (int j = 0; i != j && j < drainagesAndFaces.Count; j++)
                {
                    // Any face present in both lists, by LINQ's default equality, counts as an
                    // overlap.
                    if (drainagesAndFaces.ElementAt(i).Value.Intersect(drainagesAndFaces.ElementAt(j).Value).Count() != 0)
                        return false;
                }
            }
            return true;
        }

        private void SelectElement(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            // CommandParameter holds the boxed id set by InlineMessageHelper.CreateHyperlink, here
            // a roof or drain id.
            SelectionHelper.ShowAndSelectElement(revitModelData, Convert.ToInt32(hyperlink.CommandParameter));
        }
        #endregion
    }

}
