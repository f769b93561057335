// Stand-in for Revit's parameter specs and groups: the specs and groups Orchid's parameter nodes name (by name, old
// ParameterType/BuiltInParameterGroup names or label), Revit's (English) labels of them, the old UnitType of a definition,
// and the group of the shared parameter file that an external definition belongs to.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static partial class SpecTypeId
    {
        public static ForgeTypeId Number => new ForgeTypeId("autodesk.spec.aec:number-2.0.0");

        public static partial class String
        {
            public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:spec.string-2.0.0");

            public static ForgeTypeId Url => new ForgeTypeId("autodesk.spec.string:url-2.0.0");
        }

        public static partial class Int
        {
            public static ForgeTypeId Integer => new ForgeTypeId("autodesk.spec:spec.int64-2.0.0");
        }

        public static partial class Boolean
        {
            public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId Constraints => new ForgeTypeId("autodesk.parameter.group:constraints-1.0.0");
        public static ForgeTypeId Construction => new ForgeTypeId("autodesk.parameter.group:construction-1.0.0");
        public static ForgeTypeId Electrical => new ForgeTypeId("autodesk.parameter.group:electrical-1.0.0");
        public static ForgeTypeId Geometry => new ForgeTypeId("autodesk.parameter.group:geometry-1.0.0");
        public static ForgeTypeId General => new ForgeTypeId("autodesk.parameter.group:general-1.0.0");
        public static ForgeTypeId Graphics => new ForgeTypeId("autodesk.parameter.group:graphics-1.0.0");
        public static ForgeTypeId Ifc => new ForgeTypeId("autodesk.parameter.group:ifc-1.0.0");
        public static ForgeTypeId Materials => new ForgeTypeId("autodesk.parameter.group:materials-1.0.0");
        public static ForgeTypeId Mechanical => new ForgeTypeId("autodesk.parameter.group:mechanical-1.0.0");
        public static ForgeTypeId Phasing => new ForgeTypeId("autodesk.parameter.group:phasing-1.0.0");
        public static ForgeTypeId Plumbing => new ForgeTypeId("autodesk.parameter.group:plumbing-1.0.0");
        public static ForgeTypeId Structural => new ForgeTypeId("autodesk.parameter.group:structural-1.0.0");
        public static ForgeTypeId Visibility => new ForgeTypeId("autodesk.parameter.group:visibility-1.0.0");
    }

    public static partial class UnitTypeId
    {
        /// <summary>A plain number: the unit of specs without a measure.</summary>
        public static ForgeTypeId General => new ForgeTypeId("autodesk.unit.unit:general-1.0.1");
    }

    /// <summary>Revit's older unit types (before specs).</summary>
    public enum UnitType
    {
        UT_Undefined = -2,
        UT_Length = 0,
        UT_Area = 1,
        UT_Volume = 2,
        UT_Number = 100
    }

    public abstract partial class Definition
    {
        /// <summary>The old unit type of the definition's spec.</summary>
        public UnitType UnitType
        {
            // Only length, area, volume and number map to a unit type in this stub. Every other
            // spec gives UT_Undefined, including measurable ones such as force, which Revit maps
            // to their own unit types.
            get
            {
                var spec = GetDataType();
                if (SpecTypeId.Length.Equals(spec)) return UnitType.UT_Length;
                if (SpecTypeId.Area.Equals(spec)) return UnitType.UT_Area;
                if (SpecTypeId.Volume.Equals(spec)) return UnitType.UT_Volume;
                if (SpecTypeId.Number.Equals(spec)) return UnitType.UT_Number;
                return UnitType.UT_Undefined;
            }
        }
    }

    public partial class ExternalDefinition
    {
        public DefinitionGroup OwnerGroup { get; internal set; }
    }

    public static partial class LabelUtils
    {
        private static readonly Dictionary<ForgeTypeId, string> SpecLabels = new Dictionary<ForgeTypeId, string>
        {
            [SpecTypeId.Length] = "Length",
            [SpecTypeId.Area] = "Area",
            [SpecTypeId.Volume] = "Volume",
            [SpecTypeId.Number] = "Number",
            [SpecTypeId.String.Text] = "Text",
            [SpecTypeId.String.Url] = "URL",
            [SpecTypeId.Int.Integer] = "Integer",
            [SpecTypeId.Boolean.YesNo] = "Yes/No",
            [SpecTypeId.MassDensity] = "Mass Density"
        };

        private static readonly Dictionary<ForgeTypeId, string> GroupLabels = new Dictionary<ForgeTypeId, string>
        {
            [GroupTypeId.Constraints] = "Constraints",
            [GroupTypeId.Construction] = "Construction",
            [GroupTypeId.Data] = "Data",
            [GroupTypeId.Electrical] = "Electrical",
            [GroupTypeId.Geometry] = "Dimensions",
            [GroupTypeId.General] = "General",
            [GroupTypeId.Graphics] = "Graphics",
            [GroupTypeId.IdentityData] = "Identity Data",
            [GroupTypeId.Ifc] = "IFC Parameters",
            [GroupTypeId.Materials] = "Materials and Finishes",
            [GroupTypeId.Mechanical] = "Mechanical",
            [GroupTypeId.Phasing] = "Phasing",
            [GroupTypeId.Plumbing] = "Plumbing",
            [GroupTypeId.Structural] = "Structural",
            [GroupTypeId.Text] = "Text",
            [GroupTypeId.Visibility] = "Visibility"
        };

        /// <summary>
        /// Only the nine specs in SpecLabels have a label here, and only in English. Any other
        /// spec, even a real one, throws ArgumentException, where Revit returns its localized
        /// label.
        /// </summary>
        public static string GetLabelForSpec(ForgeTypeId specTypeId) =>
            specTypeId != null && SpecLabels.TryGetValue(specTypeId, out var label) ? label
            : throw new Autodesk.Revit.Exceptions.ArgumentException($"\"{specTypeId}\" is not a spec.");

        /// <summary>
        /// Likewise, only the sixteen groups listed have labels. Any other real group throws here,
        /// where Revit returns its label.
        /// </summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId) =>
            groupTypeId != null && GroupLabels.TryGetValue(groupTypeId, out var label) ? label
            : throw new Autodesk.Revit.Exceptions.ArgumentException($"\"{groupTypeId}\" is not a parameter group.");
    }
}
