/*
 * Dynamo query nodes for walls. Each node unwraps the Revit wall behind a Dynamo wall, or collects
 * walls from the project document, and reads stacking, flip state or facing direction from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using RevitUIUtil=Revit.UI.Util;

using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;

using Orchid.RevitProject.Common;
using Orchid.Internals;

using GeometryConverter=Revit.GeometryConversion.GeometryPrimitiveConverter;
using XYZ=Autodesk.Revit.DB.XYZ;
using CTG=Autodesk.Revit.DB;

namespace Orchid.RevitProject.Elements
{
    public class Wall
    {
        private Wall(){}

        [NodeCategory("Query")]
        public static object StackedWalls(bool condense = true)
        {
            var document = Orchid.RevitProject.Common.Document.InitProjectDocument(null);
            ElementClassFilter filterWalls = new ElementClassFilter(typeof(CTG.Wall));
            // Each member wall of a stacked wall reports its owner's id, and other walls report
            // InvalidElementId. After filtering and Distinct, a stacked wall made of three members
            // appears once.
            var walls = new FilteredElementCollector(document).WherePasses(filterWalls)
                .OfType<CTG.Wall>()
                .Select(x => x.StackedWallOwnerId)
                .Where(x => x != ElementId.InvalidElementId)
                .Distinct()
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));
            return condense ? Orchid.Internals.Services.SingleOrSeveral(walls) : walls.ToList();
        }

        [NodeCategory("Query")]
        public static bool IsFlipped(Revit.Elements.Wall wall)
        {
            var rvtWall = wall.InternalElement as CTG.Wall;
            return rvtWall.Flipped;
        }

        [NodeCategory("Query")]
        [MultiReturn(new [] { "d0", "d1" })]
        public static Dictionary<string, object> Flipped(List<Revit.Elements.Wall> wall)
        {
            // Both queries are lazy. Zip pairs each input wall with its flag in input order, so d0
            // holds the flipped walls and d1 the rest. Both are evaluated when the outputs are
            // read.
            var rvtWall = wall.Select(x => x.InternalElement as CTG.Wall).Select(x => x.Flipped);
            var selector = wall.Zip(rvtWall, (item, key) => new {item, key});

            var data0 = selector.Where(x => x.key).Select(x => x.item);
            var data1 = selector.Where(x => !x.key).Select(x => x.item);

            var dic = new Dictionary<string, object>
            {
                {"d0", data0},
                {"d1", data1}
            };

            return dic;
        }

        [NodeCategory("Query")]
        public static object Orientation(Revit.Elements.Wall wall)
        {
            var rvtWall = wall.InternalElement as CTG.Wall;
            // A wall without a location curve returns the Z axis.
            var xyz = XYZ.BasisZ;
            var locationCurve = rvtWall.Location as LocationCurve;
            if (locationCurve != null)
            {
                var curve = locationCurve.Curve;
                var derivative = XYZ.BasisX;
                // Lines use the normalized tangent at parameter 0, and other curves use the
                // normalized chord from end 0 to end 1. Z crossed with a direction of (1,0,0)
                // gives (0,1,0), the perpendicular to the left in plan, which is reversed for a
                // flipped wall.
                if (curve is Line)
                {
                    derivative = curve.ComputeDerivatives(0.0, true).BasisX.Normalize();
                }
                else
                {
                    derivative = curve.GetEndPoint(1).Subtract(curve.GetEndPoint(0)).Normalize();
                }
                xyz = XYZ.BasisZ.CrossProduct(derivative);
                if (rvtWall.Flipped)
                {
                    xyz = xyz.Negate();
                }
            }
            return GeometryConverter.ToVector(xyz, false);
        }
    }
}
