// Stand-in for Revit's elements, ids, categories and parameters: plain values kept on the element.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IEquatable<ElementId>
    {
        public ElementId(int id) : this((long)id) { }

        public ElementId(long id) { Value = id; }

        public ElementId(BuiltInCategory categoryId) : this((long)categoryId) { }

        public static ElementId InvalidElementId => new ElementId(-1);

        public long Value { get; }

        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Lines = -2000051,
        OST_Furniture = -2000080,
        OST_IOSModelGroups = -2000095,
        OST_IOSDetailGroups = -2000096,
        OST_Columns = -2000100,
        OST_Stairs = -2000120,
        OST_GenericModel = -2000151,
        OST_Rooms = -2000160,
        OST_Grids = -2000220,
        OST_Levels = -2000240,
        OST_Dimensions = -2000260,
        OST_DoorTags = -2000460,
        OST_RoomTags = -2000480,
        OST_ImportObjectStyles = -2000947,
        OST_ElectricalEquipment = -2001040,
        OST_ElectricalFixtures = -2001060,
        OST_LightingFixtures = -2001120,
        OST_MechanicalEquipment = -2001140,
        OST_PlumbingFixtures = -2001160,
        OST_StructuralFoundation = -2001300,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_Areas = -2003200,
        OST_AreaTags = -2003220,
        OST_Mass = -2003400,
        OST_MEPSpaces = -2003600,
        OST_MEPSpaceTags = -2003602,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_DuctTerminal = -2008013,
        OST_DuctSystem = -2008015,
        OST_DuctAccessory = -2008016,
        OST_ElectricalCircuit = -2008037,
        OST_PipingSystem = -2008043,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_PipeAccessory = -2008055,
        OST_LightingDevices = -2008087,
        OST_Sprinklers = -2008099,
        OST_DuctInsulations = -2008123,
        OST_CableTray = -2008130,
        OST_Conduit = -2008132,
        OST_Rebar = -2009000,
        OST_CurtainWallPanels = -2000170,
        OST_Assemblies = -2000267,
        OST_Materials = -2000700,
        OST_Views = -2000279,
        OST_Viewports = -2000510,
        OST_ScheduleGraphics = -2000570,
        OST_Schedules = -2000573,
        OST_Sheets = -2003100
    }

    public partial class Category
    {
        /// <summary>
        /// Revit offers no public Category constructor; here a category missing from Names is named
        /// by its enum name less the prefix, so OST_Mass, if absent, gives Mass.
        /// </summary>
        public Category(BuiltInCategory builtInCategory)
        {
            Id = new ElementId((long)builtInCategory);
            Name = Names.TryGetValue(builtInCategory, out var name) ? name : builtInCategory.ToString().Substring("OST_".Length);
        }

        public ElementId Id { get; }

        public string Name { get; }
    }

    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4
    }

    /// <summary>A value stored on its element, under a built-in parameter name or a user name.</summary>
    public partial class Parameter
    {
        internal Parameter(string name, StorageType storageType, object value)
        {
            Name = name;
            StorageType = storageType;
            Value = value;
        }

        internal string Name { get; }

        internal object Value { get; set; }

        public StorageType StorageType { get; }

        public string AsString() => Value as string;

        public double AsDouble() => Value is double d ? d : 0;

        public int AsInteger() => Value is int i ? i : 0;

        /// <summary>
        /// An id kept as an int, the form the model file uses, reads as InvalidElementId here
        /// whatever StorageType says, where Revit returns the stored id.
        /// </summary>
        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;
    }

    public partial class Element
    {
        internal readonly Dictionary<string, Parameter> ParameterTable = new Dictionary<string, Parameter>();

        /// <summary>
        /// Settable here, where Revit's element id is read-only.
        /// </summary>
        public ElementId Id { get; set; }

        public virtual string Name { get; set; }

        public virtual Category Category { get; set; }

        public Document Document { get; internal set; }

        /// <summary>
        /// Unlike Revit, which matches the parameter's name, this first matches the ParameterTable
        /// key, such as a built-in parameter's enum name.
        /// </summary>
        public Parameter LookupParameter(string name) => ParameterTable.TryGetValue(name, out var p) ? p : GetParameters(name) is { Count: > 0 } found ? found[0] : null;

        internal void SetParameter(string name, StorageType storageType, object value)
        {
            ParameterTable[name] = new Parameter(name, storageType, value) { Element = this };
        }
    }

    public partial class Level : DatumPlane
    {
        /// <summary>Elevation in feet.</summary>
        public double Elevation { get; set; }
    }

    public partial class Wall : HostObject
    {
        /// <summary>Thickness in feet.</summary>
        public double Width { get; set; }
    }
}
