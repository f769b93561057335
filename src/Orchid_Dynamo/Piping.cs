/*
 * Exposes Dynamo nodes that find, create, duplicate and break down Revit piping systems. Each
 * query node unwraps the Dynamo element's InternalElement into a PipingSystem and passes it to
 * SystemServices.IsPipingSystem. It then filters the system's PipingNetwork or Elements and wraps
 * each match back through Convert.ToDynamoType. The two creation nodes do their model change
 * between Services.TransactionEnsure and Services.TransactionClose. System and part type strings
 * are parsed case-insensitively into Revit enums, and unknown names throw with
 * DynamoBase.TypeNotFound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Orchid.Internals;
using Orchid.Notifications;
using Dynamo.Graph.Nodes;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Systems
{
    /// <summary>
    /// Piping
    /// </summary>
    public class Piping
    {
        /// <summary>
        /// The private constructor stops the class from being instantiated, so only its static node
        /// methods are used.
        /// </summary>
        private Piping() { }

        /// <summary>
        /// Get All Piping Systems from Current Document
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            var doc = Common.Document.InitProjectDocument(null);

            var _classFilter = new ElementClassFilter(typeof(PipingSystem));
            // The collector scans the whole document for PipingSystem instances, and the LINQ
            // chain is deferred, so each system is wrapped only when ToList runs below.
            var _list = new FilteredElementCollector(doc).WherePasses(_classFilter).Select(x => Convert.ToDynamoType(x));
            return _list.ToList();
        }

        /// <summary>
        /// Filter Systems By Type
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> ByType(IEnumerable<Revit.Elements.Element> pipingSystem, string type)
        {
            // Enum.TryParse also accepts numeric strings, so a digit string parses even if it
            // matches no named PipeSystemType value.
            if (!Enum.TryParse(type, ignoreCase: true, out PipeSystemType _type)) throw new Exception(DynamoBase.TypeNotFound);
            // Inputs whose internal element is not a PipingSystem are dropped silently by OfType
            // rather than raising an error.
            var list = pipingSystem.Select(x => x.InternalElement).OfType<PipingSystem>().Where(x => x.SystemType == _type).Select(x => Convert.ToDynamoType(x));
            return list.ToList();
        }

        /// <summary>
        /// Create Piping System
        /// </summary>
        /// <param name="baseConnector"></param>
        /// <param name="connectors"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [NodeCategory("Create")]
        public static Revit.Elements.Element Create([DefaultArgument("null")]Connector baseConnector, List<Connector> connectors, string type)
        {
            // Builds the transaction name from reflection; here it gives "Piping.Create".
            var transactionName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = Common.Document.InitProjectDocument(null);
            // The base connector is optional, and a null input passes null through to
            // NewPipingSystem.
            var _baseConnector = baseConnector == null ? null : baseConnector.WrappedType;

            // Unwraps every connector and inserts them into a Revit ConnectorSet in input order.
            var connectorList = connectors.Select(x => x.WrappedType).ToList();
            var _connectorSet = new ConnectorSet();
            //
            connectorList.ForEach(x => _connectorSet.Insert(x));
            // The type is parsed before the transaction opens, so a bad type string throws without
            // starting a model change.
            if (!Enum.TryParse(type, ignoreCase: true, out PipeSystemType systemType)) throw new Exception(DynamoBase.TypeNotFound);
            //
            Services.TransactionEnsure(doc, transactionName);
            // The system is created inside the transaction opened just above, and the transaction
            // is closed before the result is wrapped.
            var system = doc.Create.NewPipingSystem(_baseConnector, _connectorSet, systemType);
            Services.TransactionClose();
            return Convert.ToDynamoType(system);
        }

        /// <summary>
        /// Duplicate Piping System
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="systemName"></param>
        /// <returns></returns>
        [NodeCategory("Create")]
        public static Revit.Elements.Element Duplicate(Revit.Elements.Element pipingSystem, [DefaultArgument("null")]string systemName)
        {
            // Builds the transaction name from reflection; here it gives "Piping.Duplicate".
            var transactionName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            // The as-cast yields null for any element that is not a PipingSystem, and that value
            // goes to SystemServices.IsPipingSystem before any use.
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            var doc = _sys.Document;
            PipingSystem _system;
            //
            int i = 0;
            // With no name given, the copy is named after the source, e.g. "Hot Water" becomes
            // "Hot Water Copy".
            if (systemName == null) systemName = string.Format("{0} Copy", _sys.Name);
            var baseName = systemName;
            Services.TransactionEnsure(doc, transactionName);
            // Retries creation with numbered names until one succeeds, e.g. "Hot Water Copy", then
            // "Hot Water Copy (1)", then "Hot Water Copy (2)"; every attempt runs inside the
            // single open transaction.
            while (true)
            {
                if (i > 0) 
                    systemName = string.Format("{0} ({1})", baseName, i);
                try
                {
                    // The new system reuses the source system's type id, so only the name differs.
                    _system = PipingSystem.Create(doc, _sys.GetTypeId(), systemName);
                }
                catch (Exception ) when (new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.MEPSystem)).Any(x => x.Name == systemName))
                {
                    // The exception filter catches a failure only when some MEP system of any kind
                    // already has this name; any other failure propagates out of the loop.
                    i++;
                    continue;
                }
                // Reached only when creation succeeded, which guarantees _system is assigned
                // before it is returned.
                break;
            }
            Services.TransactionClose();

            //
            return Convert.ToDynamoType(_system);
        }
        
        /// <summary>
        /// Get Piping System's Components
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="include"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Component(Revit.Elements.Element pipingSystem, bool include = true, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Uses an exact runtime-type comparison to drop mechanical fittings, leaving
            // equipment, accessories and other family instances.
            var _list = _sys.PipingNetwork.OfType<Autodesk.Revit.DB.FamilyInstance>().Where(x => x.MEPModel.GetType() != typeof(Autodesk.Revit.DB.Mechanical.MechanicalFitting));
            // When include is false, header-like equipment is removed: an instance counts as a
            // header if it has at least four connectors facing more than one distinct direction.
            if (!include)
            {
                // Hard code to exclude Mechanical Equipment with 4 or more ports in several directions to filter out the Headers
                var headers = _list.Where(x => x.MEPModel.GetType() == typeof(Autodesk.Revit.DB.Mechanical.MechanicalEquipment)
                                               && x.MEPModel.ConnectorManager.Connectors.Size >= 4
                                               && x.MEPModel.ConnectorManager.Connectors.OfType<Autodesk.Revit.DB.Connector>()
                                                                                        .Select(y => y.Direction)
                                                                                        .Distinct()
                                                                                        .Count() > 1);
                // The headers query is deferred and re-evaluated for each element, and matching is
                // done by element Id.
                _list = _list.Where(x => !headers.Any(y => y.Id == x.Id));
            }
            // The condense flag chooses the SingleOrSeveral extension result instead of a plain
            // list.
            var _families = _list.Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _families.SingleOrSeveral() : _families.ToList();
        }

        /// <summary>
        /// Get Piping System's Fitting
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Fitting(Revit.Elements.Element pipingSystem, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Keeps exactly the MechanicalFitting instances, the complement of the filter used by
            // Component.
            var _families = _sys.PipingNetwork.OfType<Autodesk.Revit.DB.FamilyInstance>().Where(x => x.MEPModel.GetType() == typeof(Autodesk.Revit.DB.Mechanical.MechanicalFitting))
                                          .Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _families.SingleOrSeveral() : _families.ToList();
        }

        /// <summary>
        /// Get Piping System's Accessory
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Accessory(Revit.Elements.Element pipingSystem, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Matches accessories by a case-sensitive substring of the category name, so a
            // category named "Pipe Accessories" qualifies and "pipe accessories" would not.
            var _families = _sys.PipingNetwork.OfType<Autodesk.Revit.DB.FamilyInstance>().Where(x => x.Category.Name.Contains("Accessories"))
                                          .Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _families.SingleOrSeveral() : _families.ToList();
        }

        /// <summary>
        /// Get Piping System's Equipment
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Equipment(Revit.Elements.Element pipingSystem, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Keeps family instances whose MEPModel runtime type is exactly MechanicalEquipment.
            var _families = _sys.PipingNetwork.OfType<Autodesk.Revit.DB.FamilyInstance>().Where(x => x.MEPModel.GetType() == typeof(Autodesk.Revit.DB.Mechanical.MechanicalEquipment))
                                          .Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _families.SingleOrSeveral() : _families.ToList();
        }

        /// <summary>
        /// Get Piping System's Handling Unit
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object HandlingUnit(Revit.Elements.Element pipingSystem, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Reads the system's Elements rather than PipingNetwork and applies only the header
            // shape test. For example, four connectors with directions In, Out, In, Out give two
            // distinct directions and are kept, while four connectors all facing Out are not.
            var _families = _sys.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>().Where(x => x.MEPModel.ConnectorManager.Connectors.Size >= 4 // Hard code to filter Header
                                                                              && x.MEPModel.ConnectorManager.Connectors.OfType<Autodesk.Revit.DB.Connector>()
                                                                                                                       .Select(y => y.Direction)
                                                                                                                       .Distinct()
                                                                                                                       .Count() > 1)
                                          .Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _families.SingleOrSeveral() : _families.ToList();
        }

        /// <summary>
        /// Filter Elements In Piping System By Part Type (Union, Coupling, Elbow, etc)
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="partType"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.FamilyInstance> ByPartType(Revit.Elements.Element pipingSystem, string partType)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            //
            if (!Enum.TryParse(partType, ignoreCase: true, out PartType _partType)) throw new Exception(DynamoBase.TypeNotFound);
            // Compares the family's part type parameter as an integer with the parsed PartType
            // value, e.g. "elbow" parses case-insensitively to PartType.Elbow.
            var _families = _sys.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>().Where(x => x.Symbol.Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger() == (int)_partType)
                                    .Select(x => Convert.ToDynamoType(x) as Revit.Elements.FamilyInstance);
            return _families.ToList();
        }

        /// <summary>
        /// Get Piping System's Elements
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Network(Revit.Elements.Element pipingSystem, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Returns every element in the piping network (pipes, fittings, equipment and others)
            // without filtering.
            var _entities = _sys.PipingNetwork.OfType<Autodesk.Revit.DB.Element>().Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _entities.SingleOrSeveral() : _entities.ToList();
        }

        /// <summary>
        /// Get Piping System's Pipe
        /// </summary>
        /// <param name="pipingSystem"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object Pipe(Revit.Elements.Element pipingSystem, bool condense = true)
        {
            var _sys = pipingSystem.InternalElement as PipingSystem;
            SystemServices.IsPipingSystem(_sys);
            // Keeps only Pipe segments from the network.
            var _entities = _sys.PipingNetwork.OfType<Autodesk.Revit.DB.Plumbing.Pipe>().Select(x => Convert.ToDynamoType(x));
            //
            return condense ? _entities.SingleOrSeveral() : _entities.ToList();
        }
    }
}
