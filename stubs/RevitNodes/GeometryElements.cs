// Stand-in for RevitNodes' wrappers of detail and model curves, floors and floor types (the curve wrappers make their Revit curve element from a Revit curve, as RevitNodes' own constructors do), and its conversion of a surface to a Revit mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using RevitServices.Persistence;
using RevitServices.Transactions;
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public abstract partial class CurveElement : Element
    {
        internal DB.CurveElement InternalCurveElement { get; set; }

        public override DB.Element InternalElement => InternalCurveElement;

        /// <summary>The element's curve, tagged with its Revit reference.</summary>
        public Autodesk.DesignScript.Geometry.Curve Curve => Revit.GeometryConversion.RevitToProtoCurve.ToProtoType(InternalCurveElement.GeometryCurve, true);
    }

    public partial class DetailCurve : CurveElement
    {
        private DetailCurve(DB.View view, DB.Curve curve)
        {
            var document = DocumentManager.Instance.CurrentDBDocument;
            TransactionManager.Instance.EnsureInTransaction(document);
            InternalCurveElement = document.Create.NewDetailCurve(view, curve);
            TransactionManager.Instance.TransactionTaskDone();
        }

        private DetailCurve(DB.DetailCurve curve) { InternalCurveElement = curve; }
    }

    public partial class ModelCurve : CurveElement
    {
        /// <summary>A model curve on a new sketch plane holding the curve: horizontal for a level curve, else vertical through it.</summary>
        private ModelCurve(DB.Curve curve, bool makeReferenceCurve)
        {
            var document = DocumentManager.Instance.CurrentDBDocument;
            var (start, end) = (curve.GetEndPoint(0), curve.GetEndPoint(1));
            var direction = end - start;
            var normal = Math.Abs(direction.Z) < 1e-9 ? new DB.XYZ(0, 0, 1) : new DB.XYZ(-direction.Y, direction.X, 0);
            if (normal.X == 0 && normal.Y == 0 && normal.Z == 0) normal = new DB.XYZ(1, 0, 0);
            TransactionManager.Instance.EnsureInTransaction(document);
            var sketchPlane = DB.SketchPlane.Create(document, new DB.Plane(start, normal));
            InternalCurveElement = document.Create.NewModelCurve(curve, sketchPlane);
            TransactionManager.Instance.TransactionTaskDone();
        }

        private ModelCurve(DB.ModelCurve curve) { InternalCurveElement = curve; }
    }

    public partial class Floor : Element
    {
        private Floor(DB.Floor floor) { InternalFloor = floor; }

        internal DB.Floor InternalFloor { get; }

        public override DB.Element InternalElement => InternalFloor;
    }

    public partial class FloorType : Element
    {
        internal FloorType(DB.FloorType floorType) { InternalFloorType = floorType; }

        internal DB.FloorType InternalFloorType { get; }

        public override DB.Element InternalElement => InternalFloorType;
    }

    public static partial class ElementWrapper
    {
        /// <summary>The wrappers of this file, by their non-public constructors of one argument.</summary>
        internal static Element WrapGeometryElement(DB.Element element) =>
            element switch
            {
                DB.DetailCurve x => Wrap<DetailCurve>(x),
                DB.ModelCurve x => Wrap<ModelCurve>(x),
                DB.Floor x => Wrap<Floor>(x),
                DB.FloorType x => new FloorType(x),
                _ => null
            };

        private static T Wrap<T>(DB.Element element) =>
            (T)Activator.CreateInstance(typeof(T), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { element }, null);
    }
}

namespace Revit.GeometryConversion
{
    using Autodesk.Revit.DB;
    using Surface = Autodesk.DesignScript.Geometry.Surface;

    public static partial class ProtoToRevitMesh
    {
        /// <summary>A surface as one Revit mesh of its polygon, in feet.</summary>
        public static IList<GeometryObject> ToRevitType(Surface surface, TessellatedShapeBuilderTarget target, TessellatedShapeBuilderFallback fallback, ElementId materialId, bool performHostUnitConversion)
        {
            var scale = performHostUnitConversion ? GeometryPrimitiveConverter.HostToDynamo : 1;
            return new List<GeometryObject> { new Mesh(surface.Corners.Select(p => new XYZ(p[0] / scale, p[1] / scale, p[2] / scale))) };
        }
    }
}
