// Stand-in for Revit's Transform: the translation DuplicateUtils copies with.
namespace Autodesk.Revit.DB
{
    public partial class Transform
    {
        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1));
    }
}
