// Stand-in for Revit's views: view kinds, views and plans, sets of views, graphic overrides and the line and fill patterns they use.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        CeilingPlan = 2,
        Elevation = 3,
        ThreeD = 4,
        Schedule = 5,
        DrawingSheet = 6,
        ProjectBrowser = 7,
        Report = 8,
        DraftingView = 10,
        Legend = 11,
        SystemBrowser = 12,
        CostReport = 13,
        LoadsReport = 14,
        PresureLossReport = 15,
        ColumnSchedule = 16,
        PanelSchedule = 17,
        Walkthrough = 18,
        Rendering = 19,
        SystemsAnalysisReport = 20,
        EngineeringPlan = 115,
        AreaPlan = 116,
        Section = 117,
        Detail = 118,
        Internal = 214
    }

    public partial class View : Element
    {
        public ViewType ViewType { get; set; }

        public bool IsTemplate { get; set; }

        /// <summary>The level a plan view is associated with.</summary>
        public Level GenLevel { get; set; }
    }

    public partial class ViewPlan : View
    {
    }

    public partial class OverrideGraphicSettings
    {
    }

    public partial class LinePatternElement : Element
    {
    }

    public partial class FillPatternElement : Element
    {
    }

    public partial class ViewSet : IEnumerable
    {
        private readonly List<View> views = new List<View>();

        public bool Insert(View item)
        {
            if (views.Contains(item)) return false;
            views.Add(item);
            return true;
        }

        public IEnumerator GetEnumerator() => views.GetEnumerator();
    }

    public partial class Level
    {
        /// <summary>Elevation from the project base point; the stand-in's levels are measured from it.</summary>
        public double ProjectElevation => Elevation;

        public ElementId FindAssociatedPlanViewId()
        {
            var plan = Document?.Elements.Values.OfType<ViewPlan>().FirstOrDefault(x => !x.IsTemplate && x.GenLevel == this);
            return plan?.Id ?? ElementId.InvalidElementId;
        }
    }
}
