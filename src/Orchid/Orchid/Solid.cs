/*
 * Holds Dynamo nodes for solids: conversion to Revit solids by tessellation, grouping solids by
 * proximity with unions, copying by rejoining face surfaces, and queries of Revit elements that
 * intersect a solid. ToRevitType is the shared entry point for ToOrchidType, both Intersect
 * overloads and both DoesIntersect overloads. The element queries obtain a document from
 * Document.InitGenericDocument and run a FilteredElementCollector with an
 * ElementIntersectsSolidFilter built from the converted solid. Any conversion failure reaches
 * callers as an exception carrying OrchidBase.KindNotSupported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Revit.Elements;

using DynamoServices;

using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;



namespace Orchid.Geometry
{
    /// <summary>
    /// Orchid geometry nodes for solid operations
    /// </summary>
    public class Solid
    {

        /// <summary>
        /// Every member is static, so the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private Solid() { }

        #region Internal Methods

        /// <summary>
        /// Converts the DesignScript Solid into a Revit Solid.
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        internal static Autodesk.Revit.DB.Solid 
            ToRevitType(Autodesk.DesignScript.Geometry.Solid solid)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            try
            {
                // The first attempt asks for any geometry with a mesh fallback. FirstOrDefault
                // combined with the as cast gives null, not an exception, when nothing is produced
                // or when the first item is a mesh rather than a Solid.
                try
                {
                    var revitSolid = Revit.GeometryConversion
                        .ProtoToRevitMesh.ToRevitType
                        (solid,
                            Autodesk.Revit.DB.TessellatedShapeBuilderTarget.AnyGeometry,
                            Autodesk.Revit.DB.TessellatedShapeBuilderFallback.Mesh)
                        .FirstOrDefault() as Autodesk.Revit.DB.Solid;

                    return revitSolid;
                }
                catch (Exception)
                {
                    List<Vertex> vertices = solid.Vertices.ToList();
                    for (int i = 0; i < vertices.Count; i += 9)
                    {
                        var xyz = Revit.GeometryConversion.GeometryPrimitiveConverter
                            .ToXyz(vertices[i].PointGeometry, true);
                    }

                    // The retry demands a Solid target. Anything thrown here or in the vertex loop
                    // above goes to the outer handler.
                    var revitSolid = Revit.GeometryConversion
                        .ProtoToRevitMesh.ToRevitType(solid,
                            Autodesk.Revit.DB.TessellatedShapeBuilderTarget.Solid,
                            Autodesk.Revit.DB.TessellatedShapeBuilderFallback.Mesh)
                        .FirstOrDefault() as Autodesk.Revit.DB.Solid;

                    return revitSolid;
                }
            }
            catch (Exception)
            {
                // The original exception is dropped, so callers see only the KindNotSupported
                // message.
                throw new Exception(OrchidBase.KindNotSupported);
            }
        }

        /// <summary>
        /// Converts a Revit Solid into a DesignScript Solid.
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        internal static Autodesk.DesignScript.Geometry.Solid
            ToDynamoType(Autodesk.Revit.DB.Solid solid)
        {
            var result = Revit.GeometryConversion.RevitToProtoSolid.ToProtoType(solid, true);
            return result;
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// Converts a DesignScript Solid into an Orchid Solid
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static OcSolid
            ToOrchidType(Autodesk.DesignScript.Geometry.Solid solid)
        {
            // ToRevitType's result goes straight into OcSolid, even when it is null.
            return new OcSolid(ToRevitType(solid));
        }



        /// <summary>
        /// Returns a list with each indivitual solid part of the collection.
        /// </summary>
        /// <param name="solids"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        [MultiReturn(new string[] { "Solids", "Populated" })]
        public static Dictionary<string, object> ByCoherency(List<Autodesk.DesignScript.Geometry.Solid> solids, double distance)
        {
            var unions = new List<Autodesk.DesignScript.Geometry.Solid>();
            var populated = new List<bool>();

            // With fewer than two solids, the input list instance itself comes back with a single
            // false flag. An empty input therefore gives zero Solids but one Populated entry.
            if (solids.Count < 2)
            {
                unions = solids;
                populated.Add(false);
                return new Dictionary<string, object>
                {
                    { "Solids", unions },
                    { "Populated", populated }
                };
            }

            // Holds the indices of solids already merged into an earlier group, so each solid ends
            // up in only one output. Contains is a linear scan per check.
            var used = new List<int>();
            for (int i = 0; i < solids.Count; i++)
            {
                if (used.Contains(i))
                {
                    continue;
                }
                var pop = false;
                var a = solids[i];


                // Only later indices are compared, because earlier ones were either merged or
                // already emitted as their own group.
                for (int j = i + 1; j < solids.Count; j++)
                {
                    if (used.Contains(j))
                    {
                        continue;
                    }
                    var b = solids[j];
                    // The comparison is inclusive, so with distance 0, touching or overlapping
                    // solids are merged.
                    if (a.DistanceTo(b) <= distance)
                    {
                        a = a.Union(b);
                        used.Add(j);
                        pop = true;
                        // Setting j back to i makes the loop restart at i+1 after each merge,
                        // because the grown union can now reach solids that were too far from the
                        // original. Example order A, C, B with C far from A but near B: C is
                        // skipped, B merges, the rescan then merges C, and the output is one solid
                        // with Populated true.
                        j = i;
                    }
                }
                // Populated at each position is true only when that union absorbed at least one
                // other solid. For two or more inputs, both lists have equal length.
                unions.Add(a);
                populated.Add(pop);

            }
            var results = new Dictionary<string, object>
            {
                { "Solids", unions },
                { "Populated", populated }
            };
            
            return results;
        }

        /// <summary>
        /// Returns a copy of the solid.
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static Autodesk.DesignScript.Geometry.Solid
            Copy(Autodesk.DesignScript.Geometry.Solid solid)
        {
            // The result is built anew from each face's surface geometry joined into a solid,
            // rather than returning the input object.
            var s = solid.Faces.Clone() as System.Collections.IEnumerable;
            var surfaces = s.OfType<Face>().Select(x => x.SurfaceGeometry());
            var result = Autodesk.DesignScript.Geometry.Solid.ByJoinedSurfaces(surfaces);
            return result;
        }

        /// <summary>
        /// Returns a list with the amount of solids copied.
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static List<Autodesk.DesignScript.Geometry.Solid>
            Copy(Autodesk.DesignScript.Geometry.Solid solid, int amount)
        {
            var results = new List<Autodesk.DesignScript.Geometry.Solid>();
            // An amount of zero or less returns an empty list. Each copy is rebuilt independently
            // through the single-solid overload.
            for (int i = 0; i < amount; i++)
            {
                results.Add(Copy(solid));
            }
            return results;
            
        }

        /// <summary>
        /// Returns all the elements of the model that intersect the solid.
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object 
            Intersect(
                Autodesk.DesignScript.Geometry.Solid solid,
                bool condense = true)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            // Conversion happens before filtering, so an unsupported solid throws here before any
            // collection runs.
            var revitSolid = ToRevitType(solid);
            var solidFilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(revitSolid);

            // With no id list, the collector scans the whole document returned by
            // InitGenericDocument.
            var collector = new Autodesk.Revit.DB.FilteredElementCollector(doc)
                .WherePasses(solidFilter);

            // Select is lazy, so element conversion runs only when SingleOrSeveral or ToList
            // enumerates the collector.
            var elements = collector.Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return Services.SingleOrSeveral(elements);
            }
            else
            {
                // Without condensing, a list is always returned, and it is empty when nothing
                // intersects.
                return elements.ToList();
            }
        }

        /// <summary>
        /// Returns the elements of the given list that intersect the solid.
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="elements"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object
            Intersect(
                Autodesk.DesignScript.Geometry.Solid solid,
                List<Element> elements,
                bool condense = true)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            var revitSolid = ToRevitType(solid);
            // Restricting the collector to these ids limits the result to the given elements that
            // intersect, converted back through Convert.ToDynamoType.
            var ids = elements.Select(x => x.InternalElement.Id).ToList();

            var solidFilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(revitSolid);

            var collector = new Autodesk.Revit.DB.FilteredElementCollector(doc, ids)
                .WherePasses(solidFilter);

            var result = collector.Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return Services.SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Returns true or false if the solid intersects any of the elements.
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static bool
            DoesIntersect(
                Autodesk.DesignScript.Geometry.Solid solid,
                List<Element> elements)
        {
            var doc = RevitProject.Common.Document.InitGenericDocument();
            var revitSolid = ToRevitType(solid);
            var ids = elements.Select(x => x.InternalElement.Id).ToList();

            var solidFilter = new Autodesk.Revit.DB.ElementIntersectsSolidFilter(revitSolid);

            var collector = new Autodesk.Revit.DB.FilteredElementCollector(doc, ids)
                .WherePasses(solidFilter);

            // Any stops at the first element that passes the filter, and nothing is converted.
            var result = collector.Any();

            return result;
        }

        /// <summary>
        /// Returns true or false if the solid intersects another solid.
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static bool
            DoesIntersect(
                Autodesk.DesignScript.Geometry.Solid solid,
                Autodesk.DesignScript.Geometry.Solid other)
        {
            var revitSolid = ToRevitType(solid);
            var otherRevitSolid = ToRevitType(other);
            // Both solids go through ToRevitType, so either one failing raises KindNotSupported
            // before the boolean intersection is attempted.
            var result =
                Autodesk.Revit.DB.BooleanOperationsUtils.ExecuteBooleanOperation(
                    revitSolid,
                    otherRevitSolid,
                    Autodesk.Revit.DB.BooleanOperationsType.Intersect);

            // A near-zero intersection volume counts as no intersection, so solids that only share
            // a face or an edge return false.
            if (Orchid.Common.Number.IsAlmostZero(result.Volume))
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        #endregion



    }
}
