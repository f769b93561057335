// Stand-in for Dynamo's point equality: two points are equal when their coordinates are (as List.IndexOf and == find them in Dynamo).
namespace Autodesk.DesignScript.Geometry
{
    public partial class Point
    {
        public override bool Equals(object obj) => obj is Point other && other.X == X && other.Y == Y && other.Z == Z;

        public override int GetHashCode() => System.HashCode.Combine(X, Y, Z);
    }
}
