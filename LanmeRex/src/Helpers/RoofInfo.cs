/*
 * Gathers, for one Revit roof, its level id, its top faces as read by RevitModelReader, and the
 * positions of its slab shape vertices sorted by ascending Z. The constructor stores the roof and
 * the model data and then runs Initialize, which fills the other properties once; nothing
 * recomputes them later. GetClosestVertexToPoint and ToString both read the sorted vertex list, so
 * its first item is the lowest vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace LanmeRex.Helpers
{
    internal class RoofInfo
    {
        private RevitModelData RevitModelData { get; }
        internal RoofBase Roof { get; private set; }
        internal List<Face> RoofTopFaces { get; private set; }
        internal ElementId RoofLevelId { get; private set; }
        internal List<XYZ> OrderedRoofSlabShapeVertices { get; private set; }


        /// <summary>
        /// True when the slab shape editor supplied at least one vertex; a roof with no shape
        /// editor, or one with no vertices, gives an empty list and so false.
        /// </summary>
        internal bool IsValid => OrderedRoofSlabShapeVertices.Count > 0;




        internal RoofInfo(RoofBase roof, RevitModelData revitModelData)
        {
            Roof = roof;
            RevitModelData = revitModelData;

            Initialize();
        }

        /// <summary>
        /// Pairs each vertex with its distance to the point and folds the pairs, keeping the nearer
        /// one; on equal distances the earlier, lower vertex wins. With no vertices, Aggregate
        /// throws InvalidOperationException.
        /// </summary>
        internal Tuple<XYZ, double> GetClosestVertexToPoint(XYZ point)
        {
            return OrderedRoofSlabShapeVertices
                .Select(x=> new Tuple<XYZ,double>(x,x.DistanceTo(point)))
                .ToList()
                .Aggregate((x,y) => x.Item2 > y.Item2 ? y : x);
        }

        private void Initialize()
        {
            RoofLevelId = Roof.LevelId;
            RoofTopFaces = RevitModelReader.GetAllTopFacesFromRoof(RevitModelData,Roof);
            OrderedRoofSlabShapeVertices = GetVertices();
        }

        private List<XYZ> GetVertices()
        {
            var shapeEditor = Roof.SlabShapeEditor;

            if (shapeEditor == null)
                return new List<XYZ>();

            var slabShapeVertices = new List<XYZ>();

            foreach (SlabShapeVertex slabShapeVertex in shapeEditor.SlabShapeVertices)
            {
                slabShapeVertices.Add(slabShapeVertex.Position);
            }

            // Sorting by Z puts the lowest vertex first, which ToString prints as the minimum.
            return slabShapeVertices.OrderBy(x => x.Z).ToList();
        }

        public override string ToString()
        {
            var s = string.Empty;
            foreach (var roofTopFace in RoofTopFaces)
            {
                s += $"{roofTopFace.GetType()}\t{roofTopFace.Area,-16}\t{roofTopFace.GetHashCode()}\n";
            }
            return $"RoofInfo:\n" +
                   $"Lvl:{RoofLevelId.IntegerValue,-10}\t" +
                   $"Faces count:{RoofTopFaces.Count}\t" +
                   $"Vertices count:{OrderedRoofSlabShapeVertices.Count}\t" +
                   $"Min vert:{OrderedRoofSlabShapeVertices.First()}\n" +
                   $"TopFaces:\n{s}";
        }
    }
}
