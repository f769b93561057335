/*
 * Queries generic form elements in a Revit document and extracts their solid geometry for Dynamo
 * nodes. Every geometry query goes through ToRevitGeometry, which reads the wrapped Revit
 * element's geometry; the solids found there are converted to Dynamo solids, wrapped as OcSolid,
 * or used as an intersection filter. Get and both ElementIntersect overloads set the static
 * _document before building a collector, so it holds the document of the most recent such call.
 */
using Orchid.Internals;
using Orchid.RevitProject.Common;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;

using Revit.GeometryConversion;

// ReSharper disable InconsistentNaming

namespace Orchid.Common.Geometry;

public class Form
{
    private Form() { }


    /// <summary>
    /// Shared by all calls, but each method that builds a collector assigns it first, so none
    /// depends on a value left by an earlier call.
    /// </summary>
    private static Autodesk.Revit.DB.Document? _document;


    #region Internals

    internal static GeometryElement ToRevitGeometry(global::Revit.Elements.Element form)
    {
        Element element = form.InternalElement;

        // References are computed and non-visible objects included, so the geometry returned can
        // hold more than what is shown in a view.
        Options options =
            new Options()
            {
                ComputeReferences = true,
                IncludeNonVisibleObjects = true
            };

        return element.get_Geometry(options);
    }

    #endregion

    #region Geometry


    [NodeCategory("Query")]
    public static object Solid(global::Revit.Elements.Element form)
    {
        GeometryElement geometry = ToRevitGeometry(form);

        // OfType keeps only the top-level Solid objects, so other geometry kinds are dropped
        // before conversion.
        return
            geometry
                .OfType<Autodesk.Revit.DB.Solid>()
                .Select(x => x.ToProtoType(true))
                .SingleOrSeveral();
    }

    [NodeCategory("Query")]
    public static object OcSolid(global::Revit.Elements.Element form)
    {
        GeometryElement geometry = ToRevitGeometry(form);

        return
            geometry
                .OfType<Autodesk.Revit.DB.Solid>()
                .Select(x => new OcSolid(x))
                .SingleOrSeveral();
    }

    #endregion



    #region Elements

    [NodeCategory("Query")]
    public static object Get() => Get(null!);

    [NodeCategory("Query")]
    public static object Get([DefaultArgument("null")]
            Orchid.RevitProject.Common.Document document)
    {
        // A null argument falls back to Document.Current.
        _document = (document ?? Orchid.RevitProject.Common.Document.Current).WrappedType;

        var collector =
            new FilteredElementCollector(_document)
                .WherePasses
                (
                    new ElementClassFilter(typeof(GenericForm))
                );

        return
            collector
                .Select(x => x.ToDynamoType())
                .SingleOrSeveral();
    }

    [NodeCategory("Query")]
    public static List<global::Revit.Elements.Element> ElementIntersect(global::Revit.Elements.Element form)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;
        GeometryElement geometry = ToRevitGeometry(form);

        IEnumerable<Autodesk.Revit.DB.Solid> solids =
            geometry
                .OfType<Autodesk.Revit.DB.Solid>();

        // Only the first solid is used as the filter, so a form with two solids is tested against
        // the first one alone.
        Autodesk.Revit.DB.Solid filterSolid = solids.FirstOrDefault();

        return
            new FilteredElementCollector(_document)
                .WherePasses
                (
                    new ElementIntersectsSolidFilter(filterSolid)
                )
                .Select(x => x.ToDynamoType())
                .ToList();
    }

    [NodeCategory("Query")]
    public static List<global::Revit.Elements.Element> ElementIntersect(global::Revit.Elements.Element form,
        List<global::Revit.Elements.Element> elements)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;

        GeometryElement geometry = ToRevitGeometry(form);

        IEnumerable<Autodesk.Revit.DB.Solid> solids =
            geometry
                .OfType<Autodesk.Revit.DB.Solid>();

        Autodesk.Revit.DB.Solid filterSolid = solids.FirstOrDefault();

        // The collector below is limited to these ids, so only the given elements are tested for
        // intersection.
        var elementIds = elements.Select(x => x.InternalElement.Id).ToList();

        return
            new FilteredElementCollector(_document, elementIds)
                .WherePasses
                (
                    new ElementIntersectsSolidFilter(filterSolid)
                )
                .Select(x => x.ToDynamoType())
                .ToList();
    }

    #endregion
}
