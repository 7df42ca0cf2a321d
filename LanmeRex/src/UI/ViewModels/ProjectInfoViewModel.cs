/*
 * Snapshot of the project details read once from the Revit model in the constructor, used by the
 * project dialog to prefill its fields and coordinates.
 */
using System;
using LanmeRex.Helpers;

namespace LanmeRex.UI.ViewModels
{
    public class ProjectInfoViewModel
    {

        public string Author { get; set; }

        public string BuildingName { get; set; }

        public DateTime IssueDate { get; set; }

        public string ClientName { get; set; }

        public string ProjectName { get; set; }

        public string BuildingDescription { get; set; }

        /// <summary>
        /// The 0.0 defaults are always replaced by the constructor's reads.
        /// </summary>
        public double Latitude { get; set; } = 0.0;

        public double Longitude { get; set; } = 0.0;

        public ProjectInfoViewModel(RevitModelData revitModelData)
        {
            Author = RevitModelReader.GetAuthor(revitModelData);
            BuildingName = RevitModelReader.GetBuildingName(revitModelData);
            // The issue date is parsed in the current culture; empty or unparsable text falls back
            // to today's date at midnight.
            if (DateTime.TryParse(RevitModelReader.GetIssueDate(revitModelData), out DateTime date))
            {
                IssueDate = date;
            }
            else
            {
                IssueDate = DateTime.Now.Date;
            }
            ClientName = RevitModelReader.GetClientName(revitModelData);
            ProjectName = RevitModelReader.GetProjectName(revitModelData);
            BuildingDescription = RevitModelReader.GetBuildingDescription(revitModelData);
            Longitude = RevitModelReader.GetProjectLongitude(revitModelData);
            Latitude = RevitModelReader.GetProjectLatitude(revitModelData);
        }
    }
}
