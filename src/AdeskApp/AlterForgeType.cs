/*
 * Converts between Revit's ForgeTypeId and Dynamo's SpecType and GroupType wrappers by reflection,
 * because the wrappers take and hold the id only through non-public members. ToDynamoType invokes
 * the non-public single-ForgeTypeId constructor of whichever wrapper the Forge value picks. Each
 * ToRevitType reads the id back from the non-public InternalForgeTypeId property. Every method
 * calls Credential.IsValid before doing any reflection.
 */
using System;
using System.Reflection;

using Autodesk.Revit.DB;
using Revit.Elements;
using Orchid.Resources;
using Orchid.Internals;
using Orchid.ViewExtension;

namespace Orchid.AdeskApp
{
    internal static class AlterForge
    {
        /// <summary>
        /// Returns dynamic so one method can yield either wrapper, and callers cast to the type
        /// that matches the Forge value they passed. Any value other than Spec or Group throws.
        /// </summary>
        internal static dynamic ToDynamoType(this ForgeTypeId id, Forge type)
        {
            Credential.IsValid();

            if (type == Forge.Spec)
            {
                // GetConstructor returns null when no non-public instance constructor takes
                // exactly one ForgeTypeId, and the ?? turns that into an exception whose message
                // is formatted with id.
                var internalConstructor = typeof(global::Revit.Elements.SpecType).GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic,
                    null,
                    new Type[] { typeof(ForgeTypeId) },
                    null) ??
                    throw new Exception(string.Format(Notification.InvalidForgeTypeIdArgs, id));

                return (global::Revit.Elements.SpecType)internalConstructor.Invoke(new object[] { id });
            }
            else if (type == Forge.Group)
            {
                var internalConstructor = typeof(global::Revit.Elements.GroupType).GetConstructor(
                    BindingFlags.Instance | BindingFlags.NonPublic,
                    null,
                    new Type[] { typeof(ForgeTypeId) },
                    null) ??
                    throw new Exception(string.Format(Notification.InvalidGroupTypeArgs, id));

                return (global::Revit.Elements.GroupType)internalConstructor.Invoke(new object[] { id });
            }
            else
            {
                throw new Exception(Notification.InvalidInput);
            }
        }

        internal static ForgeTypeId ToRevitType(this global::Revit.Elements.SpecType item)
        {
            Credential.IsValid();

            var internalId = typeof(global::Revit.Elements.SpecType).GetProperty("InternalForgeTypeId",
                BindingFlags.NonPublic | BindingFlags.Instance);

            // If the property is not found, ?. gives null, and if its value is not a ForgeTypeId,
            // as gives null. In either case ?? throws.
            return internalId?.GetValue(item) as ForgeTypeId ??
                   throw new Exception(string.Format(Notification.InvalidForgeTypeIdArgs, item));
        }

        internal static ForgeTypeId ToRevitType(this global::Revit.Elements.GroupType item)
        {
            Credential.IsValid();

            var internalId = typeof(global::Revit.Elements.GroupType).GetProperty("InternalForgeTypeId",
                BindingFlags.NonPublic | BindingFlags.Instance);

            return internalId?.GetValue(item) as ForgeTypeId ??
                throw new Exception(string.Format(Notification.InvalidForgeTypeIdArgs, item));
        }
    }
}
