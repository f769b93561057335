// Stand-in for Revit's filter rules: tests of one parameter of an element (by the parameter's id: a project
// parameter element's or a built-in parameter's) against a value, made by ParameterFilterRuleFactory.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A test of a parameter's value; Evaluator names the test (Equals, Contains, Greater, ...).</summary>
    public abstract partial class FilterValueRule : FilterRule
    {
        protected FilterValueRule(ElementId parameterId, string evaluator)
        {
            ParameterId = parameterId;
            Evaluator = evaluator;
        }

        internal ElementId ParameterId { get; }

        internal string Evaluator { get; }

        /// <summary>The element's parameter the rule tests: the project parameter of that id by name, else the built-in one.</summary>
        internal Parameter Find(Element element)
        {
            if (element.Document?.GetElement(ParameterId) is ParameterElement parameterElement) return element.LookupParameter(parameterElement.Name);
            var builtIn = (BuiltInParameter)ParameterId.Value;
            return Enum.IsDefined(typeof(BuiltInParameter), builtIn) && builtIn != BuiltInParameter.INVALID ? element.get_Parameter(builtIn) : null;
        }

        public override bool ElementPasses(Element element)
        {
            var parameter = Find(element);
            return parameter != null && parameter.HasValue && Test(parameter);
        }

        internal abstract bool Test(Parameter parameter);

        internal abstract object RuleValue { get; }

        /// <summary>An order of two values turned into the rule's verdict.</summary>
        protected bool Verdict(int order, bool contains = false, bool begins = false, bool ends = false)
        {
            switch (Evaluator)
            {
                case "Equals": return order == 0;
                case "Greater": return order > 0;
                case "GreaterOrEqual": return order >= 0;
                case "Less": return order < 0;
                case "LessOrEqual": return order <= 0;
                case "Contains": return contains;
                case "BeginsWith": return begins;
                case "EndsWith": return ends;
                default: throw new Autodesk.Revit.Exceptions.InvalidOperationException($"No rule tests \"{Evaluator}\".");
            }
        }

        /// <summary>
        /// This stub gives readable rule text, whereas Revit's filter rules do not override
        /// ToString, so there they give only the type name.
        /// </summary>
        public override string ToString()
        {
            var builtIn = (BuiltInParameter)ParameterId.Value;
            var name = Enum.IsDefined(typeof(BuiltInParameter), builtIn) ? builtIn.ToString() : $"parameter {ParameterId}";
            return $"{name} {Evaluator} {Convert.ToString(RuleValue, CultureInfo.InvariantCulture)}";
        }
    }

    public partial class FilterStringRule : FilterValueRule
    {
        internal FilterStringRule(ElementId parameterId, string evaluator, string ruleString, bool caseSensitive) : base(parameterId, evaluator)
        {
            RuleString = ruleString;
            CaseSensitive = caseSensitive;
        }

        public string RuleString { get; }

        internal bool CaseSensitive { get; }

        internal override object RuleValue => RuleString;

        internal override bool Test(Parameter parameter)
        {
            var text = parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
            var comparison = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return Verdict(string.Compare(text, RuleString, comparison), text.IndexOf(RuleString, comparison) >= 0,
                text.StartsWith(RuleString, comparison), text.EndsWith(RuleString, comparison));
        }
    }

    /// <summary>A numeric test: doubles within epsilon. Values are in internal units.</summary>
    public partial class FilterDoubleRule : FilterValueRule
    {
        internal FilterDoubleRule(ElementId parameterId, string evaluator, double ruleValue, double epsilon) : base(parameterId, evaluator)
        {
            RuleValue = ruleValue;
            Epsilon = epsilon;
        }

        internal override object RuleValue { get; }

        public double Epsilon { get; }

        internal override bool Test(Parameter parameter)
        {
            var value = parameter.StorageType == StorageType.Integer ? parameter.AsInteger() : parameter.AsDouble();
            var difference = value - (double)RuleValue;
            return Verdict(System.Math.Abs(difference) <= Epsilon ? 0 : System.Math.Sign(difference));
        }
    }

    public partial class FilterIntegerRule : FilterValueRule
    {
        internal FilterIntegerRule(ElementId parameterId, string evaluator, int ruleValue) : base(parameterId, evaluator) { RuleValue = ruleValue; }

        internal override object RuleValue { get; }

        internal override bool Test(Parameter parameter) => Verdict(parameter.AsInteger().CompareTo((int)RuleValue));
    }

    /// <summary>The opposite of another rule (NotEquals, NotContains, ...).</summary>
    public partial class FilterInverseRule : FilterRule
    {
        public FilterInverseRule(FilterRule innerRule) { InnerRule = innerRule; }

        public FilterRule InnerRule { get; }

        public override bool ElementPasses(Element element) => !InnerRule.ElementPasses(element);

        public override string ToString() => "Not " + InnerRule;
    }

    /// <summary>Makes rules: Create{Evaluator}Rule for strings (with case sensitivity), integers and doubles (with epsilon).</summary>
    public static partial class ParameterFilterRuleFactory
    {
        private static T Made<T>(T rule, ElementId parameterId) where T : FilterRule
        {
            if (parameterId == null || parameterId == ElementId.InvalidElementId) throw new Autodesk.Revit.Exceptions.ArgumentException("The parameter id is not valid.");
            return rule;
        }

        private static FilterRule Rule(ElementId parameter, string evaluator, string value, bool caseSensitive) => Made(new FilterStringRule(parameter, evaluator, value ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value)), caseSensitive), parameter);

        private static FilterRule Rule(ElementId parameter, string evaluator, int value) => Made(new FilterIntegerRule(parameter, evaluator, value), parameter);

        private static FilterRule Rule(ElementId parameter, string evaluator, double value, double epsilon) => Made(new FilterDoubleRule(parameter, evaluator, value, epsilon), parameter);

        public static FilterRule CreateEqualsRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "Equals", value, caseSensitive);
        public static FilterRule CreateEqualsRule(ElementId parameter, int value) => Rule(parameter, "Equals", value);
        public static FilterRule CreateEqualsRule(ElementId parameter, double value, double epsilon) => Rule(parameter, "Equals", value, epsilon);

        public static FilterRule CreateNotEqualsRule(ElementId parameter, string value, bool caseSensitive) => new FilterInverseRule(CreateEqualsRule(parameter, value, caseSensitive));
        public static FilterRule CreateNotEqualsRule(ElementId parameter, int value) => new FilterInverseRule(CreateEqualsRule(parameter, value));
        public static FilterRule CreateNotEqualsRule(ElementId parameter, double value, double epsilon) => new FilterInverseRule(CreateEqualsRule(parameter, value, epsilon));

        public static FilterRule CreateGreaterRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "Greater", value, caseSensitive);
        public static FilterRule CreateGreaterRule(ElementId parameter, int value) => Rule(parameter, "Greater", value);
        public static FilterRule CreateGreaterRule(ElementId parameter, double value, double epsilon) => Rule(parameter, "Greater", value, epsilon);

        public static FilterRule CreateGreaterOrEqualRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "GreaterOrEqual", value, caseSensitive);
        public static FilterRule CreateGreaterOrEqualRule(ElementId parameter, int value) => Rule(parameter, "GreaterOrEqual", value);
        public static FilterRule CreateGreaterOrEqualRule(ElementId parameter, double value, double epsilon) => Rule(parameter, "GreaterOrEqual", value, epsilon);

        public static FilterRule CreateLessRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "Less", value, caseSensitive);
        public static FilterRule CreateLessRule(ElementId parameter, int value) => Rule(parameter, "Less", value);
        public static FilterRule CreateLessRule(ElementId parameter, double value, double epsilon) => Rule(parameter, "Less", value, epsilon);

        public static FilterRule CreateLessOrEqualRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "LessOrEqual", value, caseSensitive);
        public static FilterRule CreateLessOrEqualRule(ElementId parameter, int value) => Rule(parameter, "LessOrEqual", value);
        public static FilterRule CreateLessOrEqualRule(ElementId parameter, double value, double epsilon) => Rule(parameter, "LessOrEqual", value, epsilon);

        public static FilterRule CreateContainsRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "Contains", value, caseSensitive);
        public static FilterRule CreateNotContainsRule(ElementId parameter, string value, bool caseSensitive) => new FilterInverseRule(CreateContainsRule(parameter, value, caseSensitive));
        public static FilterRule CreateBeginsWithRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "BeginsWith", value, caseSensitive);
        public static FilterRule CreateNotBeginsWithRule(ElementId parameter, string value, bool caseSensitive) => new FilterInverseRule(CreateBeginsWithRule(parameter, value, caseSensitive));
        public static FilterRule CreateEndsWithRule(ElementId parameter, string value, bool caseSensitive) => Rule(parameter, "EndsWith", value, caseSensitive);
        public static FilterRule CreateNotEndsWithRule(ElementId parameter, string value, bool caseSensitive) => new FilterInverseRule(CreateEndsWithRule(parameter, value, caseSensitive));
    }
}
