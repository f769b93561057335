// Stand-in for Revit's geometry: points, lines, planes, planar faces and solids, references, locations and colours, computed for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        internal double DotProduct(XYZ other) => X * other.X + Y * other.Y + Z * other.Z;

        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);

        public XYZ Normalize()
        {
            var length = Math.Sqrt(DotProduct(this));
            return new XYZ(X / length, Y / length, Z / length);
        }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);

        internal XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);

        public override string ToString() => FormattableString.Invariant($"({X}, {Y}, {Z})");
    }

    public abstract partial class Curve
    {
        /// <summary>0: the start, 1: the end.</summary>
        public abstract XYZ GetEndPoint(int index);

        /// <summary>The point at a parameter: normalized, 0 is the start and 1 the end; raw, the length from the start.</summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);
    }

    /// <summary>A straight line through two points; unbound lines keep their origin and direction.</summary>
    public partial class Line : Curve
    {
        internal Line(XYZ start, XYZ end, bool isBound = true)
        {
            Start = start;
            End = end;
            IsBound = isBound;
        }

        internal XYZ Start { get; }

        internal XYZ End { get; }

        internal bool IsBound { get; }

        /// <summary>
        /// Revit throws when the two points lie closer than its short-curve tolerance. This stub
        /// makes the line whatever their distance, even zero.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin + direction.Normalize(), false);

        public Line CreateReversed() => IsBound ? new Line(End, Start) : new Line(Start, Start - (End - Start), false);

        public override XYZ Evaluate(double parameter, bool normalized) =>
            Start + (End - Start).Multiply(normalized ? parameter : parameter / Math.Sqrt((End - Start).DotProduct(End - Start)));

        /// <summary>
        /// For an unbound line this returns the stored points, while Revit throws because an
        /// unbound curve has no end points.
        /// </summary>
        public override XYZ GetEndPoint(int index) => index switch
        {
            0 => Start,
            1 => End,
            _ => throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(index))
        };
    }

    /// <summary>A placement: origin and three basis vectors.</summary>
    public partial class Transform
    {
        internal Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public static Transform Identity => CreateTranslation(new XYZ(0, 0, 0));

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1));

        public XYZ Origin { get; }

        public XYZ BasisX { get; }

        public XYZ BasisY { get; }

        public XYZ BasisZ { get; }

        public XYZ OfPoint(XYZ point) => Origin + BasisX.Multiply(point.X) + BasisY.Multiply(point.Y) + BasisZ.Multiply(point.Z);
    }

    /// <summary>A box between Min and Max in the coordinates of its Transform (none: the model's).</summary>
    public partial class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }

        public Transform Transform { get; set; } = Transform.Identity;
    }

    public partial class Plane
    {
        internal Plane(XYZ origin, XYZ normal)
        {
            Origin = origin;
            Normal = normal.Normalize();
        }

        public XYZ Origin { get; }

        public XYZ Normal { get; }
    }

    public enum SetComparisonResult
    {
        LeftEmpty = 1,
        RightEmpty = 2,
        BothEmpty = 3,
        Subset = 4,
        Superset = 8,
        Overlap = 16,
        Disjoint = 32,
        Equal = 64
    }

    /// <summary>A planar face: a closed polygon of vertices.</summary>
    public partial class Face
    {
        private readonly List<XYZ> vertices;

        internal Face(IEnumerable<XYZ> vertices, Reference reference)
        {
            this.vertices = vertices.ToList();
            Reference = reference;
        }

        public Reference Reference { get; }

        /// <summary>Overlap when the line (bound: between its ends) meets the polygon, else Disjoint.</summary>
        public SetComparisonResult Intersect(Curve curve)
        {
            // Only a Line is taken here, and any other curve throws InvalidCastException. Revit's
            // Face.Intersect accepts every kind of Curve.
            var line = (Line)curve;
            var normal = ComputeNormal(null);
            var direction = line.End - line.Start;
            var denominator = normal.DotProduct(direction);
            if (Math.Abs(denominator) < 1e-9) return SetComparisonResult.Disjoint;
            var t = normal.DotProduct(vertices[0] - line.Start) / denominator;
            if (line.IsBound && (t < -1e-9 || t > 1 + 1e-9)) return SetComparisonResult.Disjoint;
            var point = line.Start + direction.Multiply(t);
            // The point is inside when it lies on the same side of every edge.
            var sides = vertices.Select((v, i) => normal.DotProduct((vertices[(i + 1) % vertices.Count] - v).CrossProduct(point - v))).ToList();
            return sides.All(s => s >= -1e-9) || sides.All(s => s <= 1e-9) ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }

    public partial class FaceArray : IEnumerable
    {
        private readonly List<Face> faces;

        internal FaceArray(IEnumerable<Face> faces) { this.faces = faces.ToList(); }

        public IEnumerator GetEnumerator() => faces.GetEnumerator();
    }

    public partial class Solid
    {
        internal Solid(IEnumerable<Face> faces) { Faces = new FaceArray(faces); }

        public FaceArray Faces { get; }
    }

    public enum ElementReferenceType
    {
        REFERENCE_TYPE_NONE = 0,
        REFERENCE_TYPE_LINEAR = 1,
        REFERENCE_TYPE_SURFACE = 2,
        REFERENCE_TYPE_FOREIGN = 3,
        REFERENCE_TYPE_INSTANCE = 4,
        REFERENCE_TYPE_CUT_EDGE = 5,
        REFERENCE_TYPE_MESH = 6
    }

    /// <summary>A reference to an element or to a named reference of a family instance, with the plane it lies in when known.</summary>
    public partial class Reference
    {
        internal Reference(ElementId elementId, ElementReferenceType type, string name = null, Plane plane = null, XYZ globalPoint = null)
        {
            ElementId = elementId;
            ElementReferenceType = type;
            Name = name;
            Plane = plane;
            GlobalPoint = globalPoint;
        }

        public ElementId ElementId { get; }

        public ElementId LinkedElementId { get; private set; } = ElementId.InvalidElementId;

        public ElementReferenceType ElementReferenceType { get; }

        public XYZ GlobalPoint { get; }

        internal string Name { get; }

        internal Plane Plane { get; }

        public Reference CreateLinkReference(RevitLinkInstance linkInstance) =>
            new Reference(linkInstance.Id, ElementReferenceType, Name, Plane, GlobalPoint) { LinkedElementId = ElementId };

        /// <summary>Reads "uniqueId[:n:INSTANCE:symbolUniqueId]:n:KIND" (KIND SURFACE, LINEAR, ...) against the document's elements.</summary>
        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            var parts = representation.Split(':');
            var element = document.Elements.Values.FirstOrDefault(e => e.UniqueId == parts[0])
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException($"No element has the unique id {parts[0]}.");
            var type = Enum.TryParse("REFERENCE_TYPE_" + parts[parts.Length - 1], out ElementReferenceType kind) ? kind : ElementReferenceType.REFERENCE_TYPE_NONE;
            // Only the element and the kind are kept. The reference has no name or plane, so
            // SketchPlane.Create throws for it, whereas Revit's parsed reference keeps the
            // geometry it names.
            return new Reference(element.Id, type);
        }
    }

    public abstract partial class Location
    {
        /// <summary>Moves the stated geometry point by point.</summary>
        internal abstract void Map(Func<XYZ, XYZ> map);
    }

    public partial class LocationPoint : Location
    {
        internal LocationPoint(XYZ point) { Point = point; }

        public XYZ Point { get; private set; }

        internal override void Map(Func<XYZ, XYZ> map) => Point = map(Point);
    }

    public partial class LocationCurve : Location
    {
        internal LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; private set; }

        /// <summary>Lines map by their two points; the model states no other kind of curve.</summary>
        internal override void Map(Func<XYZ, XYZ> map)
        {
            if (Curve is Line line) Curve = new Line(map(line.Start), map(line.End), line.IsBound);
        }
    }

    public partial class Element
    {
        private string uniqueId;

        /// <summary>Where the element is; set from the model file as [x, y, z] (a point) or [[x, y, z], [x, y, z]] (a line).</summary>
        public Location Location { get; set; }

        /// <summary>The model file's unique id, or one made when first asked for and kept.</summary>
        public string UniqueId
        {
            get => uniqueId ??= $"{Guid.NewGuid()}-{Id.Value:x8}";
            set => uniqueId = value;
        }
    }

    public static partial class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            var element = document.GetElement(elementToMove) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
            element.Location?.Map(p => p + translation);
        }
    }

    /// <summary>A sketch plane made from a planar reference.</summary>
    public partial class SketchPlane : Element, IDisposable
    {
        private Plane plane;

        public static SketchPlane Create(Document document, Reference planarReference)
        {
            var sketchPlane = new SketchPlane
            {
                plane = planarReference.Plane ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The model states no plane for this reference.")
            };
            document.Add(sketchPlane);
            return sketchPlane;
        }

        public Plane GetPlane() => plane;

        public void Dispose() { }
    }

    public partial class RevitLinkInstance : Element
    {
    }

    public partial class Document
    {
        public bool IsLinked { get; set; }
    }

    public partial class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }

        public override string ToString() => $"{Red}, {Green}, {Blue}";
    }
}
