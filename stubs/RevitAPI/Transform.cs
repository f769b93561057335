// Stand-in for Revit's Transform (an origin and three basis vectors, mapping points for real) and XYZ division.
namespace Autodesk.Revit.DB
{
    public partial class Transform
    {
        public static Transform Identity => new Transform();

        public XYZ Origin { get; set; } = new XYZ(0, 0, 0);

        public XYZ BasisX { get; set; } = new XYZ(1, 0, 0);

        public XYZ BasisY { get; set; } = new XYZ(0, 1, 0);

        public XYZ BasisZ { get; set; } = new XYZ(0, 0, 1);

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        public XYZ OfPoint(XYZ point) => Origin + BasisX.Multiply(point.X) + BasisY.Multiply(point.Y) + BasisZ.Multiply(point.Z);
    }

    public partial class XYZ
    {
        public static XYZ operator /(XYZ point, double value) => new XYZ(point.X / value, point.Y / value, point.Z / value);
    }
}
