/*
 * Checks that saved user settings come back in full for the model whose project name matches the
 * saved ModelName, minus roofs that no longer exist, while a model of another name gets only the
 * numeric limits. Settings are saved once and read back twice through Model.Open wrappers.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using LanmeRex.Helpers;
using Xunit;

namespace LanmeRex.Tests
{
    public class SettingsHelperTests
    {
        [Fact]
        public void ValuesAndRoofsComeBackOnTheSameModelAndOnlyValuesOnAnother()
        {
            var document = new Document("/models/office.rvt");
            document.ProjectInformation.Name = "Office";
            var type = Model.RoofType(document);
            var kept = Model.SlopedRoof(document, type, ElementId.InvalidElementId, 0, 20);
            var deleted = Model.SlopedRoof(document, type, ElementId.InvalidElementId, 30, 20);

            SettingsHelper.SaveUserSettings(new UserSettings
            {
                ModelName = "Office",
                Pmin = "40",
                Pmax = "120",
                Umin = "0.2",
                SelectedRoofs = new List<int> { kept.Id.IntegerValue, deleted.Id.IntegerValue }
            });
            // The roof is deleted after the save, so the saved list still holds its id and loading
            // must filter it out.
            document.Delete(new[] { deleted.Id });

            var sameModel = SettingsHelper.GetUserSettings(Model.Open(document));
            Assert.Equal(new[] { "40", "120", "0.2" }, new[] { sameModel.Pmin, sameModel.Pmax, sameModel.Umin });
            Assert.Equal(new[] { kept.Id.IntegerValue }, sameModel.SelectedRoofs);

            var otherDocument = new Document("/models/warehouse.rvt");
            otherDocument.ProjectInformation.Name = "Warehouse";
            // The limits carry over to any model, but roof ids mean something only in the model
            // they were saved from, so this one gets none.
            var otherModel = SettingsHelper.GetUserSettings(Model.Open(otherDocument));
            Assert.Equal(new[] { "40", "120", "0.2" }, new[] { otherModel.Pmin, otherModel.Pmax, otherModel.Umin });
            Assert.Empty(otherModel.SelectedRoofs);
        }
    }
}
