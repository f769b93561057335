/*
 * Sorts Revit elements into system families (walls, floors and ceilings, roofs), lists what is
 * inserted into a host, and reads or edits the structural analytical surface behind a host. The
 * shared Types list is the single test behind VerifyType, IsTypeOf and Hosting. GetAnalytical,
 * SetAreaLoad and SetAnalyticalLocation all reach the analytical surface through
 * GetAnalyticalElement, which rejects non-system elements first. Both setters open a transaction
 * with TransactionEnsure, make every change, and then call TransactionClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DB = Autodesk.Revit.DB;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Revit.Elements;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using static Orchid.Internals.Constants;
using C = Orchid.Internals.Convert;
using Orchid.Internals;


namespace Orchid.RevitProject.Elements
{
    public class SystemFamily
    {
        private SystemFamily() { }

        /// <summary>
        /// IsInstanceOfType also matches subclasses, so for example a DB.Floor counts through
        /// DB.CeilingAndFloor and a footprint roof through DB.RoofBase.
        /// </summary>
        internal static IReadOnlyList<Type> Types = new List<Type>()
        {
            typeof(DB.Wall),
            typeof(DB.CeilingAndFloor),
            typeof(DB.RoofBase),
        };

        /// <summary>
        /// Precondition check used before casting to HostObject: an element that matches none of
        /// the Types throws with the OrchidBase.InvalidType message.
        /// </summary>
        internal static void VerifyType(DB.Element t) {
            if (!Types.Any(x => x.IsInstanceOfType(t)))
            {
                throw new System.Exception(OrchidBase.InvalidType);
            }
        }

        [NodeCategory("Query")]
        public static bool IsTypeOf(Revit.Elements.Element element)
        {
            var document = Document.InitProjectDocument();
            var _element = element.InternalElement;            
            if (Types.Any(x => x.IsInstanceOfType(_element))) return true;
            return false;
        }

        /// <summary>
        /// Splits the input into two lists in input order: d0 holds system-family elements and d1
        /// holds everything else. The original Dynamo wrappers are kept, and empty input gives two
        /// empty lists.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, Object> Hosting(List<Revit.Elements.Element> element)
        {
            var document = Document.InitProjectDocument();
            var systemList = new List<Object>();
            var nonSystemList = new List<Object>();
            foreach (var hosted in element)
            {
                var _hosted = hosted.InternalElement;
                if (Types.Any(x => x.IsInstanceOfType(_hosted)))
                {
                    systemList.Add(hosted);
                }
                else
                {
                    nonSystemList.Add(hosted);
                }
            }
            return new Dictionary<string, Object>
            {
                {"d0", systemList},
                {"d1", nonSystemList}
            };
        }

        [NodeCategory("Query")]
        public static IEnumerable Inserts(Revit.Elements.Element element)
        {
            var _element = element.InternalElement as DB.HostObject;
            // The flags ask for rectangular openings, embedded walls and shared embedded inserts,
            // but not shadows. The query is deferred, so ids are converted only when the result is
            // enumerated.
            return from DB.ElementId x in _element.FindInserts(true, false, true, true) select C.ToDynamoType(x);
        }

        /// <summary>
        /// The `as` cast yields null when the analytical model is not an AnalyticalModelSurface.
        /// </summary>
        private static DB.Structure.AnalyticalModelSurface GetAnalyticalElement(Revit.Elements.Element element)
        {
            var _element = element.InternalElement;
            VerifyType(_element); var hostObject = _element as DB.HostObject;
            return hostObject.GetAnalyticalModel() as DB.Structure.AnalyticalModelSurface;
        }

        [NodeCategory("Query")]
        public static object GetAnalytical(Revit.Elements.Element element)
        {
            return C.ToDynamoType(GetAnalyticalElement(element).Id);
        }
            
        public static object SetAreaLoad(Revit.Elements.Element element, Revit.Elements.Element areaLoadType, List<double> value, bool condense = true)
        {
            // Builds a name such as "SystemFamily.SetAreaLoad", which is passed to
            // TransactionEnsure.
            var method = MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name;
            var document = Document.InitProjectDocument();
            var _element = GetAnalyticalElement(element);
            var loadtype = areaLoadType.InternalElement as DB.Structure.AreaLoadType;
            // The DisplayUnitSystem enum name, either "METRIC" or "IMPERIAL", decides below
            // whether values are scaled.
            var unitSystem = document.DisplayUnitSystem.ToString();

            Services.TransactionEnsure(document, method);
            // Each value creates one area load whose force vector is (0, 0, x). In metric
            // documents the value is first multiplied by the factor returned for "Length".
            var loads = from x in value.Select(x => unitSystem == "METRIC" ? x * Specimens.FromInternalUnits("Length", ConvertBy.SpecType) : x)
                        select DB.Structure.AreaLoad.Create(document, _element, new DB.XYZ(0, 0, x), loadtype) 
                        into x
                        select C.ToDynamoType(x);

            // The LINQ query is lazy, so the loads are only created here. Keeping ToList before
            // TransactionClose makes the creation happen inside the open transaction.
            var converted = loads.ToList();

            Services.TransactionClose();

            return condense ? Services.SingleOrSeveral(converted) : converted;
        }

        public static object SetAnalyticalLocation(List<Revit.Elements.Element> element, string location)
        {
            var method = MethodBase.GetCurrentMethod().DeclaringType.Name + "." + MethodBase.GetCurrentMethod().Name;
            var document = Document.InitProjectDocument();

            // Keys are normalized names. For example, "Center Of Core" is lowercased and stripped
            // of whitespace to become "centerofcore". Interior and bottom share one projection, as
            // do exterior and top. An unknown name makes the dictionary indexer throw
            // KeyNotFoundException.
            var projections = new Dictionary<string, DB.Structure.SurfaceElementProjectionZ>()
            {
                { "topofelement", DB.Structure.SurfaceElementProjectionZ.TopOrExterior },
                { "bottomofelement", DB.Structure.SurfaceElementProjectionZ.BottomOrInterior },
                { "interiorfaceofelement", DB.Structure.SurfaceElementProjectionZ.BottomOrInterior },
                { "exteriorfaceofelement", DB.Structure.SurfaceElementProjectionZ.TopOrExterior },
                { "centerofcore", DB.Structure.SurfaceElementProjectionZ.CenterOfCore },
                { "centerofelement", DB.Structure.SurfaceElementProjectionZ.CenterOfElement },
            };

            Services.TransactionEnsure(document, method);
            foreach (var hosted in element)
            {
                var _element = GetAnalyticalElement(hosted);
                _element.ProjectionZ = projections[Services.RemoveWhitespace(location.ToLower())];
            }
            Services.TransactionClose();

            // Returns the input list unchanged so it can be passed on to later nodes.
            return element;
        }
    }
}
