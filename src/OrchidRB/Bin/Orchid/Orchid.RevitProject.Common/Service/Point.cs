using Dynamo.Graph.Nodes;

namespace Orchid.Common.Geometry;

public class Point
{
    private Point() {}


    /// <summary>
    /// Function for reversing the position of a point.
    /// </summary>
    /// <param name="point">The point to reverse.</param>
    /// <returns name="reversePoint">The reversed point.</returns>
    /// <search>reverse,point,orchid,opensource</search>
    [NodeCategory("Actions")]
    [AlsoKnownAs("Orchid.Common.Point.Reverse")]
    public static Autodesk.DesignScript.Geometry.Point Reverse(Autodesk.DesignScript.Geometry.Point point)
        => Autodesk.DesignScript.Geometry.Point.ByCoordinates(-point.X, -point.Y, -point.Z);
}
