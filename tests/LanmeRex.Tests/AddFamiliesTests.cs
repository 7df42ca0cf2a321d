/*
 * Checks that the family-loading handler copies three roof types from the template project into a
 * model that has none and loads the three generic-model families named in QuaterexConstants,
 * reporting every added id through its callback, roof types first. A second direct load of the
 * same families must return no ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.Handlers;
using RevitShared.Helpers;
using Xunit;

namespace LanmeRex.Tests
{
    public class AddFamiliesTests
    {
        [Fact]
        public void CopiesTheTemplateRoofTypesAndLoadsTheMissingFamiliesFromBesideTheAddInThenReports()
        {
            var document = new Document("/models/families.rvt");
            var application = new UIApplication(document);
            var roofTypeNames = new List<string> { "QUATEREX_DorraVel_Materials_Family", "QUATEREX_DorraVel_Warm_Roof_Steel", "QUATEREX_DorraVel_Warm_Roof_Concrete" };
            var names = new List<string> { QuaterexConstants.DrainPositionFamilyName, QuaterexConstants.SlopeVolumeFamilyName, QuaterexConstants.WedgeVolumeFamilyName };
            var template = application.OpenAndActivateDocument(InsertFamiliesHelper.GetTemplateProjectPath());
            var templateRoofs = new FilteredElementCollector(template.Document, template.ActiveView.Id).OfClass(typeof(RoofBase)).ToElements();
            // Each wanted type name is matched to the first roof in the template's active view
            // with that name; First throws if a name is absent, so a changed template fails here
            // rather than later.
            var templateRoofIds = roofTypeNames.Select(n => templateRoofs.First(r => r.Name == n).Id).ToList();
            // Switching back makes the target model active again, so the handler adds to it and
            // not to the template.
            application.OpenAndActivateDocument(document.PathName);
            var handler = new SGLoadFamiliesHandler(template, templateRoofIds, names);
            List<string> reported = null;
            // The callback runs inside Execute, and the ids are turned into names at that point;
            // if it never fires, reported stays null and the first assertion fails.
            handler.ExecuteActionAfterLoadingFamilies = () => reported = handler.AddedFamiliesAndTypesIds.Select(id => document.GetElement(id).Name).ToList();

            handler.Execute(application);

            Assert.Equal(roofTypeNames.Concat(names), reported);
            Assert.Equal(roofTypeNames, new FilteredElementCollector(document).OfClass(typeof(RoofType)).Select(t => t.Name));
            // Only the types arrive: the template roofs used to find them are not copied.
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(RoofBase)));
            // The first three ids are the roof types, so every id after them must resolve to a
            // Family rather than to one of its symbols.
            Assert.All(handler.AddedFamiliesAndTypesIds.Skip(3), id => Assert.IsType<Family>(document.GetElement(id)));
            var symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_GenericModel);
            Assert.Equal(names, symbols.Select(s => s.Name));

            // A second load of families that are already there adds nothing.
            Assert.Empty(InsertFamiliesHelper.LoadFamilies(application, null, new List<ElementId>(), names));
        }
    }
}
