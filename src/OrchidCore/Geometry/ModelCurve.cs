/*
 * Wraps Revit curves as Dynamo ModelCurve elements by calling non-public constructors found
 * through reflection, and offers nodes that create or restyle model curves. ByCurve rejects
 * polycurves, converts the Dynamo curve to Revit geometry and wraps it. It then sets the new
 * element's line style to the projection graphics style of the given category. SetLineStyle
 * applies that same projection style to each given model curve and returns the list it received.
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
using Revit.GeometryConversion;
using RevitServices.Transactions;
using Document = Revit.Application.Document;

#pragma warning disable 1591
// ReSharper disable ExplicitCallerInfoArgument

namespace Orchid.Geometry
{
    internal static class ModelCurveConvert
    {
        /// <summary>
        /// Looks up the non-public constructor that takes a Revit curve and a bool, then invokes it
        /// with false. Any failure, including a constructor that cannot be found, is rethrown as a
        /// plain Exception and the inner exception is dropped.
        /// </summary>
        internal static Revit.Elements.ModelCurve ToDynamoType(this Autodesk.Revit.DB.Curve item)
        {
            try
            {
                // Use reflection to access the internal constructor
                var constructor = typeof(Revit.Elements.ModelCurve).GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new[] { typeof(Autodesk.Revit.DB.Curve),typeof(bool)}, null);

                return constructor.Invoke(new object[] { item, false }) as Revit.Elements.ModelCurve;
            }
            catch (Exception)
            {
                throw new Exception("Could not create Plane!The desired axes of this plane are parallel!");
            }
        }
        /// <summary>
        /// Uses the same reflection approach, but wraps an existing Revit model curve through a
        /// one-argument non-public constructor.
        /// </summary>
        internal static Revit.Elements.ModelCurve ToDynamoType(this Autodesk.Revit.DB.ModelCurve item)
        {
            try
            {
                // Use reflection to access the internal constructor
                var constructor = typeof(Revit.Elements.ModelCurve).GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new[] {typeof(Autodesk.Revit.DB.ModelCurve)}, null);

                return constructor.Invoke(new object[] { item }) as Revit.Elements.ModelCurve;
            }
            catch (Exception)
            {
                throw new Exception("Could not create Plane!The desired axes of this plane are parallel!");
            }
        }
    }

    public class ModelCurve
    {
        private ModelCurve()
        {
        }

        #region Private Methods

        private static void ExtractLegalRevitCurve(Autodesk.DesignScript.Geometry.Curve curve)
        {
            // Only PolyCurve is rejected here; every other curve type goes on to conversion.
            if (curve is PolyCurve) throw new Exception(DynamoBase.PolyCurvesConversionError);
        }

        #endregion

        #region Public Methods

        public static Revit.Elements.ModelCurve ByCurve(Autodesk.DesignScript.Geometry.Curve curve,
            Revit.Elements.Category lineStyle)
        {
            // The line style is resolved first, before the polycurve check and before any element
            // is created.
            var _lineStyle = lineStyle.ToRevitType().GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);

            ExtractLegalRevitCurve(curve);

            var protoCurve = curve.ToRevitType();

            var revitCurve =
                ModelCurveConvert.ToDynamoType(protoCurve);

            var ele = revitCurve.InternalElement as Autodesk.Revit.DB.CurveElement;
            // Setting LineStyle on the underlying CurveElement is what applies the category's
            // projection style to the new curve.
            ele.LineStyle = _lineStyle;

            return revitCurve;
        }

        public static List<Revit.Elements.ModelCurve> SetLineStyle(
            List<Revit.Elements.ModelCurve> modelCurve,
            Revit.Elements.Category lineStyle
        )
        {
            var _lineStyle = lineStyle.ToRevitType().GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);

            // The elements are changed in place, so the list returned on the last line is the same
            // instance that was passed in.
            var get = modelCurve.Select(x => x.InternalElement as Autodesk.Revit.DB.CurveElement).ToList();

            get.ForEach(x => x.LineStyle = _lineStyle);

            return modelCurve;
        }

        #endregion
    }
}
