/*
 * Checks whether each roof's insulation reaches a target U value from a UValueData payload, and
 * finds the minimal thickness of the roof's variable layer needed for it. ValidateRoofs resets the
 * shared height list and error text, validates every roof or only the checked ones, then stores
 * the list on the payload and shows collected errors in one notice. For each roof, ValidateUValue
 * measures the height range of its larger planar top faces; a sloped roof gets its required
 * resistance from an iterative search, a flat one uses 1 / UMin. The minimal height is then
 * standardized, labelled with a matching product name when there is one, and compared with the
 * roof.
 */
using LanmeRex.UI.UserControls;
using LanmeRex.UI.ViewModels;
using RevitShared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using System.Windows;
using Autodesk.Revit.DB.Architecture;
using System.Collections.ObjectModel;

namespace LanmeRex.Helpers
{
    class UValueValidationHelper : Interfaces.IValidateRoof
    {
        /// <summary>
        /// Divisor that turns a face's height difference in meters into that face's added
        /// resistance in the tapered sum below.
        /// </summary>
        private const double FIXED_LAMBDA = 0.039;
        private readonly RevitModelData revitModelData;
        /// <summary>
        /// minimalHeights and errorMessages are created in ValidateRoofs and filled by
        /// ValidateUValue, so they exist only once ValidateRoofs has started.
        /// </summary>
        private List<MinHeights> minimalHeights;
        private StringBuilder errorMessages;
        internal UValueValidationHelper(RevitModelData revitModelData)
        {
            this.revitModelData = revitModelData ?? throw new ArgumentNullException(nameof(revitModelData));
        }

        /// <summary>
        /// payload is read as UValueData; ValidateUValue takes UMin from it and writes DMin back
        /// into it.
        /// </summary>
        public ValidationStatus ValidateRoof(int roofId, object payload = null)
        {
            UValueData uData = payload as UValueData;
            return ValidateUValue(roofId, uData);
        }
        public ValidationStatus ValidateRoof(RoofViewModel roofViewModel, object payload = null)
        {
            UValueData uData = payload as UValueData;
            return ValidateUValue(roofViewModel.RoofId, uData);
        }
        public void ValidateRoofs(ObservableCollection<RoofViewModel> roofList, bool validateOnlyChecked = true, object payload = null)
        {
            minimalHeights = new List<MinHeights>();
            UValueData uData = payload as UValueData;
            errorMessages = new StringBuilder();
           
            if (validateOnlyChecked)
            {
                foreach (var roof in roofList)
                {
                    if (roof.Checked)
                        roof.UValueValid = ValidateRoof(roof, uData);
                }
            }
            else
            {
                foreach (var roof in roofList)
                {
                    roof.UValueValid = ValidateRoof(roof, uData);
                }
            }

            // The list replaces the payload's MinHeights; roofs skipped as unchecked have no entry
            // in it.
            uData.MinHeights = minimalHeights;
            if (errorMessages.Length > 0)
                MessageHelper.ShowInformation(errorMessages.ToString());
        }

        private ValidationStatus ValidateUValue(int roofID, UValueData valueData)
        {
            string found = "";
            double reqR = 1 / valueData.UMin;
            ValidationStatus status = ValidationStatus.Invalid;
            RoofBase roofBase = RevitModelReader.GetRoof(revitModelData, roofID);

            RoofInfo roofInfo = new RoofInfo(roofBase, revitModelData);
            // Only planar top faces count, and faces of 7 m² or less are dropped below, adding
            // neither to the wedge test nor to the total area.
            List<Face> planarFaces = RevitModelReader.GetAllTopFacesFromRoof(revitModelData, roofBase).FindAll(x => x is PlanarFace);

            List<Tuple<double, double>> listHeights = new List<Tuple<double, double>>();
            List<Tuple<Face, double>> minAndMaxHeightAndAreas = new List<Tuple<Face, double>>();
            double sumOfAreasM = 0;

            foreach (Face face in planarFaces)
            {
                // These start far outside any model elevation for each face, so the face's first
                // tessellated point replaces them.
                XYZ minPoint = new XYZ(0, 0, 100000000000);
                XYZ maxPoint = new XYZ(0, 0, -100000000000);
                var edgeLoops = face.EdgeLoops;
                foreach (EdgeArray edgeArray in edgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        // Tessellating each edge samples points along curved edges too, so the
                        // lowest and highest Z are found over the whole boundary.
                        IList<XYZ> xyzs = edge.Tessellate();
                        foreach (var xyz in xyzs)
                        {
                            if (xyz.Z < minPoint.Z)
                                minPoint = xyz;
                            if (xyz.Z > maxPoint.Z)
                                maxPoint = xyz;
                        }
                    }
                }
                var minHeight = Units.ConvertFromAPI(QuaterexUnits.Meters, minPoint.Z);
                var maxHeight = Units.ConvertFromAPI(QuaterexUnits.Meters, maxPoint.Z);
                if (Units.ConvertFromAPI(QuaterexUnits.SquareMeters, face.Area) > 7)
                {
                    // Item2 is the face's height difference in meters; a level face gives 0.
                    minAndMaxHeightAndAreas.Add(new Tuple<Face, double>(face, maxHeight - minHeight));
                    sumOfAreasM += Units.ConvertFromAPI(QuaterexUnits.SquareMeters, face.Area);
                }

            }
            double minimalVariableLayerHeight = 0;
            double requiredU = 0.0001;

            // With a sloped face, requiredU is searched for: each pass sums ln(1 + R / requiredU)
            // / R times area over sloped faces, with R = height / FIXED_LAMBDA, and divides by the
            // area of all kept faces, flat ones included. Example: a face rising 0.039 m has R =
            // 1, and the starting requiredU of 0.0001 gives ln(10001) ≈ 9.21 per m².
            if (CheckIfRoofHasWedges(minAndMaxHeightAndAreas))
            {
                double resistanceAboveUMin = 0;
                double totalRtwd = 0, totKoef = 0, koef = 0;

                while (Math.Round(koef, 4) != Math.Round(valueData.UMin, 4))
                {
                    totalRtwd = 0; totKoef = 0;
                    koef = 0;
                    if (requiredU < 0)
                    {
                        MessageBox.Show("Resistance is less then 0.", "Error");
                    }
                    foreach (var faceWithAreaAndHeight in minAndMaxHeightAndAreas)
                    {
                        // A level face has R = 0 and would divide by zero, so it is skipped and
                        // adds nothing to the sum.
                        if (faceWithAreaAndHeight.Item2 == 0)
                        {
                            continue;
                        }
                        resistanceAboveUMin = faceWithAreaAndHeight.Item2 / FIXED_LAMBDA;
                        var rtwdArea = Math.Log(1 + (resistanceAboveUMin / requiredU)) * (1 / resistanceAboveUMin);
                        totalRtwd = rtwdArea * Units.ConvertFromAPI(QuaterexUnits.SquareMeters, faceWithAreaAndHeight.Item1.Area);
                        totKoef += totalRtwd;
                        koef = totKoef / sumOfAreasM;
                    }
                    // A larger requiredU lowers the average, so requiredU grows by a quarter while
                    // the average is too high and shrinks by a quarter while it is too low, until
                    // both agree to four decimals.
                    if (Math.Round(koef, 4) > Math.Round(valueData.UMin, 4))
                    {
                        requiredU = requiredU + (requiredU / 4);
                    }
                    else if (Math.Round(koef, 4) < Math.Round(valueData.UMin, 4))
                    {
                        requiredU = requiredU - (requiredU / 4);
                    }
                }
            }
            else
                requiredU = 1 / valueData.UMin;
            // For a roof with no sloped face, requiredU is 1 / UMin, so UMin 0.25 gives 4. The
            // reader turns this resistance into a minimal variable-layer height, which is rounded
            // and mapped to a standard thickness.
            minimalVariableLayerHeight = RevitModelReader.GetMinimalVariableLayerHeight(revitModelData, roofBase, requiredU);

            minimalVariableLayerHeight = UValidationPredefinedValues.GetStandardizedThickness(Math.Round(minimalVariableLayerHeight));


            string roundedThickness;

            // When the roof's present resistance already reaches requiredU at two decimals, the
            // status depends on the layer thickness; otherwise every outcome below is Invalid.
            if (Math.Round(RevitModelReader.GetRoofThermalResistance(roofBase), 2) >= Math.Round(requiredU, 2))
            {
                // NegativeInfinity marks a height that could not be computed: the roof is Invalid
                // with DMin "-", and a message naming it is queued for ValidateRoofs to show.
                if (minimalVariableLayerHeight == double.NegativeInfinity)
                {
                    status = ValidationStatus.Invalid;
                    valueData.DMin = "-";
                    minimalHeights.Add(new MinHeights() { ElementID = roofID, Dmin = "-" });
                    errorMessages.AppendLine("Calculation for listed roof(s) is not correct.\nPlease check:If roof has variable layer defined\nIf material is assigned to a layer\nIf material has thermal asset defined\nRoof name: " + roofInfo.Roof.Name + "\nRoof ID: " + roofInfo.Roof.Id + " \n");

                }
                else
                {
                    // A negative height is reported as 0 mm and counts as Valid.
                    if (minimalVariableLayerHeight < 0)
                    {
                        status = ValidationStatus.Valid;
                        valueData.DMin = 0 + " mm";
                        minimalHeights.Add(new MinHeights() { ElementID = roofID, Dmin =0 + " mm" });

                    }
                    else
                    {
                        // Looks for a predefined product whose thickness equals the height
                        // exactly; a match gives a label such as "Name 120 mm" with underscores
                        // turned to spaces, no match just "120 mm".
                        found = UValidationPredefinedValues.UvalueThermalDatas.Where(l => l.Thickness == minimalVariableLayerHeight).Select(l => l.ProductName).FirstOrDefault();
                        if (string.IsNullOrEmpty(found))
                            roundedThickness = Math.Round(minimalVariableLayerHeight) + " mm";
                        else
                            roundedThickness = found.Replace("_", " ") + " " + Math.Round(minimalVariableLayerHeight) + " mm";
                        valueData.DMin = roundedThickness;
                        minimalHeights.Add(new MinHeights() { ElementID = roofID, Dmin = roundedThickness });
                        var thickness = RevitModelReader.GetVariableLayerThickness(roofBase);
                        // Valid only when the standardized height fits within the roof's actual
                        // variable layer thickness.
                        status = minimalVariableLayerHeight <= thickness ? ValidationStatus.Valid : ValidationStatus.Invalid;
                    }
                }
            }
            else
            {
                // No MinHeights entry is added in this case, unlike the matching case above.
                if (minimalVariableLayerHeight == double.NegativeInfinity)
                {
                    status = ValidationStatus.Invalid;
                    valueData.DMin = "-";
                    errorMessages.AppendLine("Calculation for listed roof(s) is not correct.\nPlease check:\nIf roof has variable layer defined\nIf material is assigned to a layer\nIf material has thermal asset defined\nRoof name: " + roofInfo.Roof.Name + "\nRoof ID: " + roofInfo.Roof.Id + " \n");

                }
                else
                {

                    // A negative height is clamped to 0 before labelling; the MinHeights entry
                    // holds only the rounded number, without any product name.
                    if (minimalVariableLayerHeight < 0)
                    {
                        minimalVariableLayerHeight = 0;
                    }
           
                        found = UValidationPredefinedValues.UvalueThermalDatas.Where(l => l.Thickness == minimalVariableLayerHeight).Select(l => l.ProductName).FirstOrDefault();
                        if (string.IsNullOrEmpty(found))
                            roundedThickness = Math.Round(minimalVariableLayerHeight) + " mm";
                        else
                            roundedThickness = found.Replace("_", " ") + " " + Math.Round(minimalVariableLayerHeight) + " mm";
                        valueData.DMin = roundedThickness;
                        minimalHeights.Add(new MinHeights() { ElementID = roofID, Dmin = Math.Round(minimalVariableLayerHeight) + " mm" });
                        status = ValidationStatus.Invalid;
                    
                }
            }


            return status;
        }

        /// <summary>
        /// True as soon as one face has a positive height difference; an empty list gives false,
        /// which sends the roof down the 1 / UMin path.
        /// </summary>
        internal bool CheckIfRoofHasWedges(List<Tuple<Face, double>> facesAndHeights)
        {
            var hasWedge = false;
            foreach (var item in facesAndHeights)
            {
                if (item.Item2 > 0)
                {
                    hasWedge = true;
                    break;
                }
            }
            return hasWedge;
        }
    }
}
