// Stand-in for RevitNodes' filter rules and graphic overrides as a Watch shows them: a rule as its test, overrides by the values set.
namespace Revit.Filter
{
    public partial class FilterRule
    {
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
