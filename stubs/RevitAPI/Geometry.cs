// Stand-in for Revit's API (RevitAPI.dll): Revit is a CAD host and is not rebuilt here. It holds
// only what the LanmeRex add-in calls, doing plain in-memory work (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A point or vector in feet.
    /// </summary>
    public class XYZ
    {
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ other) => new XYZ(X + other.X, Y + other.Y, Z + other.Z);

        /// <summary>
        /// Subtract, Multiply, DotProduct, GetLength and Normalize are internal in this stub, so
        /// add-in code cannot call them, whereas Revit's XYZ makes them public and also offers +, -
        /// and * operators, which this stub lacks.
        /// </summary>
        internal XYZ Subtract(XYZ other) => new XYZ(X - other.X, Y - other.Y, Z - other.Z);

        internal XYZ Multiply(double factor) => new XYZ(X * factor, Y * factor, Z * factor);

        internal double DotProduct(XYZ other) => X * other.X + Y * other.Y + Z * other.Z;

        internal double GetLength() => Math.Sqrt(DotProduct(this));

        public bool IsZeroLength() => GetLength() < 1e-9;

        internal XYZ Normalize() => Multiply(1 / GetLength());

        public XYZ CrossProduct(XYZ other) => new XYZ(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);

        public double DistanceTo(XYZ other) => Subtract(other).GetLength();

        /// <summary>
        /// The angle between the two vectors, from 0 to pi.
        /// </summary>
        public double AngleTo(XYZ other) => Math.Acos(Math.Max(-1, Math.Min(1, Normalize().DotProduct(other.Normalize()))));

        public bool IsAlmostEqualTo(XYZ other, double tolerance) => DistanceTo(other) <= tolerance;

        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    /// <summary>
    /// A point in a face's own parameters.
    /// </summary>
    public class UV
    {
        public UV() : this(0, 0)
        {
        }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }

        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);

        public static UV operator /(UV a, double divisor) => new UV(a.U / divisor, a.V / divisor);
    }

    public class BoundingBoxUV
    {
        internal BoundingBoxUV(UV min, UV max)
        {
            Min = min;
            Max = max;
        }

        public UV Min { get; }
        public UV Max { get; }
    }

    public class Options
    {
        /// <summary>
        /// The stub never reads this flag, because Element.get_Geometry ignores its options and
        /// every face keeps the Reference it was given. In Revit, a face's Reference is null unless
        /// the geometry was read with ComputeReferences set to true.
        /// </summary>
        public bool ComputeReferences { get; set; }
    }

    /// <summary>
    /// Points at one geometry object of one element.
    /// </summary>
    public class Reference
    {
        internal Reference(ElementId elementId, GeometryObject geometryObject)
        {
            ElementId = elementId;
            GeometryObject = geometryObject;
        }

        public ElementId ElementId { get; }
        internal GeometryObject GeometryObject { get; }
    }

    public abstract class GeometryObject
    {
    }

    public class GeometryElement : IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(params GeometryObject[] objects)
        {
            this.objects = objects.ToList();
        }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        internal Solid(IList<Face> faces)
        {
            Faces = faces;
        }

        public IList<Face> Faces { get; }
    }

    /// <summary>
    /// A straight edge; it tessellates to its two end points.
    /// </summary>
    public class Edge
    {
        private readonly XYZ start;
        private readonly XYZ end;

        internal Edge(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        public IList<XYZ> Tessellate() => new List<XYZ> { start, end };
    }

    public class EdgeArray : List<Edge>
    {
        internal EdgeArray(IList<XYZ> loop)
        {
            for (var i = 0; i < loop.Count; i++)
                Add(new Edge(loop[i], loop[(i + 1) % loop.Count]));
        }
    }

    /// <summary>
    /// A face of an element. Reference is set when the face is given to its element.
    /// </summary>
    public abstract class Face : GeometryObject
    {
        public Reference Reference { get; internal set; }
        public abstract double Area { get; }
        public abstract IList<EdgeArray> EdgeLoops { get; }
        public abstract XYZ Evaluate(UV params2d);
        public abstract XYZ ComputeNormal(UV point);
        public abstract BoundingBoxUV GetBoundingBox();
        internal abstract Face Copy();

        /// <summary>
        /// The distance along the ray to where it meets this face, or null when it misses.
        /// </summary>
        internal abstract double? Intersect(XYZ origin, XYZ direction);
    }

    /// <summary>
    /// A flat polygon. Its u axis runs from the first vertex to the second, and its normal
    /// follows the vertex order (counter-clockwise seen from the normal's side).
    /// </summary>
    public class PlanarFace : Face
    {
        private const double Tolerance = 1e-9;
        private readonly IList<XYZ> vertices;
        private readonly XYZ newell;
        private readonly XYZ xDirection;
        private readonly XYZ yDirection;

        public PlanarFace(IList<XYZ> vertices)
        {
            this.vertices = vertices;
            newell = new XYZ(0, 0, 0);
            for (var i = 0; i < vertices.Count; i++)
                newell = newell.Add(vertices[i].CrossProduct(vertices[(i + 1) % vertices.Count]));
            FaceNormal = newell.Normalize();
            xDirection = vertices[1].Subtract(vertices[0]).Normalize();
            yDirection = FaceNormal.CrossProduct(xDirection);
        }

        public XYZ FaceNormal { get; }
        public override double Area => newell.GetLength() / 2;
        public override IList<EdgeArray> EdgeLoops => new List<EdgeArray> { new EdgeArray(vertices) };

        public override XYZ Evaluate(UV params2d) => vertices[0].Add(xDirection.Multiply(params2d.U)).Add(yDirection.Multiply(params2d.V));

        public override XYZ ComputeNormal(UV point) => FaceNormal;

        private UV Project(XYZ point)
        {
            var offset = point.Subtract(vertices[0]);
            return new UV(offset.DotProduct(xDirection), offset.DotProduct(yDirection));
        }

        public override BoundingBoxUV GetBoundingBox()
        {
            var uvs = vertices.Select(Project).ToList();
            return new BoundingBoxUV(new UV(uvs.Min(p => p.U), uvs.Min(p => p.V)), new UV(uvs.Max(p => p.U), uvs.Max(p => p.V)));
        }

        internal override Face Copy() => new PlanarFace(vertices);

        internal override double? Intersect(XYZ origin, XYZ direction)
        {
            var denominator = direction.DotProduct(FaceNormal);
            if (Math.Abs(denominator) < Tolerance)
                return null;
            var distance = vertices[0].Subtract(origin).DotProduct(FaceNormal) / denominator;
            if (distance < 0)
                return null;
            return Contains(Project(origin.Add(direction.Multiply(distance)))) ? distance : (double?)null;
        }

        /// <summary>
        /// Points on the boundary count as inside.
        /// </summary>
        private bool Contains(UV point)
        {
            var polygon = vertices.Select(Project).ToList();
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                UV a = polygon[j], b = polygon[i];
                double du = b.U - a.U, dv = b.V - a.V;
                var t = Math.Max(0, Math.Min(1, ((point.U - a.U) * du + (point.V - a.V) * dv) / (du * du + dv * dv)));
                if (Math.Sqrt(Math.Pow(a.U + t * du - point.U, 2) + Math.Pow(a.V + t * dv - point.V, 2)) < 1e-6)
                    return true;
                if ((a.V > point.V) != (b.V > point.V) && point.U < a.U + (point.V - a.V) * du / dv)
                    inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>
    /// The surface swept between two straight edges, a0-a1 at v = 0 and b0-b1 at v = 1, with u
    /// running along them from 0 to 1.
    /// </summary>
    public class RuledFace : Face
    {
        private readonly XYZ a0, a1, b0, b1;

        public RuledFace(XYZ a0, XYZ a1, XYZ b0, XYZ b1)
        {
            this.a0 = a0;
            this.a1 = a1;
            this.b0 = b0;
            this.b1 = b1;
        }

        private XYZ DerivativeU(double v) => a1.Subtract(a0).Multiply(1 - v).Add(b1.Subtract(b0).Multiply(v));

        private XYZ DerivativeV(double u) => b0.Subtract(a0).Add(b1.Subtract(b0).Subtract(a1.Subtract(a0)).Multiply(u));

        /// <summary>
        /// Summed over a 16 by 16 grid of the parameters.
        /// </summary>
        public override double Area
        {
            get
            {
                const int steps = 16;
                var area = 0.0;
                for (var i = 0; i < steps; i++)
                    for (var j = 0; j < steps; j++)
                        area += DerivativeU((j + 0.5) / steps).CrossProduct(DerivativeV((i + 0.5) / steps)).GetLength();
                return area / (steps * steps);
            }
        }

        public override IList<EdgeArray> EdgeLoops => new List<EdgeArray> { new EdgeArray(new[] { a0, a1, b1, b0 }) };

        public override XYZ Evaluate(UV params2d) =>
            a0.Add(a1.Subtract(a0).Multiply(params2d.U)).Multiply(1 - params2d.V).Add(b0.Add(b1.Subtract(b0).Multiply(params2d.U)).Multiply(params2d.V));

        public override XYZ ComputeNormal(UV point) => DerivativeU(point.V).CrossProduct(DerivativeV(point.U)).Normalize();

        public override BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(new UV(0, 0), new UV(1, 1));

        internal override Face Copy() => new RuledFace(a0, a1, b0, b1);

        /// <summary>
        /// Met as the two triangles between its corners.
        /// </summary>
        internal override double? Intersect(XYZ origin, XYZ direction) =>
            new PlanarFace(new[] { a0, a1, b1 }).Intersect(origin, direction) ?? new PlanarFace(new[] { a0, b1, b0 }).Intersect(origin, direction);
    }

    public enum FindReferenceTarget
    {
        /// <summary>
        /// Revit's FindReferenceTarget has further targets, such as Element, Edge, Curve, Mesh and
        /// All. This stub offers only Face, and its ReferenceIntersector ignores the target and
        /// always tests faces.
        /// </summary>
        Face
    }

    public class ReferenceWithContext
    {
        private readonly Reference reference;

        internal ReferenceWithContext(Reference reference)
        {
            this.reference = reference;
        }

        public Reference GetReference() => reference;
    }

    /// <summary>
    /// Casts a ray against the faces of one element, if the view shows it. Hits come nearest
    /// first.
    /// </summary>
    public class ReferenceIntersector
    {
        private readonly ElementId targetId;
        private readonly View3D view;

        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d)
        {
            targetId = targetElementId;
            view = view3d ?? throw new ArgumentNullException(nameof(view3d));
        }

        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var target = view.Document.GetElement(targetId);
            if (target == null || !view.Shows(target))
                return new List<ReferenceWithContext>();
            return target.Faces
                .Select(face => new { face, distance = face.Intersect(origin, direction) })
                .Where(hit => hit.distance != null)
                .OrderBy(hit => hit.distance)
                .Select(hit => new ReferenceWithContext(hit.face.Reference))
                .ToList();
        }
    }
}
