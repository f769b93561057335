/*
 * Dynamo query nodes that read MEP data from a Revit element: its connectors, its system id and
 * system type name, and its system type element. Each public node unwraps the Dynamo wrapper and
 * dispatches on the element's exact runtime type. A FamilyInstance goes to FamilyInstance's
 * helpers, a class deriving directly from MEPCurve goes to the internal helpers here, and anything
 * else throws.
 */
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.DesignScript.Runtime;
using Convert = Orchid.Internals.Convert;
using DynamoElement = Revit.Elements.Element;

namespace Orchid.RevitProject.Systems
{
    public class Element
    {
        /// <summary>
        /// The private constructor means no instances can be made, so only the static members are
        /// used.
        /// </summary>
        private Element() { }


        /// <summary>
        /// Each Revit connector from the element's connector manager is wrapped in this library's
        /// Connector type. Select is lazy, so the wrapping runs only when the caller enumerates the
        /// result.
        /// </summary>
        internal static IEnumerable<Connector> GetConnector(MEPCurve element)
        {
            IEnumerable<Connector> connectors =
                Systems.Connector.GetConnectorManager(element).Connectors
                .OfType<Autodesk.Revit.DB.Connector>()
                .Select(x =>
                new Connector(x));

            return connectors;
        }

        internal static Dictionary<string, object> GetSystem(MEPCurve element)
        {
            // Declared dynamic so that Id and SystemType are resolved at runtime against the
            // concrete system object.
            dynamic system = element.MEPSystem;

            // Both keys are still returned with null values, so both multi-return outputs exist
            // when there is no system.
            if (system == null)
                return new Dictionary<string, object> { { "d0", null }, { "d1", null } };

            var t = Convert.ToDynamoType(system.Id);
            var t1 = system.SystemType.ToString();

            Dictionary<string, object> o = new Dictionary<string, object>();
            // These keys must match the MultiReturn names on MEPSystem.
            o.Add("d0", t);
            o.Add("d1", t1);

            return o;
        }

        internal static DynamoElement GetSystemType(MEPCurve element)
        {
            if (element.MEPSystem == null)
                return null;

            var type = element.MEPSystem.GetTypeId();

            return Convert.ToDynamoType(type);
        }


        [NodeCategory("Query")]
        public static object Connector(DynamoElement element, bool condense = true)
        {
            var _element = element.InternalElement;

            var t = _element.GetType();

            if (t == typeof(Autodesk.Revit.DB.FamilyInstance))
            {
                var value = FamilyInstance.GetConnector(_element as Autodesk.Revit.DB.FamilyInstance);

                // When condense is true the sequence goes through SingleOrSeveral; when false it
                // is returned whole.
                return condense == true ? value.SingleOrSeveral() : value;
            }
            else if (t.BaseType == typeof(MEPCurve))
            {
                var value = GetConnector(_element as MEPCurve);

                return condense == true ? value.SingleOrSeveral() : value;
            }
            else
            {
                throw new Exception(OrchidBase.InvalidType); 
            }
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> MEPSystem(DynamoElement element, bool condense = true)
        {
            var _element = element.InternalElement;

            var t = _element.GetType();

            if (t == typeof(Autodesk.Revit.DB.FamilyInstance))
            {
                return FamilyInstance.GetSystem(_element as Autodesk.Revit.DB.FamilyInstance, condense);
            }
            else if (t.BaseType == typeof(MEPCurve))
            {
                // The MEPCurve path ignores condense.
                return GetSystem(_element as MEPCurve);
            }
            else
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        [NodeCategory("Query")]
        public static object MEPSystemType(DynamoElement element)
        {
            var _element = element.InternalElement;

            var t = _element.GetType();

            if (t == typeof(Autodesk.Revit.DB.FamilyInstance))
            {
                return FamilyInstance.GetSystemType(_element as Autodesk.Revit.DB.FamilyInstance);
            }
            else if (t.BaseType == typeof(MEPCurve))
            {
                return GetSystemType(_element as MEPCurve);
            }
            else

            {
                throw new Exception(OrchidBase.InvalidType);
            }

        }

    }
}
