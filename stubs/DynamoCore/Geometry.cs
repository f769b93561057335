// Stand-in for Dynamo's geometry library (ProtoGeometry): points, vectors, planes, curves and boxes as plain coordinates.
using System.Globalization;

namespace Autodesk.DesignScript.Geometry
{
    public partial class Point : Geometry
    {
        protected Point(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Point ByCoordinates(double x, double y, double z) => new Point(x, y, z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Point(X = {0:0.000}, Y = {1:0.000}, Z = {2:0.000})", X, Y, Z);
    }

    public partial class Vector : Geometry
    {
        protected Vector(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static Vector ByCoordinates(double x, double y, double z) => new Vector(x, y, z);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Vector(X = {0:0.000}, Y = {1:0.000}, Z = {2:0.000})", X, Y, Z);
    }

    public partial class Plane : Geometry
    {
        protected Plane(Point origin, Vector normal) { Origin = origin; Normal = normal; }

        public Point Origin { get; }

        public Vector Normal { get; }

        public static Plane ByOriginNormal(Point origin, Vector normal) => new Plane(origin, normal);
    }

    /// <summary>A curve kept as its start and end points.</summary>
    public partial class Curve : Geometry
    {
        /// <summary>
        /// The stub keeps only the two end points, so its curve has no shape between them. A Dynamo
        /// curve holds its full geometry, with points, length and parameters along it.
        /// </summary>
        protected Curve(Point start, Point end) { StartPoint = start; EndPoint = end; }

        public Point StartPoint { get; }

        public Point EndPoint { get; }
    }

    public partial class Line : Curve
    {
        protected Line(Point start, Point end) : base(start, end) { }

        public static Line ByStartPointEndPoint(Point start, Point end) => new Line(start, end);
    }

    public partial class BoundingBox
    {
        protected BoundingBox(Point min, Point max) { MinPoint = min; MaxPoint = max; }

        public Point MinPoint { get; }

        public Point MaxPoint { get; }

        public static BoundingBox ByCorners(Point min, Point max) => new BoundingBox(min, max);

        public override string ToString() => $"BoundingBox(MinPoint = {MinPoint}, MaxPoint = {MaxPoint})";
    }
}

namespace DSCore
{
    /// <summary>Dynamo's colour.</summary>
    public partial class Color
    {
        private Color(byte alpha, byte red, byte green, byte blue) { Alpha = alpha; Red = red; Green = green; Blue = blue; }

        public byte Alpha { get; }

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }

        public static Color ByARGB(int a = 255, int r = 0, int g = 0, int b = 0) => new Color((byte)a, (byte)r, (byte)g, (byte)b);

        public override string ToString() => $"Color(Red = {Red}, Green = {Green}, Blue = {Blue}, Alpha = {Alpha})";
    }
}

namespace ProtoCore.DSASM
{
    /// <summary>The node categories Dynamo's library groups nodes under.</summary>
    public static class CategoryName
    {
        public const string kCreate = "Create";
        public const string kQuery = "Query";
    }
}

namespace Autodesk.DesignScript.Interfaces
{
    /// <summary>Geometry that Dynamo can draw; held only so that the namespace exists for the files that import it.</summary>
    public interface IGraphicItem
    {
    }
}
