/*
 * Creates a Revit.Elements.FamilyInstance wrapper by calling its non-public constructor through
 * reflection, as an extension method on FamilySymbol.
 */
using Autodesk.Revit.DB;

namespace Orchid.RevitProject.Elements
{
    /// <summary>
    /// internal method for using internal methods of the FamilyInstance constructor
    /// </summary>
    internal static class FamilyInstanceReflection
    {
        internal static Revit.Elements.FamilyInstance NewFamilyInstance(
                this FamilySymbol fs,
                Reference reference,
                XYZ location,
                XYZ referenceDirection
            )
        {
            // The lookup matches non-public instance constructors by these four parameter types in
            // this exact order.
            var Ctor = typeof(Revit.Elements.FamilyInstance).GetConstructor(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                null,
                new[] { typeof(FamilySymbol), typeof(Reference) , typeof(XYZ) , typeof(XYZ) },
                null
            );

            // The argument array must follow the same order as the type array above.
            return Ctor.Invoke(new object[] { fs, reference, location, referenceDirection }) as Revit.Elements.FamilyInstance;
        }
    }
}
