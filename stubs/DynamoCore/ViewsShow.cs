// Stand-in for Dynamo's geometry as its Watch node shows it: a line by its end points.
namespace Autodesk.DesignScript.Geometry
{
    public partial class Line
    {
        public override string ToString() => $"Line(StartPoint = {StartPoint}, EndPoint = {EndPoint})";
    }
}
