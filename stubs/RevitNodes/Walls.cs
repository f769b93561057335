// Stand-in for RevitNodes' wall wrapper and the Revit.UI namespace Orchid's wall files import (the alias Revit.UI.Util, never called).
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public partial class Wall : Element
    {
        internal Wall(DB.Wall wall) { InternalWall = wall; }

        internal DB.Wall InternalWall { get; }

        public override DB.Element InternalElement => InternalWall;
    }
}

namespace Revit.UI
{
    /// <summary>Held so that the alias RevitUIUtil = Revit.UI.Util names a class; Orchid calls none of its members.</summary>
    public static partial class Util
    {
    }
}
