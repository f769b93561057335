/*
 * Gathers Revit elements, element types, per-view graphic overrides and built-in parameters picked
 * by their display labels, then groups elements by category into nested sequences of Dynamo
 * elements. The category-based collectors return elements with a non-null Category, which is the
 * shape the grouping methods need. Every grouping result is a lazily evaluated LINQ query, so each
 * enumeration runs the grouping and conversion again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Orchid.RevitProject.Views;
using Converter = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Elements
{
    internal static class ElementServices
    {
        internal static IEnumerable<Autodesk.Revit.DB.Element> Collector(Document document)
        {
            // Instances and types come from two separate collectors, so the union covers both
            // kinds of element in the document.
            var structurals = new FilteredElementCollector(document).WhereElementIsNotElementType();
            var structuralTypes = new FilteredElementCollector(document).WhereElementIsElementType();
            return structurals.Union(structuralTypes);
        }

        internal static IEnumerable<OverrideGraphicSettings> GetOverrides(Document document)
        {
            // Only non-template views that allow overrides are used; each element visible in such
            // a view yields one settings object, so an element shown in three views appears three
            // times, with no record of which view it came from.
            return Views.View.Collector(document)
                .Where(x => !x.IsTemplate && x.AreGraphicsOverridesAllowed())
                .SelectMany(x => new FilteredElementCollector(document, x.Id).Select(y => x.GetElementOverrides(y.Id)));
        }

        internal static IEnumerable<BuiltInParameter> LevelBIPs()
        {
            // Scans every BuiltInParameter value; GetLabelFor can throw for values that have no
            // label, and the catch drops those values instead of ending the scan.
            return Enum.GetValues(typeof(BuiltInParameter)).Cast<BuiltInParameter>().Where(x => {
                try
                {
                    // The match is on exact label text, so it depends on the language the labels
                    // are returned in.
                    return LabelUtils.GetLabelFor(x) == "Level" ||
                    LabelUtils.GetLabelFor(x) == "Base Level" ||
                    LabelUtils.GetLabelFor(x) == "Reference Level" ||
                    LabelUtils.GetLabelFor(x) == "Base Constraint" ||
                    LabelUtils.GetLabelFor(x) == "Work Plane";
                }
                catch { return false; }
            });
        }

        internal static IEnumerable<BuiltInParameter> OffsetBIPs()
        {
            return Enum.GetValues(typeof(BuiltInParameter)).Cast<BuiltInParameter>().Where(x => {
                try
                {
                    // Needs "Offset" plus one of the level words, so "Base Offset" matches while
                    // "Top Offset" does not.
                    return LabelUtils.GetLabelFor(x).Contains("Offset") && (
                    LabelUtils.GetLabelFor(x).Contains("Base") ||
                    LabelUtils.GetLabelFor(x).Contains("From Level") ||
                    LabelUtils.GetLabelFor(x).Contains("Start Level") ||
                    LabelUtils.GetLabelFor(x).Contains("End Level"));
                }
                catch { return false; }
            });
        }

        internal static IEnumerable<Autodesk.Revit.DB.Category> MaterialCategories(this Document document)
        {
            return document.Settings.Categories.OfType<Autodesk.Revit.DB.Category>().Where(x => x.HasMaterialQuantities);
        }

        internal static IEnumerable<Autodesk.Revit.DB.Element> ElementsByCategory(this Document document, IEnumerable<Autodesk.Revit.DB.Category> categories)
        {
            // A category listed twice yields its elements twice; elements without a location or
            // without geometry under default Options are dropped.
            return categories.SelectMany(x => new FilteredElementCollector(document).WherePasses(new ElementCategoryFilter(x.Id)).WhereElementIsNotElementType()).Where(x => x.Category != null && x.Location != null && x.get_Geometry(new Options()) != null);
        }

        internal static IEnumerable<Autodesk.Revit.DB.Element> ElementTypesByCategory(this Document document, IEnumerable<Autodesk.Revit.DB.Category> categories)
        {
            return categories.SelectMany(x => new FilteredElementCollector(document).WherePasses(new ElementCategoryFilter(x.Id)).WhereElementIsElementType()).Where(x => x.Category != null);
        }

        #region Common Methods
        #region ElementGrouping

        internal static (System.Collections.IEnumerable elements, System.Collections.IEnumerable categories) ElementGrouping(this IEnumerable<Autodesk.Revit.DB.Element> elements)
        {
            // Every element needs a non-null Category; groups keep the order in which each
            // category first appears.
            var members = elements.GroupBy(x => x.Category.Id).Select(x => x.Select(y => Converter.ToDynamoType(y)));
            // Entry i is the category of the first element in group i, so it lines up with the
            // group at the same position.
            var categories = members.Select(x => x.Select(y => y.GetCategory).FirstOrDefault());

            return (members, categories);
        }
        #endregion

        #region ElementTypeGrouping
        internal static (System.Collections.IEnumerable elements, System.Collections.IEnumerable categories, System.Collections.IEnumerable names) ElementTypeGrouping(this IEnumerable<Autodesk.Revit.DB.Element> elements)
        {
            // The outer grouping is by CategoryType name (such as Model or Annotation), and the
            // inner grouping is by category id within it.
            var members = elements.GroupBy(x => x.Category.CategoryType.ToString()).Select(x => x.GroupBy(y => y.Category.Id).Select(y => y.Select(z => Converter.ToDynamoType(z))));
            var categories = members.Select(x => x.Select(y => y.Select(z => z.GetCategory).FirstOrDefault()));
            // Yields one name per outer group by mapping its first category back to Revit and
            // reading its CategoryType, which is the outer group key.
            var names = members.Select(x => x.Select(y => y.Select(z => z.GetCategory).FirstOrDefault()).Select(y => Converter.ToRevitType(y).CategoryType.ToString()).FirstOrDefault());

            return (members, categories, names);
        }
        #endregion
        #endregion
    }
}
