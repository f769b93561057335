// Stand-in for Revit's datums (levels, grids, reference planes and the views they propagate to), design options
// and their filter, revisions and revision clouds: plain values kept on the elements of the model file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A level, grid or reference plane: shown in the views of the kinds that cut it, and propagated between views of one kind.</summary>
    public abstract partial class DatumPlane : Element
    {
        private readonly Dictionary<long, HashSet<long>> propagated = new Dictionary<long, HashSet<long>>();

        /// <summary>The view kinds that show this datum.</summary>
        internal abstract IEnumerable<ViewType> ShownIn { get; }

        public bool CanBeVisibleInView(View view) => view != null && !view.IsTemplate && ShownIn.Contains(view.ViewType);

        /// <summary>The other views of the view's kind that show the datum: those its extents can be propagated to.</summary>
        public ISet<ElementId> GetPropagationViews(View view)
        {
            if (!CanBeVisibleInView(view)) throw new Autodesk.Revit.Exceptions.ArgumentException("The datum is not visible in the view.");
            return new HashSet<ElementId>(Document.Elements.Values.OfType<View>()
                .Where(x => x.Id != view.Id && x.ViewType == view.ViewType && CanBeVisibleInView(x)).Select(x => x.Id));
        }

        /// <summary>Gives the views the datum's extents in the view; every view must be one of its propagation views.</summary>
        public void PropagateToViews(View view, ISet<ElementId> parallelViews)
        {
            var allowed = GetPropagationViews(view);
            if (parallelViews.Any(x => !allowed.Contains(x))) throw new Autodesk.Revit.Exceptions.ArgumentException("A view is not parallel to the view, or does not show the datum.");
            if (!propagated.TryGetValue(view.Id.Value, out var targets)) propagated[view.Id.Value] = targets = new HashSet<long>();
            targets.UnionWith(parallelViews.Select(x => x.Value));
        }
    }

    public partial class Level
    {
        internal override IEnumerable<ViewType> ShownIn => new[] { ViewType.Elevation, ViewType.Section, ViewType.Detail };
    }

    /// <summary>A grid: its line in plan (Curve) and its vertical extents (BottomExtent, TopExtent), in feet.</summary>
    public partial class Grid : DatumPlane
    {
        public Curve Curve { get; set; }

        public double BottomExtent { get; set; }

        public double TopExtent { get; set; }

        internal override IEnumerable<ViewType> ShownIn => new[]
        { ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section, ViewType.Detail };

        public Outline GetExtents()
        {
            var points = Curve == null ? new[] { new XYZ(0, 0, 0) } : new[] { Curve.GetEndPoint(0), Curve.GetEndPoint(1) };
            return new Outline(
                new XYZ(points.Min(p => p.X), points.Min(p => p.Y), BottomExtent),
                new XYZ(points.Max(p => p.X), points.Max(p => p.Y), TopExtent));
        }

        public void SetVerticalExtents(double bottom, double top)
        {
            if (bottom >= top) throw new Autodesk.Revit.Exceptions.ArgumentException("The bottom extent must be below the top extent.");
            BottomExtent = bottom;
            TopExtent = top;
        }
    }

    /// <summary>A reference plane through BubbleEnd and FreeEnd, facing Normal.</summary>
    public partial class ReferencePlane : DatumPlane
    {
        public XYZ BubbleEnd { get; set; }

        public XYZ FreeEnd { get; set; }

        public XYZ Normal { get; set; }

        internal override IEnumerable<ViewType> ShownIn => new[]
        { ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan, ViewType.Elevation, ViewType.Section, ViewType.Detail, ViewType.DraftingView };

        public Plane GetPlane() => new Plane(BubbleEnd ?? new XYZ(0, 0, 0), Normal ?? new XYZ(0, 0, 1));

        public Reference GetReference() => new Reference(Id, ElementReferenceType.REFERENCE_TYPE_SURFACE, plane: GetPlane());
    }

    /// <summary>A design option; its set is the element its OPTION_SET_ID parameter names.</summary>
    public partial class DesignOption : Element
    {
        public bool IsPrimary { get; set; }
    }

    /// <summary>Passes the elements of one design option.</summary>
    public partial class ElementDesignOptionFilter : ElementQuickFilter
    {
        private readonly ElementId designOptionId;

        public ElementDesignOptionFilter(ElementId designOptionId) { this.designOptionId = designOptionId; }

        internal override bool Passes(Element element) => element.DesignOption?.Id == designOptionId;
    }

    public partial class Revision : Element
    {
        public bool Issued { get; set; }
    }

    /// <summary>A revision cloud of a revision; the clouds of an issued revision cannot be deleted.</summary>
    public partial class RevisionCloud : Element
    {
        public ElementId RevisionId { get; set; }
    }
}
