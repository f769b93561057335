/*
 * Supplies scale factors between Dynamo units and Revit internal units, and unit names whose form
 * depends on the Revit version. UnitConvert picks a UnitType from a name or from a parameter
 * Definition and asks UnitConverter for the Dynamo-to-host or host-to-Dynamo factor. Unit returns
 * the name strings, checking Services.RevitVersion on every read.
 */
using Autodesk.DesignScript.Runtime;
using Revit.GeometryConversion;
using RevitServices.Persistence;
using System;
using Autodesk.Revit.DB;

namespace Orchid.Internals
{
    [IsVisibleInDynamoLibrary(false)]
    internal static class UnitConvert
    {
        /// <summary>
        /// Enum.Parse is case-sensitive here and throws if the name is null or is not a UnitType
        /// member, so the string must match a member exactly.
        /// </summary>
        internal static double ToInternalUnits(string str)
        {
            var unit = (UnitType)Enum.Parse(typeof(UnitType), str);
            return UnitConverter.DynamoToHostFactor(unit);
        }

        /// <summary>
        /// Takes the UnitType straight from the definition, so no name parsing happens and no parse
        /// error can arise.
        /// </summary>
        internal static double ToInternalUnits(Definition definition)
        {
            return UnitConverter.DynamoToHostFactor(definition.UnitType);
        }

        /// <summary>
        /// Follows the same parsing rules as ToInternalUnits(string) but returns the host-to-Dynamo
        /// factor.
        /// </summary>
        internal static double FromInternalUnits(string str)
        {
            var unit = (UnitType)Enum.Parse(typeof(UnitType), str);
            return UnitConverter.HostToDynamoFactor(unit);
        }

        internal static double FromInternalUnits(Definition definition)
        {
            return UnitConverter.HostToDynamoFactor(definition.UnitType);
        }
    }


    /// <summary>
    /// Each property returns the bare name when Services.RevitVersion is above 2020 and a
    /// "UT_"-prefixed name otherwise, so version 2020 itself gets the prefixed form.
    /// </summary>
    [IsVisibleInDynamoLibrary(false)]
    internal static class Unit
    {
        internal static string Length
        {
            get
            {
                if (Services.RevitVersion > 2020) { return "Length"; }
                else { return "UT_Length"; }
            }
        }

        internal static string Area
        {
            get
            {
                if (Services.RevitVersion > 2020) { return "Area"; }
                else { return "UT_Area"; }
            }
        }

        internal static string Volume
        {
            get
            {
                if (Services.RevitVersion > 2020) { return "Volume"; }
                else { return "UT_Volume"; }
            }
        }
        internal static string MassDensity
        {
            get
            {
                if (Services.RevitVersion > 2020) { return "MassDensity"; }
                else { return "UT_MassDensity"; }
            }
        }
        /// <summary>
        /// The prefixed form here also carries "HVAC_", unlike the other properties.
        /// </summary>
        internal static string ThermalMass
        {
            get
            {
                if (Services.RevitVersion > 2020) { return "ThermalMass"; }
                else { return "UT_HVAC_ThermalMass"; }
            }
        }
        internal static string SheetLength
        {
            get
            {
                if (Services.RevitVersion > 2020) { return "SheetLength"; }
                else { return "UT_SheetLength"; }
            }
        }
    }
}
