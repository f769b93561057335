/*
 * Wraps an existing Revit solid and finds the elements whose geometry intersects it. Depending on
 * the overload, the search covers the whole current document or only a supplied element list.
 * Unlike the Dynamo-solid version, no geometry conversion happens here, because the wrapped solid
 * is handed straight to Revit's solid-intersection filter.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;

using Orchid.RevitProject.Common;

using Convert = Orchid.Internals.Convert;

// ReSharper disable InconsistentNaming

namespace Orchid.Common.Geometry;

public class OcSolid
{
    #region Internals

    /// <summary>
    /// This field is static and overwritten at the start of each query, so every query reads
    /// whichever document is current at that moment.
    /// </summary>
    private static Autodesk.Revit.DB.Document? _document;

    internal Autodesk.Revit.DB.Solid WrappedType { get; private set; }

    /// <summary>
    /// Only code inside the assembly can build a wrapper, since the constructor is internal.
    /// </summary>
    internal OcSolid(Autodesk.Revit.DB.Solid wrappedType) => WrappedType = wrappedType;

    /// <summary>
    /// Every instance prints the same fixed text, whatever solid it holds.
    /// </summary>
    public override string ToString() => "OcSolid";

    #endregion

    #region Intersection

    [NodeCategory("Query")]
    public static List<global::Revit.Elements.Element> ElementIntersect(OcSolid ocSolid)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;

        // The wrapped solid is used directly as the filter geometry.
        Autodesk.Revit.DB.Solid? filter = ocSolid.WrappedType;

        return
            new FilteredElementCollector(_document)
                .WherePasses
                (
                    new ElementIntersectsSolidFilter(filter)
                )
                .Select(x => Convert.ToDynamoType(x))
                .ToList();
    }

    [NodeCategory("Query")]
    public static List<global::Revit.Elements.Element> ElementIntersect(OcSolid ocSolid, List<global::Revit.Elements.Element> elements)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;

        Autodesk.Revit.DB.Solid? filter = ocSolid.WrappedType;
        // The collector searches only these ids, and the matches are converted back to Dynamo
        // elements.
        List<ElementId> elementIds = elements.Select(x => x.InternalElement.Id).ToList();

        return
            new FilteredElementCollector(_document, elementIds)
                .WherePasses
                (
                    new ElementIntersectsSolidFilter(filter)
                )
                .Select(x => Convert.ToDynamoType(x))
                .ToList();
    }

    #endregion
}
