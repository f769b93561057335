/*
 * Declares two internal option enums and a P/Invoke binding to the Windows shell's logical string
 * comparison, which is hidden from the Dynamo library.
 */
using System.Runtime.InteropServices;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Document = Autodesk.Revit.DB.Document;

namespace Orchid.Internals
{
    internal enum Forge
    {
        Spec = 0,
        Group = 1
    };

    internal enum ConvertBy
    {
        SpecType = 0,
        UnitType = 1
    }

    [IsVisibleInDynamoLibrary(false)]
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// Compares digit runs by numeric value, so "a2" sorts before "a10"; the result is
        /// negative, zero or positive.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
