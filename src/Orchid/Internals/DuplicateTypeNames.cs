using Autodesk.Revit.DB;

namespace Orchid.Internals
{
    /// <summary>
    /// Copies over types of the same name: the destination's types are used.
    /// </summary>
    internal class AcceptDuplicate : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }

    /// <summary>
    /// Stops the copy when a type of the same name stands in the destination.
    /// </summary>
    internal class RejectDuplicate : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.Abort;
        }
    }
}
