using System;

using Autodesk.Revit.DB;
using Revit.Elements;
using Orchid.Internals;
using Orchid.ViewExtension;
using Orchid.Resources;

namespace Orchid.AdeskApp
{
    public class SpecType
    {
        private SpecType()
        {
        }

        /// <summary>
        /// Get SpecType Type Name from given SpecType.
        /// </summary>
        /// <param name="type">SpecType</param>
        /// <returns>SpecType Name</returns>
        public static String Name(global::Revit.Elements.SpecType type)
        {
            Credential.IsValid();

            var revitType = AlterForge.ToRevitType(type);

            var pt = LabelUtils.GetLabelForSpec(revitType);
            return SpecTypes.FromSpecTypeLabel(pt);
        }

        /// <summary>
        /// Get SpecType by specType name.
        /// </summary>
        /// <param name="string">Parameter specType Name</param>
        /// <returns>SpecType</returns>
        public static global::Revit.Elements.SpecType ByName(string @string)
        {
            Credential.IsValid();

            @string = SpecTypes.FromSpecTypeLabel(@string);
            var type = Specimens.PTtoSpecType(@string);

            ForgeTypeId forgeTypeId = (ForgeTypeId)type;
            string id = forgeTypeId.TypeId;

            return AlterForge.ToDynamoType(forgeTypeId, Forge.Spec);
        }
    }
}
