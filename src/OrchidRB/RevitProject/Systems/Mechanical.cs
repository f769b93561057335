using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;

using Orchid.RevitProject.Common;
using Orchid.Extension;
using Orchid.Internals;

using Connector = Orchid.RevitProject.Systems.Connector;
using Document = Autodesk.Revit.DB.Document;

namespace Orchid.RevitProject.Systems
{
    public class Mechanical
    {
        /// <summary>
        /// Only the static members are meant to be used; the private constructor keeps the class
        /// from being instantiated.
        /// </summary>
        private Mechanical() { }

        /// <summary>
        /// Queries for a mechanical system within the project document.
        /// </summary>
        /// <returns name="mechanicalSystem">The queried mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, create
        /// </search>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            Document document = Common.Document.InitProjectDocument();
            // The class filter keeps only MechanicalSystem elements; piping and other MEP systems
            // are excluded.
            ElementClassFilter filter = new ElementClassFilter(typeof(MechanicalSystem));
            var mechanicalSystem = new FilteredElementCollector(document)
                .WherePasses(filter)
                .Select(x => Internals.Convert.ToDynamoType(x));
            return mechanicalSystem.ToList();
        }

        /// <summary>
        /// Queries for a mechanical system within the input list based on its system type.
        /// </summary>
        /// <param name="mechanicalSystem">List of mechanical systems.</param>
        /// <param name="type">The specified mechanical system type.</param>
        /// <returns name="mechanicalSystem">The queried mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> ByType(IEnumerable<Revit.Elements.Element> mechanicalSystem, string type)
        {
            // Parsing ignores case, and numeric strings parse as well. Input elements that are not
            // mechanical systems are dropped silently, not reported.
            if (!Enum.TryParse(type, true, out DuctSystemType _type))
                throw new Exception(Notifications.DynamoBase.TypeNotFound);

            var system = mechanicalSystem
                .Select(x => x.InternalElement)
                .OfType<MechanicalSystem>()
                .Where(x => x.SystemType == _type)
                .Select(x => Internals.Convert.ToDynamoType(x));
            return system.ToList();
        }

        /// <summary>
        /// Creates a mechanical system.
        /// </summary>
        /// <param name="baseConnector">The connector belonging to geometry element.</param>
        /// <param name="connectors">List of connectors belonging to geometry elements.</param>
        /// <param name="type">The specified mechanical system type.</param>
        /// <returns name="mechanicalSystem">The created mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, systemtype, create
        /// </search>
        [NodeCategory("Create")]
        public static Revit.Elements.Element Create(
            [DefaultArgument("null")] Connector baseConnector,
            List<Connector> connectors, string type)
        {
            // The transaction is named after the declaring class and method, e.g.
            // "Mechanical.Create".
            string TransactionName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Document document = Common.Document.InitProjectDocument();

            // A null base connector is allowed and is passed through to the Revit API as null.
            var _baseConnector = baseConnector == null ? null : baseConnector.WrappedType;
            ConnectorSet _connectorSet = new ConnectorSet();
            connectors
                .Select(x => x.WrappedType).ToList()
                .ForEach(x => _connectorSet.Insert(x));

            // The type is parsed before the transaction opens. A bad type string then throws
            // without leaving a transaction open.
            if (!Enum.TryParse(type, true, out DuctSystemType _type))
                throw new Exception(Notifications.DynamoBase.TypeNotFound);

            Services.TransactionEnsure(document, TransactionName);
            MechanicalSystem mechanicalSystem = document.Create.NewMechanicalSystem(_baseConnector, _connectorSet, _type);
            Services.TransactionClose();
            return Internals.Convert.ToDynamoType(mechanicalSystem);
        }

        /// <summary>
        /// Duplicates a specified mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system to be duplicated.</param>
        /// <param name="systemName">The specified name of mechanical system.</param>
        /// <returns name="mechanicalSystem">The duplicated mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, create
        /// </search>
        [NodeCategory("Create")]
        public static Revit.Elements.Element Duplicate(Revit.Elements.Element mechanicalSystem,
            [DefaultArgument("null")] string systemName)
        {
            // Yields "Mechanical.Duplicate" as the transaction name.
            string TransactionName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            // The cast gives null for an element that is not a MechanicalSystem. It is handed to
            // the check below before any of its members are read.
            var original = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(original);
            // The copy is made in the source system's document, not in the one from
            // InitProjectDocument.
            Document document = original.Document;

            MechanicalSystem duplicate;
            int numOfCopies = 0;
            // With no name given, the copy is named after the source system plus " Copy", and the
            // same collision numbering applies.
            if (systemName == null) systemName = $"{original.Name} Copy";
            // The unsuffixed name is kept apart so each retry replaces the suffix rather than
            // stacking it. This gives "X (2)", never "X (1) (2)".
            string baseName = systemName;

            Services.TransactionEnsure(document, TransactionName);
            // Each failed create is retried only when the requested name already belongs to an MEP
            // system of any kind, not just a mechanical one. Each retry takes the next suffix.
            // With a base of "Supply Copy", the names tried are "Supply Copy", "Supply Copy (1)",
            // "Supply Copy (2)" and so on, until one is accepted.
            while (true)
            {
                if (numOfCopies > 0) systemName = $"{baseName} ({numOfCopies})";
                try
                {
                    duplicate = MechanicalSystem.Create(document, original.GetTypeId(), systemName);
                }
                catch (Exception)
                {
                    bool nameTaken = new FilteredElementCollector(document)
                        .OfClass(typeof(Autodesk.Revit.DB.MEPSystem))
                        .Any(x => x.Name == systemName);
                    if (!nameTaken)
                    {
                        // Any other failure is passed on unchanged, but the transaction is closed
                        // first, as on the success path below.
                        Services.TransactionClose();
                        throw;
                    }
                    numOfCopies++;
                    continue;
                }
                break;
            }
            Services.TransactionClose();
            return Internals.Convert.ToDynamoType(duplicate);
        }

        /// <summary>
        /// Gets the component that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="include">True, includes terminal and equipment; otherwise excludes it.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="component">The component that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Component(Revit.Elements.Element mechanicalSystem,
            bool include = true, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            // Fittings are always dropped here, whatever the value of include.
            var compo = system.DuctNetwork
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.MEPModel.GetType() != typeof(MechanicalFitting));
            if (!include)
            {
                // Equipment whose connectors carry more than one distinct flow direction is taken
                // as a unit. For example, one "In" and one "Out" connector give a count of 2, so
                // that piece is removed. Equipment whose connectors all share one direction stays
                // in the result.
                var units = compo
                    .Where(x => x.MEPModel.GetType() == typeof(MechanicalEquipment)
                        && x.MEPModel.ConnectorManager.Connectors
                                .OfType<Autodesk.Revit.DB.Connector>()
                                .Select(y => y.Direction)
                                .Distinct()
                                .Count() > 1);
                // Membership is decided by element Id, not by object reference.
                compo = compo.Where(x => units.Any(y => y.Id == x.Id) == false);
            }
            var component = compo.Select(x => Internals.Convert.ToDynamoType(x));
            // The list is cast to dynamic so both branches of the conditional share a type.
            // Without the cast, the expression would not compile against the object returned by
            // SingleOrSeveral.
            return condense ? Services.SingleOrSeveral(component) : component.ToList() as dynamic;
        }

        /// <summary>
        /// Gets the mechanical fitting that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="mechanicalFitting">The mechanical fitting that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Fitting(Revit.Elements.Element mechanicalSystem, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            var fitting = system.DuctNetwork
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.MEPModel.GetType() == typeof(MechanicalFitting))
                .Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(fitting) : fitting.ToList() as dynamic;
        }

        /// <summary>
        /// Gets the accessory that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="accessory">The accessory that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Accessory(Revit.Elements.Element mechanicalSystem, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            var accessory = system.DuctNetwork
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.Category.Name.Contains("Accessories"))
                .Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(accessory) : accessory.ToList() as dynamic;
        }

        /// <summary>
        /// Gets the terminal that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="terminal">The terminal that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Terminal(Revit.Elements.Element mechanicalSystem, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            // Terminals are defined by exclusion: anything that is not a fitting or equipment and
            // whose category name does not contain "Accessories". A new kind of duct-network
            // family instance would therefore land here.
            var terminal = system.DuctNetwork
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.MEPModel.GetType() != typeof(MechanicalFitting)
                    && x.MEPModel.GetType() != typeof(MechanicalEquipment)
                    && !x.Category.Name.Contains("Accessories"))
                .Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(terminal) : terminal.ToList() as dynamic;
        }

        /// <summary>
        /// Gets the equipment that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="equipment">The equipment that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Equipment(Revit.Elements.Element mechanicalSystem, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            var equipment = system.DuctNetwork
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.MEPModel.GetType() == typeof(MechanicalEquipment))
                .Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(equipment) : equipment.ToList() as dynamic;
        }

        /// <summary>
        /// Gets the handling unit that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="handlingUnit">The handling unit that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object HandlingUnit(Revit.Elements.Element mechanicalSystem, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            // Unlike the other queries, this reads system.Elements rather than DuctNetwork. An
            // instance counts as a handling unit only when it has at least two connectors and they
            // point in more than one direction. The size test is checked first, so the direction
            // scan runs only on instances that pass it.
            var handlingUnit = system.Elements
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.MEPModel.ConnectorManager.Connectors.Size >= 2
                        && x.MEPModel.ConnectorManager.Connectors
                                .OfType<Autodesk.Revit.DB.Connector>()
                                .Select(y => y.Direction)
                                .Distinct()
                                .Count() > 1)
                .Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(handlingUnit) : handlingUnit.ToList() as dynamic;
        }

        /// <summary>
        /// Queries for type of part from the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="partType">The specified type of part to be queried.</param>
        /// <returns name="familyInstance">The queried family instance based on the type of part.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static List<Revit.Elements.FamilyInstance> ByPartType(Revit.Elements.Element mechanicalSystem, string partType)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);
            // Parsing ignores case. Enum.TryParse also accepts numeric strings, so a number is
            // compared directly with the stored part-type integer.
            if (!Enum.TryParse(partType, true, out PartType _partType))
                throw new Exception(Notifications.DynamoBase.TypeNotFound);

            var familyInstance = system.Elements
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.Symbol.Family
                                .get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE)
                                .AsInteger() == (int)_partType)
                .Select(x => Internals.Convert.ToDynamoType(x) as Revit.Elements.FamilyInstance);
            return familyInstance.ToList();
        }

        /// <summary>
        /// Gets the network that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="insulation">True, includes insulation; otherwise excludes it.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="network">The network that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Network(Revit.Elements.Element mechanicalSystem, bool insulation = false, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            var network = system.DuctNetwork.OfType<Autodesk.Revit.DB.Element>();
            if (!insulation)
            {
                // The type comparison is exact, so only DuctInsulation itself is removed; every
                // other DuctNetwork element is kept.
                network = network.Where(x => x.GetType() != typeof(DuctInsulation));
            }
            var _network = network.Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(_network) : _network.ToList() as dynamic;
        }

        /// <summary>
        /// Gets the duct that belongs to the mechanical system.
        /// </summary>
        /// <param name="mechanicalSystem">The mechanical system.</param>
        /// <param name="condense">Outputs as a single level list.</param>
        /// <returns name="duct">The duct that belongs to the mechanical system.</returns>
        /// <search>
        /// querymechanicalsystem, mechanicalsystem, query, type
        /// </search>
        [NodeCategory("Query")]
        public static object Duct(Revit.Elements.Element mechanicalSystem, bool condense = true)
        {
            var system = mechanicalSystem.InternalElement as MechanicalSystem;
            SystemServices.IsMechanicalSystem(system);

            var duct = system.DuctNetwork
                .OfType<Duct>()
                .Select(x => Internals.Convert.ToDynamoType(x));
            return condense ? Services.SingleOrSeveral(duct) : duct.ToList() as dynamic;
        }

        public static SystemTree SystemTree(Revit.Elements.Element mechanicalSystem, Revit.Elements.Element handlingUnit, bool export = false)
        {
            Document document = Common.Document.InitProjectDocument();
            var _mechanicalSystem = mechanicalSystem.InternalElement as MechanicalSystem;
            var _handlingUnit = handlingUnit.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            SystemTree systemBase = new SystemTree(document, _mechanicalSystem, _handlingUnit);
            // The tree is traversed before any export, so the XML reflects the walked network.
            systemBase.Traverse();

            if (export)
            {
                // The XML is written beside the project file and named after the system. A system
                // "Supply 1" gives "Supply 1.xml" in that folder.
                string pwd = Path.GetDirectoryName(document.PathName);
                string ductName = _mechanicalSystem.Name;
                // The system name becomes a file name, so it is checked before any path is built
                // or any file is written.
                if (Services.NotValidFileName(ductName))
                    throw new Exception(string.Format(Notifications.OrchidBase.InvalidFileName, ductName));

                systemBase.DumpIntoXML(Path.Combine(pwd, $"{ductName}.xml"));
            }
            return systemBase;
        }

        public static IEnumerable ToList(SystemTree systemTree)
        {
            return systemTree.GetAllNodes();
        }

        /// <summary>
        /// Gets all branch that the specified end node's build on.
        /// </summary>
        /// <returns name="branch">All branches that the end node's build on.</returns>
        /// <search>
        /// systemnetwork, systemtree, branch, get
        /// </search>
        public static IEnumerable SystemBranch(SystemTree systemTree, Revit.Elements.Element endNode)
        {
            // The tree is searched by the underlying Revit element, not by its Dynamo wrapper.
            Autodesk.Revit.DB.Element element = endNode.InternalElement;
            return systemTree.GetBranch(element);
        }

        /// <summary>
        /// Gets all the components traversed to build the indicated end node.
        /// </summary>
        /// <returns name="branchElement">All the components traversed to build the end node.</returns>
        /// <search>
        /// systemnetwork, systemtree, branch, components, all
        /// </search>
        public static IEnumerable BranchElement(SystemTree systemTree, Revit.Elements.Element endNode)
        {
            Autodesk.Revit.DB.Element element = endNode.InternalElement;
            return systemTree.GetBranchComponents(element);
        }
    }
}
