// Stand-in for Revit's MEP networks: MEP curves (ducts, pipes, cable trays, conduits) and their types, system types,
// the members and networks of mechanical, piping and electrical systems, connectors joined where they meet, and
// creating systems and curves. A system's members are the elements with a connector in it; nothing else is stored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public enum FlowDirectionType
    {
        Bidirectional = 0,
        In = 1,
        Out = 2
    }

    public enum ConnectorProfileType
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2
    }

    public enum MEPSystemClassification
    {
        UndefinedSystemClassification = 0,
        SupplyAir,
        ReturnAir,
        ExhaustAir,
        SupplyHydronic,
        ReturnHydronic,
        Sanitary,
        Vent,
        DomesticHotWater,
        DomesticColdWater,
        OtherPipe,
        FireProtectWet,
        FireProtectDry,
        OtherAir,
        PowerCircuit,
        Data
    }

    /// <summary>The specs of the built-in parameters that hold a measure; the others have none.</summary>
    internal static class BuiltInSpecs
    {
        private static readonly HashSet<string> Lengths = new HashSet<string>
        {
            nameof(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM), nameof(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM),
            nameof(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM), nameof(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM),
            nameof(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM), nameof(BuiltInParameter.RBS_CURVE_WIDTH_PARAM),
            nameof(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM), nameof(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT)
        };

        internal static ForgeTypeId Of(string name) => Lengths.Contains(name) ? SpecTypeId.Length : new ForgeTypeId(string.Empty);
    }

    public partial class ElementSet : IEnumerable
    {
        private readonly List<Element> elements;

        public ElementSet() { elements = new List<Element>(); }

        internal ElementSet(IEnumerable<Element> elements) { this.elements = elements.ToList(); }

        public bool Insert(Element element)
        {
            if (elements.Contains(element)) return false;
            elements.Add(element);
            return true;
        }

        public IEnumerator GetEnumerator() => elements.GetEnumerator();
    }

    public partial class Connector
    {
        private readonly XYZ origin;

        public FlowDirectionType Direction { get; }

        /// <summary>The element the connector belongs to.</summary>
        public Element Owner { get; internal set; }

        /// <summary>Where the connector is: a curve's connectors at its two ends, a family instance's where the model states.</summary>
        public XYZ Origin => origin ?? (Owner is MEPCurve curve && (curve.Location as LocationCurve)?.Curve is Curve c ? c.GetEndPoint(Id == 0 ? 0 : 1) : null);

        /// <summary>The connectors of other elements at the same point: those this one is joined to.</summary>
        public ConnectorSet AllRefs => new ConnectorSet(Origin == null || Owner?.Document == null ? Enumerable.Empty<Connector>()
            : Owner.Document.Elements.Values.Where(x => x != Owner).SelectMany(MEPSystem.ConnectorsOf)
                .Where(x => x.Origin != null && (x.Origin - Origin).DotProduct(x.Origin - Origin) < 1e-12));

        public bool IsConnected => AllRefs.Size > 0;
    }

    public partial class ConnectorSet
    {
        public ConnectorSet() : this(Enumerable.Empty<Connector>()) { }

        public int Size => connectors.Count;

        public bool IsEmpty => connectors.Count == 0;

        public void Insert(Connector item)
        {
            if (item != null && !connectors.Contains(item)) connectors.Add(item);
        }
    }

    public partial class ConnectorManager
    {
        internal ConnectorManager(IEnumerable<Connector> connectors, Element owner) : this(connectors)
        {
            foreach (Connector connector in Connectors) connector.Owner = owner;
        }

        public Element Owner => Connectors.Cast<Connector>().FirstOrDefault()?.Owner;
    }

    public partial class MEPModel
    {
        internal FamilyInstance Owner { get; private set; }

        // The connectors as the model file states them, so that a saved model keeps them.
        internal List<Connector> Connectors => ConnectorManager.Connectors.Cast<Connector>().ToList();

        // The class of MEP model a family instance of this category has in Revit.
        private static Type KindOf(Category category) => (category?.BuiltInCategory ?? BuiltInCategory.INVALID) switch
        {
            BuiltInCategory.OST_DuctFitting or BuiltInCategory.OST_PipeFitting => typeof(MechanicalFitting),
            BuiltInCategory.OST_MechanicalEquipment => typeof(MechanicalEquipment),
            BuiltInCategory.OST_ElectricalEquipment => typeof(ElectricalEquipment),
            BuiltInCategory.OST_LightingDevices => typeof(LightingDevice),
            BuiltInCategory.OST_LightingFixtures => typeof(LightingFixture),
            _ => typeof(MEPModel)
        };

        /// <summary>This model as the given instance's: of the class its category calls for, its connectors owned by it.</summary>
        internal MEPModel For(FamilyInstance owner)
        {
            var model = this;
            if (GetType() != KindOf(owner.Category))
            {
                model = (MEPModel)Activator.CreateInstance(KindOf(owner.Category), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { Connectors }, null);
            }
            model.Owner = owner;
            foreach (Connector connector in model.ConnectorManager.Connectors) connector.Owner = owner;
            return model;
        }

        /// <summary>The circuits the instance is in, and those it is the panel of.</summary>
        public ElectricalSystemSet ElectricalSystems => new ElectricalSystemSet(Owner?.Document == null ? Enumerable.Empty<ElectricalSystem>()
            : Owner.Document.Elements.Values.OfType<ElectricalSystem>()
                .Where(x => x.BaseEquipment == Owner || ConnectorManager.Connectors.Cast<Connector>().Any(c => c.MEPSystem == x)));
    }

    public partial class MEPSystem
    {
        /// <summary>The connectors of an element: a curve's, or those of a family instance's MEP model.</summary>
        internal static IEnumerable<Connector> ConnectorsOf(Element element) => element switch
        {
            MEPCurve curve => curve.ConnectorManager.Connectors.Cast<Connector>(),
            FamilyInstance instance when instance.MEPModel != null => instance.MEPModel.ConnectorManager.Connectors.Cast<Connector>(),
            _ => Enumerable.Empty<Connector>()
        };

        // The elements with a connector in this system, in the document's order.
        internal IEnumerable<Element> Members => Document == null ? Enumerable.Empty<Element>()
            : Document.Elements.Values.Where(x => ConnectorsOf(x).Any(c => c.MEPSystem == this)).ToList();

        /// <summary>The system's equipment (a circuit's panel); set in the model file.</summary>
        public FamilyInstance BaseEquipment { get; set; }

        /// <summary>The system's components: its family instances that are not fittings.</summary>
        public ElementSet Elements => new ElementSet(Members.OfType<FamilyInstance>().Where(x => !(x.MEPModel is MechanicalFitting)));

        // Every member and the insulation on them.
        internal ElementSet Network
        {
            get
            {
                var members = Members.ToList();
                var ids = members.Select(x => x.Id).ToHashSet();
                return new ElementSet(members.Concat(Document.Elements.Values.OfType<InsulationLiningBase>().Where(x => ids.Contains(x.HostElementId))));
            }
        }

        /// <summary>Every connector of the system is joined to another.</summary>
        internal bool WellConnected => Members.SelectMany(ConnectorsOf).Where(x => x.MEPSystem == this).All(x => x.IsConnected);

        // A new system's name: its type's (or kind's) name and the next free number.
        internal static string NextName(Document document, string baseName)
        {
            var taken = document.Elements.Values.OfType<MEPSystem>().Select(x => x.Name).ToHashSet();
            return Enumerable.Range(1, int.MaxValue).Select(i => $"{baseName} {i}").First(x => !taken.Contains(x));
        }

        // A system named by the caller: its type must be of the given class and the name free.
        internal static T Create<T>(Document document, ElementId typeId, string name, Type typeClass, BuiltInCategory category) where T : MEPSystem, new()
        {
            if (!(document.GetElement(typeId) is MEPSystemType type) || !typeClass.IsInstanceOfType(type))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The id is not of a {typeClass.Name}.");
            if (string.IsNullOrEmpty(name) || document.Elements.Values.OfType<MEPSystem>().Any(x => x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is already in use.");
            var system = new T { Name = name, TypeId = typeId, Category = new Category(category) };
            document.Add(system);
            return system;
        }

        // Puts the connectors in this system; the base connector's owner becomes its equipment.
        internal void Join(Connector baseConnector, ConnectorSet connectors)
        {
            if (connectors == null || connectors.IsEmpty) throw new Autodesk.Revit.Exceptions.ArgumentException("The connector set is empty.");
            foreach (Connector connector in connectors) connector.MEPSystem = this;
            if (baseConnector == null) return;
            baseConnector.MEPSystem = this;
            BaseEquipment = baseConnector.Owner as FamilyInstance;
        }
    }

    /// <summary>A system type; its classification gives the kind of the systems of this type.</summary>
    public partial class MEPSystemType : ElementType
    {
        public MEPSystemClassification SystemClassification { get; set; }
    }

    public partial class MEPCurveType : ElementType
    {
    }

    /// <summary>A duct, pipe, cable tray or conduit: its connectors are at the ends of its line; the model file may state its "MEPSystem".</summary>
    public partial class MEPCurve : Element
    {
        private ConnectorManager connectorManager;

        private MEPSystem stated;

        public ConnectorManager ConnectorManager => connectorManager ??= new ConnectorManager(new[] { new Connector(0, stated), new Connector(1, stated) }, this);

        public MEPSystem MEPSystem
        {
            get => ConnectorManager.Connectors.Cast<Connector>().Select(x => x.MEPSystem).FirstOrDefault(x => x != null);
            set
            {
                stated = value;
                if (connectorManager != null) foreach (Connector connector in connectorManager.Connectors) connector.MEPSystem = value;
            }
        }

        public Level ReferenceLevel { get; set; }

        // The parameter that holds the curve's system type, for the curves that have one.
        private protected virtual BuiltInParameter SystemTypeParameter => BuiltInParameter.INVALID;

        private protected virtual Type SystemTypeClass => typeof(MEPSystemType);

        public void SetSystemType(ElementId systemTypeId)
        {
            if (SystemTypeParameter == BuiltInParameter.INVALID || !SystemTypeClass.IsInstanceOfType(Document?.GetElement(systemTypeId)))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The system type is not valid for this curve.");
            SetParameter(SystemTypeParameter.ToString(), StorageType.ElementId, systemTypeId);
        }

        // Makes a curve of a type on a level from start to end, with the size parameters of its shape, valued as its type states (else 0).
        internal static T Create<T>(Document document, ElementId typeId, ElementId levelId, XYZ start, XYZ end, BuiltInCategory category, params BuiltInParameter[] sizes)
            where T : MEPCurve, new()
        {
            if (document == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            var type = document.GetElement(typeId) as MEPCurveType;
            var typeClass = typeof(T).Assembly.GetType(typeof(T).FullName + "Type");
            if (type == null || !typeClass.IsInstanceOfType(type)) throw new Autodesk.Revit.Exceptions.ArgumentException($"The id is not of a {typeClass.Name}.");
            if (!(document.GetElement(levelId) is Level level)) throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not of a level.");
            if ((end - start).DotProduct(end - start) < 1e-12) throw new Autodesk.Revit.Exceptions.ArgumentException("The start and end points are too close.");
            var curve = new T { Name = type.Name, TypeId = typeId, ReferenceLevel = level, Category = new Category(category), Location = new LocationCurve(Line.CreateBound(start, end)) };
            document.Add(curve);
            foreach (var size in sizes)
            {
                var value = type.get_Parameter(size);
                curve.SetParameter(size.ToString(), StorageType.Double, value?.AsDouble() ?? 0.0);
            }
            return curve;
        }
    }

    /// <summary>Insulation or lining on an MEP element.</summary>
    public partial class InsulationLiningBase : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class TableView : View
    {
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public MechanicalSystem NewMechanicalSystem(Connector baseConnector, ConnectorSet connectorSet, DuctSystemType ductSystemType) =>
            NewSystem<MechanicalSystem, MechanicalSystemType>(baseConnector, connectorSet, ductSystemType.ToString(), BuiltInCategory.OST_DuctSystem, x => x.SystemType = ductSystemType);

        public PipingSystem NewPipingSystem(Connector baseConnector, ConnectorSet connectorSet, PipeSystemType pipingSystemType) =>
            NewSystem<PipingSystem, PipingSystemType>(baseConnector, connectorSet, pipingSystemType.ToString(), BuiltInCategory.OST_PipingSystem, x => x.SystemType = pipingSystemType);

        // A system of the first type of that classification, named after the type, holding the connectors.
        private TSystem NewSystem<TSystem, TType>(Connector baseConnector, ConnectorSet connectorSet, string classification, BuiltInCategory category, Action<TSystem> kind)
            where TSystem : MEPSystem, new() where TType : MEPSystemType
        {
            if (connectorSet == null || connectorSet.IsEmpty) throw new Autodesk.Revit.Exceptions.ArgumentException("The connector set is empty.");
            var type = document.Elements.Values.OfType<TType>().FirstOrDefault(x => x.SystemClassification.ToString() == classification);
            var system = new TSystem { TypeId = type?.Id ?? ElementId.InvalidElementId, Category = new Category(category) };
            system.Name = MEPSystem.NextName(document, type?.Name ?? classification);
            kind(system);
            document.Add(system);
            system.Join(baseConnector, connectorSet);
            return system;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class MechanicalSystemType : MEPSystemType
    {
    }

    public partial class MechanicalSystem
    {
        public ElementSet DuctNetwork => Network;

        public bool IsWellConnected => WellConnected;

        /// <summary>An empty duct system of a mechanical system type, under a name not in use.</summary>
        public static MechanicalSystem Create(Document document, ElementId typeId, string name)
        {
            var system = Create<MechanicalSystem>(document, typeId, name, typeof(MechanicalSystemType), BuiltInCategory.OST_DuctSystem);
            system.SystemType = Enum.TryParse(((MEPSystemType)document.GetElement(typeId)).SystemClassification.ToString(), out DuctSystemType kind) ? kind : DuctSystemType.UndefinedSystemType;
            return system;
        }
    }

    public partial class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(List<Connector> connectors) : base(connectors) { }
    }

    public partial class MechanicalEquipment : MEPModel
    {
        internal MechanicalEquipment(List<Connector> connectors) : base(connectors) { }
    }

    public partial class DuctType : MEPCurveType
    {
        public ConnectorProfileType Shape { get; set; } = ConnectorProfileType.Round;
    }

    public partial class Duct : MEPCurve
    {
        public DuctType DuctType
        {
            get => Document?.GetElement(TypeId) as DuctType;
            set => TypeId = value?.Id;
        }

        private protected override BuiltInParameter SystemTypeParameter => BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM;

        private protected override Type SystemTypeClass => typeof(MechanicalSystemType);

        /// <summary>A duct of a system type and a duct type; a round type gives it a diameter, the others a height and a width.</summary>
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            if (!(document?.GetElement(systemTypeId) is MechanicalSystemType)) throw new Autodesk.Revit.Exceptions.ArgumentException("The system type id is not of a mechanical system type.");
            var round = (document.GetElement(ductTypeId) as DuctType)?.Shape == ConnectorProfileType.Round;
            var duct = round
                ? Create<Duct>(document, ductTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_DuctCurves, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM)
                : Create<Duct>(document, ductTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_DuctCurves, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
            duct.SetSystemType(systemTypeId);
            return duct;
        }
    }

    public partial class DuctInsulation : InsulationLiningBase
    {
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class PipingSystemType : MEPSystemType
    {
    }

    public partial class PipingSystem
    {
        public ElementSet PipingNetwork => Network;

        public bool IsWellConnected => WellConnected;

        /// <summary>An empty piping system of a piping system type, under a name not in use.</summary>
        public static PipingSystem Create(Document document, ElementId typeId, string name)
        {
            var system = Create<PipingSystem>(document, typeId, name, typeof(PipingSystemType), BuiltInCategory.OST_PipingSystem);
            system.SystemType = Enum.TryParse(((MEPSystemType)document.GetElement(typeId)).SystemClassification.ToString(), out PipeSystemType kind) ? kind : PipeSystemType.UndefinedSystemType;
            return system;
        }
    }

    public partial class PipeType : MEPCurveType
    {
    }

    public partial class Pipe : MEPCurve
    {
        private protected override BuiltInParameter SystemTypeParameter => BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM;

        private protected override Type SystemTypeClass => typeof(PipingSystemType);

        /// <summary>A pipe of a piping system type and a pipe type, with a diameter.</summary>
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            if (!(document?.GetElement(systemTypeId) is PipingSystemType)) throw new Autodesk.Revit.Exceptions.ArgumentException("The system type id is not of a piping system type.");
            var pipe = Create<Pipe>(document, pipeTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_PipeCurves, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            pipe.SetSystemType(systemTypeId);
            return pipe;
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class ElectricalSystemSet : IEnumerable
    {
        private readonly List<ElectricalSystem> systems;

        internal ElectricalSystemSet(IEnumerable<ElectricalSystem> systems) { this.systems = systems.ToList(); }

        public IEnumerator GetEnumerator() => systems.GetEnumerator();
    }

    public partial class ElectricalSystem
    {
        /// <summary>A circuit of the given elements: each gives it its first connector not yet in a system.</summary>
        public static ElectricalSystem Create(Document document, IList<ElementId> elementIds, ElectricalSystemType systemType)
        {
            if (elementIds == null || elementIds.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("No elements are given.");
            var connectors = new ConnectorSet();
            foreach (var id in elementIds)
            {
                var free = ConnectorsOf(document.GetElement(id)).FirstOrDefault(x => x.MEPSystem == null)
                    ?? throw new Autodesk.Revit.Exceptions.ArgumentException($"The element {id} has no connector free for a circuit.");
                connectors.Insert(free);
            }
            var circuits = document.Elements.Values.OfType<ElectricalSystem>().Select(x => x.Name).ToHashSet();
            var system = new ElectricalSystem
            {
                SystemType = systemType,
                Name = Enumerable.Range(1, int.MaxValue).Select(i => i.ToString()).First(x => !circuits.Contains(x)),
                Category = new Category(BuiltInCategory.OST_ElectricalCircuit)
            };
            document.Add(system);
            system.Join(null, connectors);
            return system;
        }

        /// <summary>Connects the circuit to a panel: an instance of electrical equipment.</summary>
        public void SelectPanel(FamilyInstance panel)
        {
            if (!(panel?.MEPModel is ElectricalEquipment)) throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not an electrical panel.");
            BaseEquipment = panel;
        }
    }

    public partial class ElectricalEquipment : MEPModel
    {
        internal ElectricalEquipment(List<Connector> connectors) : base(connectors) { }
    }

    public partial class LightingDevice : MEPModel
    {
        internal LightingDevice(List<Connector> connectors) : base(connectors) { }
    }

    public partial class LightingFixture : MEPModel
    {
        internal LightingFixture(List<Connector> connectors) : base(connectors) { }
    }

    public partial class CableTrayType : MEPCurveType
    {
    }

    public partial class CableTray : MEPCurve
    {
        /// <summary>A cable tray of a type, with a height and a width.</summary>
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Create<CableTray>(document, cableTrayType, levelId, startPoint, endPoint, BuiltInCategory.OST_CableTray, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
    }

    public partial class ConduitType : MEPCurveType
    {
    }

    public partial class Conduit : MEPCurve
    {
        /// <summary>A conduit of a type, with a diameter.</summary>
        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Create<Conduit>(document, conduitType, levelId, startPoint, endPoint, BuiltInCategory.OST_Conduit, BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
    }

    /// <summary>A panel schedule; the model file names its panel as "Panel".</summary>
    public partial class PanelScheduleView : TableView
    {
        public ElementId Panel { get; set; } = ElementId.InvalidElementId;

        public ElementId GetPanel() => Panel;
    }
}
