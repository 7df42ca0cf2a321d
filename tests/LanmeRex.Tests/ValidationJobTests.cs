/*
 * Exercises the roof checks' model-side logic: placing pins on failing faces and reusing them on a
 * rerun, placing none when the pin family file is missing, finding a drain's host, nearest vertex
 * and surrounding faces, working out the insulation thickness needed for a target resistance and
 * rounding it to a catalogue size, and listing the active view's roofs with those selected in
 * Revit flagged. Each test builds its own small model with the Model helpers and local factories
 * and reads results back through element collectors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.Handlers;
using LanmeRex.Helpers;
using RevitShared.Helpers;
using Xunit;

namespace LanmeRex.Tests
{
    /// <summary>
    /// The parts of the slope, drainage, U-value and roof-list jobs that run without WPF.
    /// </summary>
    public class ValidationJobTests
    {
        [Fact]
        public void SlopeCheckPlacesOnePinPerFailingFaceAndReusesThemOnTheNextRun()
        {
            var document = new Document("/models/slope.rvt");
            var type = Model.RoofType(document);
            var first = Model.SlopedRoof(document, type, ElementId.InvalidElementId, 0, 20);
            // A level face, which fails the check, gets its pin like a sloped one.
            var second = Model.SlopedRoof(document, type, ElementId.InvalidElementId, 30, 20, slope: 0);
            var app = new UIApplication(document);
            var data = Model.Open(document);
            // Each roof is passed with all of its top faces.
            var failing = new List<RoofFace>
            {
                new RoofFace { RoofId = first.Id.IntegerValue, Faces = RevitModelReader.GetAllTopFacesFromRoof(data, first) },
                new RoofFace { RoofId = second.Id.IntegerValue, Faces = RevitModelReader.GetAllTopFacesFromRoof(data, second) }
            };
            var handler = new SGPlaceFamilyEventHandler(failing);
            var callbacks = 0;
            handler.ExecuteActionAfterPlacingInstances = () => callbacks++;

            // Two runs on the same model: the callback must fire each time, yet the second run
            // must add no pins.
            handler.Execute(app);
            // Kept from the first run so the ids can be compared with those after the second.
            var pins = handler.PinElementIds;
            handler.Execute(app);

            Assert.Equal(2, callbacks);
            Assert.Equal(new[] { first.Id.IntegerValue, second.Id.IntegerValue }, pins.Select(p => p.RoofId));
            // Each roof gets exactly one pin and the model holds only two instances in all, so the
            // second run placed none.
            Assert.All(pins, p => Assert.Single(p.PinIds));
            var placed = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            Assert.Equal(2, placed.Count);
            Assert.All(placed, pin => Assert.Equal("pin", pin.Name));
            // The same ids after the rerun show the existing pins were reused.
            Assert.Equal(pins.SelectMany(p => p.PinIds), handler.PinElementIds.SelectMany(p => p.PinIds));
        }

        [Fact]
        public void SlopeCheckPlacesNoPinWithoutThePinFamily()
        {
            var document = new Document("/models/nopin.rvt");
            var roof = Model.SlopedRoof(document, Model.RoofType(document), ElementId.InvalidElementId, 0, 20, slope: 0);
            var handler = new SGPlaceFamilyEventHandler(new List<RoofFace> { new RoofFace { RoofId = roof.Id.IntegerValue, Faces = RevitModelReader.GetAllTopFacesFromRoof(Model.Open(document), roof) } });
            var pinFile = PlaceFamilyHelper.GetFamilyPath();
            // Renaming hides the pin family file; the finally block restores it even if Execute
            // throws, so later tests still find it.
            File.Move(pinFile, pinFile + ".away");
            try
            {
                handler.Execute(new UIApplication(document));
            }
            finally
            {
                File.Move(pinFile + ".away", pinFile);
            }

            // With no family to load, the handler records no pins and places no instances, and
            // Execute returns without throwing.
            Assert.Empty(handler.PinElementIds);
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)));
        }

        /// <summary>
        /// An inverted pyramid: four faces falling from the corners to a drain point in the middle.
        /// </summary>
        private static RoofBase FunnelRoof(Document document, RoofType type)
        {
            // The corners sit at height 11 on a 40 by 40 square and the low point lies 1 below
            // them at its centre, so each triangle slopes inward.
            XYZ a = new XYZ(0, 0, 11), b = new XYZ(40, 0, 11), c = new XYZ(40, 40, 11), d = new XYZ(0, 40, 11), low = new XYZ(20, 20, 10);
            var faces = new List<Face> { new PlanarFace(new[] { a, b, low }), new PlanarFace(new[] { b, c, low }), new PlanarFace(new[] { c, d, low }), new PlanarFace(new[] { d, a, low }) };
            // The slab shape editor is given the four corners and the low point as its points.
            return new RoofBase(document, type, ElementId.InvalidElementId, faces) { SlabShapeEditor = new SlabShapeEditor(new[] { a, b, c, d, low }) };
        }

        [Fact]
        public void DrainageCheckFindsTheDrainItsNearestVertexAndTheFacesUnderIt()
        {
            var document = new Document("/models/drain.rvt");
            var roof = FunnelRoof(document, Model.RoofType(document));
            var data = Model.Open(document);
            Assert.False(RevitModelReader.IsDrainageFamilyPlacedInModel(data));

            FamilySymbol drainSymbol;
            using (var transaction = new Transaction(document))
            {
                transaction.Start();
                // The drain family is loaded by its file name, the constant plus .rfa, and its
                // first symbol activated before placing it.
                var family = (Family)document.GetElement(InsertFamiliesHelper.LoadSGFamily(document, QuaterexConstants.DrainPositionFamilyName + ".rfa"));
                drainSymbol = (FamilySymbol)document.GetElement(family.GetFamilySymbolIds().First());
                drainSymbol.Activate();
                // The drain goes at (20, 19, 10.05), about 1 from the low point, on the roof's
                // first top face.
                document.Create.NewFamilyInstance(HostObjectUtils.GetTopFaces(roof)[0], new XYZ(20, 19, 10.05), new XYZ(1, 0, 0), drainSymbol);
                transaction.Commit();
            }

            Assert.True(RevitModelReader.IsDrainageFamilyPlacedInModel(data));
            var drain = (FamilyInstance)Assert.Single(RevitModelReader.GetAllDrainageFamilyInstances(data));
            Assert.Equal(roof.Id, drain.Host.Id);
            var roofInfo = new RoofInfo(roof, data);
            // Item1 of the returned pair is the vertex: from (20, 19, 10.05) the low point is
            // about 1 away, while the nearest corner is about 27.6 away.
            var vertex = roofInfo.GetClosestVertexToPoint((drain.Location as LocationPoint).Point).Item1;
            Assert.True(vertex.IsAlmostEqualTo(new XYZ(20, 20, 10), 1e-9));
            var facesUnderVertex = RevitModelReader.GetAllTopFacesIntersectingWithPoint(data, roof, vertex);
            // All four triangles meet at that vertex, so all four top faces are found under it.
            Assert.Equal(4, roofInfo.RoofTopFaces.Intersect(facesUnderVertex).Count());
        }

        /// <summary>
        /// Builds a roof whose type has a zero-thickness membrane, 0.1 m of insulation and 0.2 m of
        /// concrete of conductivity 2.0, with thicknesses converted from metres to feet;
        /// variableLayerIndex picks the variable layer, -1 giving none, and either material can be
        /// left without a thermal asset.
        /// </summary>
        private static RoofBase InsulatedRoof(Document document, double insulationConductivity, bool insulationHasAsset, int variableLayerIndex, bool concreteHasAsset = true)
        {
            ElementId Material(string name, double conductivity, bool hasAsset)
            {
                var material = new Material(document, name);
                // Revit holds conductivity per foot: W/mK divided by 0.3048.
                if (hasAsset)
                    material.ThermalAssetId = new PropertySetElement(document, new ThermalAsset(name, conductivity / 0.3048)).Id;
                return material.Id;
            }
            var layers = new List<CompoundStructureLayer>
            {
                new CompoundStructureLayer(0, MaterialFunctionAssignment.Membrane, ElementId.InvalidElementId),
                new CompoundStructureLayer(0.1 / 0.3048, MaterialFunctionAssignment.Insulation, Material("EPS", insulationConductivity, insulationHasAsset)),
                new CompoundStructureLayer(0.2 / 0.3048, MaterialFunctionAssignment.Structure, Material("Concrete", 2.0, concreteHasAsset))
            };
            var type = new RoofType(document, "Insulated", new CompoundStructure(layers, variableLayerIndex), 2.6);
            return Model.SlopedRoof(document, type, ElementId.InvalidElementId, 0, 20);
        }

        [Fact]
        public void UValueCheckGivesTheVariableLayerThicknessAndRoundsItUpToTheCatalogue()
        {
            var document = new Document("/models/uvalue.rvt");
            // Insulation of 0.04 W/mK with a thermal asset, and layer 1, the insulation, as the
            // variable layer.
            var roof = InsulatedRoof(document, 0.04, true, 1);

            // Resistance 5 less the concrete's 0.2 m / 2.0 leaves 4.9, which 0.04 W/mK insulation
            // gives at 196 mm.
            var thickness = RevitModelReader.GetMinimalVariableLayerHeight(Model.Open(document), roof, 5.0);

            // Compared to 6 decimal places; the result is in millimetres.
            Assert.Equal(196, thickness, 6);
            // 196 rounds to itself and is then raised to the next catalogue thickness, 230, while
            // 500 maps to itself.
            Assert.Equal(230, UValidationPredefinedValues.GetStandardizedThickness(Math.Round(thickness)));
            Assert.Equal(500, UValidationPredefinedValues.GetStandardizedThickness(500));
            // Concrete of unknown conductivity adds nothing, so all 5 is left to the insulation.
            Assert.Equal(200, RevitModelReader.GetMinimalVariableLayerHeight(Model.Open(document), InsulatedRoof(document, 0.04, true, 1, concreteHasAsset: false), 5.0), 6);
        }

        [Fact]
        public void UValueCheckCannotCalculateWithoutAVariableLayerOrItsThermalAsset()
        {
            var document = new Document("/models/uvalue.rvt");
            var data = Model.Open(document);

            // NegativeInfinity comes back both when no layer is variable (index -1) and when the
            // insulation has no thermal asset to take its conductivity from.
            Assert.Equal(double.NegativeInfinity, RevitModelReader.GetMinimalVariableLayerHeight(data, InsulatedRoof(document, 0.04, true, -1), 5.0));
            Assert.Equal(double.NegativeInfinity, RevitModelReader.GetMinimalVariableLayerHeight(data, InsulatedRoof(document, 0.04, false, 1), 5.0));
        }

        [Fact]
        public void RoofListShowsTheRoofsOfTheActiveViewAndFlagsTheSelectedOnes()
        {
            var document = new Document("/models/list.rvt");
            var level = new Level(document, "Roof level");
            var type = Model.RoofType(document);
            var selected = Model.SlopedRoof(document, type, level.Id, 0, 20);
            var other = Model.SlopedRoof(document, type, level.Id, 30, 20);
            var hidden = Model.SlopedRoof(document, type, level.Id, 60, 20);
            // Isolating the first two roofs and making it permanent leaves the third hidden in the
            // active view, so the list must skip it.
            document.ActiveView.IsolateElementsTemporary(new[] { selected.Id, other.Id });
            document.ActiveView.ConvertTemporaryHideIsolateToPermanent();
            // An in-place roof is a family instance in the roof category.
            var familyFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".rfa");
            File.WriteAllText(familyFile, "OST_Roofs");
            FamilyInstance inPlaceRoof;
            using (var transaction = new Transaction(document))
            {
                transaction.Start();
                document.LoadFamily(familyFile, out var family);
                var symbol = (FamilySymbol)document.GetElement(family.GetFamilySymbolIds().First());
                symbol.Activate();
                // Hosted on the second roof's top face, the in-place roof is a roof-category
                // element that the list must still leave out.
                inPlaceRoof = document.Create.NewFamilyInstance(HostObjectUtils.GetTopFaces(other)[0], new XYZ(35, 5, 10), XYZ.BasisZ, symbol);
                transaction.Commit();
            }
            // The family file is needed only while loading and is removed once the family is in
            // the model.
            File.Delete(familyFile);
            var data = Model.Open(document);
            // The selection mixes a listed roof, a level and the in-place roof, so only the first
            // should be flagged.
            data.UiDocument.Selection.SetElementIds(new[] { selected.Id, level.Id, inPlaceRoof.Id });

            var roofs = RevitModelReader.GetRoofsForUI(data);

            // Only the two visible roofs come back, in creation order; the hidden roof and the
            // in-place roof are left out.
            Assert.Equal(new[] { selected.Id.IntegerValue, other.Id.IntegerValue }, roofs.Select(r => r.RoofId));
            Assert.All(roofs, r => Assert.Equal(("Warm roof", "Roof level", "Warm roof"), (r.RoofName, r.LevelName, r.TypeName)));
            Assert.Equal(new[] { true, false }, roofs.Select(r => r.RoofPreselectedInRevit));
            Assert.Equal(new[] { selected.Id.IntegerValue }, RevitModelReader.GetSelectedRoofsForUI(data).Select(r => r.RoofId));

            // Deselecting removes only the given id and keeps the rest of the selection in its
            // order.
            RevitModelWriter.DeselectElements(data, new[] { inPlaceRoof.Id });
            Assert.Equal(new[] { selected.Id, level.Id }, data.UiDocument.Selection.GetElementIds());
        }
    }
}
