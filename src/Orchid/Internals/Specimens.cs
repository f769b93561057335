using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;
using RevitServices.Persistence;

namespace Orchid.Internals
{
    /// <summary>
    /// Specs, groups and unit factors of parameters: the factor that takes a value
    /// in the document's display units to Revit's internal units, and back.
    /// </summary>
    internal static class Specimens
    {
        #region Unit factors

        /// <summary>Factor from display units to internal units of a spec ("Length") or, by unit type, of a unit ("Meters").</summary>
        internal static double ToInternalUnits(string spec, ConvertBy by)
        {
            return UnitUtils.ConvertToInternalUnits(1, DisplayUnit(spec, by));
        }

        /// <summary>Factor from internal units to display units of a spec ("Length") or, by unit type, of a unit ("Meters").</summary>
        internal static double FromInternalUnits(string spec, ConvertBy by)
        {
            return UnitUtils.ConvertFromInternalUnits(1, DisplayUnit(spec, by));
        }

        /// <summary>Factor from display units to internal units of a parameter's spec.</summary>
        internal static double ToInternalUnits(this Definition definition)
        {
            return UnitUtils.ConvertToInternalUnits(1, DisplayUnit(definition.GetDataType()));
        }

        /// <summary>Factor from internal units to display units of a parameter's spec.</summary>
        internal static double FromInternalUnits(this Definition definition)
        {
            return UnitUtils.ConvertFromInternalUnits(1, DisplayUnit(definition.GetDataType()));
        }

        private static ForgeTypeId DisplayUnit(string spec, ConvertBy by)
        {
            return by == ConvertBy.UnitType
                ? Lookup(typeof(UnitTypeId), spec)
                : DisplayUnit(Lookup(typeof(SpecTypeId), spec));
        }

        private static ForgeTypeId DisplayUnit(ForgeTypeId spec)
        {
            return DocumentManager.Instance.CurrentDBDocument.GetUnits().GetFormatOptions(spec).GetUnitTypeId();
        }

        #endregion

        #region Specs and groups

        /// <summary>The spec of a parameter type, by its name ("Length") or its old name ("PT_LENGTH").</summary>
        internal static object PTtoSpecType(this string parameterType)
        {
            return Lookup(typeof(SpecTypeId), parameterType.StartsWith("PT_") ? parameterType.Substring(3) : parameterType);
        }

        /// <summary>The group of a parameter, by its name ("IdentityData") or its old name ("PG_IDENTITY_DATA").</summary>
        internal static object PGtoGroupType(this string parameterGroup)
        {
            return Lookup(typeof(GroupTypeId), GroupTypes.ToGroupType(parameterGroup));
        }

        // The ForgeTypeId that a class such as SpecTypeId (or a class nested in it, SpecTypeId.String) holds under a name, compared without case and underscores.
        private static ForgeTypeId Lookup(System.Type ids, string name)
        {
            var key = name.Replace("_", string.Empty);
            var property = ids.GetNestedTypes().Prepend(ids).SelectMany(x => x.GetProperties(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(x => string.Equals(x.Name, key, System.StringComparison.OrdinalIgnoreCase));
            if (property == null) throw new System.ArgumentException(Notifications.DynamoBase.TypeNotFound);
            return (ForgeTypeId)property.GetValue(null);
        }

        #endregion
    }
}
