/*
 * Exports 3D views of roofs to DWG by duplicating the active 3D view, switching to the copy,
 * permanently isolating the roof elements in it and passing that view to the document's DWG
 * export. The overload taking a list of ids exports one view to a chosen folder and keeps its
 * changes as one undo step. ExportRoofsToDWG builds one view per roof through the other overload,
 * exports them together into a temp folder emptied beforehand, then rolls the model back so only
 * the files remain. GetCreatedFiles reads the .dwg files back from that folder, and each method
 * that switches views restores the earlier active view in a finally block.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanmeRex.Helpers
{
    internal class ExportViewHelper
    {
        /// <summary>
        /// Returns null without touching the model when the active view is not 3D; otherwise the
        /// copy is made and renamed in its own committed transaction.
        /// </summary>
        internal static View3D DuplicateView(RevitModelData revitModelData, string viewName = "Roof 3D View")
        {
            View3D dupView = null;
            if (ViewType.ThreeD == revitModelData.UiDocument.ActiveView.ViewType)
            {
                using (Transaction newT = new Transaction(revitModelData.RvtDocument))
                {
                    newT.Start("Duplicating view");
                    dupView = revitModelData.RvtDocument.GetElement(revitModelData.RvtDocument.ActiveView.Duplicate(ViewDuplicateOption.Duplicate)) as View3D;
                    dupView.Name = viewName;
                    newT.Commit();
                }
            }
            return dupView;
        }
        /// <summary>
        /// Unlike DuplicateView, nothing is returned: the renamed copy stays in the model with the
        /// roofs isolated, and the DWG is written to path as exportFileName.
        /// </summary>
        internal static void ExportRoofView(RevitModelData revitModelData, List<int> roofIdsToIsolate,
            string path, string exportFileName = "Roof3D", string viewName = "Roof 3D View")
        {
            View3D dupView = null;
            View currentView = null;

            // Only a 3D view yields a View3D copy here, so any other view type ends with a notice
            // before anything is changed.
            if (ViewType.ThreeD != revitModelData.RvtDocument.ActiveView.ViewType)
            {
                MessageHelper.ShowInformation("Please open 3D view.");
                return;
            }
            currentView = revitModelData.RvtDocument.ActiveView;
            try

            {
                using (TransactionGroup tg = new TransactionGroup(revitModelData.RvtDocument))
                {
                    tg.Start("SG-ExportView");

                    using (Transaction newT = new Transaction(revitModelData.RvtDocument))
                    {
                        newT.Start("Duplicating view");
                        dupView = revitModelData.RvtDocument.GetElement(revitModelData.RvtDocument.ActiveView.Duplicate(ViewDuplicateOption.Duplicate)) as View3D;
                        dupView.Name = viewName;
                        newT.Commit();
                    }

                    // The isolation and export below act on the document's ActiveView, so the copy
                    // must be active first; the finally block switches back.
                    revitModelData.UiDocument.ActiveView = dupView;

                    using (Transaction t = new Transaction(revitModelData.RvtDocument))
                    {
                        t.Start("3D view adjustment");
                        // Temporary isolation affects display only, so it is made permanent to
                        // become part of the view's own settings before export.
                        revitModelData.RvtDocument.ActiveView.IsolateElementsTemporary(roofIdsToIsolate.Select(x => new ElementId(x)).ToList());
                        revitModelData.RvtDocument.ActiveView.ConvertTemporaryHideIsolateToPermanent();
                        ICollection<ElementId> elementIds = new[] { revitModelData.RvtDocument.ActiveView.Id };
                        revitModelData.RvtDocument.Export(path, exportFileName, elementIds, new DWGExportOptions());

                        t.Commit();
                    }
                    // Assimilate merges both committed transactions into a single undo entry named
                    // after the group.
                    tg.Assimilate();
                }
            }
            catch (Exception ex)
            {
                MessageHelper.ShowError(ex);
            }
            finally
            {
                revitModelData.UiDocument.ActiveView = currentView;
            }
        }

        /// <summary>
        /// Each roof gets its own duplicated, isolated view, and all views are then exported in one
        /// call. The group is rolled back afterwards, so the views and isolations exist only for
        /// the export.
        /// </summary>
        internal static void ExportRoofsToDWG(RevitModelData revitModelData, List<UI.ViewModels.RoofViewModel> roofViewModels)
        {
            List<ElementId> elementIds = new List<ElementId>();
            using (TransactionGroup tg = new TransactionGroup(revitModelData.RvtDocument))
            {
                tg.Start("SG-ExportView");
                foreach (var roofViewModel in roofViewModels)
                {
                    // A roof whose view could not be made gives null and is left out.
                    var viewId = ExportRoofView(revitModelData, roofViewModel);
                    if (viewId != null)
                        elementIds.Add(viewId);
                }

                // With exactly one view, the file takes that view's name (roof name and id);
                // otherwise the fixed name SG is used.
                var name = "SG";
                if (elementIds.Count == 1)
                {
                    name = revitModelData.RvtDocument.GetElement(elementIds[0]).Name;
                }
                // GetTempFolderPath deletes files left from an earlier run before this export
                // writes into the folder.
                revitModelData.RvtDocument.Export(GetTempFolderPath(), name, elementIds, new DWGExportOptions());
                tg.RollBack();
            }
        }

        /// <summary>
        /// Method <c>ExportRoofView</c> Duplicates new view, activates it, isolates roof elements and returns ElementId of created view
        /// </summary>
        /// <param name="revitModelData">Revit model data</param>
        /// <param name="roofViewModel">RoofViewModel</param>
        /// <returns>ElementId of created view</returns>
        internal static ElementId ExportRoofView(RevitModelData revitModelData, UI.ViewModels.RoofViewModel roofViewModel)
        {
            View3D dupView = null;
            View currentView = null;

            // The view active at entry is restored in finally, on success as well as failure, so
            // successive calls from ExportRoofsToDWG each duplicate that same original view.
            currentView = revitModelData.RvtDocument.ActiveView;
            try

            {
                using (Transaction newT = new Transaction(revitModelData.RvtDocument))
                {
                    newT.Start("Duplicating view");
                    dupView = revitModelData.RvtDocument.GetElement(revitModelData.RvtDocument.ActiveView.Duplicate(ViewDuplicateOption.Duplicate)) as View3D;
                    // If assigning the name throws, the same name with (1) appended is tried once;
                    // a second failure reaches the outer catch, which reports it and returns null.
                    try
                    {
                        dupView.Name = $"{roofViewModel.RoofName}_{roofViewModel.RoofId}";
                    }
                    catch (Exception)
                    {

                        dupView.Name = $"{roofViewModel.RoofName}_{roofViewModel.RoofId}(1)";
                    }
                    newT.Commit();
                }

                revitModelData.UiDocument.ActiveView = dupView;

                using (Transaction t = new Transaction(revitModelData.RvtDocument))
                {
                    t.Start("3D view adjustment");
                    revitModelData.RvtDocument.ActiveView.IsolateElementsTemporary(new List<ElementId> { new ElementId(roofViewModel.RoofId) });
                    revitModelData.RvtDocument.ActiveView.ConvertTemporaryHideIsolateToPermanent();

                    t.Commit();
                }
                return dupView.Id;
            }
            catch (Exception ex)
            {
                MessageHelper.ShowError(ex);
                return null;
            }
            finally
            {
                revitModelData.UiDocument.ActiveView = currentView;
            }
        }

        /// <summary>
        /// Creates the export folder under the user's temp path if it is absent, or else deletes
        /// its files so no output from an earlier run remains; subfolders are left as they are.
        /// </summary>
        private static string GetTempFolderPath()
        {
            var exportFolderPath = Path.Combine(Path.GetTempPath(), "Quaterex DorraVel Export Files");

            DirectoryInfo di = new DirectoryInfo(exportFolderPath);
            if (di.Exists)
            {
                var files = di.GetFiles();
                foreach (var file in files)
                {
                    // Read-only files are made writable first so Delete can remove them.
                    file.IsReadOnly = false;
                    file.Delete();
                }
            }
            else
            {
                Directory.CreateDirectory(exportFolderPath);
            }
            return exportFolderPath;
        }
        /// <summary>
        /// Lists the .dwg files in the folder GetTempFolderPath prepares, so after ExportRoofsToDWG
        /// it gives that export's files; an absent folder gives an empty list.
        /// </summary>
        public static List<FileInfo> GetCreatedFiles()
        {
            var exportFolderPath = Path.Combine(Path.GetTempPath(), "Quaterex DorraVel Export Files");
            List<FileInfo> fileNames = new List<FileInfo>();
            DirectoryInfo di = new DirectoryInfo(exportFolderPath);
            if (di.Exists)
            {
                var files = di.GetFiles("*.dwg");
                foreach (var file in files)
                {
                    fileNames.Add(file);
                }
            }
            return fileNames;
        }
    }
}
