/*
 * Lists every dimension type in the project document and reports a type's style. InDocument
 * collects the types by class, sorts them by StyleType and wraps each one for Dynamo. Style reads
 * the StyleType of a single type.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.RevitProject.Common;
using Orchid.Internals;
using static Orchid.Internals.Convert;
using Element = Revit.Elements.Element;
namespace Orchid.RevitProject.Annotations;
public class DimensionType
{
    private DimensionType()
    {
    }
    
    [NodeCategory("Query")]
    public static object InDocument(bool condense = true)
    {
        var document = Common.Document.InitProjectDocument();
        var collectorFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.DimensionType));
        var all = new FilteredElementCollector(document).WherePasses(collectorFilter).OfType<Autodesk.Revit.DB.DimensionType>()
            .OrderBy(x => x.StyleType).Select(x => Internals.Convert.ToDynamoType(x));
        return condense ? all.SingleOrSeveral() : all.ToList();
    }

    [NodeCategory("Query")]
    public static string Style(Element dimensionType)
    {
        var type = dimensionType.InternalElement as Autodesk.Revit.DB.DimensionType;
        // Returns the enum member's name rather than its number.
        return type.StyleType.ToString();
    }
}
