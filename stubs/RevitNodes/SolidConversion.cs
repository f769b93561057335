// Stand-in for RevitNodes' solid and face conversion: box solids and planar faces scaled between feet and Dynamo's length unit.
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;
using Solid = Autodesk.DesignScript.Geometry.Solid;
using Surface = Autodesk.DesignScript.Geometry.Surface;

namespace Revit.GeometryConversion
{
    public static partial class ProtoToRevitMesh
    {
        /// <summary>One Revit solid of the same boxes in feet: box solids convert exactly, so the target and the fallback change nothing.</summary>
        public static IList<GeometryObject> ToRevitType(Solid solid, TessellatedShapeBuilderTarget target, TessellatedShapeBuilderFallback fallback)
        {
            var scale = GeometryPrimitiveConverter.HostToDynamo;
            return new List<GeometryObject> { new DB.Solid(solid.Boxes.Select(b => b.Select(v => v / scale).ToArray()).ToList()) };
        }
    }

    public static partial class RevitToProtoSolid
    {
        public static Solid ToProtoType(this DB.Solid solid, bool performHostUnitConversion = true)
        {
            var scale = performHostUnitConversion ? GeometryPrimitiveConverter.HostToDynamo : 1;
            return new Solid(solid.Boxes.Select(b => b.Select(v => v * scale).ToArray()).ToList());
        }
    }

    public static partial class RevitToProtoFace
    {
        /// <summary>The surface is tagged with the face's reference, under the name DynamoRevit gives it.</summary>
        public static IEnumerable<Surface> ToProtoType(this DB.Face revitFace, bool performHostUnitConversion = true)
        {
            var scale = performHostUnitConversion ? GeometryPrimitiveConverter.HostToDynamo : 1;
            var surface = new Surface(revitFace.Vertices.Select(p => new[] { p.X * scale, p.Y * scale, p.Z * scale }).ToArray());
            if (revitFace.Reference != null) surface.Tags.AddTag("RevitFaceReference", revitFace.Reference);
            return new[] { surface };
        }
    }
}
