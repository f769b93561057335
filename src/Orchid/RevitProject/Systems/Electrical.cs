/*
 * Exposes Dynamo nodes that find, create and inspect Revit electrical systems. Each node unwraps
 * its Dynamo wrapper inputs into Revit API objects through InternalElement, works on them, and
 * wraps each result again with Convert.ToDynamoType. Create and AddPanel change the model only
 * between Services.TransactionEnsure, which is given a name built from the class and method, and
 * Services.TransactionClose. Type names given as strings are parsed case-insensitively into Revit
 * enums, and a name that doesn't parse throws. The filter nodes return either a condensed result
 * or a full list, chosen by their condense flag.
 */
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using static Orchid.RevitProject.Common.Document;
using Convert = Orchid.Internals.Convert;
using DynamoElement = Revit.Elements.Element;
using DynamoFamilyInstance = Revit.Elements.FamilyInstance;
using DynamoView = Revit.Elements.Views.View;

namespace Orchid.RevitProject.Systems
{
    public class Electrical
    {
        /// <summary>
        /// The private constructor blocks instances, so only the static members can be called.
        /// </summary>
        private Electrical() { }

        [NodeCategory("Query")]
        public static List<DynamoElement> InDocument()
        {
            Document _document = InitProjectDocument();

            // The class filter keeps only ElectricalSystem elements, so the collector yields every
            // electrical system in the project document.
            var classFilter = new ElementClassFilter(typeof(ElectricalSystem));

            var elements = new FilteredElementCollector(_document)
                .WherePasses(classFilter)
                .Select(x => Convert.ToDynamoType(x));

            return elements.ToList();
        }

        public static List<DynamoElement> ByPanel(DynamoElement familyInstance)
        {
            // If the wrapped element is not a FamilyInstance, the as cast gives null, and reading
            // MEPModel on the next line then throws.
            Autodesk.Revit.DB.FamilyInstance _familyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;

            // OfType keeps only the ElectricalSystem entries from the instance's MEP model.
            IEnumerable<DynamoElement> electricalSystem = _familyInstance.MEPModel.ElectricalSystems.OfType<ElectricalSystem>().Select(x => Convert.ToDynamoType(x));

            return electricalSystem.ToList();
        }

        public static DynamoElement PanelByView(DynamoView view)
        {
            PanelScheduleView panelScheduleView = view.InternalElement as PanelScheduleView;

            // The panel that the schedule view belongs to is resolved and handed back as a Dynamo
            // element.
            return Convert.ToDynamoType(panelScheduleView.GetPanel());
        }

        [NodeCategory("Query")]
        public static List<DynamoElement> ByType(IEnumerable<DynamoElement> electricalSystem, string type)
        {
            // Parsing ignores case, so "powercircuit" becomes ElectricalSystemType.PowerCircuit.
            // Enum.TryParse also accepts numeric strings.
            if (!Enum.TryParse(type, true, out ElectricalSystemType _type))
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            // Inputs whose internal element is not an ElectricalSystem are dropped by OfType, not
            // rejected.
            IEnumerable<DynamoElement> electricalSystems =
                electricalSystem.Select(x => x.InternalElement)
                .OfType<ElectricalSystem>()
                .Where(x => x.SystemType == _type)
                .Select(x => Convert.ToDynamoType(x));

            return electricalSystems.ToList();
        }

        [NodeCategory("Create")]
        public static DynamoElement Create(List<DynamoElement> components, string type)
        {
            // Gives "Electrical.Create", which is used as the transaction name.
            string _action = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            Document _document = InitProjectDocument();

            IList<ElementId> ids = components.Select(x => x.InternalElement.Id).ToList();

            if (!Enum.TryParse(type, true, out ElectricalSystemType _type))
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            // ElectricalSystem.Create changes the model, so it has to run inside the transaction
            // opened here and before it is closed.
            Services.TransactionEnsure(_document, _action);
            ElectricalSystem system = ElectricalSystem.Create(_document, ids, _type);

            Services.TransactionClose();

            return Convert.ToDynamoType(system);
        }

        [NodeCategory("Create")]
        public static DynamoElement AddPanel(DynamoElement electricalSystem, DynamoElement panel)
        {
            string _action = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            Document _document = InitProjectDocument();

            // Both inputs are unwrapped with as casts, so an input of the wrong kind becomes null
            // before SelectPanel runs.
            ElectricalSystem system = electricalSystem.InternalElement as ElectricalSystem;

            Autodesk.Revit.DB.FamilyInstance _panel = panel.InternalElement as Autodesk.Revit.DB.FamilyInstance;

            Services.TransactionEnsure(_document, _action);

            // SelectPanel sets the panel that feeds the system. Like Create, it needs the open
            // transaction.
            system.SelectPanel(_panel);

            Services.TransactionClose();

            // The same input wrapper is returned, so the result can be passed straight to another
            // node.
            return electricalSystem;
        }


        [NodeCategory("Query")]
        public static object Component(DynamoElement electricalSystem, bool condense = true)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            // The return value is discarded, so only the call's own effects matter here.
            SystemServices.IsElectricalSystem(_system);

            IEnumerable<DynamoElement> components =
                _system.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Select(x => Convert.ToDynamoType(x));

            // With condense set, the sequence is passed to SingleOrSeveral. Without it, the caller
            // always gets a List, even when it is empty.
            return (condense) ? components.SingleOrSeveral() : components.ToList();
        }


        [NodeCategory("Query")]
        public static object Accessory(DynamoElement electricalSystem, bool condense = true)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            SystemServices.IsElectricalSystem(_system);

            IEnumerable<DynamoElement> accessories =
                _system.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x =>
                x.Category.Name.Contains("Accessories"))
                .Select(x =>
                Convert.ToDynamoType(x));

            return (condense) ? accessories.SingleOrSeveral() : accessories.ToList();

        }

        [NodeCategory("Query")]
        public static object Equipment(DynamoElement electricalSystem, bool condense = true)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            SystemServices.IsElectricalSystem(_system);

            IEnumerable<DynamoElement> equipments =
                _system.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x =>
                x.MEPModel.GetType() == typeof(ElectricalEquipment))
                .Select(x =>
                Convert.ToDynamoType(x));

            return (condense) ? equipments.SingleOrSeveral() : equipments.ToList();
        }

        [NodeCategory("Query")]
        public static object LightingDevice(DynamoElement electricalSystem, bool condense = true)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            SystemServices.IsElectricalSystem(_system);

            IEnumerable<DynamoElement> lightingDevices =
                _system.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x =>
                x.MEPModel.GetType() == typeof(Autodesk.Revit.DB.Electrical.LightingDevice))
                .Select(x =>
                Convert.ToDynamoType(x));

            return (condense) ? lightingDevices.SingleOrSeveral() : lightingDevices.ToList();

        }

        [NodeCategory("Query")]
        public static object LightingFixture(DynamoElement electricalSystem, bool condense = true)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            SystemServices.IsElectricalSystem(_system);

            IEnumerable<DynamoElement> lightingFixture =
                _system.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x =>
                x.MEPModel.GetType() == typeof(Autodesk.Revit.DB.Electrical.LightingFixture))
                .Select(x =>
                Convert.ToDynamoType(x));

            return (condense) ? lightingFixture.SingleOrSeveral() : lightingFixture.ToList();
        }

        [NodeCategory("Query")]
        public static DynamoElement Panel(DynamoElement electricalSystem)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            // BaseEquipment is null when no panel has been assigned. In that case the node returns
            // null and nothing is wrapped.
            Autodesk.Revit.DB.FamilyInstance panel = _system.BaseEquipment;

            if (panel == null)
                return null;

            return Convert.ToDynamoType(panel);
        }

        [NodeCategory("Query")]
        public static List<DynamoFamilyInstance> ByPartType(DynamoElement electricalSystem, string partType)
        {
            ElectricalSystem _system = electricalSystem.InternalElement as ElectricalSystem;

            SystemServices.IsElectricalSystem(_system);

            // For example, "elbow" parses to PartType.Elbow.
            if (!Enum.TryParse(partType, true, out PartType _partType))
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            IEnumerable<DynamoFamilyInstance> _components =
                _system.Elements.OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.Symbol.Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE).AsInteger() == (int)_partType)
                .Select(x => Convert.ToDynamoType(x) as DynamoFamilyInstance);

            return _components.ToList();
        }
    }
}
