// Stand-in for Revit's vector sums, rotations and transform products, computed for real.
using System;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public static XYZ Zero => new XYZ(0, 0, 0);

        public XYZ Add(XYZ source) => this + source;
    }

    public partial class Transform
    {
        /// <summary>A turn by angle (radians, right-handed) about the axis through the origin.</summary>
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        /// <summary>A turn by angle (radians, right-handed) about the axis through the point.</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var k = axis.Normalize();
            // Rodrigues: v cos + (k x v) sin + k (k . v)(1 - cos).
            XYZ Turn(XYZ v) => v.Multiply(Math.Cos(angle)) + k.CrossProduct(v).Multiply(Math.Sin(angle)) + k.Multiply(k.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Transform(origin - Turn(origin), Turn(new XYZ(1, 0, 0)), Turn(new XYZ(0, 1, 0)), Turn(new XYZ(0, 0, 1)));
        }

        /// <summary>This after right: (this * right).OfPoint(p) = this.OfPoint(right.OfPoint(p)).</summary>
        public Transform Multiply(Transform right)
        {
            XYZ OfVector(XYZ v) => BasisX.Multiply(v.X) + BasisY.Multiply(v.Y) + BasisZ.Multiply(v.Z);
            return new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
        }
    }
}
