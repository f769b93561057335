// Stand-in for Revit's phases as views use them: a view's phase is its VIEW_PHASE parameter, an element id.
namespace Autodesk.Revit.DB
{
    public partial class Phase : Element
    {
    }

    public partial class View
    {
        /// <summary>The model file's way to give a view its phase (VIEW_PHASE holds an id, which a plain number there cannot say).</summary>
        public ElementId PhaseId
        {
            get => get_Parameter(BuiltInParameter.VIEW_PHASE)?.AsElementId();
            set => SetParameter(nameof(BuiltInParameter.VIEW_PHASE), StorageType.ElementId, value);
        }
    }
}
