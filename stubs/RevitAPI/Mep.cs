// Stand-in for Revit's MEP: a family instance's connectors and the systems they belong to.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Connector
    {
        internal Connector(int id, MEPSystem mepSystem = null, FlowDirectionType direction = FlowDirectionType.Bidirectional, XYZ origin = null)
        {
            Id = id;
            MEPSystem = mepSystem;
            Direction = direction;
            this.origin = origin;
        }

        public int Id { get; }

        public MEPSystem MEPSystem { get; internal set; }
    }

    public partial class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors;

        internal ConnectorSet(IEnumerable<Connector> connectors) { this.connectors = connectors.ToList(); }

        public IEnumerator GetEnumerator() => connectors.GetEnumerator();
    }

    public partial class ConnectorManager
    {
        internal ConnectorManager(IEnumerable<Connector> connectors) { Connectors = new ConnectorSet(connectors); }

        public ConnectorSet Connectors { get; }
    }

    /// <summary>A family instance's MEP part; in the model file, its connectors as [[id, systemId or null, direction, [x, y, z]], ...].
    /// Its class follows the instance's category (a fitting, equipment, a lighting fixture, ...), as Revit's does.</summary>
    public partial class MEPModel
    {
        internal MEPModel(List<Connector> connectors) { ConnectorManager = new ConnectorManager(connectors); }

        public ConnectorManager ConnectorManager { get; private set; }
    }

    public partial class FamilyInstance
    {
        private MEPModel mepModel;

        public MEPModel MEPModel
        {
            get => mepModel = mepModel?.For(this);
            // Unlike Revit's FamilyInstance.MEPModel, which is read-only, this stub's property can
            // be set. The getter re-fits the stored model to the instance's category on each read
            // and gives null until a model is set.
            set => mepModel = value;
        }
    }

    public partial class MEPSystem : Element
    {
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType
    {
        UndefinedSystemType = 0,
        SupplyAir,
        ReturnAir,
        ExhaustAir,
        OtherAir
    }

    public partial class MechanicalSystem : MEPSystem
    {
        public DuctSystemType SystemType { get; set; }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType = 0,
        SupplyHydronic,
        ReturnHydronic,
        Sanitary,
        Vent,
        DomesticHotWater,
        DomesticColdWater,
        OtherPipe,
        FireProtectWet,
        FireProtectDry,
        FireProtectPreaction,
        FireProtectOther
    }

    public partial class PipingSystem : MEPSystem
    {
        public PipeSystemType SystemType { get; set; }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public enum ElectricalSystemType
    {
        UndefinedSystemType = 0,
        Data,
        PowerCircuit,
        Telephone,
        Security,
        FireAlarm,
        NurseCall,
        Controls,
        Communication
    }

    public partial class ElectricalSystem : MEPSystem
    {
        public ElectricalSystemType SystemType { get; set; }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>A family's part type (the FAMILY_CONTENT_PART_TYPE parameter holds its number).</summary>
    public enum PartType
    {
        Undefined = 0,
        Normal,
        DuctMounted,
        JunctionBox,
        AttachesTo,
        BreaksInto,
        Elbow,
        Tee,
        Transition,
        Cross,
        Cap,
        TapPerpendicular,
        TapAdjustable,
        Offset,
        MultiPort,
        Union,
        SpudPerpendicular,
        SpudAdjustable,
        Damper,
        InlineSensor,
        Sensor,
        ValveBreaksInto,
        ValveNormal,
        PanelBoard,
        Transformer,
        SwitchBoard,
        OtherPanel,
        EquipmentSwitch,
        Switch,
        PipeFlange,
        PipeMechanicalCoupling
    }
}
