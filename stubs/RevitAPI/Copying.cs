// Stand-in for Revit's element types, ElementTransformUtils (copy, move, rotate), copy-paste options and link instances.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    public partial class ElementType : Element
    {
        public string FamilyName { get; set; }

        /// <summary>A copy of the type under a new name; the name must not be taken by a type of the same kind.</summary>
        public ElementType Duplicate(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("The name is empty.", nameof(name));
            if (Document.Elements.Values.OfType<ElementType>().Any(x => x.GetType() == GetType() && x.FamilyName == FamilyName && x.Name == name))
                throw new ArgumentException($"The name \"{name}\" is already in use.", nameof(name));
            var copy = (ElementType)Clone();
            copy.Name = name;
            Document.Add(copy);
            return copy;
        }
    }

    public partial class Element
    {
        /// <summary>A new element of the same class with this one's settable properties and parameters, in no document yet.</summary>
        internal Element Clone()
        {
            var copy = (Element)Activator.CreateInstance(GetType(), true);
            foreach (var p in Settable(GetType())) p.SetValue(copy, p.GetValue(this));
            foreach (var p in ParameterTable.Values) copy.SetParameter(p.Name, p.StorageType, p.Value);
            return copy;
        }

        internal static IEnumerable<PropertyInfo> Settable(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != nameof(Id) && p.Name != nameof(Document));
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
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle) =>
            Place(document.GetElement(elementToRotate), Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));

        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation) =>
            Copy(document, new[] { elementToCopy }, document, Transform.CreateTranslation(translation), null, null);

        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options) =>
            Copy(sourceDocument, elementsToCopy, destinationDocument, transform, options, null);

        /// <summary>Copies view-specific elements from one view into another, which becomes their owner view.</summary>
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy, View destinationView, Transform additionalTransform, CopyPasteOptions options) =>
            Copy(sourceView.Document, elementsToCopy, destinationView.Document, additionalTransform, options, destinationView.Id);

        /// <summary>
        /// Copies the elements with their references: references to copied elements go to the copies; into another document,
        /// the types they use go along, unless the destination has types of the same names and the handler says to use those.
        /// </summary>
        private static ICollection<ElementId> Copy(Document source, IEnumerable<ElementId> ids, Document target, Transform transform, CopyPasteOptions options, ElementId ownerViewId)
        {
            var originals = ids.Select(source.GetElement).Where(x => x != null).ToList();
            var copies = new Dictionary<ElementId, Element>();
            foreach (var original in originals) copies[original.Id] = original.Clone();
            foreach (var (original, copy) in originals.Select(x => (x, copies[x.Id])).ToList())
            {
                target.Add(copy);
                if (ownerViewId != null) copy.OwnerViewId = ownerViewId;
                Place(copy, transform);
            }
            foreach (var copy in originals.Select(x => copies[x.Id]).ToList())
            {
                foreach (var p in Element.Settable(copy.GetType()).Where(p => p.PropertyType == typeof(ElementId)))
                {
                    var referenced = source.GetElement((ElementId)p.GetValue(copy));
                    if (referenced != null) p.SetValue(copy, Resolve(referenced, target, copies, options)?.Id ?? ElementId.InvalidElementId);
                }
                foreach (var p in Element.Settable(copy.GetType()).Where(p => typeof(Element).IsAssignableFrom(p.PropertyType)))
                {
                    if (p.GetValue(copy) is Element referenced && referenced.Document == source) p.SetValue(copy, Resolve(referenced, target, copies, options));
                }
            }
            return originals.Select(x => copies[x.Id].Id).ToList();
        }

        private static Element Resolve(Element referenced, Document target, Dictionary<ElementId, Element> copies, CopyPasteOptions options)
        {
            if (copies.TryGetValue(referenced.Id, out var copy)) return copy;
            if (referenced.Document == target) return referenced;
            var same = target.Elements.Values.FirstOrDefault(x => x.GetType() == referenced.GetType() && x.Name == referenced.Name);
            if (referenced is not ElementType) return same;
            if (same != null)
            {
                if (options?.Handler?.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs()) == DuplicateTypeAction.Abort)
                    throw new InvalidOperationException($"The destination already has a type named \"{referenced.Name}\"; the copy was aborted.");
                return copies[referenced.Id] = same;
            }
            copy = copies[referenced.Id] = referenced.Clone();
            target.Add(copy);
            return copy;
        }

        /// <summary>Moves the element's stated geometry by the transform.</summary>
        private static void Place(Element element, Transform transform)
        {
            if (element?.BoundingBox?.Min != null && element.BoundingBox.Max != null)
            {
                var outline = Outline.Around(element.BoundingBox.Corners().Select(transform.OfPoint));
                element.BoundingBox = new BoundingBoxXYZ { Min = outline.MinimumPoint, Max = outline.MaximumPoint };
            }
        }
    }
}
