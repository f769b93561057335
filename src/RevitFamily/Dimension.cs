/*
 * Creates a dimension in a family document from a Dynamo line and a list of wrapped references,
 * returning it as a Dynamo element. The Revit creation call runs between
 * Services.TransactionEnsure and Services.TransactionDone, and it picks the NewDimension overload
 * according to whether a dimension type was given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;

using Autodesk.Revit.DB;
using Revit.Elements;
using Revit.Elements.Views;

using Orchid.Internals;
using Orchid.RevitProject.Datums;

using Element = Revit.Elements.Element;
using View = Revit.Elements.Views.View;
using Curve = Autodesk.DesignScript.Geometry.Curve;
using Reference = Orchid.RevitProject.Datums.Reference;

namespace Orchid.RevitFamily
{
    /// <summary>
    /// Dimensions in family documents
    /// </summary>
    public class Dimension
    {
        private Dimension() { }
        /// <summary>
        /// Create a dimension along a line through a list of references
        /// </summary>
        /// <param name="view">View to place the dimension in. Defaults to the active view</param>
        /// <param name="line">Line of the dimension</param>
        /// <param name="reference">References to dimension</param>
        /// <param name="dimensionType">Dimension type</param>
        /// <returns>Dimension</returns>
        [NodeCategory("Create")]
        public static Element ByReference([DefaultArgument("null")] View view, Curve line, List<Reference> reference, [DefaultArgument("null")] Element dimensionType)
        {
            // Builds "Dimension.ByReference", which is passed to the transaction helper.
            string method = $"{MethodInfo.GetCurrentMethod().DeclaringType.Name}.{MethodInfo.GetCurrentMethod().Name}";

            var _family = FamilyDocument.InitFamilyDocument();

            // A null view, or an element that is not a Revit View, falls back to the family's
            // active view.
            var __view = (view?.InternalElement as Autodesk.Revit.DB.View) ?? _family.ActiveView;

            // NewDimension takes a Line, so the converted curve is cast, and a curve that converts
            // to any other type gives null here.
            var __line = Revit.GeometryConversion.ProtoToRevitCurve.ToRevitType(line, true) as Autodesk.Revit.DB.Line;

            var __reference = new ReferenceArray();
            // References are appended in list order, which sets the order of the dimension's
            // segments.
            reference.ForEach(x => __reference.Append(x.WrappedType));

            Services.TransactionEnsure(_family, method);
            Autodesk.Revit.DB.Dimension __dimension;
            // Without a type, the overload without a DimensionType argument is used.
            if(dimensionType == null)
            {
                __dimension = _family.FamilyCreate.NewDimension(
                    __view,
                    __line,
                    __reference
                    );
            }
            else
            {
                // An element that is not a DimensionType gives null from this cast.
                var __dimensionType = dimensionType.InternalElement as Autodesk.Revit.DB.DimensionType;
                __dimension = _family.FamilyCreate.NewDimension(
                    __view,
                    __line,
                    __reference,
                    __dimensionType
                    );
            }

            Services.TransactionDone();


            return __dimension.ToDynamoType();
        }
    }
}
