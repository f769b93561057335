/*
 * Wraps Revit element filters for Dynamo and converts them to and from nested lists. TreeWrapper
 * turns a logical filter into a list headed by its wrapper, with child logical filters as sublists
 * and parameter-filter rules as Dynamo rules. TreeUnwrapper maps such a list back to Revit
 * filters. SetLogicalFilter produces, and FilterBuilder consumes, flat lists whose first item is
 * the AND or OR filter that decides how the rest combine. FilterRuleConvert moves single rules
 * between the Revit and Dynamo rule types by reflection.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Orchid.Notifications;
using ElementFilter_InternalType = Autodesk.Revit.DB.ElementFilter;
using FilterRule = Revit.Filter.FilterRule;
using NodeCategory = Dynamo.Graph.Nodes.NodeCategoryAttribute;

#endregion

namespace Orchid.RevitProject.Filters
{
    #region ElementFilter

    /// <summary>
    ///     Represents a filter that determines whether an element passes or fails visibility/predicate
    /// </summary>
    public class ElementFilter
    {
        /// <summary>
        /// The Revit filter this object stands for; it is set once by the constructor and handed
        /// back unchanged by ToRevitType.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public ElementFilter_InternalType WrappedType { get; private set; }

        internal ElementFilter(ElementFilter_InternalType wrappedType)
        {
            WrappedType = wrappedType;
        }

        public override string ToString()
        {
            // Only the two logical types get their own label; any other filter, including a
            // parameter filter, prints as the generic name.
            if (WrappedType is LogicalAndFilter)
            {
                return "AND Filter";
            }
            else if (WrappedType is LogicalOrFilter)
            {
                return "OR Filter";
            }
            else
            {
                return "ElementFilter";
            }
        }

        #region Helpers

        /// <summary>
        /// Yields the filter of every ParameterFilterElement in the document; the LINQ steps run
        /// lazily, only when the result is enumerated.
        /// </summary>
        internal static IEnumerable<ElementFilter_InternalType> Collector(Autodesk.Revit.DB.Document document)
        {
            var elementFilterClass = new ElementClassFilter(typeof(ParameterFilterElement));

            return new FilteredElementCollector(document)
                .WherePasses(elementFilterClass)
                .OfType<ParameterFilterElement>()
                .Select(x => x.GetElementFilter());
        }

        internal static System.Collections.IList TreeWrapper(ElementFilter_InternalType elementFilter)
        {
            // The argument is treated as a logical filter whose wrapper heads the result, and
            // children keep their order. Example: AND(p1, OR(p2)), where p1 holds rules r1 and r2
            // and p2 holds r3, gives [AND wrapper, r1, r2, [OR wrapper, r3]].
            var logicalFilter = elementFilter as ElementLogicalFilter;
            var dsFilters = new List<object> { new ElementFilter(logicalFilter) };

            foreach (var filter in logicalFilter.GetFilters())
            {
                if (filter is ElementLogicalFilter)
                {
                    // Nested logical filters become sublists, so the list depth mirrors the filter
                    // tree.
                    dsFilters.Add(TreeWrapper(filter));
                }

                if (filter is ElementParameterFilter parameterFilter)
                {
                    // Get FilterRule catchers from ElementParameterFilter
                    var filterRules = parameterFilter.GetRules().Select(y => FilterRuleConvert.ToDynamoType(y));

                    // Rules are added flat behind the head, so the list no longer records which
                    // parameter filter each rule came from.
                    dsFilters.AddRange(filterRules);
                }
            }

            return dsFilters;
        }

        /// <summary>
        /// Walks a wrapped tree back to Revit objects. A Revit rule ends the scan. Dynamo rules
        /// placed by TreeWrapper match no case and are passed over, because the parameter filters
        /// are read again from each wrapped logical filter.
        /// </summary>
        internal static System.Collections.IList TreeUnwrapper(System.Collections.IList ruleTree)
        {
            var elFilterTree = new List<object>();

            foreach (var element in ruleTree)
            {
                if (element is Autodesk.Revit.DB.FilterRule) break;

                switch (element)
                {
                    case System.Collections.IList list when list != null:
                        elFilterTree.Add(TreeUnwrapper(list));
                        break;
                    case ElementFilter filter:
                        {
                            // Each wrapper adds its logical filter followed by that filter's
                            // direct parameter filters, so sublists found later in the input land
                            // after them.
                            var elementLogicalFilter = filter.WrappedType as ElementLogicalFilter;

                            // Get internal representation of catchers
                            var parameterFilters =
                                elementLogicalFilter.GetFilters().OfType<ElementParameterFilter>();

                            elFilterTree.Add(elementLogicalFilter);
                            elFilterTree.AddRange(parameterFilters);
                            break;
                        }
                }
            }

            return elFilterTree;
        }

        /// <summary>
        /// Builds the flat list FilterBuilder expects: the rule filters behind a head. True picks
        /// AND and false picks OR. The head is built from the parameter filters before it is
        /// inserted, so it does not contain itself. Two rules give [AND(p1, p2), p1, p2].
        /// </summary>
        internal static List<ElementFilter_InternalType> SetLogicalFilter(List<Autodesk.Revit.DB.FilterRule> rules, bool andOr)
        {
            var elementFilters = rules.Select(x => new ElementParameterFilter(x)).Cast<ElementFilter_InternalType>().ToList();

            if (andOr)
            {
                elementFilters.Insert(0, new LogicalAndFilter(elementFilters));
            }
            else
            {
                elementFilters.Insert(0, new LogicalOrFilter(elementFilters));
            }

            return elementFilters;
        }

        internal static ElementFilter_InternalType FilterBuilder(System.Collections.IList filterTree)
        {
            // Only the head's type matters: a LogicalAndFilter yields AND and anything else yields
            // OR. RemoveAt changes the caller's list, so a second call on the same list would take
            // its next item as head.
            var logicalFilter = filterTree[0];
            filterTree.RemoveAt(0);

            var elementFilter = new List<ElementFilter_InternalType>();

            foreach (var guts in filterTree)
            {
                // Sublists are built recursively. Other items are cast, and an item that is not a
                // Revit filter goes in as null. Example: [AND, p1, [OR, p2, p3]] gives AND(p1,
                // OR(p2, p3)).
                if (guts is System.Collections.IList list && list != null)
                {
                    elementFilter.Add(FilterBuilder(list));
                }
                else
                {
                    elementFilter.Add(guts as ElementFilter_InternalType);
                }
            }

            ElementFilter_InternalType filter;

            if (logicalFilter is LogicalAndFilter)
            {
                filter = new LogicalAndFilter(elementFilter);
            }
            else
            {
                filter = new LogicalOrFilter(elementFilter);
            }

            return filter;
        }

        [Obsolete("\"ElementFilter.ToOrchidType\" is deprecated, please use \"Object.ToOrchidType\" instead.")]
        public static ElementFilter ToOrchidType(ElementFilter_InternalType elementFilter)
        {
            return new ElementFilter(elementFilter);
        }

        [Obsolete("\"ElementFilter.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static ElementFilter_InternalType ToRevitType(ElementFilter elementFilter)
        {
            return elementFilter.WrappedType;
        }

        #endregion

        #region Queries

        [NodeCategory("Query")]
        public static List<Revit.Filter.FilterRule> GetRule(ElementFilter elementFilter)
        {
            // Returns rules only from the direct parameter-filter children; rules inside nested
            // logical filters are not included. A filter that is not logical throws.
            if (elementFilter.WrappedType is ElementLogicalFilter logicalFilter)
            {
                return logicalFilter.GetFilters()
                    .OfType<ElementParameterFilter>()
                    .Select(x => x.GetRules())
                    .SelectMany(x => x.Select(y => FilterRuleConvert.ToDynamoType(y)))
                    .ToList();
            }

            throw new Exception(DynamoBase.InvalidFilterType);
        }

        #endregion
    }

    #endregion

    #region Static_Helper

    /// <summary>
    /// These helpers reach non-public members of Dynamo's FilterRule. They depend on its first
    /// non-public instance constructor taking one Revit rule and on a non-public InternalFilterRule
    /// property.
    /// </summary>
    static class FilterRuleConvert
    {
        internal static Revit.Filter.FilterRule ToDynamoType(this Autodesk.Revit.DB.FilterRule item)
        {
            var constructor = typeof(Revit.Filter.FilterRule).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).FirstOrDefault();

            return constructor.Invoke(new object[] { item }) as Revit.Filter.FilterRule;
        }

        internal static Autodesk.Revit.DB.FilterRule ToRevitType(this Revit.Filter.FilterRule item)
        {
            // Reads the Revit rule held inside the Dynamo rule, the reverse of ToDynamoType.
            var property = typeof(Revit.Filter.FilterRule).GetProperty("InternalFilterRule",
                BindingFlags.Instance | BindingFlags.NonPublic);

            return property.GetValue(item) as Autodesk.Revit.DB.FilterRule;
        }
    }

    #endregion
}
