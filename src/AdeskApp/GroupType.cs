using System;

using Autodesk.Revit.DB;
using Revit.Elements;
using Orchid.Internals;
using Orchid.ViewExtension;
using Orchid.Resources;

namespace Orchid.AdeskApp
{
    public class GroupType
    {
        private GroupType()
        {
        }

        /// <summary>
        /// Get GroupType Type Name from given GroupType.
        /// </summary>
        /// <param name="type">GroupType</param>
        /// <returns>GroupType Name</returns>
        public static String Name(global::Revit.Elements.GroupType type)
        {
            Credential.IsValid();

            var revitType = AlterForge.ToRevitType(type);

            var pg = LabelUtils.GetLabelForGroup(revitType);
            return GroupTypes.FromGroupTypeLabel(pg);
        }

        /// <summary>
        /// Get GroupType by GroupType name.
        /// </summary>
        /// <param name="string">Parameter GroupType Name</param>
        /// <returns>GroupType</returns>
        public static global::Revit.Elements.GroupType ByName(string @string)
        {
            Credential.IsValid();

            @string = GroupTypes.FromGroupTypeLabel(@string);
            var type = (ForgeTypeId)Specimens.PGtoGroupType(@string);

            return AlterForge.ToDynamoType(type, Forge.Group);
        }
    }
}
