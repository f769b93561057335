/*
 * Pairs, copies and transfers Revit elements between documents and views. SeparateElements and
 * MatchElements map source ids to element names and target names to ids, then keep source ids
 * depending on whether their name appears among the target names. The transfer methods wrap
 * ElementTransformUtils.CopyElements and set a duplicate type name handler on CopyPasteOptions
 * before each copy. No state is shared between calls, and each method works only on its arguments.
 */
using Autodesk.DesignScript.Runtime;
using Orchid.Internals;

using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Orchid.RevitProject
{
  [IsVisibleInDynamoLibrary(false)]
  internal class DuplicateUtils
  {
    /// <summary>
    /// Seperates a list of elements into two, if they are matching with an other set of elements.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="sourceIds"></param>
    /// <param name="target"></param>
    /// <param name="targetIds"></param>
    /// <returns name=""></returns>
    internal static Dictionary<ElementId, ElementId> SeparateElements(Document source, ICollection<ElementId> sourceIds
      , Document target, ICollection<ElementId> targetIds)
    {
      // Elements with a null or empty name are left out, so they never reach the result. Add
      // throws if sourceIds holds the same id twice.
      var sourceMatrix = new Dictionary<ElementId, string>();
      foreach (var i in sourceIds)
      {
        var ele = source.GetElement(i);
        var name = ele.Name;
        if (!string.IsNullOrEmpty(name))
        {
          sourceMatrix.Add(i, name);
        }
      }

      var targetMatrix = new Dictionary<string, ElementId>();
      foreach (var i in targetIds)
      {
        var ele = target.GetElement(i);
        var name = ele.Name;
        if (!string.IsNullOrEmpty(name))
        {
          // The indexer lets a later id overwrite an earlier one with the same name, so if ids 5
          // and 9 are both named "A", only 9 is kept.
          targetMatrix[name] = i;
        }
      }

      var elements = new Dictionary<ElementId, ElementId>();
      foreach (var n in sourceMatrix.Keys)
      {
        // The keys are the source ids whose name has no entry among the target names.
        if (!targetMatrix.TryGetValue(sourceMatrix[n], out var f)) { elements.Add(n, f); }
      }

      return elements;
    }
    /// <summary>
    /// Matches a list of elements if they are matching with an other set of elements.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="sourceIds"></param>
    /// <param name="target"></param>
    /// <param name="targetIds"></param>
    /// <returns name=""></returns>
    internal static Dictionary<ElementId, ElementId> MatchElements(Document source, ICollection<ElementId> sourceIds
      , Document target, ICollection<ElementId> targetIds)
    {
      var sourceMatrix = new Dictionary<ElementId, string>();
      foreach (var i in sourceIds)
      {
        var ele = source.GetElement(i);
        var name = ele.Name;
        if (!string.IsNullOrEmpty(name))
        {
          sourceMatrix.Add(i, name);
        }
      }

      var targetMatrix = new Dictionary<string, ElementId>();
      foreach (var i in targetIds)
      {
        var ele = target.GetElement(i);
        var name = ele.Name;
        if (!string.IsNullOrEmpty(name))
        {
          targetMatrix[name] = i;
        }
      }

      var elements = new Dictionary<ElementId, ElementId>();
      foreach (var n in sourceMatrix.Keys)
      {
        // A source id is paired with the last target id that has the same name; for example,
        // source 3 named "Wall 1" and target 9 named "Wall 1" give 3→9.
        if (targetMatrix.TryGetValue(sourceMatrix[n], out var f)) { elements.Add(n, f); }
      }
      return elements;
    }

    /// <summary>
    /// overWrite picks AcceptDuplicate or RejectDuplicate as the duplicate type name handler. A
    /// null vector copies in place with the identity transform; otherwise every copied element is
    /// moved by the vector. The method returns the ids that CopyElements creates in target.
    /// </summary>
    internal static ICollection<ElementId> TransferElements(Document source, ICollection<ElementId> elementIds, Document target, XYZ vector = null, bool overWrite = true)
    {
      var opt = new CopyPasteOptions();
      if (overWrite) { opt.SetDuplicateTypeNamesHandler(new AcceptDuplicate()); }
      else { opt.SetDuplicateTypeNamesHandler(new RejectDuplicate()); }

      ICollection<ElementId> result = null; if (vector == null) { result = ElementTransformUtils.CopyElements(source, elementIds, target, Transform.Identity, opt); }
      else { result = ElementTransformUtils.CopyElements(source, elementIds, target, Transform.CreateTranslation(vector), opt); }

      return result;
    }

    internal static ICollection<ElementId> TransferLinkedElements(Document source, RevitLinkInstance link
                                                                  , ICollection<ElementId> elementIds, Document target)
    {
      var opt = new CopyPasteOptions();
      opt.SetDuplicateTypeNamesHandler(new AcceptDuplicate());
      // The link instance's transform places the copies where the linked elements appear in the
      // host.
      var result = ElementTransformUtils.CopyElements(source, elementIds, target, link.GetTransform(), opt);
      return result;
    }

    internal static void TransferDetalingElements(View source, View target)
    {
      // The filter is inverted, so it keeps elements whose category id is not InvalidElementId.
      var categoryFilter = new ElementCategoryFilter(ElementId.InvalidElementId, true);
      // Passing the view id limits the collector to elements in the source view.
      var collector = new FilteredElementCollector(source.Document, source.Id).WherePasses(categoryFilter);

      var ids = collector.ToElementIds();
      // Copying is skipped when nothing is collected, so CopyElements is never called with an
      // empty set.
      if (ids.Count > 0)
      {
        var opt = new CopyPasteOptions();
        opt.SetDuplicateTypeNamesHandler(new AcceptDuplicate());
        // This view-to-view overload's new ids are not returned to the caller.
        ElementTransformUtils.CopyElements(source, ids, target, Transform.Identity, opt);
      }
    }
  }
}
