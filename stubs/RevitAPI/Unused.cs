// Stand-in for Revit's materials and a document's unused (purgeable) elements, found from what the elements refer to.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A material of the document; the model file field AppearanceAssetId names its appearance asset.</summary>
    public partial class Material : Element
    {
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class Document
    {
        /// <summary>
        /// The element types, materials, appearance assets and families (but a family document's own) that no other element
        /// refers to (by an id or element property, a list of ids, or an id parameter), of the categories given (of all when none are given).
        /// </summary>
        public ISet<ElementId> GetUnusedElements(ISet<ElementId> categories)
        {
            var used = Elements.Values.SelectMany(x => x.ReferencedIds().Where(id => id != x.Id)).ToHashSet();
            return Elements.Values
                .Where(x => x is ElementType || x is Material || x is AppearanceAssetElement || x is Family && x != OwnerFamily)
                .Where(x => categories == null || categories.Count == 0 || categories.Contains(x.Category?.Id ?? ElementId.InvalidElementId))
                .Where(x => !used.Contains(x.Id))
                .Select(x => x.Id).ToHashSet();
        }
    }

    public partial class Element
    {
        // The ids this element's properties hold.
        internal IEnumerable<ElementId> PropertyIds() =>
            Settable(GetType()).Select(p => p.GetValue(this)).SelectMany(value => value switch
            {
                ElementId id => new[] { id },
                Element element => new[] { element.Id },
                IEnumerable<ElementId> ids => ids,
                IEnumerable<MaterialQuantity> quantities => quantities.Select(x => x.MaterialId),
                _ => Enumerable.Empty<ElementId>()
            });

        // The ids this element's properties and parameters hold.
        internal IEnumerable<ElementId> ReferencedIds() =>
            PropertyIds().Concat(ParameterTable.Values.Select(x => x.Value).OfType<ElementId>())
            .Where(x => x != null && x != ElementId.InvalidElementId);
    }
}
