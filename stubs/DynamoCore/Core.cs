// Stand-in for Dynamo's plane display: a Watch node shows a plane by its origin and normal.
namespace Autodesk.DesignScript.Geometry
{
    public partial class Plane
    {
        public override string ToString() => $"Plane(Origin = {Origin}, Normal = {Normal})";
    }
}
