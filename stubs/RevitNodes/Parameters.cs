// Stand-in for RevitNodes' parameter specs and groups (Revit.Elements.SpecType, GroupType: Dynamo's wrappers of a
// ForgeTypeId) and the old unit factors of Revit.GeometryConversion.UnitConverter.
using Autodesk.Revit.DB;
using RevitServices.Persistence;

namespace Revit.Elements
{
    /// <summary>A parameter spec as Dynamo shows it.</summary>
    public partial class SpecType
    {
        internal SpecType(ForgeTypeId forgeTypeId) { InternalForgeTypeId = forgeTypeId; }

        internal ForgeTypeId InternalForgeTypeId { get; }

        public string TypeId => InternalForgeTypeId.TypeId;

        public string Name => LabelUtils.GetLabelForSpec(InternalForgeTypeId);

        public override string ToString() => $"SpecType(Name = {Name})";
    }

    /// <summary>A parameter group as Dynamo shows it.</summary>
    public partial class GroupType
    {
        internal GroupType(ForgeTypeId forgeTypeId) { InternalForgeTypeId = forgeTypeId; }

        internal ForgeTypeId InternalForgeTypeId { get; }

        public string TypeId => InternalForgeTypeId.TypeId;

        public string Name => LabelUtils.GetLabelForGroup(InternalForgeTypeId);

        public override string ToString() => $"GroupType(Name = {Name})";
    }
}

namespace Revit.GeometryConversion
{
    /// <summary>Factors between Revit's internal units and the document's display units, by the old unit type.</summary>
    public static partial class UnitConverter
    {
        public static double HostToDynamoFactor(UnitType unitType)
        {
            var spec = Spec(unitType);
            if (spec == null) return 1;
            var unit = DocumentManager.Instance.CurrentDBDocument.GetUnits().GetFormatOptions(spec).GetUnitTypeId();
            return UnitUtils.ConvertFromInternalUnits(1, unit);
        }

        public static double DynamoToHostFactor(UnitType unitType) => 1 / HostToDynamoFactor(unitType);

        private static ForgeTypeId Spec(UnitType unitType)
        {
            switch (unitType)
            {
                case UnitType.UT_Length: return SpecTypeId.Length;
                case UnitType.UT_Area: return SpecTypeId.Area;
                case UnitType.UT_Volume: return SpecTypeId.Volume;
                default: return null;
            }
        }
    }
}

namespace Revit.Application
{
    public partial class Document
    {
        /// <summary>The active document.</summary>
        public static Document Current => new Document(DocumentManager.Instance.CurrentDBDocument);
    }
}
