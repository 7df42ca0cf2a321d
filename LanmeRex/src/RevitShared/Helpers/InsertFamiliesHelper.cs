/*
 * Adds any of the required roof types and drain, slope and wedge families that the current project
 * lacks. LoadFamiliesAndTypes checks that the project is saved, then briefly opens the template
 * project to find the ids of any missing roof types and reactivates the project. It hands those
 * ids and the missing family names to a load handler that runs through the add-in's external
 * event. LoadFamilies does the work in one transaction, copying roof types from the template and
 * loading .rfa files from the assembly folder, and returns the new ids. A follow-up action then
 * closes the template and reports what was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanmeRex;
using LanmeRex.Handlers;
using LanmeRex.Helpers;
using LanmeRex.Interfaces;

namespace RevitShared.Helpers
{
    internal static class InsertFamiliesHelper
    {
        /// <summary>
        /// Needs ShowForm to have run first, since it sets an action on the static handler and
        /// raises the static event created there.
        /// </summary>
        internal static void LoadFamiliesAndTypes(IValidationFactory validationFactory)
        {
            SGLoadFamiliesHandler loadFamiliesHandler;

            var document = validationFactory.RevitModelData.UiApplication.ActiveUIDocument.Document;

            // An unsaved project has no path, and the project must be reopened by its path after
            // the template has been activated.
            if (string.IsNullOrEmpty(document.PathName))
            {
                MessageHelper.ShowInformation("It is not possible to get the document path for the current document.\nDocument must be saved before running this function.");
                return;
            }

            var roofTypeNames = new List<string>();
            // Roof types are matched by exact, case-sensitive name; each of the three that is
            // absent from the project is queued for copying.
            var allElements = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Roofs)
                .WhereElementIsElementType().ToElements();
            if (!allElements.Any(r => r.Name == QuaterexConstants.MaterialsFamily))
                roofTypeNames.Add(QuaterexConstants.MaterialsFamily);
            if (!allElements.Any(r => r.Name == QuaterexConstants.WarmRoofSteel))
                roofTypeNames.Add(QuaterexConstants.WarmRoofSteel);
            if (!allElements.Any(r => r.Name == QuaterexConstants.WarmRoofConcrete))
                roofTypeNames.Add(QuaterexConstants.WarmRoofConcrete);


            UIDocument templateDocument = null;
            var templateRoofIds = new List<ElementId>();

            // When every roof type is present, the template is not opened and stays null, so the
            // handler copies nothing.
            if (roofTypeNames.Count != 0)
            {
                templateDocument = validationFactory.RevitModelData.UiApplication
                    .OpenAndActivateDocument(GetTemplateProjectPath());
                FilteredElementCollector collector =
                    new FilteredElementCollector(templateDocument.Document, templateDocument.ActiveView.Id);
                var templateRoofs = collector.OfClass(typeof(RoofBase)).ToElements();
                foreach (var roofTypeName in roofTypeNames)
                    templateRoofIds.Add(templateRoofs.First(r => r.Name == roofTypeName).Id);

                // Opening the already-open project by its path makes it the active document again;
                // the collector below and the handler rely on that.
                validationFactory.RevitModelData.UiApplication.OpenAndActivateDocument(document.PathName);
            }
            var missingElements = new List<string>();

            // Reads the active document, which is the original project again whether or not the
            // template was opened.
            var drainageSymbols = new FilteredElementCollector(validationFactory.RevitModelData.UiApplication.ActiveUIDocument.Document);
            // These calls narrow the collector itself, so the three lookups below see only generic
            // model family symbols.
            drainageSymbols.OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_GenericModel);
            // Names are matched ignoring case; each one not found is added to the list of families
            // to load from file.
            var drainPosition = drainageSymbols.FirstOrDefault(x => x.Name.Equals(QuaterexConstants.DrainPositionFamilyName, StringComparison.OrdinalIgnoreCase)) as FamilySymbol;
            if (drainPosition == null)
                missingElements.Add(QuaterexConstants.DrainPositionFamilyName);
            var slopeVolume = drainageSymbols.FirstOrDefault(x => x.Name.Equals(QuaterexConstants.SlopeVolumeFamilyName, StringComparison.OrdinalIgnoreCase)) as FamilySymbol;
            if (slopeVolume == null)
                missingElements.Add(QuaterexConstants.SlopeVolumeFamilyName);
            var wedgeVolume = drainageSymbols.FirstOrDefault(x => x.Name.Equals(QuaterexConstants.WedgeVolumeFamilyName, StringComparison.OrdinalIgnoreCase)) as FamilySymbol;
            if (wedgeVolume == null)
                missingElements.Add(QuaterexConstants.WedgeVolumeFamilyName);

            loadFamiliesHandler = new SGLoadFamiliesHandler(templateDocument, templateRoofIds, missingElements);
            // Replaces any action set earlier on the shared event handler.
            QuaterexFlatRoofExternalApp.SGExternalEventHandler.ExecuteAction = loadFamiliesHandler;
            // Runs after the handler has loaded the families. It closes the template without saving
            // and reports what was added.
            loadFamiliesHandler.ExecuteActionAfterLoadingFamilies = () =>
            {
                //Close template document
                foreach (Document doc in validationFactory.RevitModelData.UiApplication.Application.Documents)
                {
                    if (doc.PathName.Contains(QuaterexConstants.TemplateDocument))
                    {
                        doc.Close(false);
                    }
                }

                List<string> families = new List<string>();
                List<string> roofTypesList = new List<string>();
                StringBuilder message = new StringBuilder();
                // The ids come from the handler's run: family ids for loaded files and type ids
                // for copied roofs.
                foreach (var elementId in loadFamiliesHandler.AddedFamiliesAndTypesIds)
                {
                    var reloadedElement = validationFactory.RevitModelData.UiApplication.ActiveUIDocument.Document.GetElement(elementId);
                    // Anything that is not a Family is counted as a roof type.
                    if (reloadedElement is Family)
                        families.Add(reloadedElement.Name);
                    else
                        roofTypesList.Add(reloadedElement.Name);
                }

                if (families.Count > 0)
                {
                    message.AppendLine();
                    message.AppendLine($"{families.Count} families loaded in the project:");
                    message.AppendLine();
                    foreach (var family in families)
                    {
                        message.AppendLine(family);
                    }
                    message.AppendLine();
                    message.AppendLine();
                }
                if (roofTypesList.Count > 0)
                {
                    message.AppendLine($"{roofTypesList.Count} roof types loaded into the project:");
                    message.AppendLine();

                    foreach (var roofType in roofTypesList)
                    {
                        message.AppendLine(roofType);
                    }
                    message.AppendLine();
                }

                // Shown only when the handler reported no ids at all.
                if (roofTypesList.Count == 0 && families.Count == 0)
                    message.AppendLine("All required families and roof types already exist into the project.");

                MessageHelper.ShowInformation(message.ToString());
            };

            // Raise only queues the handler; Revit runs it later in a valid API context, so the
            // loading happens after this method returns.
            QuaterexFlatRoofExternalApp.ExternalEvent.Raise();
            RaiseExternalEventASAP.RaiseExternalEvent(validationFactory.RevitModelData.UiApplication);
        }

        /// <summary>
        /// The template is looked for as '&lt;name&gt;.rvt' beside the add-in assembly.
        /// </summary>
        internal static string GetTemplateProjectPath()
        {
            return GetFilePath(QuaterexConstants.TemplateDocument + ".rvt");
        }

        internal static string GetFilePath(string fileName)
        {
            var assemblyPath =
                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            var filePath = System.IO.Path.Combine(assemblyPath, fileName);
            return filePath;
        }

        /// <summary>
        /// Loads a family file from the assembly folder. The caller must already have a transaction
        /// open. Gives InvalidElementId when the file is missing or the family is already loaded.
        /// </summary>
        internal static ElementId LoadSGFamily(Document document, string fileName)
        {
            var filePath = GetFilePath(fileName);
            Family family = null;
            if (System.IO.File.Exists(filePath))
            {
                document.LoadFamily(filePath, out family);
            }

            return family?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// Works on the active document in one transaction; a null templateDocument skips the roof
        /// copy, and only family files are loaded.
        /// </summary>
        internal static List<ElementId> LoadFamilies(UIApplication uiApp, UIDocument templateDocument, List<ElementId> templateRoofIds, List<string> familyNames)
        {
            var addedFamiliesAndTypesIds = new List<ElementId>();

            ICollection<ElementId> copiedIds = new List<ElementId>();

            var activeDoc = uiApp.ActiveUIDocument;
            using (Transaction t = new Transaction(activeDoc.Document))
            {
                t.Start("Insert SG Families");

                if (templateDocument != null)
                {
                    CopyPasteOptions options = new CopyPasteOptions();
                    // Copying between documents with a null transform brings the template roofs
                    // into the project, and their types come with them.
                    copiedIds = ElementTransformUtils.CopyElements(templateDocument.Document, templateRoofIds, activeDoc.Document,
                        null, options);


                    foreach (var id in copiedIds)
                    {
                        var roof = uiApp.ActiveUIDocument.Document.GetElement(id);
                        // Only the type id is kept; for example, three copied roofs give three
                        // type ids.
                        addedFamiliesAndTypesIds.Add(roof.GetTypeId());
                    }
                    // Deleting the copied roof instances leaves only their types in the project.
                    uiApp.ActiveUIDocument.Document.Delete(copiedIds);
                }




                // Each name is a file name without its extension; ".rfa" is appended here. Only
                // families that were loaded are listed.
                foreach (var familyName in familyNames)
                {
                    var familyId = LoadSGFamily(uiApp.ActiveUIDocument.Document, familyName + ".rfa");
                    if (familyId != ElementId.InvalidElementId)
                        addedFamiliesAndTypesIds.Add(familyId);
                }

                // One commit covers the roof types and every family, so an exception before this
                // point leaves none of them added.
                t.Commit();
            }

            return addedFamiliesAndTypesIds;
        }
    }
}
