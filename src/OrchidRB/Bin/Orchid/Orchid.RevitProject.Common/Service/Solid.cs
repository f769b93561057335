/*
 * Converts Dynamo solids into Revit solids for intersection queries and offers Dynamo-side
 * utilities: joining a list by successive unions and copying a solid by rebuilding it from its
 * faces. ToRevitType is the bridge. Both ElementIntersect overloads pass their input through it,
 * then hand the result to a Revit solid-intersection filter over the current document, optionally
 * limited to given elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;

using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;

using Revit.GeometryConversion;

using Convert = Orchid.Internals.Convert;

// ReSharper disable InconsistentNaming

namespace Orchid.Common.Geometry;

public class Solid
{
    private Solid() { }


    #region Internal

    /// <summary>
    /// This field is static and reloaded from Document.Current by each method that queries Revit.
    /// </summary>
    private static Autodesk.Revit.DB.Document _document;

    /// <summary>
    /// Tessellation is first tried with any geometry as the target and, if that throws, retried
    /// with a solid target, both with mesh fallback. The first produced object is cast to a Revit
    /// Solid, so a mesh result gives null rather than an error.
    /// </summary>
    [NodeCategory("Actions")]
    internal static Autodesk.Revit.DB.Solid ToRevitType(Autodesk.DesignScript.Geometry.Solid solid)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;

        try
        {
            try
            {
                return
                    (
                        ProtoToRevitMesh.ToRevitType
                            (
                                solid,
                                TessellatedShapeBuilderTarget.AnyGeometry,
                                TessellatedShapeBuilderFallback.Mesh,
                                null
                            )
                        .
                        FirstOrDefault() as Autodesk.Revit.DB.Solid
                    );
            }
            catch (Exception)
            {
                List<Autodesk.DesignScript.Geometry.Vertex> vertices = solid.Vertices.ToList();

                for (int i = 0; i < vertices.Count; i += 9)
                    GeometryPrimitiveConverter.ToXyz(vertices[i].PointGeometry, true);

                // The retry asks the shape builder for a solid specifically.
                return
                    (
                        ProtoToRevitMesh.ToRevitType
                            (
                                solid,
                                TessellatedShapeBuilderTarget.Solid,
                                TessellatedShapeBuilderFallback.Mesh,
                                null
                            )
                        .FirstOrDefault() as Autodesk.Revit.DB.Solid
                    );
            }
        }
        catch (Exception)
        {
            // A failure in either attempt comes out as this one exception carrying the
            // OrchidBase.KindNotSupported message.
            throw new Exception(OrchidBase.KindNotSupported);
        }
    }

    /// <summary>
    /// Conversion back to Dynamo is delegated to the converter with its flag set to true.
    /// </summary>
    [NodeCategory("Actions")]
    internal static Autodesk.DesignScript.Geometry.Solid ToDynamoType(Autodesk.Revit.DB.Solid solid)
        => RevitToProtoSolid.ToProtoType(solid, true);

    #endregion

    #region Geometry

    /// <summary>
    /// Folds the list from left to right, so [A, B, C] gives (A ∪ B) ∪ C.
    /// </summary>
    [NodeCategory("Query")]
    public static Autodesk.DesignScript.Geometry.Solid? Union(List<Autodesk.DesignScript.Geometry.Solid> solid)
    {
        // An empty list returns null, and a single-item list returns that solid unchanged.
        if (solid.Count < 2)
            return solid.FirstOrDefault();

        var union = solid.FirstOrDefault()!;
        // Removing the first item changes the caller's list, which is one solid shorter after the
        // call.
        solid.RemoveAt(0);
        foreach (var x in solid)
            union = union.Union(x);
        return union;
    }

    [NodeCategory("Query")]
    public static Autodesk.DesignScript.Geometry.Solid Copy(Autodesk.DesignScript.Geometry.Solid solid)
    {
        // The copy is built from a clone of the face list: each face becomes its surface, and the
        // surfaces are joined into a new solid.
        var faces = solid.Faces.Clone() as System.Collections.IList;

        var faceGeometry = faces!.Cast<Autodesk.DesignScript.Geometry.Face>().Select(x => x.SurfaceGeometry());
        return Autodesk.DesignScript.Geometry.Solid.ByJoinedSurfaces(faceGeometry);
    }

    [NodeCategory("Query")]
    public static List<Autodesk.DesignScript.Geometry.Solid>? Copy(Autodesk.DesignScript.Geometry.Solid solid,
        int amount)
    {
        var solids = new List<Autodesk.DesignScript.Geometry.Solid>();

        // Each pass rebuilds an independent copy, and an amount of zero or less returns an empty
        // list.
        for (var i = 0; i < amount; i++)
            solids.Add(Copy(solid));

        return solids;
    }

    [NodeCategory("Query")]
    public static List<global::Revit.Elements.Element> ElementIntersect(Autodesk.DesignScript.Geometry.Solid solid)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;

        // Conversion can throw the not-supported exception before any collector is built.
        Autodesk.Revit.DB.Solid? filter = ToRevitType(solid);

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
    public static List<global::Revit.Elements.Element> ElementIntersect(Autodesk.DesignScript.Geometry.Solid solid,
        List<global::Revit.Elements.Element> elements)
    {
        _document = Orchid.RevitProject.Common.Document.Current.WrappedType;

        Autodesk.Revit.DB.Solid filter = ToRevitType(solid);
        // The collector searches only these ids rather than the whole document.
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
