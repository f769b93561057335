// Stand-in for RevitNodes' geometry conversion: Revit geometry in feet to Dynamo geometry in the document's display length unit, and back.
using System;
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using RevitServices.Persistence;
using DB = Autodesk.Revit.DB;
using Point = Autodesk.DesignScript.Geometry.Point;
using Plane = Autodesk.DesignScript.Geometry.Plane;
using Curve = Autodesk.DesignScript.Geometry.Curve;
using Line = Autodesk.DesignScript.Geometry.Line;

namespace Revit.GeometryConversion
{
    public static partial class GeometryPrimitiveConverter
    {
        /// <summary>Dynamo length units per foot.</summary>
        internal static double HostToDynamo
        {
            get
            {
                var units = DocumentManager.Instance.CurrentDBDocument.GetUnits();
                return UnitUtils.ConvertFromInternalUnits(1, units.GetFormatOptions(SpecTypeId.Length).GetUnitTypeId());
            }
        }

        private static double Scale(bool convertUnits) => convertUnits ? HostToDynamo : 1;

        public static XYZ ToXyz(this Point point, bool convertUnits = true) => new XYZ(point.X, point.Y, point.Z) / Scale(convertUnits);

        public static XYZ ToXyz(this Vector vector, bool convertUnits = false) => new XYZ(vector.X, vector.Y, vector.Z) / Scale(convertUnits);

        public static XYZ ToRevitType(this Point point, bool convertUnits = true) => point.ToXyz(convertUnits);

        public static Point ToPoint(this XYZ xyz, bool convertUnits = true)
        {
            var scale = Scale(convertUnits);
            return Point.ByCoordinates(xyz.X * scale, xyz.Y * scale, xyz.Z * scale);
        }

        public static Vector ToVector(this XYZ xyz, bool convertUnits = false)
        {
            var scale = Scale(convertUnits);
            return Vector.ByCoordinates(xyz.X * scale, xyz.Y * scale, xyz.Z * scale);
        }

        public static Plane ToPlane(this DB.Plane plane, bool convertUnits = true) => Plane.ByOriginNormal(plane.Origin.ToPoint(convertUnits), plane.Normal.ToVector());

        public static BoundingBox ToProtoType(this BoundingBoxXYZ box, bool convertUnits = true)
        {
            var transform = box.Transform ?? Transform.Identity;
            return BoundingBox.ByCorners(transform.OfPoint(box.Min).ToPoint(convertUnits), transform.OfPoint(box.Max).ToPoint(convertUnits));
        }

        public static double ToDegrees(this double radians) => radians * 180 / Math.PI;

        public static double ToRadians(this double degrees) => degrees * Math.PI / 180;
    }

    public static partial class ProtoToRevitCurve
    {
        /// <summary>
        /// In this stub, any Dynamo curve becomes a straight Revit line between its end points.
        /// RevitNodes instead keeps arcs, ellipses and splines as Revit curves of their own kind.
        /// </summary>
        public static DB.Curve ToRevitType(this Curve curve, bool performHostUnitConversion = true)
        {
            return DB.Line.CreateBound(curve.StartPoint.ToXyz(performHostUnitConversion), curve.EndPoint.ToXyz(performHostUnitConversion));
        }
    }

    public static partial class RevitToProtoCurve
    {
        internal const string ReferenceTag = "RevitCurveReference";

        /// <summary>The Dynamo curve is tagged with the Revit curve's reference, if it has one (a curve of an element's geometry).</summary>
        public static Curve ToProtoType(this DB.Curve curve, bool performHostUnitConversion = true)
        {
            // In this stub, any Revit curve likewise becomes a Dynamo line between its end points,
            // whereas RevitNodes converts arcs and splines to matching Dynamo curves.
            var line = Line.ByStartPointEndPoint(curve.GetEndPoint(0).ToPoint(performHostUnitConversion), curve.GetEndPoint(1).ToPoint(performHostUnitConversion));
            if (curve.Reference != null) line.Tags.AddTag(ReferenceTag, curve.Reference);
            return line;
        }
    }
}
