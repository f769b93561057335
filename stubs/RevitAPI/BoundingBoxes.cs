// Stand-in for Revit's bounding boxes, outlines and the bounding-box filter: axis-aligned boxes in feet, tested for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class BoundingBoxXYZ
    {
        /// <summary>The eight corners in model coordinates.</summary>
        internal IEnumerable<XYZ> Corners() =>
            from x in new[] { Min.X, Max.X }
            from y in new[] { Min.Y, Max.Y }
            from z in new[] { Min.Z, Max.Z }
            select Transform?.OfPoint(new XYZ(x, y, z)) ?? new XYZ(x, y, z);
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        /// <summary>
        /// Read-only here, unlike Revit's outline, where both corners can be set.
        /// </summary>
        public XYZ MinimumPoint { get; }

        public XYZ MaximumPoint { get; }

        /// <summary>The smallest outline holding all the points.</summary>
        internal static Outline Around(IEnumerable<XYZ> points)
        {
            var list = points.ToList();
            return new Outline(
                new XYZ(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                new XYZ(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }

        internal bool Intersects(Outline other) =>
            MinimumPoint.X <= other.MaximumPoint.X && other.MinimumPoint.X <= MaximumPoint.X &&
            MinimumPoint.Y <= other.MaximumPoint.Y && other.MinimumPoint.Y <= MaximumPoint.Y &&
            MinimumPoint.Z <= other.MaximumPoint.Z && other.MinimumPoint.Z <= MaximumPoint.Z;
    }

    public partial class Element
    {
        /// <summary>The element's model-space bounding box, as the model file states it.</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }

        /// <summary>The box of the stated bounding box, else the box around the location; null when the model states neither.</summary>
        internal Outline ModelOutline()
        {
            var points = BoundingBox?.Min != null && BoundingBox.Max != null ? BoundingBox.Corners()
                : Location is LocationPoint point ? new[] { point.Point }
                : Location is LocationCurve { Curve: Line line } && line.IsBound ? new[] { line.Start, line.End }
                : null;
            return points == null ? null : Outline.Around(points);
        }
    }

    /// <summary>Passes elements whose box meets the outline (touching counts): the stated bounding box, else the box around the location.</summary>
    public partial class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline outline;

        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }

        internal override bool Passes(Element element) => element.ModelOutline()?.Intersects(outline) == true;
    }
}
