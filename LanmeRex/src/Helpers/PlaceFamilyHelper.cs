/*
 * Places marker pins on roof faces: it finds a pin family symbol in the document, loading the
 * family file when the symbol is missing, then for each roof and each of its faces puts a
 * face-hosted instance at the face's parametric center. An existing instance of that symbol in the
 * active view within 0.1 of the point is reused instead of creating a new one. All placements run
 * inside one transaction group that is assimilated into a single undo step, and the result lists,
 * per roof, the ids of the pins on its faces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RevitShared.Helpers;

namespace LanmeRex.Helpers
{
    internal static class PlaceFamilyHelper
    {
        /// <summary>
        /// Returns an empty list when no pin symbol can be found or loaded; otherwise one RoofPin
        /// per input roof, in input order.
        /// </summary>
        internal static List<RoofPin> PlacePinFamilyOnFace(Document document, List<RoofFace> roofFace)
        {
            FamilySymbol familySymbol = null;

            Family family = LoadPinFamily(document);
            FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(typeof(Family));

            // Only pipe accessory families are searched. When none is named exactly "pin", the
            // symbol stays null and the load below is tried.
            IEnumerable<Family> families = collector.Cast<Family>().Where(f => f.FamilyCategoryId == new ElementId(BuiltInCategory.OST_PipeAccessory));
            // The name match is exact and case sensitive.
            Family pinFam = families.FirstOrDefault(x => x.Name.Equals(QuaterexConstants.ErrorPinFamilyName));
            if (pinFam != null)
                familySymbol = document.GetElement(pinFam.GetFamilySymbolIds().First()) as FamilySymbol;

            if (familySymbol == null)
            {
                family = LoadPinFamily(document);
                if (family != null)
                {
                    familySymbol = document.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                }
            }
            if (familySymbol == null) return new List<RoofPin>();
            else
            {
                // Existing instances are gathered once, before any placement, from the active view
                // only; pins created during this call are not added to this list.
                var instances = new FilteredElementCollector(document, document.ActiveView.Id).WhereElementIsNotElementType().WherePasses(new FamilyInstanceFilter(document, familySymbol.Id)).ToElements().Cast<FamilyInstance>().ToList();

                List<ElementId> ids = new List<ElementId>();
                List<RoofPin> roofPinList = new List<RoofPin>();

                using (TransactionGroup transGroup = new TransactionGroup(document, @"SG-PlacePin"))
                {
                    transGroup.Start();
                    foreach (var item in roofFace)
                    {
                        // A fresh list per roof keeps each RoofPin's ids separate.
                        ids = new List<ElementId>();
                        var roof = document.GetElement(new ElementId(item.RoofId)) as RoofBase;
                        foreach (Face face in item.Faces)
                        {
                            try
                            {
                                Face newFace = null;
                                Options op = new Options();
                                // Face references are only present on geometry read with
                                // ComputeReferences set, and the placement below needs
                                // newFace.Reference.
                                op.ComputeReferences = true;
                                var geometry = roof.get_Geometry(op);

                                foreach (GeometryObject obj in geometry)
                                {
                                    Solid solid = obj as Solid;
                                    if (null != solid)
                                    {
                                        foreach (Face f in solid.Faces)
                                        {
                                            // The passed face is matched to the freshly read
                                            // geometry by hash code.
                                            if (f.GetHashCode() == face.GetHashCode())
                                            {
                                                newFace = f;
                                                break;
                                            }
                                        }
                                        // Only the first Solid in the geometry is searched.
                                        break;
                                    }
                                }

                                BoundingBoxUV bb = newFace.GetBoundingBox();
                                // Midpoint of the face's UV bounds, e.g. Min (0,0) and Max (4,2)
                                // give (2,1); Evaluate maps it to a model point on the face.
                                UV projectCentroid = (bb.Max + bb.Min) / 2;
                                XYZ location = newFace.Evaluate(projectCentroid);
                                XYZ normal = newFace.ComputeNormal(projectCentroid);
                                // The reference direction is horizontal and perpendicular to the
                                // face normal. A level face has a vertical normal, so X is taken.
                                XYZ perp = normal.CrossProduct(XYZ.BasisZ);
                                // For example a normal of (1,0,0) gives (0,-1,0), while (0,0,1)
                                // gives zero length and falls back to X.
                                if (perp.IsZeroLength())
                                    perp = XYZ.BasisX;
                                // The tolerance is 0.1 in Revit internal units; the location cast
                                // expects each collected instance to be point-placed.
                                FamilyInstance result = instances.FirstOrDefault(x => (x.Location as LocationPoint).Point.IsAlmostEqualTo(location, 0.1));

                                if (result == null)
                                {
                                    FamilyInstance pin = null;
                                    using (Transaction trans = new Transaction(document, @"SG-Pin"))
                                    {
                                        trans.Start();
                                        // A symbol must be active before instances of it can be
                                        // created; Regenerate makes the activation take effect
                                        // inside this transaction.
                                        if (!familySymbol.IsActive)
                                        {
                                            familySymbol.Activate();
                                            document.Regenerate();
                                        }
                                        pin = document.Create.NewFamilyInstance(newFace.Reference, location, perp, familySymbol);
                                        trans.Commit();
                                    }
                                    ids.Add(pin.Id);
                                }
                                else
                                {
                                    ids.Add(result.Id);
                                }
                            }
                            catch (Exception err)
                            {
                                // Any failure on one face, including no matching face being found,
                                // is shown to the user and that face gets no id; the loop goes on
                                // with the next face.
                                MessageHelper.ShowError("Error while placing pin on face.", err);
                            }
                        }
                        // Added even when every face failed, so a roof can appear with an empty
                        // PinIds list.
                        roofPinList.Add(new RoofPin { RoofId = item.RoofId, PinIds = ids });
                    }
                    // Merges the per-pin transactions into one undo entry.
                    transGroup.Assimilate();
                }
                return roofPinList;
            }
        }

        /// <summary>
        /// Loads pin family into project
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <returns></returns>
        internal static Family LoadPinFamily(Document document)
        {
            string familyPath = GetFamilyPath();
            Family pinFamily = null;
            // When the file is absent no transaction is opened and null is returned.
            if (File.Exists(familyPath))
            {
                using (Transaction transaction = new Transaction(document))
                {
                    transaction.Start(@"SG-LoadPinFamily");
                    document.LoadFamily(familyPath, out pinFamily);
                    transaction.Commit();
                }
            }
            return pinFamily;
        }

        /// <summary>
        /// Gets path to pin family
        /// </summary>
        /// <returns></returns>
        internal static string GetFamilyPath()
        {
            // The file name is the pin family constant plus .rfa; the folder lookup is left to the
            // shared helper.
            return InsertFamiliesHelper.GetFilePath(QuaterexConstants.ErrorPinFamilyName + ".rfa");
        }
    }
}
