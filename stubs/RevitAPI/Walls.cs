// Stand-in for Revit's walls, wall types and curtain grids: stacked-wall membership, flipping, the wall's type and kind,
// the panels of a curtain grid; the vector members that find a wall's exterior side.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum WallKind
    {
        Unknown = -1,
        Basic = 0,
        Curtain = 1,
        Stacked = 2
    }

    public enum WallFunction
    {
        Interior = 0,
        Exterior = 1,
        Foundation = 2,
        Retaining = 3,
        Soffit = 4,
        CoreShaft = 5
    }

    public partial class Wall
    {
        /// <summary>The stacked wall this wall is a member of; invalid for a wall on its own.</summary>
        public ElementId StackedWallOwnerId { get; set; } = ElementId.InvalidElementId;

        public bool IsStackedWallMember => StackedWallOwnerId != ElementId.InvalidElementId;

        public bool Flipped { get; set; }

        public WallType WallType
        {
            get => Document?.GetElement(TypeId) as WallType;
            set => TypeId = value?.Id;
        }

        /// <summary>The curtain grid of a curtain wall; null for other walls.</summary>
        public CurtainGrid CurtainGrid { get; set; }
    }

    /// <summary>The grid of a curtain wall: the panels (family instances or walls) it holds.</summary>
    public partial class CurtainGrid
    {
        public List<ElementId> PanelIds { get; set; } = new List<ElementId>();

        public ICollection<ElementId> GetPanelIds() => PanelIds.ToList();
    }

    /// <summary>A system curtain panel.</summary>
    public partial class Panel : FamilyInstance
    {
    }

    public partial class WallType : HostObjAttributes
    {
        public WallFunction Function { get; set; }

        public WallKind Kind { get; set; }

        private double width;

        /// <summary>Thickness in feet: the sum of the layers of the compound structure, else the stated width.</summary>
        public double Width
        {
            get => CompoundStructure?.Layers.Count > 0 ? CompoundStructure.GetWidth() : width;
            set => width = value;
        }
    }

    public partial class XYZ
    {
        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Negate() => new XYZ(-X, -Y, -Z);
    }

    public abstract partial class Curve
    {
        /// <summary>The point at the parameter (0 to 1 when normalized, else a length from the start) and the first derivative there, along the chord: exact for lines.</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            var start = GetEndPoint(0);
            var chord = GetEndPoint(1) - start;
            var length = System.Math.Sqrt(chord.DotProduct(chord));
            var t = normalized ? parameter : (length == 0 ? 0 : parameter / length);
            var derivative = normalized ? chord : chord.Normalize();
            return new Transform(start + chord.Multiply(t), derivative, XYZ.BasisZ.CrossProduct(derivative), XYZ.BasisZ);
        }
    }
}
