using Autodesk.Revit.DB;

namespace Orchid.Internals
{
    /// <summary>
    /// Answers Revit when a loaded family already stands in the document: the loaded one replaces it, parameter values included.
    /// </summary>
    internal class FamilyOption : IFamilyLoadOptions
    {
        public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = true;
            return true;
        }
    }
}
