/*
 * Provides Dynamo nodes that create a Revit dimension from wrapped references and read a
 * dimension's references back out. ByReference resolves the project document and the target view,
 * converts the Dynamo curve to a Revit line, and packs the references into a ReferenceArray. It
 * then creates the dimension between Services.TransactionEnsure and Services.TransactionDone.
 * Reference unwraps a dimension's references and returns them, together with the plane of each
 * one, as two outputs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Revit.GeometryConversion;
using Orchid.RevitProject.Common;
using Orchid.RevitProject.Datums;
using Orchid.Internals;
using static Orchid.Internals.Convert;
using Element = Revit.Elements.Element;
using Curve = Autodesk.DesignScript.Geometry.Curve;
using Plane = Autodesk.DesignScript.Geometry.Plane;
using View = Revit.Elements.Views.View;
namespace Orchid.RevitProject.Annotations;
public class Dimension
{
    private Dimension()
    {
    }

    [NodeCategory("Create")]
    public static Element ByReference(
        [DefaultArgument("null")] View view,
        Curve line,
        List<Datums.Reference> reference,
        [DefaultArgument("null")] Element dimensionType)
    {
        var functionName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
        var document = Common.Document.InitProjectDocument();
        // Falls back to the document's active view when view is null or its element is not a Revit
        // view.
        var activeView = (view?.InternalElement as Autodesk.Revit.DB.View) ?? document.ActiveView;
        // The as-cast gives null when the converted curve is not a straight line, such as an arc.
        var curve = ProtoToRevitCurve.ToRevitType(line) as Autodesk.Revit.DB.Line;
        var _reference = new ReferenceArray();
        reference.ForEach(x => _reference.Append(x.WrappedType));
        // Both NewDimension calls sit between TransactionEnsure and TransactionDone because
        // creating an element changes the document.
        Services.TransactionEnsure(document, functionName);
        Autodesk.Revit.DB.Dimension viz;
        if (dimensionType is null)
        {
            viz = document.Create.NewDimension(activeView, curve, _reference);
        }
        else
        {
            // style is null when the element is not a Revit DimensionType.
            var style = dimensionType.InternalElement as Autodesk.Revit.DB.DimensionType;
            viz = document.Create.NewDimension(activeView, curve, _reference, style);
        }
        
        Services.TransactionDone();
        return Internals.Convert.ToDynamoType(viz);
    }
    
    [NodeCategory("Query")]
    [MultiReturn(["d0", "d1"])]
    public static Dictionary<string, object> Reference(Element dimension, bool condense = true)
    {
        var type = dimension.InternalElement as Autodesk.Revit.DB.Dimension;
        var references = type.References.OfType<Autodesk.Revit.DB.Reference>();
        var all = references.Select(x => new Datums.Reference(x));
        // d0 and d1 follow the same order as the dimension's references, so the entries at a given
        // index belong together.
        var plane = references.Select(x => Datums.Reference.GetPlane(x));
        // With condense true, the results go through SingleOrSeveral. With condense false, each
        // output is always a list.
        return new Dictionary<string, object>
        {
            { "d0", condense ? all.SingleOrSeveral() : all.ToList() },
            { "d1",  condense ? plane.SingleOrSeveral() : plane.ToList()}
        };
    }
}
