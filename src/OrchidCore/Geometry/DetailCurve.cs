/*
 * Creates and restyles Revit detail curves from Dynamo geometry. ByCurve checks the target view
 * and the input curve, flattens the curve onto the view plane and converts it to a Revit curve. It
 * then hands that curve to DetailCurveConvert, which builds the Dynamo wrapper through reflection
 * on its non-public constructors. Last, it sets the projection graphics style of the chosen
 * line-style category on the new element. SetLineStyle applies the same style lookup to existing
 * detail curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Geometry;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Geometry;
using Orchid.Notifications;
using ProtoCore;
using Revit.Elements;
using Revit.Elements.Views;
using Revit.GeometryConversion;
using RevitServices.Transactions;
using Document = Revit.Application.Document;
using GraphicsStyle = Autodesk.Revit.DB.GraphicsStyle;

#pragma warning disable 1591
// ReSharper disable ExplicitCallerInfoArgument

namespace Orchid.Geometry
{
    internal static class DetailCurveConvert
    {
        /// <summary>
        /// Looks up the non-public (View, Curve) constructor of Revit.Elements.DetailCurve and
        /// invokes it to make a detail curve in the given view. Any failure along the way,
        /// including a missing constructor, surfaces as one generic Exception.
        /// </summary>
        internal static Revit.Elements.DetailCurve ToDynamoType(this Autodesk.Revit.DB.Curve item, Autodesk.Revit.DB.View view)
        {
            try
            {
                // Use reflection to access the internal constructor
                var constructor = typeof(Revit.Elements.DetailCurve).GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new[] { typeof(Autodesk.Revit.DB.View), typeof(Autodesk.Revit.DB.Curve) }, null);

                return constructor.Invoke(new object[] { view, item }) as Revit.Elements.DetailCurve;
            }
            catch (Exception)
            {
                throw new Exception("Could not create Plane!The desired axes of this plane are parallel!");
            }
        }
        /// <summary>
        /// Follows the same reflection path as the overload above, but uses the constructor that
        /// wraps an existing Revit detail curve instead of creating one.
        /// </summary>
        internal static Revit.Elements.DetailCurve ToDynamoType(this Autodesk.Revit.DB.DetailCurve item)
        {
            try
            {
                // Use reflection to access the internal constructor
                var constructor = typeof(Revit.Elements.DetailCurve).GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new[] {typeof(Autodesk.Revit.DB.DetailCurve)}, null);

                return constructor.Invoke(new object[] { item }) as Revit.Elements.DetailCurve;
            }
            catch (Exception)
            {
                throw new Exception("Could not create Plane!The desired axes of this plane are parallel!");
            }
        }
    }

    public class DetailCurve
    {
        private DetailCurve()
        {
        }

        #region Private Methods

        /// <summary>
        /// Rejects only PolyCurve input; it returns nothing and leaves other curve types to the
        /// conversion in ByCurve.
        /// </summary>
        private static void ExtractLegalRevitCurve(Autodesk.DesignScript.Geometry.Curve curve)
        {
            if (curve is PolyCurve) throw new Exception(DynamoBase.PolyCurvesConversionError);
        }

        #endregion

        #region Public Methods

        public static Revit.Elements.DetailCurve ByCurve(View view, Autodesk.DesignScript.Geometry.Curve curve,
            Revit.Elements.Category lineStyle)
        {
            var _lineStyle = lineStyle.ToRevitType().GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            // All checks run before any element is created, so a rejected view, a non-planar curve
            // or a PolyCurve leaves the document untouched.
            if (!RevitProject.Views.View.IsAnnotationView(_view))
                throw new Exception(DynamoBase.ViewDoesNotSupportAnnotations);

            if (!curve.IsPlanar) throw new Exception(DynamoBase.CurveIsNotPlanar);

            ExtractLegalRevitCurve(curve);

            // The plane passes through the view origin with the view direction as its normal.
            // Pulling the curve onto it puts the curve in the plane of the view, even if it was
            // drawn at another elevation.
            var plane = Autodesk.DesignScript.Geometry.Plane.ByOriginNormal(_view.Origin.ToPoint(), _view.ViewDirection.ToVector());

            var protoCurve = curve.PullOntoPlane(plane)
                .ToRevitType();

            var revitCurve =
                DetailCurveConvert.ToDynamoType(protoCurve,_view);

            var ele = revitCurve.InternalElement as Autodesk.Revit.DB.CurveElement;
            ele.LineStyle = _lineStyle;

            return revitCurve;
        }

        public static List<Revit.Elements.DetailCurve> SetLineStyle(
            List<Revit.Elements.DetailCurve> detailCurve,
            Revit.Elements.Category lineStyle
        )
        {
            var _lineStyle = lineStyle.ToRevitType().GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);

            var get = detailCurve
                .Select(x => x.InternalElement as Autodesk.Revit.DB.CurveElement).ToList();

            // Every element gets the same graphics style, and the input list is returned as the
            // output.
            get.ForEach(x => x.LineStyle = _lineStyle);

            return detailCurve;
        }

        #endregion
    }
}
