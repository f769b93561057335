// Stand-in for Revit's solid geometry: an element's geometry is the box of its bounding box (or of its location), solids are unions of boxes measured and intersected for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitNodes")]

namespace Autodesk.Revit.DB
{
    public partial class Options
    {
        public bool ComputeReferences { get; set; }

        /// <summary>Kept only: every stand-in geometry is visible.</summary>
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public abstract partial class GeometryObject
    {
        internal abstract GeometryObject Transformed(Transform transform);
    }

    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }

        public GeometryElement GetTransformed(Transform transform) => new GeometryElement(objects.Select(x => x.Transformed(transform)));

        internal override GeometryObject Transformed(Transform transform) => GetTransformed(transform);

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A family's geometry placed by a transform.</summary>
    public partial class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement symbolGeometry;

        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            this.symbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public Transform Transform { get; }

        public GeometryElement GetSymbolGeometry() => symbolGeometry;

        internal override GeometryObject Transformed(Transform transform) => new GeometryInstance(symbolGeometry, transform.Multiply(Transform));
    }

    /// <summary>A union of axis-aligned boxes in feet; its faces are the outer skin of the boxes.</summary>
    public partial class Solid : GeometryObject
    {
        private IReadOnlyList<double[]> boxes;

        /// <summary>Faces get references to the owner (surfaces with their plane, edges linear) when an owner is given.</summary>
        internal Solid(IReadOnlyList<double[]> boxes, ElementId owner = null) : this(BoxSolids.Faces(boxes).Select(x => BoxFace(x, owner)))
        {
            this.boxes = boxes;
        }

        internal IReadOnlyList<double[]> Boxes =>
            boxes ??= BoxSolids.FromFaces(Faces.Cast<Face>().Select(f => f.Vertices.Select(p => new[] { p.X, p.Y, p.Z }).ToArray()));

        public double Volume => BoxSolids.Volume(Boxes);

        public double SurfaceArea => BoxSolids.SurfaceArea(Boxes);

        private static Face BoxFace(double[][] corners, ElementId owner)
        {
            var points = corners.Select(p => new XYZ(p[0], p[1], p[2])).ToList();
            var normal = (points[1] - points[0]).CrossProduct(points[2] - points[0]);
            return new Face(points, owner == null ? null : new Reference(owner, ElementReferenceType.REFERENCE_TYPE_SURFACE, plane: new Plane(points[0], normal)));
        }

        internal override GeometryObject Transformed(Transform transform) =>
            new Solid(BoxSolids.Map(Boxes, p =>
            {
                var point = transform.OfPoint(new XYZ(p[0], p[1], p[2]));
                return new[] { point.X, point.Y, point.Z };
            }));
    }

    public partial class Face
    {
        internal IReadOnlyList<XYZ> Vertices => vertices;

        /// <summary>The face is planar: the same normal at every point.</summary>
        public XYZ ComputeNormal(UV point) => (vertices[1] - vertices[0]).CrossProduct(vertices[2] - vertices[0]).Normalize();

        /// <summary>One loop: the polygon's sides, referenced as linear references of the face's element.</summary>
        public EdgeArrayArray EdgeLoops => new EdgeArrayArray(new[]
        {
            new EdgeArray(vertices.Select((v, i) => new Edge(
                Line.CreateBound(v, vertices[(i + 1) % vertices.Count]),
                Reference == null ? null : new Reference(Reference.ElementId, ElementReferenceType.REFERENCE_TYPE_LINEAR))))
        });
    }

    public partial class EdgeArrayArray : IEnumerable
    {
        private readonly List<EdgeArray> loops;

        internal EdgeArrayArray(IEnumerable<EdgeArray> loops) { this.loops = loops.ToList(); }

        public IEnumerator GetEnumerator() => loops.GetEnumerator();
    }

    public partial class EdgeArray : IEnumerable
    {
        private readonly List<Edge> edges;

        internal EdgeArray(IEnumerable<Edge> edges) { this.edges = edges.ToList(); }

        public IEnumerator GetEnumerator() => edges.GetEnumerator();
    }

    public partial class Edge
    {
        private readonly Curve curve;

        internal Edge(Curve curve, Reference reference)
        {
            this.curve = curve;
            Reference = reference;
        }

        public Reference Reference { get; }

        public Curve AsCurve() => curve;
    }

    public partial class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }
    }

    public partial class Element
    {
        /// <summary>One solid, the box of ModelOutline, faces referenced when the options compute references; null when the model states no box.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            var outline = ModelOutline();
            if (outline == null) return null;
            var (min, max) = (outline.MinimumPoint, outline.MaximumPoint);
            var box = new[] { min.X, min.Y, min.Z, max.X, max.Y, max.Z };
            return new GeometryElement(new[] { new Solid(new[] { box }, options.ComputeReferences ? Id : null) });
        }
    }

    /// <summary>Passes elements whose solids share volume with the solid (touching does not count).</summary>
    public partial class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        private readonly Solid solid;

        public ElementIntersectsSolidFilter(Solid solid) { this.solid = solid; }

        internal override bool Passes(Element element) =>
            element.get_Geometry(new Options())?.OfType<Solid>().Any(x => BoxSolids.Intersect(x.Boxes, solid.Boxes).Count > 0) == true;
    }

    public enum BooleanOperationsType
    {
        Union = 0,
        Intersect = 2
    }

    public static partial class BooleanOperationsUtils
    {
        /// <summary>Intersect keeps the common boxes; Union keeps the boxes of both (measured without counting overlaps twice).</summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType) => booleanType switch
        {
            BooleanOperationsType.Intersect => new Solid(BoxSolids.Intersect(solid0.Boxes, solid1.Boxes)),
            BooleanOperationsType.Union => new Solid(solid0.Boxes.Concat(solid1.Boxes).ToList()),
            _ => throw new Autodesk.Revit.Exceptions.ArgumentException($"Unknown boolean operation {booleanType}.")
        };
    }

    public enum TessellatedShapeBuilderTarget
    {
        AnyGeometry = 0,
        Solid = 1,
        Mesh = 2
    }

    public enum TessellatedShapeBuilderFallback
    {
        Mesh = 0,
        Abort = 1
    }

    /// <summary>Named by callers' using aliases; Dynamo's TransactionManager opens and closes the stand-in's transactions.</summary>
    public partial class Transaction
    {
    }
}
