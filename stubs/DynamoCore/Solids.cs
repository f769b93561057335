// Stand-in for Dynamo's solids, faces and surfaces (ProtoGeometry): a solid is a union of axis-aligned boxes in Dynamo's length unit, the same form as the Revit stand-in's.
using System.Collections.Generic;
using System.Linq;
using StandIn;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitNodes")]

namespace Autodesk.DesignScript.Geometry
{
    public partial class Solid : Geometry
    {
        internal Solid(IReadOnlyList<double[]> boxes) { Boxes = boxes; }

        internal IReadOnlyList<double[]> Boxes { get; }

        /// <summary>The outer skin of the boxes, as rectangles.</summary>
        public Face[] Faces => BoxSolids.Faces(Boxes).Select(x => new Face(new Surface(x))).ToArray();

        public Vertex[] Vertices => BoxSolids.Faces(Boxes).SelectMany(x => x).Select(p => (p[0], p[1], p[2])).Distinct()
            .Select(p => new Vertex(Point.ByCoordinates(p.Item1, p.Item2, p.Item3))).ToArray();

        public double DistanceTo(Solid other) => BoxSolids.Distance(Boxes, other.Boxes);

        public Solid Union(Solid solid) => new Solid(Boxes.Concat(solid.Boxes).ToList());

        /// <summary>The solid the (axis-aligned) surfaces enclose.</summary>
        public static Solid ByJoinedSurfaces(IEnumerable<Surface> surfaces) => new Solid(BoxSolids.FromFaces(surfaces.Select(x => x.Corners)));

        public override string ToString() => "Solid";
    }

    /// <summary>A planar polygon kept as its corners {x, y, z}.</summary>
    public partial class Surface : Geometry
    {
        internal Surface(double[][] corners) { Corners = corners; }

        internal double[][] Corners { get; }

        public override string ToString() => "Surface";
    }

    public partial class Face
    {
        private readonly Surface surface;

        internal Face(Surface surface) { this.surface = surface; }

        public Surface SurfaceGeometry() => surface;
    }

    public partial class Vertex
    {
        internal Vertex(Point point) { PointGeometry = point; }

        public Point PointGeometry { get; }
    }
}
