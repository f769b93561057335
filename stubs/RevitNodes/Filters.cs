// Stand-in for RevitNodes' filter rules: the kinds of rule a Dynamo user names, and the rule shown as its test.
namespace Revit.Filter
{
    public partial class FilterRule
    {
        public enum RuleType
        {
            BeginsWith,
            Contains,
            EndsWith,
            Equals,
            Greater,
            GreaterOrEqual,
            Less,
            LessOrEqual,
            NotBeginsWith,
            NotContains,
            NotEndsWith,
            NotEquals
        }

        public override string ToString() => $"FilterRule({InternalFilterRule})";
    }
}

namespace Revit.Filter
{
    public partial class OverrideGraphicSettings
    {
        public override string ToString() => $"OverrideGraphicSettings({InternalOverrideGraphicSettings})";
    }
}
