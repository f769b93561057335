/*
 * Dynamo nodes that filter lists of surfaces by the direction of their normal, plus one node that
 * recovers the Revit face reference stored on a surface. Each filter samples the normal once at
 * parameter (0.5, 0.5) and compares it to an axis or a given vector using
 * Orchid.Common.Number.IsAlmostZero. The filters keep the input order and return a new list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;

using Transaction = Autodesk.Revit.DB.Transaction;

using Autodesk.DesignScript.Runtime;

using Orchid.Internals;
using Orchid.RevitProject.Common;
using Revit.Elements;

using Point = Autodesk.DesignScript.Geometry.Point;
using Vector = Autodesk.DesignScript.Geometry.Vector;
using ProtoSurface = Autodesk.DesignScript.Geometry.Surface;



namespace Orchid.Geometry
{
    public class Surface
    {
        /// <summary>
        /// The private constructor prevents instances, so the class only supplies static nodes.
        /// </summary>
        private Surface() { }



        #region Methods
        public static Orchid.RevitProject.Datums.Reference Reference(ProtoSurface surface)
        {
            // The reference is read from the surface's RevitFaceReference tag. If that tag holds
            // anything other than a Revit Reference, the as cast yields null, and null is what
            // gets wrapped.
            var pointer = surface.Tags.LookupTag("RevitFaceReference") as Autodesk.Revit.DB.Reference;

            var mesh = Revit.GeometryConversion.ProtoToRevitMesh.ToRevitType(surface,
                TessellatedShapeBuilderTarget.Mesh, TessellatedShapeBuilderFallback.Abort,
                null, true);

            var face = mesh as Autodesk.Revit.DB.Face;
            return new Orchid.RevitProject.Datums.Reference(pointer);
        }


        [NodeCategory("Query")]
        public static List<ProtoSurface> Horizontal(List<ProtoSurface> surface)
        {
            var output = new List<ProtoSurface>();
            foreach (var element in surface)
            {
                // The normal is sampled once, at the centre of the parameter range, so a curved
                // surface is judged by its normal at that point alone.
                var norm = element.NormalAtParameter(0.5, 0.5);
                // |Z| - 1 is almost zero when the normal points straight up or down. For example,
                // a normal of (0, 0, -1) gives 1 - 1 = 0, so the surface is kept.
                var temp = System.Math.Abs(norm.Z) - 1;
                if (Orchid.Common.Number.IsAlmostZero(temp))
                {
                    output.Add(element);
                }
            }

            return output;
        }


        [NodeCategory("Query")]
        public static List<ProtoSurface> Vertical(List<ProtoSurface> surface)
        {
            var output = new List<ProtoSurface>();
            foreach (var element in surface)
            {
                var norm = element.NormalAtParameter(0.5, 0.5);
                // A Z component near zero means the normal lies in the XY plane, as with (1, 0, 0)
                // or (0.6, 0.8, 0).
                var temp = System.Math.Abs(norm.Z);
                if (Orchid.Common.Number.IsAlmostZero(temp))
                {
                    output.Add(element);
                }
            }

            return output;
        }


        [NodeCategory("Query")]
        public static List<ProtoSurface> Upward(List<ProtoSurface> surface)
        {
            var output = new List<ProtoSurface>();
            foreach (var element in surface)
            {
                var norm = element.NormalAtParameter(0.5, 0.5);
                // Only normals with Z near +1 pass. A normal of (0, 0, -1) gives -2 here and is
                // rejected.
                var temp = norm.Z - 1;
                if (Orchid.Common.Number.IsAlmostZero(temp))
                {
                    output.Add(element);
                }
            }

            return output;
        }


        [NodeCategory("Query")]
        public static List<ProtoSurface> Downward(List<ProtoSurface> surface)
        {
            var output = new List<ProtoSurface>();
            foreach (var element in surface)
            {
                var norm = element.NormalAtParameter(0.5, 0.5);
                // Z + 1 is almost zero only when Z is near -1, that is, when the normal points
                // down.
                var temp = norm.Z + 1;
                if (Orchid.Common.Number.IsAlmostZero(temp))
                {
                    output.Add(element);
                }
            }

            return output;
        }


        [NodeCategory("Query")]
        public static List<ProtoSurface> AtDirection(List<ProtoSurface> surface, Vector direction)
        {
            var output = new List<ProtoSurface>();
            foreach (var element in surface)
            {
                var norm = element.NormalAtParameter(0.5, 0.5);
                // Components are compared one at a time and direction is not normalized. So a
                // direction of (0, 0, 2) does not match a normal of (0, 0, 1), because their Z
                // components differ by 1.
                bool x = Orchid.Common.Number.IsAlmostZero(direction.X - norm.X);
                bool y = Orchid.Common.Number.IsAlmostZero(direction.Y - norm.Y);
                bool z = Orchid.Common.Number.IsAlmostZero(direction.Z - norm.Z);

                // A surface is kept only when all three components match within tolerance.
                if (x && y && z)
                {
                    output.Add(element);
                }
            }

            return output;
        }
        #endregion
    }
}
