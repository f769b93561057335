using System;

using Autodesk.DesignScript.Runtime;
using Orchid.Resources;

namespace Orchid.Internals
{
    /// <summary>
    /// Enumeration values for node inputs.
    /// </summary>
    public class Enums
    {
        private Enums() { }

        /// <summary>
        /// Returns a Revit enumeration value by its type and name, e.g. "ZoomType.Zoom".
        /// </summary>
        /// <param name="name">Enumeration type and value, separated by a dot.</param>
        /// <returns name="Enum">The enumeration value.</returns>
        public static Enum Revit(string name)
        {
            return (Enum)global::Revit.Runtime.Util.Def(name);
        }

        /// <summary>
        /// Throws when a node input is not a value of the expected enumeration.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        internal static void Verify(Enum value, Type enumType)
        {
            if (value == null || value.GetType() != enumType) throw new ArgumentException(Notification.InvalidType);
        }
    }
}
