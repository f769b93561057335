/*
 * Filters lists of Revit elements by name, by category name or by the value of a named parameter.
 * Each public method turns the elements into a sequence of values and passes it, with a rule type
 * and a comparison value, to a string, numeric or Id-based filter. That filter returns one boolean
 * per value, and the booleans are zipped back onto the elements by position. The rule type is
 * first mapped through ProjectServices.RuleString, and a rule the chosen filter lacks throws at
 * once. The per-item comparisons run lazily.
 */
using System;
using System.Linq;
using Revit.Elements;
using Orchid.Internals;
using System.Collections;
using Orchid.Notifications;
using System.Collections.Generic;


namespace Orchid.RevitProject.Elements
{
  public class Filter
  {

    private Filter()
    {
    }

    internal static IEnumerable<bool> StringFilter(IEnumerable<string> strings, string ruleType, string value)
    {
      var rule = ProjectServices.RuleString(ruleType);

      // Ordinal, case-insensitive comparison, so "Wall" BeginsWith "wa" is true.
      var culture = StringComparison.OrdinalIgnoreCase;

      switch (rule)
      {
        case "BeginsWith":
          return strings.Select(x => x.StartsWith(value, culture));

        case "Contains":
          // IndexOf with a comparison type gives a case-insensitive contains test; a result of -1
          // means no match.
          return strings.Select(x => x.IndexOf(value, culture) >= 0);

        case "EndsWith":
          return strings.Select(x => x.EndsWith(value, culture));

        case "Equals":
          return strings.Select(x => x.Equals(value, culture));

        case "NotBeginsWith":
          return strings.Select(x => !x.StartsWith(value, culture));

        case "NotContains":
          return strings.Select(x => x.IndexOf(value, culture) < 0);

        case "NotEndsWith":
          return strings.Select(x => !x.EndsWith(value, culture));

        case "NotEquals":
          return strings.Select(x => !x.Equals(value, culture));

        default:
          throw new Exception(DynamoBase.InvalidFilterType);
      }

    }

    internal static IEnumerable<bool> NumericFilter(IEnumerable<object> obj, string ruleType, object value)
    {
      var rule = ProjectServices.RuleString(ruleType);

      // Holding the value as dynamic makes each operator bind at run time to the actual types. For
      // example, a parameter value of 3 compared with 2.5 under Greater yields true.
      dynamic dynValue = System.Convert.ChangeType(value, value.GetType());

      switch (rule)
      {
        case "Equals":
          // Each item is cast to dynamic so that ==, >, and the other operators resolve per item.
          // Cast<bool> then types the results, and any binding failure surfaces only when the
          // result is enumerated.
          return obj.Cast<dynamic>().Select(x => x == dynValue).Cast<bool>();

        case "Greater":
          return obj.Cast<dynamic>().Select(x => x > dynValue).Cast<bool>();

        case "Less":
          return obj.Cast<dynamic>().Select(x => x < dynValue).Cast<bool>();

        case "GreaterOrEqual":
          return obj.Cast<dynamic>().Select(x => x >= dynValue).Cast<bool>();

        case "LessOrEqual":
          return obj.Cast<dynamic>().Select(x => x <= dynValue).Cast<bool>();

        case "NotEquals":
          return obj.Cast<dynamic>().Select(x => x != dynValue).Cast<bool>();

        default:
          throw new Exception(DynamoBase.InvalidFilterType);
      }

    }

    internal static IEnumerable<bool> ObjectFilter(IEnumerable<object> obj, string ruleType, object value)
    {
      var rule = ProjectServices.RuleString(ruleType);

      dynamic dynValue = System.Convert.ChangeType(value, value.GetType());

      switch (rule)
      {
        case "Equals":
          // Matching is by Id. A null entry never satisfies Equals and always satisfies NotEquals.
          return obj.Select(x => x != null && ((dynamic)x).Id == dynValue.Id).Cast<bool>();

        case "NotEquals":
            return obj.Select(x => x == null || ((dynamic)x).Id != dynValue.Id).Cast<bool>();
        default:
          throw new Exception(DynamoBase.InvalidFilterType);
      }
    }

    public static IEnumerable ByName(IEnumerable<Revit.Elements.Element> element, string ruleType, string value)
    {
      var elementName = element.Select(x => x.Name);

      var booleans = StringFilter(elementName, ruleType, value);

      // Zip pairs element i with boolean i, and keeps the true ones in their original order. The
      // result is not materialized, so it is re-evaluated on each enumeration.
      var result = element.Zip(booleans, (elem, boolean) => new { elem, boolean }).Where(x => x.boolean).Select(x => x.elem);

      return result;
    }

    public static List<Revit.Elements.Element> ByCategory(List<Revit.Elements.Element> element, string ruleType, object value)
    {
      string nameValue = null;

      // The value may be given either as a category name string or as a Category, whose Name is
      // then used.
      if (value is string stringValue)
      {
        nameValue = stringValue;
      }
      else
      {
        nameValue = (value as Revit.Elements.Category).Name; 
      }

      var categoryName = element.Select(x => x.GetCategory.Name);

      var booleans = StringFilter(categoryName, ruleType, nameValue);

      // ToList forces evaluation here, unlike ByName.
      var result = element.Zip(booleans, (elem, boolean) => new { elem, boolean }).Where(x => x.boolean).Select(x => x.elem).ToList();

      return result;
    }

    public static List<Revit.Elements.Element> ByParameter(List<Revit.Elements.Element> element, string ruleType, string parameterName, object value)
    {
      IEnumerable<bool> booleans = null;

      // Values are boxed to object so that the same sequence can feed any of the three filters.
      var parameterValues = element.Select(x => (object)x.GetParameterValueByName(parameterName));



      // An exact string type selects the string rules. Null parameter values become empty strings,
      // so NotEquals "A" keeps elements with no value. Numbers go to the numeric rules, and
      // anything else is compared by Id.
      if (value.GetType() == typeof(string))
      {
        var parameterValuesString = parameterValues.Select(x => (string)x ?? string.Empty);

        booleans = StringFilter(parameterValuesString, ruleType, (string)value);
      }
      else if (value.IsNumber())
      {
        booleans = NumericFilter(parameterValues, ruleType, value);
      }
      else
      {
        booleans = ObjectFilter(parameterValues, ruleType, value);
      }


      var result = element.Zip(booleans, (elem, boolean) => new { elem, boolean }).Where(x => x.boolean).Select(x => x.elem).ToList();

      return result;
    }
  }
}
