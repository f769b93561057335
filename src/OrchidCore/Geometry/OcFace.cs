/*
 * Wraps a Revit face as OcFace and offers conversion, reference and edge queries on it. It also
 * provides filters that keep faces by the direction of their normal. The filters share
 * GetFaceVector, which samples the normal at one parameter point, and compare its components to a
 * target with Number.IsAlmostZero. Each face is therefore judged by that single normal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using ProtoCore;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;
using Plane = Autodesk.DesignScript.Geometry.Plane;
using Orchid.Common;
using Orchid.RevitProject.Datums;
using Orchid.RevitProject.Views;
using ProtoGeometry = Autodesk.DesignScript.Geometry;
using RevitCommon=Orchid.RevitProject.Common;


namespace Orchid.Geometry
{
    public class OcFace
    {
        /// <summary>
        /// Holds the wrapped Revit face; it is set only by the internal constructor.
        /// </summary>
        internal Autodesk.Revit.DB.Face WrappedType { get; private set; }
        internal OcFace(Autodesk.Revit.DB.Face wrappedType) => WrappedType = wrappedType;
        public override string ToString() => "OcFace";

        public static Autodesk.DesignScript.Geometry.Surface ToDynamoType(OcFace ocFace)
        {
            var face = ocFace.WrappedType;
            // Conversion can yield several surfaces; only the first is returned, or null when
            // there are none.
            return
                Revit.GeometryConversion.RevitToProtoFace.ToProtoType(face, true).FirstOrDefault();
        }

        public static Reference Reference(OcFace ocFace)
        {
            var face = ocFace.WrappedType;
            return new Reference(face.Reference);
        }

        [MultiReturn(new[] {"d0","d1"})]
        public static Dictionary<string,object> Curve(OcFace ocFace)
        {
            var face = ocFace.WrappedType;

            // Flattens the edges of every loop into one sequence. d0 and d1 are built by
            // enumerating that same sequence, so the curve and the reference at index i belong to
            // the same edge.
            var edArray = face
                .EdgeLoops
                .Cast<Autodesk.Revit.DB.EdgeArray>();
            var eds = edArray
                .SelectMany(x => x.Cast<Autodesk.Revit.DB.Edge>());

            var curves = eds.Select(x =>
                Revit.GeometryConversion.RevitToProtoCurve.ToProtoType(x.AsCurve(), true))
                .ToList();
            var references = eds.Select(x => new Reference(x.Reference))
                .ToList();

            return new Dictionary<string, object>()
            {
                {"d0", curves},
                {"d1", references}
            };
        }

        private static Autodesk.Revit.DB.XYZ GetFaceVector(OcFace sf)
        {
            var f = sf.WrappedType;
            // Takes the normal only at parameter (0.5, 0.5), so for a curved face the result
            // depends on that one point.
            var xyz = f.ComputeNormal(new Autodesk.Revit.DB.UV(0.5, 0.5));
            return xyz;
        }

        [NodeCategory("Query")]
        public static List<OcFace> Horizontal(
            List<OcFace> ocFace
        )
        {
            var z = new List<OcFace>();

            foreach (var sf in ocFace)
            {
                var dir = GetFaceVector(sf);

                // Keeps faces whose normal points straight up or down. For example, a normal of
                // (0, 0, -1) gives |Z| - 1 = 0 and passes.
                var dif = (System.Math.Abs(dir.Z) - 1);

                if (Number.IsAlmostZero(dif))
                    z.Add(sf);
            }

            return z;
        }

        [NodeCategory("Query")]
        public static List<OcFace> Vertical(
            List<OcFace> ocFace
        )
        {
            var z = new List<OcFace>();

            foreach (var sf in ocFace)
            {
                var dir = GetFaceVector(sf);

                // Keeps faces whose normal has no Z component, for example (1, 0, 0).
                var dif = System.Math.Abs(dir.Z);

                if (Number.IsAlmostZero(dif))
                    z.Add(sf);
            }

            return z;
        }
        [NodeCategory("Query")]
        public static List<OcFace> Upward(
            List<OcFace> ocFace
        )
        {
            var z = new List<OcFace>();

            foreach (var sf in ocFace)
            {
                var dir = GetFaceVector(sf);

                // Only a normal of (0, 0, 1) passes; (0, 0, -1) gives -2 and is dropped.
                var dif = dir.Z - 1;

                if (Number.IsAlmostZero(dif))
                    z.Add(sf);
            }

            return z;
        }
        [NodeCategory("Query")]
        public static List<OcFace> Downward(
            List<OcFace> ocFace
        )
        {
            var z = new List<OcFace>();

            foreach (var sf in ocFace)
            {
                var dir =  GetFaceVector(sf);

                // Mirrors Upward: Z + 1 is zero only for a normal near (0, 0, -1).
                var dif = dir.Z + 1;

                if (Number.IsAlmostZero(dif))
                    z.Add(sf);
            }

            return z;
        }

        [NodeCategory("Query")]
        public static List<OcFace> AtDirection(
            List<OcFace> ocFace,
            ProtoGeometry.Vector direction
        )
        {
            var z = new List<OcFace>();

            foreach (var sf in ocFace)
            {
                var vec = GetFaceVector(sf);

                // Compares components directly without normalizing direction. So (0, 0, 2) does
                // not match a normal of (0, 0, 1), because the Z difference is 1.
                var xd = Number.IsAlmostZero(direction.X - vec.X);
                var yd = Number.IsAlmostZero(direction.Y - vec.Y);
                var zd = Number.IsAlmostZero(direction.Z - vec.Z);

                if (xd && yd && zd) z.Add(sf);
            }

            return z;
        }

    }

}
