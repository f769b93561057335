using Autodesk.Revit.DB;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.RevitProject.Parameters;
using Orchid.Internals;
using System;
using System.Linq;
using System.Reflection;
using Convert = System.Convert;

namespace Orchid.RevitProject.Filters
{
	/// <summary>
	/// A collection of element filter rule-create nodes.
	/// </summary>
	public class FilterRule
	{
		private FilterRule() { }

		[Obsolete("\"FilterRule.ToDynamoType\" is deprecated, please use \"Object.ToDynamoType\" instead.")]
		public static Revit.Filter.FilterRule ToDynamoType(Autodesk.Revit.DB.FilterRule filterRule)
		{
			return filterRule.ToDynamoType();
		}

		[Obsolete("\"FilterRule.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
		public static Autodesk.Revit.DB.FilterRule ToRevitType(Revit.Filter.FilterRule filterRule)
		{
			return filterRule.ToRevitType();
		}

		//Find the right overload (generic)
		internal static Autodesk.Revit.DB.FilterRule RuleFactory(ElementId parameterId, string ruleType, object value)
		{
			MethodInfo mi;
			// The overload is found by name at runtime, so a ruleType of "X" looks up
			// "CreateXRule". A name with no matching method ends in a null return.
			string methodName = string.Format("Create{0}Rule", ruleType);

			//integer
			if (value.GetType() == typeof(Int32)) { 
			    mi = typeof(ParameterFilterRuleFactory).GetMethod(methodName, new Type[] { typeof(ElementId), typeof(Int32) });
				if (mi != null) { return (Autodesk.Revit.DB.FilterRule)mi.Invoke(null, new object[] { parameterId, (Int32)value }); }
			}

			//long
			if (value.GetType() == typeof(Int64)) {
			    mi = typeof(ParameterFilterRuleFactory).GetMethod(methodName, new Type[] { typeof(ElementId), typeof(Int64) });
				if (mi != null) { return (Autodesk.Revit.DB.FilterRule)mi.Invoke(null, new object[] { parameterId, (Int64)value }); }
			}

			//decimal
			if (value.GetType() == typeof(Double)) {
				mi = typeof(ParameterFilterRuleFactory).GetMethod(methodName, new Type[] { typeof(ElementId), typeof(Double), typeof(Double) });
				// The double overload takes a third double as its epsilon, and 0 is passed.
				if (mi != null) { return (Autodesk.Revit.DB.FilterRule)mi.Invoke(null, new object[] { parameterId, (Double)value, 0 }); }
			}

			//text
			mi = typeof(ParameterFilterRuleFactory).GetMethod(methodName, new Type[] { typeof(ElementId), typeof(String), typeof(Boolean) });
			// true is the text overload's case-sensitivity flag.
			if (mi != null) { return (Autodesk.Revit.DB.FilterRule)mi.Invoke(null, new object[] { parameterId, (String)value, true }); }

			return null; //in case no overload was found
		}

		/// <summary>
		/// Create a filter rule from element's parameter name, or by using the ElementId
		/// </summary>
		/// <search>
		/// FilterParameterRuleCreate, ElementParameterRuleCreate
		/// </search>
		/// 
		/// <param name="parameterName">Parameter name or Id</param>
		/// <param name="ruleType">String value of:
		/// <para>Equal, GreaterOrEqual, GreaterThan, HasNoValue, HasValue, LessOrEqual, LessThan, NotEqual</para>
		/// <para>Contains, Ends, NotContains, NotEnds, NotStarts, Starts</para>
		/// </param>
		/// <param name="value">string, int, long or double</param>
		/// <returns name="FilterRule"></returns>
		[NodeCategory("Create")]
		public static Revit.Filter.FilterRule Create(string parameterName, string ruleType, object value)
		{
			string filterRuleType = ProjectServices.RuleString(ruleType);
			Document document = Orchid.RevitProject.Common.Document.InitProjectDocument();

			// Parameters are matched by exact name. When several share a name, the first one the
			// collector yields is used.
			var projectParameter = ProjectParameter.Collector(document)
				.Where(x => x.Name == parameterName) //search by name
				.Select(
				x => {
					if (x == null) throw new Exception(Notifications.DynamoBase.ParameterNotFound); 
					return x;
					});

			var projectPar = projectParameter.FirstOrDefault();
			// Raised when no project parameter has the given name.
			if (projectPar == null) throw new Exception(Notifications.DynamoBase.ParameterNotFound);

			//check if the value is a metric number
			if (value.IsNumber())
			{
				// dynamic resolves the multiplication against the value's runtime type. The
				// product's type then decides which overload RuleFactory selects.
				dynamic convertValue = Convert.ChangeType(value, value.GetType());
				// Numbers are scaled into Revit internal units before the rule is built. Strings
				// pass through unchanged.
				value = convertValue * projectPar.GetDefinition().ToInternalUnits();
			}

			Autodesk.Revit.DB.FilterRule filterRule = FilterRule.RuleFactory(projectPar.Id, filterRuleType, value);

			return filterRule.ToDynamoType();
		}

		/// <summary>
		/// Create a filter rule from element's parameter name, or by using the ElementId
		/// </summary>
		/// <search>
		/// FilterParameterRuleCreate, ElementParameterRuleCreate
		/// </search>
		/// 
		/// <param name="parameter">Element parameter</param>
		/// <param name="ruleType">String value of:
		/// <para>Equal, GreaterOrEqual, GreaterThan, HasNoValue, HasValue, LessOrEqual, LessThan, NotEqual</para>
		/// <para>Contains, Ends, NotContains, NotEnds, NotStarts, Starts</para>
		/// </param>
		/// <param name="value">string, int, long or double</param>
		/// <returns name="FilterRule"></returns>
		[NodeCategory("Create")]
		public static Revit.Filter.FilterRule Create(Revit.Elements.Element parameter, string ruleType, object value)
		{
			string filterRuleType = ProjectServices.RuleString(ruleType);
			// The element must wrap a ParameterElement. For any other element this is null, and
			// the calls below throw.
			var parameterElement = parameter.InternalElement as ParameterElement;

			//check if the value is a metric number
			if (value.IsNumber())
			{
				dynamic convertValue = Convert.ChangeType(value, value.GetType());
				value = convertValue * parameterElement.GetDefinition().ToInternalUnits();
			}

			Autodesk.Revit.DB.FilterRule filterRule = FilterRule.RuleFactory(parameterElement.Id, filterRuleType, value);

			return filterRule.ToDynamoType();
		}

		/// <summary>
		/// Create a filter rule from element's parameter name, or by using the ElementId
		/// </summary>
		/// <search>
		/// FilterParameterRuleCreate, ElementParameterRuleCreate
		/// </search>
		/// 
		/// <param name="parameter">Element parameter</param>
		/// <param name="ruleType">String value of:
		/// <para>Equal, GreaterOrEqual, GreaterThan, HasNoValue, HasValue, LessOrEqual, LessThan, NotEqual</para>
		/// <para>Contains, Ends, NotContains, NotEnds, NotStarts, Starts</para>
		/// </param>
		/// <param name="value">string, int, long or double</param>
		/// <returns name="FilterRule"></returns>
		[NodeCategory("Create")]
		public static Revit.Filter.FilterRule Create(Revit.Elements.Parameter parameter, string ruleType, object value)
		{
			string filterRuleType = ProjectServices.RuleString(ruleType);
			// Unlike the other overloads, the definition is read directly from the parameter, and
			// the parameter's own Id is used for the rule.
			var parameterElement = parameter.ToRevitType();
			
			//check if the value is a metric number
			if (value.IsNumber())
			{
				dynamic convertValue = Convert.ChangeType(value, value.GetType());
				value = convertValue * parameterElement.Definition.ToInternalUnits();
			}

			Autodesk.Revit.DB.FilterRule filterRule = FilterRule.RuleFactory(parameterElement.Id, filterRuleType, value);

			return filterRule.ToDynamoType();
		}
	}
}
