/*
 * Turns a Dynamo curve into a datum Reference. A Revit reference stored in the curve's tags is
 * used when present; otherwise the reference of a freshly converted Revit curve is used.
 */
using Autodesk.DesignScript.Geometry;
using Dynamo.Graph.Nodes;
using Orchid.RevitProject.Datums;

// ReSharper disable ExplicitCallerInfoArgument

#pragma warning disable 1591
namespace Orchid.Geometry
{
    public class Curve
    {
        private Curve()
        {

        }

        #region Public_ Methods

        public static Reference Reference(Autodesk.DesignScript.Geometry.Curve curve)
        {
            var revitCurve = Revit.GeometryConversion.ProtoToRevitCurve.ToRevitType(curve, true);

            return new Reference(curve.Tags.LookupTag("RevitCurveReference") as Autodesk.Revit.DB.Reference ?? revitCurve.Reference);
        }
        #endregion
    }
}
