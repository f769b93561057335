using Autodesk.Revit.DB;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using RevitServices.Persistence;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Orchid.RevitProject.Filters
{
	/// <summary>
	/// Edit Revit's ParameterFilterElement Conversion
	/// </summary>
	internal static class ParameterFilterConvert
	{
		/// <summary>
		/// The first non-public instance constructor is invoked with the Revit element as its only
		/// argument. If that constructor takes other parameters, Invoke throws.
		/// </summary>
		internal static Revit.Filter.ParameterFilterElement ToDynamoType(this Autodesk.Revit.DB.ParameterFilterElement item)
		{
			ConstructorInfo constructorInfo =
				typeof(Revit.Filter.ParameterFilterElement).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault();

			return constructorInfo.Invoke(new object[] { item }) as Revit.Filter.ParameterFilterElement;
		}

		internal static Autodesk.Revit.DB.ParameterFilterElement ToRevitType(this Revit.Filter.ParameterFilterElement item)
		{
			// Find the property
			PropertyInfo propertyInfo =
				typeof(Revit.Filter.ParameterFilterElement).GetProperty("InternalRevitElement", BindingFlags.NonPublic | BindingFlags.Instance);

			return propertyInfo.GetValue(item) as Autodesk.Revit.DB.ParameterFilterElement;
		}
	}

	/// <summary>
	/// Create, Query or Modify ParameterFilterElements
	/// </summary>
	public class ParameterFilter
    {
		private ParameterFilter() { }

		#region INTERNAL METHODS
		/// <summary>
		/// Returns every ParameterFilterElement in the document, whether or not any view uses it.
		/// </summary>
		internal static IEnumerable<Autodesk.Revit.DB.ParameterFilterElement> Collector(Document document)
		{
			var parameterFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.ParameterFilterElement));
			var parameterFilterId = new FilteredElementCollector(document).WherePasses(parameterFilter);

			return parameterFilterId.OfType<Autodesk.Revit.DB.ParameterFilterElement>();
		}

		/// <summary>
		/// Walks nested And/Or filters depth-first and returns only the parameter filters at the
		/// leaves. Other filter kinds contribute nothing, and a null filter yields an empty
		/// sequence because both casts fail.
		/// </summary>
		private static IEnumerable<ElementParameterFilter> ParameterFilters(Autodesk.Revit.DB.ElementFilter filter)
		{
			var parameterFilter = filter as ElementParameterFilter;
			if (parameterFilter != null) { return new[] { parameterFilter }; }
			var logicalFilter = filter as ElementLogicalFilter;
			if (logicalFilter != null) { return logicalFilter.GetFilters().SelectMany(x => ParameterFilters(x)); }
			return Enumerable.Empty<ElementParameterFilter>();
		}
		#endregion

		#region CREATE NODES

		/// <summary>
		/// Create the object to capture graphical region and elements in project views
		/// </summary>
		/// <search>
		/// ParameterFilterElementCreate
		/// </search>
		/// 
		/// <param name="name">The name of element name showing in Dynamo node</param>
		/// <param name="filterRule">Collection of Filter Rules</param>
		/// <param name="category">Categories to filter</param>
		/// <param name="andOr">Whether the rules are And or Or</param>
		/// <returns name="ParameterFilterElement"></returns>
		[NodeCategory("Create")]
		public static Revit.Filter.ParameterFilterElement Create(string name, IEnumerable<Revit.Filter.FilterRule> filterRule,
			IEnumerable<Revit.Elements.Category> category, bool andOr = true)
		{
			//This method name
			string methodName = string.Format("{0}.{1}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name);

			// Set the current document
			Document document = Orchid.RevitProject.Common.Document.InitProjectDocument();
			
			//convert filter rules
			List<Autodesk.Revit.DB.FilterRule> filterRuleList = filterRule.Select(
				x => x.ToRevitType()
				).ToList();

			//get element ids from categories
			List<ElementId> categoryIds = category.Select(
				x => new ElementId(x.Id)
				).ToList();

			//find the element bound to this node, if it already exists
			var filterElement = ElementBinder.GetElementFromTrace<Autodesk.Revit.DB.ParameterFilterElement>(document);

			// The method name labels the transaction. All inputs are converted before it opens,
			// and every document change below happens inside it.
			Services.TransactionEnsure(document, methodName);

			//Create and add rules to filter by parameter name
			List<Autodesk.Revit.DB.ElementFilter> ruleList = new List<Autodesk.Revit.DB.ElementFilter>();
			foreach (Autodesk.Revit.DB.FilterRule rule in filterRuleList)
			{
				//create parameter filter
				Autodesk.Revit.DB.ElementParameterFilter parameterFilter = new ElementParameterFilter(rule);
				ruleList.Add(parameterFilter);
			}

			//Add logical rules to the filter
			Autodesk.Revit.DB.ElementFilter andOrFilter;
			// true combines all rules with And, and false combines them with Or. Each rule is its
			// own ElementParameterFilter leaf.
			if (andOr) { andOrFilter = new LogicalAndFilter(ruleList); } else { andOrFilter = new LogicalOrFilter(ruleList); }
		
			// An element bound to this node's trace by an earlier run is renamed and reset in
			// place, so reruns keep one element instead of adding another.
			if (filterElement == null)
			{ 
				//create an element that needs to pass the filter
				filterElement = ParameterFilterElement.Create(document, name, categoryIds, andOrFilter);
			}
			else
			{
				//set name
				filterElement.Name = name;
				//Add categories to filter element
				filterElement.SetCategories(categoryIds);
				//Add filter rules to element (And or Or)
				filterElement.SetElementFilter(andOrFilter);
			}

			Services.TransactionClose();

			// Binding the element to the trace lets the next run find it through
			// GetElementFromTrace and update it.
			ElementBinder.SetElementForTrace(filterElement);

			Revit.Filter.ParameterFilterElement filter = ParameterFilterConvert.ToDynamoType(filterElement);

			return filter;
		}
		#endregion
		#region MODIFY NODES

		/// <summary>
		/// Add rules to existing Parameter filter. Add at Index (do not enter Add At Index to accumulate) 
		/// </summary>
		/// <search>
		/// ParameterFilterAddRule
		/// </search>
		/// 
		/// <param name="parameterFilter">Parameter Filter</param>
		/// <param name="ruleTree">Tree of existing rules</param>
		/// <param name="atIndex">The index for the new rule to be added. Do not enter anything to make a collection of new rules</param>
		/// <param name="filterRule">The Filter Rules</param>
		/// <param name="andOr">The logical filter (True for And, False for Or)</param>
		/// <returns name="ParameterFilter"></returns>
		public static Revit.Filter.ParameterFilterElement AddRule(Revit.Filter.ParameterFilterElement parameterFilter,
			IList ruleTree, [DefaultArgument("null")] IList atIndex, IEnumerable<Revit.Filter.FilterRule> filterRule, bool andOr = true)
		{
			//This method name
			string methodName = string.Format("{0}.{1}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name);

			//nodes parameters
			var filterElement = (parameterFilter.InternalElement as ParameterFilterElement);
			Document document = filterElement.Document;
			// The whole filter is rebuilt from ruleTree, so ruleTree must mirror the element's
			// current rules, for example the RuleTree output. Any rule missing from it is lost
			// when the filter is replaced.
			IList nestedList = ElementFilter.TreeUnwrapper(ruleTree); 

			//count
			if (atIndex == null) { atIndex = Orchid.Internals.Services.CountMax(nestedList); }

			//convert filter rules
			List<Autodesk.Revit.DB.FilterRule> filterRuleList = filterRule.Select(
					x => x.ToRevitType()
					).ToList();

			//insert a new filter list at index
			List<Autodesk.Revit.DB.ElementFilter> filters = ElementFilter.SetLogicalFilter(filterRuleList, andOr);
            // Only the in-memory tree changes here, and the document is untouched until the
            // transaction below. Without atIndex, the position comes from CountMax over the
            // unwrapped tree.
            Orchid.Common.List.InsertItem(nestedList, atIndex, filters);

			//rebuild the filter
			Autodesk.Revit.DB.ElementFilter rule = ElementFilter.FilterBuilder(nestedList);

			Services.TransactionEnsure(document, methodName);

			//Clear previous rules and set new ones
			filterElement.ClearRules();
			// ClearRules followed by SetElementFilter replaces the element's whole filter with the
			// rebuilt tree rather than merging into it.
			filterElement.SetElementFilter(rule);

			Services.TransactionClose();

			// A new wrapper around the same Revit element is returned.
			return ParameterFilterConvert.ToDynamoType(filterElement);
		}

		/// <summary>
		/// Replace a rule at existing Parameter filter
		/// </summary>
		/// <search>
		/// ParameterFilterReplaceRule
		/// </search>
		/// 
		/// <param name="parameterFilter">Parameter Filter</param>
		/// <param name="ruleTree">Tree of existing rules</param>
		/// <param name="atIndex">The index for the new rule to be added</param>
		/// <param name="filterRule">The Filter Rules</param>
		/// <param name="andOr">The logical filter (True for And, False for Or)</param>
		/// <returns name="ParameterFilter"></returns>
		public static Revit.Filter.ParameterFilterElement ReplaceRule(Revit.Filter.ParameterFilterElement parameterFilter,
			IList ruleTree, [DefaultArgument("null")] IList atIndex, IEnumerable<Revit.Filter.FilterRule> filterRule, bool andOr = true)
		{
			//This method name
			string methodName = string.Format("{0}.{1}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name);

			//nodes parameters
			var filterElement = (parameterFilter.InternalElement as ParameterFilterElement);
			Document document = filterElement.Document;
			// As in AddRule, the rebuilt tree replaces every rule on the element, so ruleTree must
			// reflect its current state.
			IList nestedList = ElementFilter.TreeUnwrapper(ruleTree); 

			//count
			if (atIndex == null) { atIndex = Orchid.Internals.Services.CountMax(nestedList); }

			//convert filter rules
			List<Autodesk.Revit.DB.FilterRule> filterRuleList = filterRule.Select(
					x => x.ToRevitType()
					).ToList();

			//replace an existing filter at index
			List<Autodesk.Revit.DB.ElementFilter> filters = ElementFilter.SetLogicalFilter(filterRuleList, andOr);
			// The filters at atIndex are swapped for the new And/Or group. Without atIndex, the
			// index comes from CountMax.
			Orchid.Common.List.ReplaceItem(nestedList, atIndex, filters);

			//rebuild the filter
			Autodesk.Revit.DB.ElementFilter rule = ElementFilter.FilterBuilder(nestedList);

			Services.TransactionEnsure(document, methodName);

			//Clear previous rules and set new ones
			filterElement.ClearRules();
			filterElement.SetElementFilter(rule);

			Services.TransactionClose();

			return ParameterFilterConvert.ToDynamoType(filterElement);
		}

		/// <summary>
		/// Remove rules to existing Parameter filter. Remove at Index (do not enter Add At Index to accumulate) 
		/// </summary>
		/// <search>
		/// ParameterFilterRemoveRule
		/// </search>
		/// 
		/// <param name="parameterFilter">Parameter Filter</param>
		/// <param name="ruleTree">Tree of existing rules</param>
		/// <param name="atIndex">The index for the rule to be removed</param>
		/// <returns name="ParameterFilter"></returns>
		public static Revit.Filter.ParameterFilterElement RemoveRule(Revit.Filter.ParameterFilterElement parameterFilter,
			IList ruleTree, [DefaultArgument("null")] IList atIndex)
		{
			//This method name
			string methodName = string.Format("{0}.{1}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
				System.Reflection.MethodBase.GetCurrentMethod().Name);

			//nodes parameters
			var filterElement = (parameterFilter.InternalElement as ParameterFilterElement);
			Document document = filterElement.Document;
			// As in AddRule, the rebuilt tree replaces all rules, so ruleTree must be current.
			// When atIndex is omitted, the item at the CountMax position is removed.
			IList nestedList = ElementFilter.TreeUnwrapper(ruleTree);

			//count
			if (atIndex == null) { atIndex = Orchid.Internals.Services.CountMax(nestedList); }

			//remove a filter at index
			Orchid.Common.List.RemoveItem(nestedList, atIndex);

			//rebuild the filter
			Autodesk.Revit.DB.ElementFilter rule = ElementFilter.FilterBuilder(nestedList);

			// The removal has already been applied to the in-memory tree. Only the rebuilt result
			// is written here.
			Services.TransactionEnsure(document, methodName);

			//Clear previous rules and set new ones
			filterElement.ClearRules();
			filterElement.SetElementFilter(rule);

			Services.TransactionClose();

			return ParameterFilterConvert.ToDynamoType(filterElement);
		}

		/// <summary>
		/// Clear all previous rules from ElementFilter
		/// </summary>
		/// <search>
		/// ParameterFilterClearRules
		/// </search>
		/// <param name="parameterFilter">Parameter Filter to clear rules</param>
		/// <returns name="ParameterFilter"></returns>
		public static Revit.Filter.ParameterFilterElement ClearRules(Revit.Filter.ParameterFilterElement parameterFilter)
        {
            //This method name
            string methodName = string.Format("{0}.{1}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                System.Reflection.MethodBase.GetCurrentMethod().Name);

            var removeItem = parameterFilter.InternalElement as ParameterFilterElement; //cast to ParameterFilterElement
            Document document = removeItem.Document; //grab the doc

            Services.TransactionEnsure(document, methodName);

            removeItem.ClearRules(); //Clear the rules

            Services.TransactionClose();
            
            // The Revit element is edited in place, so the input wrapper is returned unchanged.
            return parameterFilter;
        }

        /// <summary>
        /// Remove (Purge) unnecessary Parameter Filter Elements from the document that have 0 instance reference in views
        /// 
        /// SCRIPTING THE PURGE INTERNAL:
        /// view.AreGraphicsOverridesAllowed()
        /// view.GetFilters()
        /// </summary>
        /// <search>
        /// ParameterFilterElementPurge
        /// </search>
        /// 
        /// <param name="document">Document, default current Revit active project document</param>
        /// <returns name="NumOfPurgedParFilters">Summary of purged number of parameter filter element from the document</returns>
        public static string Purge([DefaultArgument("null")] Revit.Application.Document document)
        {
            // This method name
            string methodName = string.Format("{0}.{1}", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
                System.Reflection.MethodBase.GetCurrentMethod().Name);

            //set the document, if null the current document is input
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument(document);

            //collect all the parameter filter elements
            var parameterFilterElements = Collector(doc).Select(x => x.Id);

            //collect all the parameter filter elements in views
            var usedParameterFilterElements = Orchid.RevitProject.Views.View.Collector(doc).Where(x => ((View)x).AreGraphicsOverridesAllowed()).
                Select(x => ((View)x).GetFilters()).Flatten().OfType<ElementId>().Distinct(); //flatten

            //find the unused elements
            var unusedParameterFilterElements = parameterFilterElements.Except(usedParameterFilterElements);

            //get the count and return
            int count = unusedParameterFilterElements.Count();

            // Filters count as used only in views that allow graphics overrides. A filter attached
            // solely to other views is treated as unused and deleted.
            // unusedParameterFilterElements is a deferred query, so ToList below evaluates it
            // again inside the transaction.
            Services.TransactionEnsure(doc, methodName);
            try
            {
                //purge unused parameter filter elements
                doc.Delete(unusedParameterFilterElements.ToList());
            }
            catch(Exception) { throw; }

            Services.TransactionClose();

            // The count was taken from the query before Delete ran, so it reports how many
            // elements were targeted.
            string return_string = string.Format("{0} parameter filter(s) is deleted!", count);

            return return_string;
        }

        #endregion

        #region QUERY NODES

		/// <summary>
		/// Returns rule tree from Revit Parameter Filter Rule
		/// </summary>
		/// <search>
		/// ParameterFilterTree
		/// </search>
		/// 
		/// <param name="parameterFilter">Revit ParameterFilter Element</param>
		/// <returns name="RuleTree"></returns>
		[NodeCategory("Query")]
        public static object RuleTree(Revit.Filter.ParameterFilterElement parameterFilter)
        {
            //get from dynamo type
            var parameterFilterElement = parameterFilter.InternalElement as ParameterFilterElement;

			var elementFilter = parameterFilterElement.GetElementFilter();
			// An element without any element filter yields an empty list instead of null.
			if (elementFilter == null) return new List<object>();
			return ElementFilter.TreeWrapper(elementFilter);
        }

		/// <summary>
		/// Query all the Parameter Filter Elements in a project document
		/// </summary>
		/// <search>
		/// ParameterFilterElementQuery, DocumentParameterFilterElementQuery
		/// </search>
		/// 
		/// <param name="condense">Return as a single or multiple if there's more than 1 item</param>
		/// <returns name="ParameterFilter">All the Parameter Filter Elment in the document</returns>
		[NodeCategory("Query")]
        public static object InDocument(bool condense = true)
        {
            // Set the current document
            Document document = Orchid.RevitProject.Common.Document.InitProjectDocument();
            
            //collect all the filter elements
            var parameterFilter = Collector(document).Select(x => ParameterFilterConvert.ToDynamoType(x));

            // With condense set to false, the result is always a list. Otherwise SingleOrSeveral
            // decides its shape.
            return condense ? parameterFilter.SingleOrSeveral() : parameterFilter.ToList();
        }

		/// <summary>
		/// Query the ParameterFilterElement Categories
		/// </summary>
		/// <search>
		/// ParameterFilterElementCategories
		/// </search>
		/// 
		/// <param name="parameterFilter">Parameter Filter</param>
		/// <param name="condense">Return as a single or multiple if there's more than 1 item</param>
		/// <returns name="Categories">Collections of categories this filter applies to</returns>
		[NodeCategory("Query")]
        public static object GetCategories(Revit.Filter.ParameterFilterElement parameterFilter, bool condense = true)
        {
            //get from dynamo type
            var parameterFilterElement = parameterFilter.InternalElement as ParameterFilterElement;
            Document document = parameterFilterElement.Document;

            //Get the categories
            var projectCategories = parameterFilterElement.GetCategories().Select(x => Category.GetCategory(document, x)).
                Select(x => x.ToDynamoType());

            return condense ? projectCategories.SingleOrSeveral() : projectCategories.ToList();
        }

		/// <summary>
		/// Query the Parameter Filter element by its name
		/// </summary>
		/// <search>
		/// ParameterFilterElementName
		/// </search>
		/// 
		/// <param name="name">The Name of parameter filter element</param>
		/// <returns name="ParameterFilterElement"></returns>
		[NodeCategory("Query")]
        public static Revit.Filter.ParameterFilterElement ByName(string name)
        {
            //set the document
            Document document = Orchid.RevitProject.Common.Document.InitProjectDocument();

            Revit.Filter.ParameterFilterElement parameterFilterElement;
            try
            {
                // The name match is exact, and the first match wins. With no match, FirstOrDefault
                // passes null to the reflected constructor. Any exception the constructor raises
                // arrives wrapped in TargetInvocationException and is reported as ElementNotFound.
                parameterFilterElement = ParameterFilterConvert.ToDynamoType(Collector(document).FirstOrDefault(x => ((Element)x).Name == name));
            }
            catch (TargetInvocationException)
            {
                throw new Exception(OrchidBase.ElementNotFound);
            }

            return parameterFilterElement;
        }

		/// <summary>
		/// List of FilterRules in the Parameter Filter Element
		/// </summary>
		/// <search>
		/// ParameterFilterElementRule
		/// </search>
		/// 
		/// <param name="parameterFilter">Parameter Filter</param>
		/// <returns name="FilterRule"></returns>
		[NodeCategory("Query")]
        public static List<Revit.Filter.FilterRule> GetRule(Revit.Filter.ParameterFilterElement parameterFilter)
        {
            //get from dynamo type
            var parameterFilterElement = parameterFilter.InternalElement as ParameterFilterElement;
            // Rules from all nested And/Or levels come back as one flat list, so the logical
            // grouping is lost, while RuleTree keeps it. A null filter yields an empty list.
            var rule = parameterFilterElement.GetElementFilter(); //may be null, a parameter filter or a logical filter

            //get the rule as a list
            return ParameterFilters(rule).
                Select(x => x.GetRules()). //gets IList<FilterRule>
                SelectMany(x => x.Select(y => y.ToDynamoType())).ToList();
        }
        #endregion
    }
}
