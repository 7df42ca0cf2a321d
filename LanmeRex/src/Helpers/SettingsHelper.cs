/*
 * Loads and saves user settings through the application's Properties.Settings store, which keeps
 * the selected roof ids as strings. GetUserSettings reads the stored values and keeps the selected
 * roofs only when the stored model name matches the current project name, dropping ids whose
 * elements no longer exist. For any other model the selection is emptied. SaveUserSettings writes
 * every field back and persists it.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace LanmeRex.Helpers
{
    static class SettingsHelper
    {
        public static UserSettings GetUserSettings(RevitModelData revitModelData)
        {
            var modelName = Properties.Settings.Default.ModelName;
            var curModelName = RevitModelReader.GetProjectName(revitModelData);

            var userSettings = ReadSettings();

            if (modelName == curModelName)
            {
                RemoveDeletedRoofs(revitModelData, userSettings);
            }
            else
            {
                userSettings.SelectedRoofs.Clear();
            }

            return userSettings;
        }

        private static void RemoveDeletedRoofs(RevitModelData revitModelData,
            UserSettings userSettings)
        {
            // The index-- after RemoveAt stops the element that shifts into this slot from being
            // skipped: with ids [5, 7, 9] and 5 deleted, index drops to -1, then returns to 0 and
            // checks 7.
            for (var index = 0; index < userSettings.SelectedRoofs.Count; index++)
            {
                var roofId = userSettings.SelectedRoofs[index];

                if(revitModelData.RvtDocument.GetElement(new ElementId(roofId)) == null)
                {
                    userSettings.SelectedRoofs.RemoveAt(index);
                    index--;
                }
            }
        }

        public static void SaveUserSettings(UserSettings userSettings)
        {
            Properties.Settings.Default.ModelName = userSettings.ModelName;
            Properties.Settings.Default.DrainagePmin = userSettings.Pmin;
            Properties.Settings.Default.DrainagePmax = userSettings.Pmax;
            Properties.Settings.Default.UValueD = userSettings.Umin;

            // A new collection replaces the stored one, so ids from earlier saves do not remain.
            Properties.Settings.Default.SelectedRoofs = new System.Collections.Specialized.StringCollection();
            Properties.Settings.Default.SelectedRoofs.AddRange(userSettings.SelectedRoofs
                .Select(x => x.ToString())
                .ToArray());
            Properties.Settings.Default.Save();
        }

        private static UserSettings ReadSettings()
        {
            List<int> selectedRoofs = new List<int>();

            if (Properties.Settings.Default.SelectedRoofs != null)
            {
                // A null collection leaves the list empty; int.Parse throws FormatException on any
                // entry that is not an integer.
                selectedRoofs = Properties.Settings.Default.SelectedRoofs
                    .Cast<string>()
                    .Select(x => int.Parse(x))
                    .ToList();
            }

            UserSettings userSettings = new UserSettings()
            {
                ModelName = Properties.Settings.Default.ModelName,
                Pmin = Properties.Settings.Default.DrainagePmin,
                Pmax = Properties.Settings.Default.DrainagePmax,
                Umin = Properties.Settings.Default.UValueD,
                SelectedRoofs = selectedRoofs
            };

            return userSettings;
        }
    }

    /// <summary>
    /// Pmin, Pmax and Umin are kept as strings and map to DrainagePmin, DrainagePmax and UValueD in
    /// the settings store.
    /// </summary>
    class UserSettings
    {
        public string ModelName { get; set; }
        public List<int> SelectedRoofs { get; set; }
        public string Pmin { get; set; }
        public string Pmax { get; set; }
        public string Umin { get; set; }
    }
}
