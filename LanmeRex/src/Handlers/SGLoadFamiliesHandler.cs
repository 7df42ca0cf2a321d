/*
 * External-event handler that, when Revit runs it, loads the named families through
 * InsertFamiliesHelper, using the template document and template roof ids fixed at construction.
 * The ids returned by that call replace AddedFamiliesAndTypesIds before the optional
 * ExecuteActionAfterLoadingFamilies callback runs, so the callback can read the new ids straight
 * away.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitShared.Helpers;
using System;
using System.Collections.Generic;

namespace LanmeRex.Handlers
{
    internal class SGLoadFamiliesHandler : IExternalEventHandler
    {
        private readonly UIDocument templateDocument;
        private readonly List<ElementId> templateRoofIds;
        private readonly List<string> familyNames;

        public Action ExecuteActionAfterLoadingFamilies { get; set; }

        public List<ElementId> AddedFamiliesAndTypesIds
        {
            get => addedFamiliesAndTypesIds;
            set
            {
                addedFamiliesAndTypesIds = value;
            }
        }

        /// <summary>
        /// Starts as an empty list, so code reading AddedFamiliesAndTypesIds before Execute has run
        /// gets no ids rather than null.
        /// </summary>
        private List<ElementId> addedFamiliesAndTypesIds = new List<ElementId>();

        public SGLoadFamiliesHandler(UIDocument templateDocument, List<ElementId> templateRoofIds, List<string> familyNames)
        {
            this.templateDocument = templateDocument;
            this.templateRoofIds = templateRoofIds;
            this.familyNames = familyNames;
        }

        public void Execute(UIApplication app)
        {
            // The list is replaced, not appended to, so running the event again keeps only the ids
            // from the latest load.
            AddedFamiliesAndTypesIds = InsertFamiliesHelper.LoadFamilies(app, templateDocument, templateRoofIds, familyNames);
            ExecuteActionAfterLoadingFamilies?.Invoke();
        }

        public string GetName() => "Roof Designer-SGLoadFamiliesHandler " + RevitClientInfo.RevitVersion;
    }
}
