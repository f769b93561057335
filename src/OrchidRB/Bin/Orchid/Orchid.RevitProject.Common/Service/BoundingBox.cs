/*
 * Turns a Dynamo bounding box into Revit min and max corners, optionally grown by a tolerance.
 * Both ElementIntersect overloads use those corners to collect Revit elements whose bounding boxes
 * intersect the box, and PointInside uses them to test one point. BoxPoints is the shared step:
 * the two ElementIntersect overloads wrap its corners in a Revit Outline, while PointInside
 * compares coordinates directly.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;

using Dynamo.Graph.Nodes;

using Orchid.Internals;
using Orchid.RevitProject.Common;

using Revit.GeometryConversion;

using Point = Autodesk.DesignScript.Geometry.Point;
using Vector = Autodesk.DesignScript.Geometry.Vector;
using DB = Autodesk.Revit.DB;

namespace Orchid.Common.Geometry
{
    public class BoundingBox
    {
        /// <summary>
        /// Only the static node methods are meant to be used, so no instance can be created.
        /// </summary>
        private BoundingBox() {}


        #region Internals

        /// <summary>
        /// This field is shared by every call and reloaded from Document.Current before each use,
        /// so queries always run against the active document.
        /// </summary>
        private static DB.Document? _document;

        /// <summary>
        /// Returns a two-item list with the min corner first and the max corner second. The
        /// tolerance is subtracted from every min coordinate and added to every max coordinate, so
        /// a negative tolerance shrinks the box.
        /// </summary>
        internal static List<DB.XYZ>? BoxPoints(Autodesk.DesignScript.Geometry.BoundingBox boundingBox, double tolerence = 0.0)
        {
            _document = Document.Current.WrappedType;
            string docUnit = _document.DisplayUnitSystem.ToString();

            // The tolerance is scaled by the length conversion factor only when the display unit
            // system reads METRIC; otherwise it is used as given.
            if (docUnit == "METRIC")
                tolerence *= UnitConvert.ToInternalUnits(Unit.Length);

            DB.XYZ minCoordinates = GeometryPrimitiveConverter.ToXyz(boundingBox.MinPoint, true);
            DB.XYZ maxCoordinates = GeometryPrimitiveConverter.ToXyz(boundingBox.MaxPoint, true);

            // The tolerance is applied after both corners are converted, so it is in the converted
            // coordinate space.
            var p1X = (minCoordinates.X - tolerence);
            var p1Y = (minCoordinates.Y - tolerence);
            var p1Z = (minCoordinates.Z - tolerence);

            var p2X = (maxCoordinates.X + tolerence);
            var p2Y = (maxCoordinates.Y + tolerence);
            var p2Z = (maxCoordinates.Z + tolerence);

            var min = new DB.XYZ(p1X, p1Y, p1Z);
            var max = new DB.XYZ(p2X, p2Y, p2Z);

            List<DB.XYZ> pts = new List<DB.XYZ> {min, max};
            return pts;
        }

        #endregion



        #region Element Id

        /// <summary>
        /// Searches every element in the current document.
        /// </summary>
        [NodeCategory("Query")]
        [AlsoKnownAs("Orchid.Core.BoundingBox.ElementIntersect")]
        public static System.Collections.IEnumerable ElementIntersect(Autodesk.DesignScript.Geometry.BoundingBox boundingBox,
            [DefaultArgument("0")] double tolerence)
        {
            _document = Document.Current.WrappedType;

            List<DB.XYZ> pts = BoxPoints(boundingBox, tolerence);
            DB.XYZ p1 = pts.First();
            DB.XYZ p2 = pts.Last();
            var outline = new DB.Outline(p1, p2);

            // Select is deferred, so the collector runs and elements are converted only when the
            // caller enumerates the result.
            return
                new DB.FilteredElementCollector(_document)
                    .WherePasses
                    (
                        new DB.BoundingBoxIntersectsFilter(outline)
                    )
                    .Select(x => x.ToDynamoType());
        }

        [NodeCategory("Query")]
        [AlsoKnownAs("Orchid.Core.BoundingBox.ElementIntersect")]
        public static System.Collections.IEnumerable ElementIntersect(Autodesk.DesignScript.Geometry.BoundingBox boundingBox,
            List<global::Revit.Elements.Element> elements, [DefaultArgument("0")] double tolerence)
        {
            _document = Document.Current.WrappedType;

            List<DB.XYZ> pts = BoxPoints(boundingBox, tolerence);
            DB.XYZ p1 = pts.First();
            DB.XYZ p2 = pts.Last();
            var outline = new DB.Outline(p1, p2);

            // Passing these ids to the collector limits the search to the supplied elements
            // instead of the whole document.
            var elementIds = elements.Select(x => x.InternalElement.Id).ToList();

            return
                new DB.FilteredElementCollector(_document, elementIds)
                .WherePasses
                (
                    new DB.BoundingBoxIntersectsFilter(outline)
                )
                .Select(x => x.ToDynamoType());
        }

        #endregion

        #region Point Inside

        /// <summary>
        /// This node determines if a given point lies within a boundingbox, with an optional tolerence.</summary>
        /// <param name="boundingBox">The boundingbox.</param>
        /// <param name="point">The point.</param>
        /// <param name="tolerence">The tolerence.</param>
        /// <returns>True if the point is inside of the boundingbox; False otherwise.</returns>
        [NodeCategory("Query")]
        public static bool PointInside(Autodesk.DesignScript.Geometry.BoundingBox boundingBox, Autodesk.DesignScript.Geometry.Point point,
            [DefaultArgument("0")] double tolerence)
        {
            List<DB.XYZ> pts = BoxPoints(boundingBox, tolerence);
            DB.XYZ p1 = pts.First();
            DB.XYZ p2 = pts.Last();

            // The test point goes through the same converter as the box corners, so both sides of
            // the comparison share one coordinate space.
            DB.XYZ testPoint = GeometryPrimitiveConverter.ToRevitType(point, true);

            // Comparisons are strict. With min X 0, max X 10 and zero tolerance, a point at X 10
            // gives false, so a point lying exactly on a face counts as outside.
            if (p1.X < testPoint.X && p1.Y < testPoint.Y && p1.Z < testPoint.Z &&
                p2.X > testPoint.X && p2.Y > testPoint.Y && p2.Z > testPoint.Z)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
