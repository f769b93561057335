/*
 * Lists what the document holds and nothing uses through Revit's GetUnusedElements, passing a new
 * empty set on each call, and narrows that list by element class for materials and appearance
 * assets; each call asks Revit again.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Orchid.Internals
{
    /// <summary>
    /// What the document holds and nothing uses: the elements Revit's Purge Unused would delete.
    /// </summary>
    internal static class Purge
    {
        /// <summary>
        /// The incoming ids are replaced, not added to; the result only says whether Revit gave
        /// back a collection.
        /// </summary>
        internal static bool GetPurgeableElements(Document doc, ref ICollection<ElementId> ids)
        {
            ids = doc.GetUnusedElements(new HashSet<ElementId>());
            return ids != null;
        }

        internal static ICollection<ElementId> GetPurgeableMaterials(Document doc)
        {
            return Unused<Material>(doc);
        }

        internal static ICollection<ElementId> GetPurgeableAssets(Document doc)
        {
            return Unused<AppearanceAssetElement>(doc);
        }

        /// <summary>
        /// Keeps ids whose element is a T or derives from it; an id with no element gives null,
        /// which fails the is test and drops out.
        /// </summary>
        private static ICollection<ElementId> Unused<T>(Document doc) where T : Element
        {
            return doc.GetUnusedElements(new HashSet<ElementId>()).Where(x => doc.GetElement(x) is T).ToList();
        }
    }
}
