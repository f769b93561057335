// Stand-in for Revit's views in depth: view templates, duplicates and dependent views, view family types, viewports,
// crop regions and section boxes, view filters, graphic overrides and hidden elements, kept on the view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewFamily
    {
        Invalid = 0,
        ThreeDimensional = 102,
        Walkthrough = 103,
        ImageView = 104,
        Schedule = 106,
        FloorPlan = 109,
        CeilingPlan = 110,
        AreaPlan = 111,
        StructuralPlan = 112,
        Elevation = 113,
        Section = 114,
        Detail = 115,
        Drafting = 116,
        Legend = 117,
        Sheet = 119
    }

    public enum ViewDuplicateOption
    {
        Duplicate = 0,
        AsDependent = 1,
        WithDetailing = 2
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3
    }

    public enum ViewportRotation
    {
        None = 0,
        Clockwise = 1,
        Counterclockwise = 2
    }

    public partial class View
    {
        private readonly List<ElementId> filters = new List<ElementId>();

        private readonly Dictionary<ElementId, bool> filterVisibility = new Dictionary<ElementId, bool>();

        private readonly Dictionary<ElementId, OverrideGraphicSettings> categoryOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        private readonly Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        internal readonly HashSet<ElementId> HiddenIds = new HashSet<ElementId>();

        private CurveLoop cropShape;

        /// <summary>A view's name is unique among the views of its kind (templates apart).</summary>
        public override string Name
        {
            get => base.Name;
            set
            {
                if (Document != null && Document.Elements.Values.OfType<View>().Any(x => x != this && x.ViewType == ViewType && x.IsTemplate == IsTemplate && x.Name == value))
                    throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{value}\" is already in use.");
                base.Name = value;
            }
        }

        private ElementId viewTemplateId = ElementId.InvalidElementId;

        public ElementId ViewTemplateId
        {
            get => viewTemplateId;
            set
            {
                if (value != null && value != ElementId.InvalidElementId && !(Document?.GetElement(value) is View template && template.IsTemplate && template.ViewType == ViewType))
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a view template for this kind of view.");
                viewTemplateId = value ?? ElementId.InvalidElementId;
            }
        }

        /// <summary>The view this one depends on (a dependent view's primary view).</summary>
        public ElementId PrimaryViewId { get; set; } = ElementId.InvalidElementId;

        public int Scale { get; set; } = 100;

        public bool CropBoxActive { get; set; }

        public bool CropBoxVisible { get; set; }

        private BoundingBoxXYZ cropBox;

        /// <summary>The crop region's box; setting it resets the crop shape to the box.</summary>
        public BoundingBoxXYZ CropBox
        {
            get => cropBox;
            set
            {
                cropBox = value;
                cropShape = null;
            }
        }

        /// <summary>The view's origin and the direction towards the viewer: its crop box's origin and z axis (a plan looks down).</summary>
        public XYZ Origin => CropBox?.Transform.Origin ?? new XYZ(0, 0, 0);

        public XYZ ViewDirection => CropBox?.Transform.BasisZ ?? new XYZ(0, 0, 1);

        /// <summary>The parameters (built-in parameter ids) a template controls, and those it leaves to the view.</summary>
        public List<ElementId> TemplateParameterIds { get; set; } = new List<ElementId>();

        public List<ElementId> NonControlledTemplateParameterIds { get; set; } = new List<ElementId>();

        internal bool RevealHiddenMode { get; private set; }

        public ElementId GetPrimaryViewId() => PrimaryViewId ?? ElementId.InvalidElementId;

        public ICollection<ElementId> GetDependentViewIds() =>
            Document.Elements.Values.OfType<View>().Where(x => x.PrimaryViewId == Id).Select(x => x.Id).ToList();

        public ICollection<ElementId> GetTemplateParameterIds() => TemplateParameterIds.ToList();

        public ICollection<ElementId> GetNonControlledTemplateParameterIds() => NonControlledTemplateParameterIds.ToList();

        /// <summary>A copy of the view under a unique name ("name Copy n"); a dependent copy has this view as its primary view.</summary>
        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            // No check here that the view can be duplicated with the option; Revit throws when it
            // cannot.
            var copy = Copy($"{Name} Copy", false);
            if (duplicateOption == ViewDuplicateOption.AsDependent) copy.PrimaryViewId = Id;
            if (duplicateOption == ViewDuplicateOption.WithDetailing)
            {
                foreach (var owned in Document.Elements.Values.Where(x => x.OwnerViewId == Id).ToList())
                {
                    var detail = owned.Clone();
                    Document.Add(detail);
                    detail.OwnerViewId = copy.Id;
                }
            }
            return copy.Id;
        }

        public View CreateViewTemplate()
        {
            var template = Copy(Name, true);
            template.TemplateParameterIds = TemplateParameterIds.ToList();
            return template;
        }

        public void ApplyViewTemplateParameters(View viewTemplate)
        {
            if (viewTemplate == null || !viewTemplate.IsTemplate || viewTemplate.ViewType != ViewType)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a view template for this kind of view.");
            foreach (var id in viewTemplate.GetTemplateParameterIds().Except(viewTemplate.GetNonControlledTemplateParameterIds()))
            {
                var name = ((BuiltInParameter)id.IntegerValue).ToString();
                var parameter = viewTemplate.LookupParameter(name);
                if (parameter != null) SetParameter(name, parameter.StorageType, parameter.Value);
            }
            Scale = viewTemplate.Scale;
            foreach (var filter in viewTemplate.filters.Where(x => !IsFilterApplied(x)))
            {
                AddFilter(filter);
                SetFilterVisibility(filter, viewTemplate.GetFilterVisibility(filter));
            }
            foreach (var pair in viewTemplate.categoryOverrides) categoryOverrides[pair.Key] = pair.Value;
        }

        private View Copy(string name, bool isTemplate)
        {
            var copy = (View)Clone();
            copy.IsTemplate = isTemplate;
            copy.viewTemplateId = ElementId.InvalidElementId;
            copy.PrimaryViewId = ElementId.InvalidElementId;
            copy.filters.AddRange(filters);
            foreach (var pair in filterVisibility) copy.filterVisibility[pair.Key] = pair.Value;
            foreach (var pair in categoryOverrides) copy.categoryOverrides[pair.Key] = pair.Value;
            Document.Add(copy);
            var taken = Document.Elements.Values.OfType<View>().Where(x => x != copy && x.ViewType == ViewType && x.IsTemplate == isTemplate).Select(x => x.Name).ToHashSet();
            copy.Name = Enumerable.Range(1, taken.Count + 1).Select(i => $"{name} {i}").Prepend(name).First(x => !taken.Contains(x));
            return copy;
        }

        /// <summary>Schedules and sheets show no model graphics to override.</summary>
        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet && ViewType != ViewType.Report
            && ViewType != ViewType.ProjectBrowser && ViewType != ViewType.SystemBrowser && ViewType != ViewType.Internal && ViewType != ViewType.Undefined;

        private void CheckOverridesAllowed()
        {
            if (!AreGraphicsOverridesAllowed()) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The view does not allow graphic overrides.");
        }

        public ICollection<ElementId> GetFilters() => filters.ToList();

        public bool IsFilterApplied(ElementId filterElementId) => filters.Contains(filterElementId);

        public void AddFilter(ElementId filterElementId)
        {
            CheckOverridesAllowed();
            if (!(Document.GetElement(filterElementId) is ParameterFilterElement))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a filter.");
            if (!filters.Contains(filterElementId)) filters.Add(filterElementId);
        }

        public void SetFilterVisibility(ElementId filterElementId, bool visibility)
        {
            if (!IsFilterApplied(filterElementId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The filter is not applied to the view.");
            filterVisibility[filterElementId] = visibility;
        }

        internal bool GetFilterVisibility(ElementId filterElementId) => !filterVisibility.TryGetValue(filterElementId, out var visible) || visible;

        public OverrideGraphicSettings GetCategoryOverrides(ElementId categoryId) =>
            categoryOverrides.TryGetValue(categoryId, out var settings) ? settings : new OverrideGraphicSettings();

        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrideGraphicSettings)
        {
            CheckOverridesAllowed();
            categoryOverrides[categoryId] = overrideGraphicSettings;
        }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            elementOverrides.TryGetValue(elementId, out var settings) ? settings : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            CheckOverridesAllowed();
            elementOverrides[elementId] = overrideGraphicSettings;
        }

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            // Any id is hidden here, even one of no element or of one that cannot be hidden; Revit
            // throws for elements that cannot be hidden in the view.
            foreach (var id in elementIdSet) HiddenIds.Add(id);
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            foreach (var id in elementIdSet) HiddenIds.Remove(id);
        }

        /// <summary>Reveal-hidden mode is a display state: the view records that it is on.</summary>
        public void EnableRevealHiddenMode() => RevealHiddenMode = true;

        public ViewCropRegionShapeManager GetCropRegionShapeManager() => new ViewCropRegionShapeManager(this);

        /// <summary>The crop shape: the one set, else the crop box's rectangle in plan.</summary>
        internal CurveLoop CropShape
        {
            get
            {
                if (cropShape != null || CropBox == null) return cropShape;
                var (min, max) = (CropBox.Min, CropBox.Max);
                var corners = new[] { new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) }
                    .Select(CropBox.Transform.OfPoint).ToList();
                var loop = new CurveLoop();
                for (var i = 0; i < 4; i++) loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
                return loop;
            }
        }

        /// <summary>
        /// Sets the crop shape (a method, not a setter, so that copies of the view do not take the shape derived from this view's box),
        /// and the crop box to the shape's extent in the box's coordinates, its depth kept.
        /// </summary>
        internal void SetCropShapeLoop(CurveLoop loop)
        {
            var transform = CropBox?.Transform ?? Transform.Identity;
            var extent = Outline.Around(loop.Select(x => x.GetEndPoint(0) - transform.Origin)
                .Select(d => new XYZ(d.DotProduct(transform.BasisX), d.DotProduct(transform.BasisY), d.DotProduct(transform.BasisZ))));
            var (min, max) = (extent.MinimumPoint, extent.MaximumPoint);
            cropBox = new BoundingBoxXYZ { Min = new XYZ(min.X, min.Y, CropBox?.Min.Z ?? min.Z), Max = new XYZ(max.X, max.Y, CropBox?.Max.Z ?? max.Z), Transform = transform };
            cropShape = loop;
        }
    }

    public partial class ViewCropRegionShapeManager
    {
        private readonly View view;

        internal ViewCropRegionShapeManager(View view) { this.view = view; }

        public IList<CurveLoop> GetCropShape() => view.CropShape == null ? new List<CurveLoop>() : new List<CurveLoop> { view.CropShape.Copy() };

        public void SetCropShape(CurveLoop boundary)
        {
            // Only the count of curves is checked here; Revit also rejects a boundary that is not
            // closed or that intersects itself.
            if (boundary == null || boundary.Count() < 3) throw new Autodesk.Revit.Exceptions.ArgumentException("The boundary is not a closed loop.");
            view.SetCropShapeLoop(boundary.Copy());
        }
    }

    /// <summary>Curves joined end to end.</summary>
    public partial class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        /// <summary>
        /// The curve is added unchecked; Revit throws when it does not join the end of the loop's
        /// last curve.
        /// </summary>
        public void Append(Curve curve) => curves.Add(curve);

        /// <summary>Moves the loop by the transform (the stand-in's loops are made of lines).</summary>
        public void Transform(Transform transform)
        {
            for (var i = 0; i < curves.Count; i++)
            {
                // Revit transforms loops of any curves; this stub throws on the first curve that
                // is not a line, leaving the curves before it already moved.
                var line = curves[i] as Line ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("Only loops of lines can be transformed.");
                curves[i] = Line.CreateBound(transform.OfPoint(line.Start), transform.OfPoint(line.End));
            }
        }

        internal CurveLoop Copy()
        {
            var copy = new CurveLoop();
            copy.curves.AddRange(curves);
            return copy;
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class View3D : View
    {
        public bool IsSectionBoxActive { get; set; }

        public BoundingBoxXYZ SectionBox { get; set; }

        public BoundingBoxXYZ GetSectionBox() => SectionBox == null ? null : new BoundingBoxXYZ { Min = SectionBox.Min, Max = SectionBox.Max, Transform = SectionBox.Transform };

        public void SetSectionBox(BoundingBoxXYZ boundingBox) => SectionBox = boundingBox;
    }

    public partial class ViewFamilyType : ElementType
    {
        /// <summary>Every view family type has a default template parameter, none until one is set.</summary>
        public ViewFamilyType() => SetParameter(nameof(BuiltInParameter.DEFAULT_VIEW_TEMPLATE), StorageType.ElementId, ElementId.InvalidElementId);

        public ViewFamily ViewFamily { get; set; }
    }

    /// <summary>The marker of up to four elevation views; the views are given by their ids in slot order.</summary>
    public partial class ElevationMarker : Element
    {
        public List<ElementId> ViewIds { get; set; } = new List<ElementId>();

        public ElementId GetViewId(int index) => index < ViewIds.Count && ViewIds[index] != null ? ViewIds[index] : ElementId.InvalidElementId;
    }

    /// <summary>A view placed on a sheet; its box is centred on BoxCenter and as large as the view's crop box at the view's scale.</summary>
    public partial class Viewport : Element
    {
        public ElementId ViewId { get; set; }

        public ElementId SheetId { get; set; }

        public ViewportRotation Rotation { get; set; }

        /// <summary>The centre of the box on the sheet: the viewport's location, so that moving the viewport moves it.</summary>
        public XYZ BoxCenter
        {
            get => (Location as LocationPoint)?.Point ?? new XYZ(0, 0, 0);
            set => Location = new LocationPoint(value);
        }

        public XYZ GetBoxCenter() => BoxCenter;

        public Outline GetBoxOutline()
        {
            var crop = (Document.GetElement(ViewId) as View)?.CropBox;
            var scale = (Document.GetElement(ViewId) as View)?.Scale ?? 1;
            var (width, height) = crop == null ? (0.0, 0.0) : ((crop.Max.X - crop.Min.X) / scale, (crop.Max.Y - crop.Min.Y) / scale);
            if (Rotation != ViewportRotation.None) (width, height) = (height, width);
            return new Outline(new XYZ(BoxCenter.X - width / 2, BoxCenter.Y - height / 2, 0), new XYZ(BoxCenter.X + width / 2, BoxCenter.Y + height / 2, 0));
        }
    }

    public partial class Element
    {
        public bool Pinned { get; set; }

        public bool IsHidden(View view) => view.HiddenIds.Contains(Id);

        /// <summary>The element itself and the elements that refer to it by id (a view's viewports, markers, dependent views, owned details; a group's members), passing the filter if any.</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter)
        {
            var dependents = Document.Elements.Values.Where(x => x == this || x.OwnerViewId == Id || x.PropertyIds().Contains(Id));
            return dependents.Where(x => filter == null || filter.Passes(x)).Select(x => x.Id).ToList();
        }

        public void ChangeTypeId(ElementId typeId)
        {
            if (!(Document.GetElement(typeId) is ElementType type) || (TypeId != null && Document.GetElement(TypeId) is ElementType current && current.GetType() != type.GetType()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not valid for this element.");
            TypeId = typeId;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });
    }

    public static class NamingUtils
    {
        /// <summary>A name may be given to an element when it is not empty and holds none of \ : { } [ ] | ; &lt; &gt; ? ` ~.</summary>
        public static bool IsValidName(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny(@"\:{}[]|;<>?`~".ToCharArray()) < 0;
    }

    public partial class FilteredElementCollector
    {
        /// <summary>
        /// The elements the view shows: not types, views or styles, with a category, owned by no view (unless the view is of a kind
        /// that shows no model, such as a drafting view) or by this one, not a datum the view's kind does not show, and not hidden in it.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            var view = document.GetElement(viewId) as View ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a view's.");
            var showsModel = !new[] { ViewType.DraftingView, ViewType.Legend, ViewType.DrawingSheet, ViewType.Schedule, ViewType.Report }.Contains(view.ViewType);
            filters.Add(new Test(x => !(x is ElementType) && !(x is View) && !(x is GraphicsStyle) && x.Category != null
                && ((showsModel && (x.OwnerViewId == null || x.OwnerViewId == ElementId.InvalidElementId)) || x.OwnerViewId == viewId) && !(x is DatumPlane datum && !datum.CanBeVisibleInView(view)) && !x.IsHidden(view)));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            if (elementIds == null || elementIds.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("The set of ids is empty.");
            var ids = elementIds.Where(x => x != null).ToHashSet();
            filters.Add(new Test(x => ids.Contains(x.Id)));
        }

        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new Test(x => !(x is ElementType)));

        private sealed class Test : ElementFilter
        {
            private readonly Func<Element, bool> passes;

            internal Test(Func<Element, bool> passes) { this.passes = passes; }

            internal override bool Passes(Element element) => passes(element);
        }
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Revit's extensible storage; Orchid imports the namespace and calls nothing in it.</summary>
    public partial class Schema
    {
    }
}
