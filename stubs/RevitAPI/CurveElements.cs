// Stand-in for Revit's model and detail curves, their line styles, sketch planes by plane, and generic forms (massing elements held by their box).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum CurveElementType
    {
        Invalid = 0,
        ModelCurve = 1,
        DetailCurve = 2,
        SymbolicCurve = 3,
        ReferenceLine = 4,
        CurveByPoints = 5,
        RoomSeparation = 6,
        SpaceSeparation = 7,
        AreaBoundary = 8
    }

    public abstract partial class Curve
    {
        /// <summary>The reference of a curve taken from an element (a curve element's geometry curve); none for a curve made freely.</summary>
        public Reference Reference { get; internal set; }
    }

    public partial class CurveElement
    {
        public CurveElementType CurveElementType { get; set; }

        /// <summary>The element's line, referenced as the element's linear reference.</summary>
        public Curve GeometryCurve => (Location as LocationCurve)?.Curve is Line line
            ? new Line(line.Start, line.End, line.IsBound) { Reference = new Reference(Id, ElementReferenceType.REFERENCE_TYPE_LINEAR) }
            : (Location as LocationCurve)?.Curve;

        public SketchPlane SketchPlane { get; set; }
    }

    public partial class ModelCurve : CurveElement
    {
    }

    public partial class ModelLine : ModelCurve
    {
    }

    public partial class DetailCurve : CurveElement
    {
    }

    public partial class DetailLine : DetailCurve
    {
    }

    public partial class SketchPlane
    {
        /// <summary>A sketch plane in the plane, without a name.</summary>
        public static SketchPlane Create(Document document, Plane plane)
        {
            var sketchPlane = new SketchPlane { plane = plane, Name = string.Empty };
            document.Add(sketchPlane);
            return sketchPlane;
        }
    }

    /// <summary>A massing form: its geometry is the box the model file states.</summary>
    public partial class GenericForm : Element
    {
    }

    public partial class Category
    {
        /// <summary>The graphics style of a subcategory (a line style): the style element of the same id, of the kind asked for; null for the others.</summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType)
        {
            var document = Document.Open.FirstOrDefault(d => GetCategory(d, Id) == this);
            return document?.GetElement(Id) is GraphicsStyle style && style.GraphicsStyleType == graphicsStyleType ? style : null;
        }
    }

    public partial class Document
    {
        private static readonly List<WeakReference<Document>> Made = new List<WeakReference<Document>>();

        internal Document()
        {
            lock (Made) Made.Add(new WeakReference<Document>(this));
        }

        /// <summary>The documents of the session still alive.</summary>
        internal static IEnumerable<Document> Open
        {
            get
            {
                lock (Made) return Made.Select(x => x.TryGetTarget(out var d) ? d : null).Where(x => x != null).ToList();
            }
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (view == null || view.ViewType == ViewType.ThreeD || view.ViewType == ViewType.Schedule) throw new Autodesk.Revit.Exceptions.ArgumentException("The view does not take detail curves.");
            DetailCurve curve = geometryCurve is Line ? new DetailLine() : new DetailCurve();
            return Add(curve, geometryCurve, CurveElementType.DetailCurve, view.Id, null);
        }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            ModelCurve curve = geometryCurve is Line ? new ModelLine() : new ModelCurve();
            return Add(curve, geometryCurve, CurveElementType.ModelCurve, ElementId.InvalidElementId, sketchPlane);
        }

        /// <summary>A line element in the default line style: the "Lines" style when the document has it.</summary>
        private T Add<T>(T element, Curve geometryCurve, CurveElementType type, ElementId ownerViewId, SketchPlane sketchPlane) where T : CurveElement
        {
            element.Name = type == CurveElementType.DetailCurve ? "Detail Lines" : "Model Lines";
            element.Category = new Category(BuiltInCategory.OST_Lines);
            element.CurveElementType = type;
            element.OwnerViewId = ownerViewId;
            element.SketchPlane = sketchPlane;
            element.Location = new LocationCurve(geometryCurve);
            element.LineStyle = document.Elements.Values.OfType<GraphicsStyle>()
                .FirstOrDefault(x => x.Name == "Lines" && x.Category?.Id.Value == (long)BuiltInCategory.OST_Lines);
            document.Add(element);
            return element;
        }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>A triangulated surface, kept as its polygon's vertices.</summary>
    public partial class Mesh : GeometryObject
    {
        private readonly List<XYZ> vertices;

        internal Mesh(IEnumerable<XYZ> vertices) { this.vertices = vertices.ToList(); }

        public IList<XYZ> Vertices => vertices.ToList();

        internal override GeometryObject Transformed(Transform transform) => new Mesh(vertices.Select(transform.OfPoint));
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>Revit's indexed BoundingBox[view]: the box of the stated bounding box, else of the location, the same in every view; null when the model states neither.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var outline = ModelOutline();
            return outline == null ? null : new BoundingBoxXYZ { Min = outline.MinimumPoint, Max = outline.MaximumPoint };
        }
    }
}
