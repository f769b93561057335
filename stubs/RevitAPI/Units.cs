// Stand-in for Revit's units: specs, units and groups as ForgeTypeIds, a document's display units
// (metric: millimetres, m², m³; imperial: feet, ft², ft³) and real conversion to Revit's internal units (feet).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId.GetHashCode();

        public override string ToString() => TypeId;
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId Area => new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Volume => new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static ForgeTypeId MassDensity => new ForgeTypeId("autodesk.spec.aec:massDensity-2.0.0");
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId Data => new ForgeTypeId("autodesk.parameter.group:data-1.0.0");
        public static ForgeTypeId IdentityData => new ForgeTypeId("autodesk.parameter.group:identityData-1.0.0");
        public static ForgeTypeId Text => new ForgeTypeId("autodesk.parameter.group:text-1.0.0");
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId Feet => new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId SquareFeet => new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1");
        public static ForgeTypeId SquareMeters => new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
        public static ForgeTypeId CubicFeet => new ForgeTypeId("autodesk.unit.unit:cubicFeet-1.0.1");
        public static ForgeTypeId CubicMeters => new ForgeTypeId("autodesk.unit.unit:cubicMeters-1.0.1");
        public static ForgeTypeId KilogramsPerCubicMeter => new ForgeTypeId("autodesk.unit.unit:kilogramsPerCubicMeter-1.0.1");
        public static ForgeTypeId PoundsMassPerCubicFoot => new ForgeTypeId("autodesk.unit.unit:poundsMassPerCubicFoot-1.0.1");
    }

    public static partial class UnitUtils
    {
        private const double MetersPerFoot = 0.3048;

        // How many of each unit make one internal unit (ft, ft², ft³).
        private static readonly Dictionary<ForgeTypeId, double> PerInternal = new Dictionary<ForgeTypeId, double>
        {
            { UnitTypeId.Feet, 1 },
            { UnitTypeId.Meters, MetersPerFoot },
            { UnitTypeId.Millimeters, MetersPerFoot * 1000 },
            { UnitTypeId.SquareFeet, 1 },
            { UnitTypeId.SquareMeters, MetersPerFoot * MetersPerFoot },
            { UnitTypeId.CubicFeet, 1 },
            { UnitTypeId.CubicMeters, MetersPerFoot * MetersPerFoot * MetersPerFoot },
            { UnitTypeId.General, 1 },
            // Thermal mass: internally kg·ft²/(s²·K); one kJ/K is 1000 J/K, one BTU/°F is 1899.1005 J/K.
            { UnitTypeId.KilojoulesPerKelvin, MetersPerFoot * MetersPerFoot / 1000 },
            { UnitTypeId.BritishThermalUnitsPerDegreeFahrenheit, MetersPerFoot * MetersPerFoot / 1899.1005 },
            // Mass density is kept in kg/ft³.
            { UnitTypeId.KilogramsPerCubicMeter, 1 / (MetersPerFoot * MetersPerFoot * MetersPerFoot) },
            { UnitTypeId.PoundsMassPerCubicFoot, 1 / 0.45359237 }
        };

        /// <summary>
        /// Only units listed in PerInternal convert. Any other unit, even a real one such as
        /// inches, throws KeyNotFoundException from the dictionary, where Revit converts it. For
        /// example, 1000 mm divided by 304.8 gives about 3.28 ft.
        /// </summary>
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / PerInternal[unitTypeId];

        /// <summary>
        /// This uses the same table, so it takes the same limited set of units. For example, 1 ft
        /// multiplied by 304.8 gives 304.8 mm.
        /// </summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * PerInternal[unitTypeId];
    }

    public partial class FormatOptions
    {
        private readonly ForgeTypeId unitTypeId;

        public FormatOptions(ForgeTypeId unitTypeId) { this.unitTypeId = unitTypeId; }

        public ForgeTypeId GetUnitTypeId() => unitTypeId;
    }

    /// <summary>A document's display units.</summary>
    public partial class Units
    {
        private readonly Dictionary<ForgeTypeId, ForgeTypeId> units;

        public Units(DisplayUnit system)
        {
            var metric = system == DisplayUnit.METRIC;
            // Only these five specs get a display unit. GetFormatOptions gives General for any
            // other spec, where Revit gives the document's unit for a measurable spec and throws
            // for one that is not measurable.
            units = new Dictionary<ForgeTypeId, ForgeTypeId>
            {
                { SpecTypeId.Length, metric ? UnitTypeId.Millimeters : UnitTypeId.Feet },
                { SpecTypeId.Area, metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet },
                { SpecTypeId.Volume, metric ? UnitTypeId.CubicMeters : UnitTypeId.CubicFeet },
                { SpecTypeId.ThermalMass, metric ? UnitTypeId.KilojoulesPerKelvin : UnitTypeId.BritishThermalUnitsPerDegreeFahrenheit },
                { SpecTypeId.MassDensity, metric ? UnitTypeId.KilogramsPerCubicMeter : UnitTypeId.PoundsMassPerCubicFoot }
            };
        }

        /// <summary>A spec the stand-in knows no measure of (a built-in parameter's) is shown as a plain number.</summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => new FormatOptions(units.TryGetValue(specTypeId, out var unit) ? unit : UnitTypeId.General);
    }

    /// <summary>A parameter's definition: its name and its spec.</summary>
    public abstract partial class Definition
    {
        private readonly ForgeTypeId dataType;

        protected Definition(string name, ForgeTypeId dataType)
        {
            Name = name;
            this.dataType = dataType;
        }

        public string Name { get; }

        public ForgeTypeId GetDataType() => dataType;
    }
}
