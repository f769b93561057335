// Stand-in for Revit's element types, ElementTransformUtils (copy, move, rotate), copy-paste options and link instances.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    public partial class ElementType : Element
    {
        private string familyName;

        /// <summary>A family type's family name is its family's name.</summary>
        public string FamilyName
        {
            get => (this as FamilySymbol)?.Family?.Name ?? familyName;
            // Settable here, unlike Revit, where a type's family name is read-only.
            set => familyName = value;
        }

        /// <summary>A copy of the type under a new name; the name must not be taken by a type of the same kind.</summary>
        public ElementType Duplicate(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new Autodesk.Revit.Exceptions.ArgumentException("The name is empty.");
            if (Document.Elements.Values.OfType<ElementType>().Any(x => x.GetType() == GetType() && x.FamilyName == FamilyName && x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is already in use.");
            var copy = (ElementType)Clone();
            copy.Name = name;
            Document.Add(copy);
            return copy;
        }
    }

    public partial class Element
    {
        /// <summary>The view a view-specific element belongs to (none for model elements).</summary>
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>A new element of the same class with this one's settable properties and parameters (not its ids), in no document yet.</summary>
        internal Element Clone()
        {
            var copy = (Element)Activator.CreateInstance(GetType(), true);
            foreach (var p in Settable(GetType())) p.SetValue(copy, p.GetValue(this));
            // A copy is a new element: nobody owns it or asks for it yet.
            copy.WorksharingInfo = null;
            foreach (var p in ParameterTable.Values) copy.SetParameter(p.Name, p.StorageType, p.Value);
            if (Location is LocationPoint point) copy.Location = new LocationPoint(point.Point);
            if (Location is LocationCurve curve) copy.Location = new LocationCurve(curve.Curve);
            if (BoundingBox != null) copy.BoundingBox = new BoundingBoxXYZ { Min = BoundingBox.Min, Max = BoundingBox.Max, Transform = BoundingBox.Transform };
            return copy;
        }

        internal static IEnumerable<PropertyInfo> Settable(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != nameof(Id) && p.Name != nameof(Document) && p.Name != nameof(UniqueId));
    }

    public enum DuplicateTypeAction
    {
        Abort = 0,
        UseDestinationTypes = 1
    }

    public partial class DuplicateTypeNamesHandlerArgs
    {
        internal DuplicateTypeNamesHandlerArgs() { }
    }

    /// <summary>Decides what a copy does when the destination already has types of the same names.</summary>
    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public partial class CopyPasteOptions
    {
        internal IDuplicateTypeNamesHandler Handler { get; private set; }

        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => Handler = handler;
    }

    public partial class RevitLinkInstance : Element
    {
        /// <summary>Where the linked model sits in the host model.</summary>
        public Transform Transform { get; set; } = Transform.Identity;

        public Transform GetTransform() => Transform;
    }

    public static partial class ElementTransformUtils
    {
        /// <summary>Turns the element about the axis (through the line's first point, along the line) by the angle in radians.</summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            var origin = axis.Start;
            var k = (axis.End - axis.Start).Normalize();
            XYZ Turn(XYZ p)
            {
                var v = p - origin;
                return origin + v.Multiply(Math.Cos(angle)) + k.CrossProduct(v).Multiply(Math.Sin(angle)) + k.Multiply(k.DotProduct(v) * (1 - Math.Cos(angle)));
            }
            Place(document.GetElement(elementToRotate) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document."), Turn);
        }

        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation) =>
            Copy(document, new[] { elementToCopy }, document, Transform.CreateTranslation(translation), null, null);

        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options) =>
            Copy(sourceDocument, elementsToCopy, destinationDocument, transform, options, null);

        /// <summary>
        /// Copies view-specific elements from one view into another, which becomes their owner view; model elements go
        /// from the source view's level to the destination view's level (raised by the difference of their elevations).
        /// </summary>
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy, View destinationView, Transform additionalTransform, CopyPasteOptions options)
        {
            var source = sourceView.Document;
            bool IsModel(ElementId id) => source.GetElement(id) is Element e && (e.OwnerViewId == null || e.OwnerViewId == ElementId.InvalidElementId);
            var (from, to) = (sourceView.GenLevel, destinationView.GenLevel);
            var rise = Transform.CreateTranslation(new XYZ(0, 0, from != null && to != null ? to.Elevation - from.Elevation : 0));
            var copies = new Dictionary<ElementId, ElementId>();
            var models = elementsToCopy.Where(IsModel).ToList();
            if (models.Count > 0)
            {
                foreach (var (original, copy) in models.Zip(Copy(source, models, destinationView.Document, rise.Multiply(additionalTransform), options, null)))
                {
                    copies[original] = copy;
                    var element = destinationView.Document.GetElement(copy);
                    if (from == null || to == null) continue;
                    if (element.LevelId == from.Id) element.LevelId = to.Id;
                    foreach (var p in element.ParameterTable.Values.Where(x => x.Value is ElementId id ? id == from.Id : x.Value is int i && i == from.Id.IntegerValue).ToList())
                        element.SetParameter(p.Name, p.StorageType, p.Value is int ? to.Id.IntegerValue : to.Id);
                }
            }
            var details = elementsToCopy.Where(x => !IsModel(x)).ToList();
            if (details.Count > 0)
            {
                foreach (var (original, copy) in details.Zip(Copy(source, details, destinationView.Document, additionalTransform, options, destinationView.Id)))
                    copies[original] = copy;
            }
            return elementsToCopy.Where(copies.ContainsKey).Select(x => copies[x]).ToList();
        }

        /// <summary>
        /// Copies the elements with their references: references to copied elements go to the copies; into another document,
        /// the types and families they use go along, unless the destination has ones of the same names (for types: if the
        /// handler says to use those; so too for the types and families copied), and other references go to the destination's
        /// element of the same class and name.
        /// </summary>
        private static ICollection<ElementId> Copy(Document source, IEnumerable<ElementId> ids, Document target, Transform transform, CopyPasteOptions options, ElementId ownerViewId)
        {
            var originals = ids.Select(source.GetElement).Where(x => x != null).ToList();
            var copies = new Dictionary<ElementId, Element>();
            var pending = new Queue<Element>();
            foreach (var original in originals)
            {
                // Types and families copied into another document meet the destination's of the same names as referenced ones do.
                if (source != target && (original is ElementType || original is Family))
                {
                    Resolve(original, target, copies, pending, options);
                    continue;
                }
                var copy = copies[original.Id] = original.Clone();
                target.Add(copy);
                Place(copy, transform.OfPoint);
                pending.Enqueue(copy);
            }
            while (pending.Count > 0)
            {
                var copy = pending.Dequeue();
                foreach (var p in Element.Settable(copy.GetType()).Where(p => p.PropertyType == typeof(ElementId)))
                {
                    var referenced = source.GetElement((ElementId)p.GetValue(copy));
                    if (referenced != null && (source != target || copies.ContainsKey(referenced.Id)))
                        p.SetValue(copy, Resolve(referenced, target, copies, pending, options)?.Id ?? ElementId.InvalidElementId);
                }
                foreach (var p in Element.Settable(copy.GetType()).Where(p => typeof(Element).IsAssignableFrom(p.PropertyType)))
                {
                    if (p.GetValue(copy) is Element referenced && referenced.Document == source && (source != target || copies.ContainsKey(referenced.Id)))
                        p.SetValue(copy, Resolve(referenced, target, copies, pending, options));
                }
            }
            // Copied graphics styles bring their subcategories into the target's categories.
            if (copies.Values.OfType<GraphicsStyle>().Any()) target.Settings.Document = target;
            // The destination view is the target's: set after the source's references are mapped.
            if (ownerViewId != null) originals.ForEach(x => copies[x.Id].OwnerViewId = ownerViewId);
            return originals.Select(x => copies[x.Id].Id).ToList();
        }

        private static Element Resolve(Element referenced, Document target, Dictionary<ElementId, Element> copies, Queue<Element> pending, CopyPasteOptions options)
        {
            if (copies.TryGetValue(referenced.Id, out var copy)) return copy;
            var same = target.Elements.Values.FirstOrDefault(x => x.GetType() == referenced.GetType() && x.Name == referenced.Name);
            if (referenced is not ElementType && referenced is not Family) return same;
            if (same != null)
            {
                if (referenced is ElementType && options?.Handler?.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs()) == DuplicateTypeAction.Abort)
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The destination already has a type named \"{referenced.Name}\"; the copy was aborted.");
                return copies[referenced.Id] = same;
            }
            copy = copies[referenced.Id] = referenced.Clone();
            target.Add(copy);
            pending.Enqueue(copy);
            return copy;
        }

        /// <summary>Maps the element's stated geometry (location, hand orientation, bounding box) point by point.</summary>
        private static void Place(Element element, Func<XYZ, XYZ> map)
        {
            element.Location?.Map(map);
            if (element is FamilyInstance instance) instance.HandOrientation = (map(instance.HandOrientation) - map(new XYZ(0, 0, 0))).Normalize();
            if (element.BoundingBox?.Min != null && element.BoundingBox.Max != null)
            {
                var outline = Outline.Around(element.BoundingBox.Corners().Select(map));
                element.BoundingBox = new BoundingBoxXYZ { Min = outline.MinimumPoint, Max = outline.MaximumPoint };
            }
        }
    }
}
