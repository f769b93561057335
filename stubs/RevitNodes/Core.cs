// Stand-in for RevitNodes' revision cloud wrapper and the rule kinds of its filter rules.
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public partial class RevisionCloud : Element
    {
        internal RevisionCloud(DB.RevisionCloud cloud) { InternalRevisionCloud = cloud; }

        internal DB.RevisionCloud InternalRevisionCloud { get; }

        public override DB.Element InternalElement => InternalRevisionCloud;
    }
}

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
    }
}
