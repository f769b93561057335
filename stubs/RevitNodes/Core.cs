// Stand-in for RevitNodes' revision cloud wrapper.
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public partial class RevisionCloud : Element
    {
        /// <summary>
        /// Leaves InternalElementId unset, unlike RevitNodes.
        /// </summary>
        internal RevisionCloud(DB.RevisionCloud cloud) { InternalRevisionCloud = cloud; }

        internal DB.RevisionCloud InternalRevisionCloud { get; }

        public override DB.Element InternalElement => InternalRevisionCloud;
    }
}
