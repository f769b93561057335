// Stand-in for Dynamo's geometry tags, surface normals, planar curves pulled onto planes and poly-curves (ProtoGeometry), computed for real on the stand-in's planar polygons and lines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.DesignScript.Geometry
{
    /// <summary>Values a host attaches to a geometry under a name (DynamoRevit: the Revit reference it came from).</summary>
    public partial class Tags
    {
        private readonly Dictionary<string, object> tags = new Dictionary<string, object>();

        public object LookupTag(string name) => tags.TryGetValue(name, out var value) ? value : null;

        public void AddTag(string name, object value) => tags[name] = value;
    }

    public abstract partial class Geometry
    {
        public Tags Tags { get; } = new Tags();
    }

    public partial class Surface
    {
        /// <summary>The polygon is planar: the same unit normal everywhere, by the right-hand rule of its corners.</summary>
        public Vector NormalAtParameter(double u = 0.5, double v = 0.5)
        {
            double[] Side(int n) => Enumerable.Range(0, 3).Select(a => Corners[n][a] - Corners[0][a]).ToArray();
            var (p, q) = (Side(1), Side(2));
            var normal = new[] { p[1] * q[2] - p[2] * q[1], p[2] * q[0] - p[0] * q[2], p[0] * q[1] - p[1] * q[0] };
            var length = Math.Sqrt(normal.Sum(x => x * x));
            return Vector.ByCoordinates(normal[0] / length, normal[1] / length, normal[2] / length);
        }
    }

    public partial class Plane
    {
        public static Plane XY() => new Plane(Point.ByCoordinates(0, 0, 0), Vector.ByCoordinates(0, 0, 1));
    }

    public partial class Curve
    {
        /// <summary>A curve kept by two points is a straight line, which lies in a plane.</summary>
        public bool IsPlanar => true;

        /// <summary>The curve projected onto the plane along the plane's normal.</summary>
        public Curve PullOntoPlane(Plane plane)
        {
            Point Pull(Point p)
            {
                var n = plane.Normal;
                var length = Math.Sqrt(n.X * n.X + n.Y * n.Y + n.Z * n.Z);
                var d = ((p.X - plane.Origin.X) * n.X + (p.Y - plane.Origin.Y) * n.Y + (p.Z - plane.Origin.Z) * n.Z) / (length * length);
                return Point.ByCoordinates(p.X - d * n.X, p.Y - d * n.Y, p.Z - d * n.Z);
            }
            return Line.ByStartPointEndPoint(Pull(StartPoint), Pull(EndPoint));
        }
    }

    /// <summary>Curves joined end to end, kept as the first start and the last end.</summary>
    public partial class PolyCurve : Curve
    {
        protected PolyCurve(IList<Curve> curves) : base(curves.First().StartPoint, curves.Last().EndPoint) { }
    }
}

namespace Autodesk.DesignScript.Geometry
{
    public partial class Point
    {
        public double DistanceTo(Point other) => Math.Sqrt(Math.Pow(X - other.X, 2) + Math.Pow(Y - other.Y, 2) + Math.Pow(Z - other.Z, 2));
    }
}
