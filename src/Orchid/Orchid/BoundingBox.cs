/*
 * Answers spatial queries about a Dynamo bounding box against the Revit model: which elements
 * intersect it, whether a point lies inside it, and where its centre is. Each query that takes a
 * tolerance first passes the box through BoxPoints. BoxPoints converts the corners to Revit XYZ
 * values and pushes them outward by the tolerance. Callers then read the first list entry as the
 * low corner and the last as the high corner. The two Intersect overloads turn those corners into
 * a Revit outline and apply a bounding-box intersection filter, over the whole document or over
 * the given elements only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Revit.Elements;

using Orchid.Internals;
using Orchid.RevitProject.Common;

using Element = Revit.Elements.Element;



namespace Orchid.Geometry
{
    /// <summary>
    /// Orchid geometry nodes for bounding box operations
    /// </summary>
    public class BoundingBox
    {

        /// <summary>
        /// Private constructor stops instances; every member here is used statically.
        /// </summary>
        private BoundingBox() { }

        #region Internal Methods

        /// <summary>
        /// Returns the box's low and high corners in Revit coordinates, each moved outward by the
        /// tolerance on all three axes; a negative tolerance shrinks the box instead.
        /// </summary>
        internal static List<XYZ> 
            BoxPoints(Autodesk.DesignScript.Geometry.BoundingBox boundingBox, double tolerence = 0)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            string unit = doc.DisplayUnitSystem.ToString();
            // Only when the document displays metric units is the tolerance multiplied by the
            // length conversion factor; otherwise it is applied unchanged.
            if (unit == "METRIC")
            {
                tolerence *= Orchid.Internals.Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
            }

            XYZ min = Revit.GeometryConversion.GeometryPrimitiveConverter
                .ToXyz(boundingBox.MinPoint, true);

            XYZ max = Revit.GeometryConversion.GeometryPrimitiveConverter
                .ToXyz(boundingBox.MaxPoint, true);

            // Example: corners (0,0,0) and (10,5,3) with tolerance 1 become (-1,-1,-1) and
            // (11,6,4).
            var tX = min.X - tolerence;
            var tY = min.Y - tolerence;
            var tZ = min.Z - tolerence;

            var bX = max.X + tolerence;
            var bY = max.Y + tolerence;
            var bZ = max.Z + tolerence;


            XYZ topLeft = new XYZ(tX, tY, tZ);
            XYZ bottomRight = new XYZ(bX, bY, bZ);

            // Order matters: callers take First() as the low corner and Last() as the high one.
            return new List<XYZ> { topLeft, bottomRight };
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// Return the Revit elements that intersected with a box in the model.
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="tolerence"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<Element>
            Intersect(
                Autodesk.DesignScript.Geometry.BoundingBox boundingBox,
                [DefaultArgument("0")] double tolerence)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            List<XYZ> revitBox = BoxPoints(boundingBox, tolerence);

            var p1 = revitBox.First();
            var p2 = revitBox.Last();

            var outline = new Autodesk.Revit.DB.Outline(p1, p2);
            // The filter passes elements whose own bounding box intersects the outline, not
            // elements tested against their exact geometry.
            var boxell = new BoundingBoxIntersectsFilter(outline);

            // The collector starts from every element in the document, so only the box filter
            // narrows the result.
            var result = new FilteredElementCollector(doc)
                .WherePasses(boxell)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x)).ToList();

            return result;
        }

        /// <summary>
        /// Return the Revit elements that intersected with a box in a given list.
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="element"></param>
        /// <param name="tolerence"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<Element>
            Intersect(
                Autodesk.DesignScript.Geometry.BoundingBox boundingBox,
                List<Element> element,
                [DefaultArgument("0")] double tolerence)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            List<XYZ> revitBox = BoxPoints(boundingBox, tolerence);
            var p1 = revitBox.First();
            var p2 = revitBox.Last();

            var outline = new Autodesk.Revit.DB.Outline(p1, p2);
            var ids = element.Select(x => x.InternalElement.Id).ToList();
            var boxell = new BoundingBoxIntersectsFilter(outline);

            // Returns early because the Revit collector constructor rejects an empty id
            // collection.
            if (ids.Count == 0)
            {
                return new List<Element>();
            }

            var result = new FilteredElementCollector(doc, ids)
                .WherePasses(boxell)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x)).ToList();

            return result;
        }

        /// <summary>
        /// Return true or false if the point is contained within the box.
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="point"></param>
        /// <param name="tolerence"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static bool 
            PointInside(
                Autodesk.DesignScript.Geometry.BoundingBox boundingBox,
                Autodesk.DesignScript.Geometry.Point point,
                [DefaultArgument("0")] double tolerence)
        {
            List<XYZ> revitBox = BoxPoints(boundingBox, tolerence);

            var p1 = revitBox.First();
            var p2 = revitBox.Last();

            var rvtPoint = Revit.GeometryConversion.GeometryPrimitiveConverter
                .ToRevitType(point, true);

            // Comparisons are strict, so a point lying exactly on a face, edge or corner counts as
            // outside unless a positive tolerance widens the box.
            if (p1.X < rvtPoint.X &&
                p1.Y < rvtPoint.Y &&
                p1.Z < rvtPoint.Z &&
                p2.X > rvtPoint.X &&
                p2.Y > rvtPoint.Y &&
                p2.Z > rvtPoint.Z)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Return the center point of the bounding box.
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <returns></returns>
        public static Autodesk.DesignScript.Geometry.Point
            Center(Autodesk.DesignScript.Geometry.BoundingBox boundingBox)
        {
            var min = Revit.GeometryConversion.GeometryPrimitiveConverter
                .ToXyz(boundingBox.MinPoint, true);
            var max = Revit.GeometryConversion.GeometryPrimitiveConverter
                .ToXyz(boundingBox.MaxPoint, true);

            // The centre is the average of the two corners, so (0,0,0) and (10,4,2) give (5,2,1).
            XYZ revitCenter = (max + min) / 2f;

            return Revit.GeometryConversion.GeometryPrimitiveConverter
                .ToPoint(revitCenter, true);
        }


        #endregion



    }
}
