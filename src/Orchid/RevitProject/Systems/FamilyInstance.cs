/*
 * Provides Dynamo query nodes that read MEP connector and system data from Revit family instances,
 * plus internal helpers that check or map system classes. The Connector, MEPSystem and
 * MEPSystemType nodes unwrap the Dynamo element to its Revit FamilyInstance and pass it to an
 * internal helper. The helper walks the instance's connector manager and converts each result back
 * to a Dynamo type. Any exception raised inside those three nodes is rethrown as the
 * OrchidBase.InvalidType message, and the condense flag routes results through
 * Services.SingleOrSeveral. ByPartType instead scans the whole project document for instances
 * whose family part type matches a parsed enum name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Systems
{
    public class FamilyInstance
    {
        /// <summary>
        /// The private constructor means the class is used only through its static members.
        /// </summary>
        private FamilyInstance(){}

        internal static IEnumerable<Connector> GetConnector(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            // Connectors are ordered by Id so the output order stays the same across calls, and
            // each one is wrapped in the Orchid Connector type.
            return from connector in Orchid.RevitProject.Systems.Connector.GetConnectorManager(familyInstance).Connectors.OfType<Autodesk.Revit.DB.Connector>().OrderBy(x => x.Id)
                   select new Connector(connector);
        }

        internal static IEnumerable<Autodesk.Revit.DB.Connector> GetDistinct(IEnumerable<Autodesk.Revit.DB.Connector> connector)
        {
            // Keeps the first connector seen for each MEPSystem Id. For example, connectors A and
            // B on system 5 and connector C on system 7 yield A and C. A connector with a null
            // MEPSystem would fail here, so callers filter those out first.
            return connector.GroupBy(x => x.MEPSystem.Id).Select(x => x.First()).ToList();
        }

        internal static Dictionary<string, object> GetSystem(Autodesk.Revit.DB.FamilyInstance familyInstance, bool condense)
        {
            // Unconnected connectors have no MEPSystem and are dropped here, which GetDistinct
            // requires.
            IEnumerable<Autodesk.Revit.DB.Connector> connector = from x in Orchid.RevitProject.Systems.Connector.GetConnectorManager(familyInstance).Connectors.OfType<Autodesk.Revit.DB.Connector>()
                                                                 where x.MEPSystem != null
                                                                 select x;

            // d0 and d1 use the same distinct-and-order steps, so entries at the same index
            // describe the same system.
            IEnumerable<Revit.Elements.Element> d0 = from x in GetDistinct(connector).OrderBy(x => x.Id)
                                                     select Convert.ToDynamoType(x.MEPSystem.Id);

            // The cast to dynamic binds SystemType at runtime against each connector's concrete
            // system object.
            IEnumerable<dynamic> d1 = from x in GetDistinct(connector).OrderBy(x => x.Id).OfType<dynamic>()
                                      select x.MEPSystem.SystemType.ToString();

            // Each list is condensed separately, and the keys match the MultiReturn names declared
            // on the MEPSystem node.
            return new Dictionary<string, object> { { "d0", condense ? Services.SingleOrSeveral(d0) : d0.ToList() }, { "d1", condense ? Services.SingleOrSeveral(d1) : d1.ToList() } };
        }

        internal static IEnumerable GetSystemType(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            IEnumerable<Autodesk.Revit.DB.Connector> connector = from x in Orchid.RevitProject.Systems.Connector.GetConnectorManager(familyInstance).Connectors.OfType<Autodesk.Revit.DB.Connector>()
                                                                 where x.MEPSystem != null
                                                                 select x;

            // Uses the same filtering and ordering as GetSystem, but returns the system's type
            // element through GetTypeId instead of the system itself.
            return from x in GetDistinct(connector).OrderBy(x => x.Id)
                   select Convert.ToDynamoType(x.MEPSystem.GetTypeId());
        }

        [NodeCategory("Query")]
        public static dynamic Connector(Revit.Elements.FamilyInstance familyInstance, bool condense = true)
        {
            // If the element is not a Revit FamilyInstance, host becomes null and is passed on
            // unchanged.
            var host = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            try
            {
                IEnumerable<Connector> connector = GetConnector(host);
                return condense ? Services.SingleOrSeveral(connector) : connector;
            }
            catch (Exception)
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> MEPSystem(Revit.Elements.FamilyInstance familyInstance, bool condense = true)
        {
            var host = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            try
            {
                return GetSystem(host, condense);
            }
            catch (Exception)
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        [NodeCategory("Query")]
        public static dynamic MEPSystemType(Revit.Elements.FamilyInstance familyInstance, bool condense = true)
        {
            var host = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            try
            {
                IEnumerable system = GetSystemType(host);

                return condense ? Services.SingleOrSeveral(system) : system;
            }
            catch (Exception)
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.FamilyInstance> ByPartType(string partType)
        {
            var doc = Document.InitProjectDocument();

            // Parsing ignores case, so "elbow" and "Elbow" give the same PartType. A name that
            // does not parse throws TypeNotFound before any collection starts.
            if (!Enum.TryParse(partType, true, out Autodesk.Revit.DB.PartType _type))
                throw new Exception(DynamoBase.TypeNotFound);

            Autodesk.Revit.DB.ElementClassFilter elementClassFilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilyInstance));
            // Collects every FamilyInstance in the document and keeps those whose family
            // FAMILY_CONTENT_PART_TYPE integer equals the parsed enum value.
            IEnumerable<Revit.Elements.FamilyInstance> familyInstance = from x in new Autodesk.Revit.DB.FilteredElementCollector(doc).WherePasses(elementClassFilter).OfType<Autodesk.Revit.DB.FamilyInstance>()
                                                                        where x.Symbol.Family.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger() == (int)_type
                                                                        select Convert.ToDynamoType(x) as Revit.Elements.FamilyInstance;

            return familyInstance.ToList();
        }
    }

    [IsVisibleInDynamoLibrary(false)]
    internal class SystemServices
    {
        internal static void IsMechanicalSystem(Autodesk.Revit.DB.Element system)
        {
            // Requires the exact class, so subclasses are rejected. A null system gives a null
            // type, which also fails the check and throws.
            if (system?.GetType() != typeof(MechanicalSystem))
                throw new Exception(OrchidBase.InvalidType);
        }

        internal static void IsPipingSystem(Autodesk.Revit.DB.Element system)
        {
            if (system?.GetType() != typeof(PipingSystem))
                throw new Exception(OrchidBase.InvalidType);
        }

        internal static void IsElectricalSystem(Autodesk.Revit.DB.Element system)
        {
            if (system?.GetType() != typeof(ElectricalSystem))
                throw new Exception(OrchidBase.InvalidType);
        }

        internal static Type DisciplineType(string discipline)
        {
            // Maps a discipline name to a Revit system class; null selects the base MEPSystem
            // class. Matching is case-sensitive, so "mechanical" throws TypeNotFound.
            return discipline switch
            {
                "Mechanical" => typeof(MechanicalSystem),
                "Piping" => typeof(PipingSystem),
                "Electrical" => typeof(ElectricalSystem),
                null => typeof(Autodesk.Revit.DB.MEPSystem),
                _ => throw new Exception(DynamoBase.TypeNotFound),
            };
        }

        internal static string GetSystemAbbreviation(Autodesk.Revit.DB.Element system)
        {
            string abbreviation = null;

            // The returned text is a type name chosen from the exact system class. Unlike the Is
            // checks, this method has no null guard, so a null system fails on GetType before
            // reaching the TypeNotFound branch.
            if (system.GetType() == typeof(MechanicalSystem))
            {
                abbreviation = "DuctSystemType";
            }
            else if (system.GetType() == typeof(PipingSystem))
            {
                abbreviation = "PipeSystemType";
            }
            else if (system.GetType() == typeof(ElectricalSystem))
            {
                abbreviation = "ElectricalSystemType";
            }
            else
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            return abbreviation;
        }
    }
}
