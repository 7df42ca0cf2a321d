/*
 * Static read-only queries against the Revit document and UI selection held in RevitModelData.
 * Roofs from the active view or the current selection are mapped to RoofViewModel for dialogs, and
 * compound-structure layers and material thermal assets are read to size a roof's variable layer
 * against a minimum resistance. The class also gives site coordinates in degrees, roof top faces
 * and downward ray hits, drain marker instances, and project-information strings. Several queries
 * are scoped to the active view, so what they return depends on which view is open.
 */
using Autodesk.Revit.DB;
using LanmeRex.UI.ViewModels;
using RevitShared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanmeRex.Helpers
{
    internal class RevitModelReader
    {
        /// <summary>
        /// Radians per degree; dividing a radian value by it gives degrees, e.g. (π/2) / (π/180) =
        /// 90.
        /// </summary>
        private const double angleRatio = Math.PI / 180;

        #region-->Parameters

        /// <summary>
        /// Builds one view model per roof in the active view, then flags those whose id is also in
        /// the current selection; the validation handlers fill their dialogs from this list.
        /// </summary>
        internal static List<RoofViewModel> GetRoofsForUI(RevitModelData revitModelData)
        {
            var roofs = GetAllRoofInstances(revitModelData);

            var preselectedRoofsId = GetSelectedRoofsIds(revitModelData);

            // The ?. leaves LevelName null when the roof's LevelId resolves to no element, instead
            // of failing the whole list.
            var roofModels = roofs.Select(x => new RoofViewModel
            {
                RoofName = x.Name,
                RoofId = x.Id.IntegerValue,
                LevelName = revitModelData.RvtDocument.GetElement(x.LevelId)?.Name,
                TypeName = x.RoofType.Name,
            })
            .ToList();

            // Each selected roof id is looked up among the roofs collected from the active view. A
            // selected roof that collector leaves out, such as an in-place roof, is not flagged.
            preselectedRoofsId.ForEach(x =>
            {
                var roofModel = roofModels.Find(r => r.RoofId == x);
                if (roofModel != null)
                    roofModel.RoofPreselectedInRevit = true;
            });

            return roofModels;
        }

        /// <summary>
        /// Same mapping as GetRoofsForUI, but over the current selection only, whatever the active
        /// view; with nothing selected it returns an empty list without building a collector.
        /// </summary>
        internal static List<RoofViewModel> GetSelectedRoofsForUI(RevitModelData revitModelData)
        {
            if (revitModelData.UiDocument.Selection.GetElementIds().Count > 0)
            {
                // The category filter alone would let through roof-category elements that are not
                // RoofBase; OfClass removes them so the Cast cannot fail.
                var roofs = new FilteredElementCollector(revitModelData.RvtDocument, revitModelData.UiDocument.Selection.GetElementIds())
                    .WhereElementIsNotElementType()
                    .OfCategory(BuiltInCategory.OST_Roofs)
                    .OfClass(typeof(RoofBase))
                    .Cast<RoofBase>()
                    .ToList();
                return roofs.Select(x => new RoofViewModel
                {
                    RoofName = x.Name,
                    RoofId = x.Id.IntegerValue,
                    LevelName = revitModelData.RvtDocument.GetElement(x.LevelId).Name,
                    TypeName = x.RoofType.Name,
                })
                .ToList();
            }
            return new List<RoofViewModel>();
        }

        /// <summary>
        /// Filters the selection by roof category only, with no RoofBase class filter, so ids of
        /// roof-category elements of other classes come back too; GetRoofsForUI simply finds no
        /// view model for them.
        /// </summary>
        internal static List<int> GetSelectedRoofsIds(RevitModelData revitModelData)
        {
            if (revitModelData.UiDocument.Selection.GetElementIds().Count > 0)
            {
                var roofsId = new FilteredElementCollector(revitModelData.RvtDocument,
                revitModelData.UiDocument.Selection.GetElementIds())
                    .WhereElementIsNotElementType()
                    .OfCategory(BuiltInCategory.OST_Roofs)
                    .ToElementIds()
                    .ToList();
                return roofsId.Select(x => x.IntegerValue).ToList();
            }
            return new List<int>();
        }

        /// <summary>
        /// The collector is limited to elements visible in the active view, and OfClass keeps only
        /// RoofBase elements.
        /// </summary>
        internal static List<RoofBase> GetAllRoofInstances(RevitModelData revitModelData)
        {
            var allroofs = new FilteredElementCollector(revitModelData.RvtDocument, revitModelData.RvtDocument.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_Roofs)
                .OfClass(typeof(RoofBase))
                .Cast<RoofBase>()
                .ToList();
            return allroofs;
        }

        /// <summary>
        /// Same query as GetAllRoofInstances, but returns ElementIds instead of the elements
        /// themselves.
        /// </summary>
        internal static List<ElementId> GetAllRoofInstancesId(RevitModelData revitModelData)
        {
            var allroofs = new FilteredElementCollector(revitModelData.RvtDocument, revitModelData.RvtDocument.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_Roofs)
                .OfClass(typeof(RoofBase))
                .ToElementIds()
                .ToList();
            return allroofs;
        }

        /// <summary>
        /// Returns null when the id matches no element, or when it matches an element that is not a
        /// RoofBase, because of the as cast.
        /// </summary>
        internal static RoofBase GetRoof(RevitModelData revitModelData, int roofId)
        {
            return revitModelData.RvtDocument.GetElement(new ElementId(roofId)) as RoofBase;
        }

        /// <summary>
        /// Returns -1 when the roof type's compound structure has no variable layer;
        /// GetMinimalVariableLayerHeight tests for that value.
        /// </summary>
        internal static int GetVariableLayerIndex(RoofBase roofBase)
        {
            return roofBase.RoofType.GetCompoundStructure().VariableLayerIndex;
        }

        /// <summary>
        /// Reads the width of the layer at the variable-layer index and converts it with the
        /// Millimeters unit; the roof type needs a variable layer, since the index is used as
        /// returned.
        /// </summary>
        internal static double GetVariableLayerThickness(RoofBase roofBase)
        {
            int varLayerIdx = GetVariableLayerIndex(roofBase);
            var thick = roofBase.RoofType.GetCompoundStructure().GetLayers().ElementAt(varLayerIdx).Width;
            return Units.ConvertFromAPI(QuaterexUnits.Millimeters, thick);
        }

        internal static IList<CompoundStructureLayer> GetRoofLayers(RoofBase roofBase)
        {
            return roofBase.RoofType.GetCompoundStructure().GetLayers();
        }

        internal static double GetRoofThermalResistance(RoofBase roofBase)
        {
            return roofBase.RoofType.ThermalProperties.ThermalResistance;
        }

        /// <summary>
        /// Goes from the layer's material to its thermal asset and returns that asset's
        /// ThermalConductivity as stored. -1.0 signals that there is no material or no thermal
        /// asset, and callers compare against that exact value.
        /// </summary>
        internal static double GetLambdaOfLayer(RevitModelData revitModelData, CompoundStructureLayer layer)
        {
            var materialId = layer.MaterialId;
            var material = revitModelData.RvtDocument.GetElement(materialId) as Material;
            if (material != null)
            {
                var thermassetid = material.ThermalAssetId;
                if (thermassetid == ElementId.InvalidElementId)
                    return -1.0;

                // Scans every PropertySetElement in the document for the one whose id equals the
                // material's ThermalAssetId.
                var asset = new FilteredElementCollector(revitModelData.RvtDocument)
                                    .OfClass(typeof(PropertySetElement))
                                    .Cast<PropertySetElement>()
                                    .Where(el => el.Id == thermassetid)
                                    .First();

                ThermalAsset thermalasset = asset.GetThermalAsset();
                return thermalasset.ThermalConductivity;
            }
            else
                return -1.0;
        }

        /// <summary>
        /// Gives the variable-layer thickness needed to reach rMin, after subtracting the
        /// resistance of every other layer of known conductivity. Returns NegativeInfinity when the
        /// type has no variable layer or that layer's conductivity is unknown.
        /// </summary>
        internal static double GetMinimalVariableLayerHeight(RevitModelData revitModelData, RoofBase roof, double rMin)
        {
            double result = 0d;

            CompoundStructureLayer varLayer = null;
            // Without a variable layer there is nothing to size, and the else branch returns
            // NegativeInfinity.
            if (GetVariableLayerIndex(roof) != -1)
            {
                bool onlyEPSused = false;
                varLayer = roof.RoofType.GetCompoundStructure().GetLayers().ElementAt(GetVariableLayerIndex(roof));
                double sumR = 0d;

                foreach (var layer in roof.RoofType.GetCompoundStructure().GetLayers())
                {
                    // Membrane layers are skipped before any conductivity lookup, so they never
                    // add to sumR.
                    if (layer.Function == MaterialFunctionAssignment.Membrane) continue;
                    // The variable layer is left out of sumR because its thickness is the value
                    // being solved for.
                    if (layer.LayerId != varLayer.LayerId)
                    {
                        var lambdaInternalLayer = GetLambdaOfLayer(revitModelData, layer);
                        // A layer of unknown conductivity adds nothing to the resistance sum.
                        if (lambdaInternalLayer == -1.0)
                        {
                            continue;
                        }
                        // Each layer adds R = thickness / conductivity, both converted with the
                        // Meters unit; e.g. a 0.2 thick layer with conductivity 2.0 adds 0.1 to
                        // sumR.
                        sumR += (Units.ConvertFromAPI(QuaterexUnits.Meters, layer.Width)) / (Units.ConvertFromAPI(QuaterexUnits.Meters, lambdaInternalLayer));
                    }
                }

                var lambda = GetLambdaOfLayer(revitModelData, varLayer);

                // If the other layers already meet or exceed rMin, remainingR is zero or negative,
                // and so is the thickness computed below; no clamping is applied.
                var remainingR = rMin - sumR;

                // Otherwise thickness = remainingR × conductivity converted with the Millimeters
                // unit; e.g. rMin 5.0 minus sumR 1.0 leaves 4.0, and a converted conductivity of
                // 35 gives 140.
                if (lambda == -1.0)
                    result = double.NegativeInfinity;
                else if (onlyEPSused)
                    result = double.NegativeInfinity;
                else
                    result = remainingR * Units.ConvertFromAPI(QuaterexUnits.Millimeters, lambda);
            }
            else
                result = double.NegativeInfinity;

            return result;
        }

        /// <summary>
        /// Runs an equals rule on the element id parameter, together with the roof category filter,
        /// over the active view's elements; the result is true only if the roof with that id is
        /// among them.
        /// </summary>
        internal static bool RoofIsVisibleInActiveView(RevitModelData revitModelData, int roofId)
        {
            var roofIdVal = new ElementId(roofId);
            var rule = ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), roofIdVal);
            var parFilter = new ElementParameterFilter(rule);
            var collector = new FilteredElementCollector(revitModelData.RvtDocument, revitModelData.RvtDocument.ActiveView.Id)
            .WhereElementIsNotElementType()
            .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Roofs))
            .WherePasses(parFilter);

            return collector.Any();
        }

        /// <summary>
        /// SiteLocation stores latitude in radians; dividing by angleRatio gives degrees, e.g. 0.9
        /// rad becomes about 51.57°.
        /// </summary>
        internal static double GetProjectLatitude(RevitModelData revitModelData)
        {
            SiteLocation siteLocation = revitModelData.RvtDocument.SiteLocation;
            return siteLocation.Latitude / angleRatio;
        }

        /// <summary>
        /// Same radian-to-degree conversion as GetProjectLatitude.
        /// </summary>
        internal static double GetProjectLongitude(RevitModelData revitModelData)
        {
            SiteLocation siteLocation = revitModelData.RvtDocument.SiteLocation;
            return siteLocation.Longitude / angleRatio;
        }

        /// <summary>
        /// Each top-face reference from HostObjectUtils is resolved to its geometry object; a
        /// reference that resolves to something other than a Face becomes a null entry, since as is
        /// used and nothing is filtered out.
        /// </summary>
        internal static List<Face> GetAllTopFacesFromRoof(RevitModelData revitModelData, RoofBase roofBase)
        {
            return HostObjectUtils
               .GetTopFaces(roofBase)
               .Select(x => revitModelData.RvtDocument.GetElement(x).GetGeometryObjectFromReference(x))
               .Select(x => x as Face)
               .ToList();
        }

        /// <summary>
        /// Drain markers are matched by exact element name within the active view. The same name
        /// is read in IsDrainageFamilyPlacedInModel.
        /// </summary>
        internal static List<Element> GetAllDrainageFamilyInstances(RevitModelData revitModelData)
        {
            // No class filter is applied here, so any generic-model instance in the active view
            // with that name counts as a drain marker.
            var response = new FilteredElementCollector(revitModelData.RvtDocument, revitModelData.RvtDocument.ActiveView.Id)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .WhereElementIsNotElementType()
                .Where(x => x.Name == QuaterexConstants.DrainagePointFamilyName)
                .ToList();
            return response;
        }

        /// <summary>
        /// Groups active-view roofs into level id → (roof id → RoofInfo), building each RoofInfo
        /// right away from the roof and the model data.
        /// </summary>
        internal static Dictionary<ElementId, Dictionary<ElementId, RoofInfo>> GetRoofsGroupedByLevelId(RevitModelData revitModelData)
        {
            var roofs = GetAllRoofInstances(revitModelData);
            var levelAndRoofDict = new Dictionary<ElementId, Dictionary<ElementId, RoofInfo>>();
            foreach (var roof in roofs)
            {
                if (!levelAndRoofDict.ContainsKey(roof.LevelId))
                    levelAndRoofDict.Add(roof.LevelId, new Dictionary<ElementId, RoofInfo>());
                // The inner Add would throw on a repeated key, but each roof comes from the
                // collector once, so every roof id is added only once.
                levelAndRoofDict[roof.LevelId].Add(roof.Id, new RoofInfo(roof, revitModelData));
            }
            return levelAndRoofDict;
        }

        /// <summary>
        /// Looks only in the active view, not in the whole model, and Any stops at the first
        /// matching instance.
        /// </summary>
        internal static bool IsDrainageFamilyPlacedInModel(RevitModelData revitModelData)
        {
            var drainageFamilyInstances = new FilteredElementCollector(revitModelData.RvtDocument, revitModelData.RvtDocument.ActiveView.Id)
                    .OfCategory(BuiltInCategory.OST_GenericModel)
                    .WhereElementIsNotElementType()
                    .Where(x => x.Name == QuaterexConstants.DrainagePointFamilyName);
            return drainageFamilyInstances.Any();
        }

        /// <summary>
        /// Casts a ray straight down from one internal unit above center, against this roof's faces
        /// only; the active view has to be a 3D view for the intersector. Every face hit on the way
        /// is returned.
        /// </summary>
        internal static List<Face> GetAllTopFacesIntersectingWithPoint(RevitModelData revitModelData, RoofBase roof, XYZ center)
        {
            ReferenceIntersector referenceIntersector = new ReferenceIntersector(roof.Id, FindReferenceTarget.Face, revitModelData.RvtDocument.ActiveView as View3D);
            return referenceIntersector
                .Find(center.Add(new XYZ(0, 0, 1)), new XYZ(0, 0, -1))
                .Select(x => roof.GetGeometryObjectFromReference(x.GetReference()) as Face)
                .ToList();
        }

        /// <summary>
        /// This getter and the ones below return ProjectInformation values unchanged.
        /// </summary>
        internal static string GetAuthor(RevitModelData revitModelData)
        {
            return revitModelData.RvtDocument.ProjectInformation.Author;
        }

        internal static string GetBuildingName(RevitModelData revitModelData)
        {
            return revitModelData.RvtDocument.ProjectInformation.BuildingName;
        }

        internal static string GetIssueDate(RevitModelData revitModelData)
        {
            return revitModelData.RvtDocument.ProjectInformation.IssueDate;
        }

        internal static string GetClientName(RevitModelData revitModelData)
        {
            return revitModelData.RvtDocument.ProjectInformation.ClientName;
        }

        internal static string GetProjectName(RevitModelData revitModelData)
        {
            return revitModelData.RvtDocument.ProjectInformation.Name;
        }

        /// <summary>
        /// BuildingDescription is looked up by parameter name; when the project has no such
        /// parameter the result is an empty string rather than null.
        /// </summary>
        internal static string GetBuildingDescription(RevitModelData revitModelData)
        {
            var buildingDescParam = revitModelData.RvtDocument.ProjectInformation.LookupParameter("BuildingDescription");
            return buildingDescParam != null ? buildingDescParam.AsString() : string.Empty;
        }
        #endregion
    }
}
