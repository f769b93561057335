// Stand-in for Revit's graphic overrides and view filters: override settings as plain values, parameter filter elements holding categories and a filter.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>How a view draws a category or element; each setter records its value and returns the settings.</summary>
    public partial class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        /// <summary>A copy of the given settings.</summary>
        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            foreach (var property in GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                property.SetValue(this, property.GetValue(other));
        }

        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Revit lets callers read this and the other override values below publicly; in this stub
        /// only ProjectionLinePatternId and CutLinePatternId are public, and the rest are internal.
        /// </summary>
        internal Color ProjectionLineColor { get; private set; }

        internal int ProjectionLineWeight { get; private set; } = -1;

        internal bool IsSurfaceForegroundPatternVisible { get; private set; } = true;

        internal ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        internal Color SurfaceForegroundPatternColor { get; private set; }

        internal bool IsSurfaceBackgroundPatternVisible { get; private set; } = true;

        internal ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        internal Color SurfaceBackgroundPatternColor { get; private set; }

        internal int Transparency { get; private set; }

        public ElementId CutLinePatternId { get; private set; } = ElementId.InvalidElementId;

        internal Color CutLineColor { get; private set; }

        internal int CutLineWeight { get; private set; } = -1;

        internal bool IsCutForegroundPatternVisible { get; private set; } = true;

        internal ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        internal Color CutForegroundPatternColor { get; private set; }

        internal bool IsCutBackgroundPatternVisible { get; private set; } = true;

        internal ElementId CutBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        internal Color CutBackgroundPatternColor { get; private set; }

        internal ViewDetailLevel DetailLevel { get; private set; }

        internal bool Halftone { get; private set; }

        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId linePatternId) { ProjectionLinePatternId = linePatternId; return this; }

        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }

        public OverrideGraphicSettings SetProjectionLineWeight(int weight) { ProjectionLineWeight = weight; return this; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternVisible(bool visible) { IsSurfaceForegroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) { SurfaceForegroundPatternId = fillPatternId; return this; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternVisible(bool visible) { IsSurfaceBackgroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId fillPatternId) { SurfaceBackgroundPatternId = fillPatternId; return this; }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            if (transparency < 0 || transparency > 100) throw new Autodesk.Revit.Exceptions.ArgumentException("The transparency must be from 0 to 100.");
            Transparency = transparency;
            return this;
        }

        public OverrideGraphicSettings SetCutLinePatternId(ElementId linePatternId) { CutLinePatternId = linePatternId; return this; }

        public OverrideGraphicSettings SetCutLineColor(Color color) { CutLineColor = color; return this; }

        public OverrideGraphicSettings SetCutLineWeight(int weight) { CutLineWeight = weight; return this; }

        public OverrideGraphicSettings SetCutForegroundPatternVisible(bool visible) { IsCutForegroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId fillPatternId) { CutForegroundPatternId = fillPatternId; return this; }

        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color) { CutForegroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetCutBackgroundPatternVisible(bool visible) { IsCutBackgroundPatternVisible = visible; return this; }

        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId fillPatternId) { CutBackgroundPatternId = fillPatternId; return this; }

        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color color) { CutBackgroundPatternColor = color; return this; }

        public OverrideGraphicSettings SetDetailLevel(ViewDetailLevel detailLevel) { DetailLevel = detailLevel; return this; }

        public OverrideGraphicSettings SetHalftone(bool halftone) { Halftone = halftone; return this; }
    }

    public partial class FilterElement : Element
    {
    }

    /// <summary>A view filter: the categories it applies to and the element filter (rules) elements of them must pass.</summary>
    public partial class ParameterFilterElement : FilterElement
    {
        private List<ElementId> categories = new List<ElementId>();

        private ElementFilter elementFilter;

        /// <summary>Filter names are unique in a document.</summary>
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter)
        {
            // Revit's Create also rejects categories that cannot be used in a filter and an
            // element filter that does not fit them. This stub checks only the name and accepts
            // any category ids and any element filter.
            if (string.IsNullOrWhiteSpace(name) || document.Elements.Values.OfType<FilterElement>().Any(x => x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is empty or already in use.");
            var filter = new ParameterFilterElement { Name = name };
            filter.SetCategories(categories);
            filter.elementFilter = elementFilter;
            document.Add(filter);
            return filter;
        }

        public ICollection<ElementId> GetCategories() => categories.ToList();

        public void SetCategories(ICollection<ElementId> categories)
        {
            if (categories == null || categories.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("A filter needs at least one category.");
            this.categories = categories.Distinct().ToList();
        }

        public ElementFilter GetElementFilter() => elementFilter;

        /// <summary>
        /// This stub keeps any filter and always returns true, without checking the filter against
        /// the filter element's categories as Revit does.
        /// </summary>
        public bool SetElementFilter(ElementFilter elementFilter)
        {
            this.elementFilter = elementFilter;
            return true;
        }

        public void ClearRules() => elementFilter = null;
    }
}
