using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;



namespace Orchid.Geometry
{
    /// <summary>
    /// Orchid geometry nodes for point operations
    /// </summary>
    public class Point
    {

        private Point() { }


        /// <summary>
        /// Reverses the coordenates of the given point.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Autodesk.DesignScript.Geometry.Point 
            Reverse(Autodesk.DesignScript.Geometry.Point point)
        {
            return Autodesk.DesignScript.Geometry.Point.ByCoordinates(-point.X, -point.Y, -point.Z);
        }

        /// <summary>
        /// Returns a list with each the next closest point for all points given.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        public static List<Autodesk.DesignScript.Geometry.Point> 
            Closest(
                List<Autodesk.DesignScript.Geometry.Point> point,
                [DefaultArgument("true")] bool sort)
        {
            var basePoint = point.FirstOrDefault();
            if (sort)
            {
                double lowest = point.Min(x => x.X + x.Y + x.Z);
                basePoint = point.Where(x => x.X + x.Y + x.Z == lowest).FirstOrDefault();
            }

            var points = new List<Autodesk.DesignScript.Geometry.Point>();

            while (point.Count > 0)
            {
                var r = point.Select(p => new 
                    { point = p, dist = p.DistanceTo(basePoint) });
                var closest = r.Aggregate((a, b) => a.dist < b.dist ? a : b);
                basePoint = closest.point;
                points.Add(basePoint);
                point.Remove(basePoint);
            }

            return points;
        }

    }
}
