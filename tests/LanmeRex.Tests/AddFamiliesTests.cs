using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex.Handlers;
using Xunit;

namespace LanmeRex.Tests
{
    public class AddFamiliesTests
    {
        [Fact]
        public void LoadsTheMissingFamiliesFromBesideTheAddInThenReports()
        {
            var document = new Document("/models/families.rvt");
            var names = new List<string> { QuaterexConstants.DrainPositionFamilyName, QuaterexConstants.SlopeVolumeFamilyName, QuaterexConstants.WedgeVolumeFamilyName };
            var handler = new SGLoadFamiliesHandler(null, new List<ElementId>(), names);
            List<string> reported = null;
            handler.ExecuteActionAfterPlacingInstances = () => reported = handler.AddedFamiliesAndTypesIds.Select(id => document.GetElement(id).Name).ToList();

            handler.Execute(new UIApplication(document));

            Assert.Equal(names, reported);
            Assert.All(handler.AddedFamiliesAndTypesIds, id => Assert.IsType<Family>(document.GetElement(id)));
            var symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_GenericModel);
            Assert.Equal(names, symbols.Select(s => s.Name));
        }
    }
}
