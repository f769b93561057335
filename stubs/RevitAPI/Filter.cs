// Stand-in for Revit's element filters and collectors: filters select elements from the document's table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public abstract partial class ElementQuickFilter : ElementFilter
    {
    }

    public abstract partial class ElementSlowFilter : ElementFilter
    {
    }

    /// <summary>Passes elements of the class or of classes derived from it.</summary>
    public partial class ElementClassFilter : ElementQuickFilter
    {
        private readonly Type type;

        /// <summary>
        /// Any type is accepted in this stub; Revit throws an ArgumentException for API classes it
        /// cannot filter natively, such as Room, Area and Space, which need their own filters.
        /// </summary>
        public ElementClassFilter(Type type) { this.type = type; }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element) != inverted;
    }

    public partial class ElementCategoryFilter : ElementQuickFilter
    {
        private readonly ElementId categoryId;

        private readonly bool inverted;

        public ElementCategoryFilter(BuiltInCategory category) { categoryId = new ElementId((long)category); }

        internal override bool Passes(Element element) => ((element.Category?.Id ?? ElementId.InvalidElementId) == categoryId) != inverted;
    }

    public abstract partial class ElementLogicalFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        protected ElementLogicalFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }

        public IList<ElementFilter> GetFilters() => filters.ToList();
    }

    public partial class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }

        internal override bool Passes(Element element) => GetFilters().All(x => x.Passes(element));
    }

    public partial class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }

        internal override bool Passes(Element element) => GetFilters().Any(x => x.Passes(element));
    }

    /// <summary>A test on one parameter of an element.</summary>
    public abstract partial class FilterRule
    {
        public abstract bool ElementPasses(Element element);
    }

    public partial class ElementParameterFilter : ElementSlowFilter
    {
        private readonly List<FilterRule> rules;

        public ElementParameterFilter(FilterRule rule) { rules = new List<FilterRule> { rule }; }

        public IList<FilterRule> GetRules() => rules.ToList();

        internal override bool Passes(Element element) => rules.All(x => x.ElementPasses(element));
    }

    public partial class SpatialElement : Element
    {
    }

    public partial class Area : SpatialElement
    {
    }

    public partial class AreaFilter : ElementSlowFilter
    {
        internal override bool Passes(Element element) => element is Area;
    }

    /// <summary>The elements of a document that pass all the filters applied.</summary>
    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;

        private readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document) { this.document = document; }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            filters.Add(filter);
            return this;
        }

        /// <summary>
        /// With no filter applied, this stub yields every element of the document; Revit throws an
        /// InvalidOperationException when a collector with no filter is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => document.Elements.Values.Where(x => filters.All(f => f.Passes(x))).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement
    {
    }

    public partial class RoomFilter : ElementSlowFilter
    {
        internal override bool Passes(Element element) => element is Room;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class Space : SpatialElement
    {
    }

    public partial class SpaceFilter : ElementSlowFilter
    {
        internal override bool Passes(Element element) => element is Space;
    }
}
