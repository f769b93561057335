/*
 * Finds legend views in a Revit document or placed on a sheet and hands them to Dynamo as wrapped
 * elements. Collector is the shared source: it keeps view instances, skips element types, and
 * keeps only views of the Legend view type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using DB = Autodesk.Revit.DB;
using RevitServices.Persistence;
using RevitServices.Transactions;
using Convert = Orchid.Internals.Convert;
using Revit.Elements;
using static Orchid.RevitProject.Common.Document;

namespace Orchid.RevitProject.Views
{
    public class Legend
    {
        private Legend() { }

        internal static IEnumerable<DB.View> Collector(DB.Document document)
        {
            ElementClassFilter _filter = new ElementClassFilter(typeof(DB.View));
            return new FilteredElementCollector(document).
                WherePasses(_filter).
                WhereElementIsNotElementType().
                OfType<DB.View>().
                Where(x => x.ViewType == DB.ViewType.Legend);
        }

        [NodeCategory("Query")]
        public static object InDocument(bool condense = true)
        {
            // Delegates with a null document, leaving InitProjectDocument to choose which document
            // is read.
            return InDocument(null, condense);
        }

        [NodeCategory("Query")]
        public static object InDocument([DefaultArgument("null")]Revit.Application.Document document, bool condense = true)
        {
            DB.Document _document = InitProjectDocument(document);

            // View templates are excluded, so only real legend views reach the output.
            var legends = Collector(_document).
                Where(x => x.IsTemplate == false).
                Select(x => Convert.ToDynamoType(x)).
                OrderBy(x => x.GetType().Name).ThenBy(x => x.Name);

            // Results are ordered by wrapper type name, then by view name. With condense the
            // sequence goes through Services.SingleOrSeveral; otherwise a list is returned.
            return condense ? Services.SingleOrSeveral(legends) : legends.ToList();
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> OnSheet(Revit.Elements.Views.View sheet)
        {
            ViewSheet _sheet = sheet.InternalElement as ViewSheet;
            DB.Document _document = _sheet.Document;

            // Placed view ids are resolved in the sheet's own document rather than the active one,
            // then narrowed to legends.
            var legends = _sheet.GetAllPlacedViews().
                Select(x => _document.GetElement(x) as DB.View).
                Where(x => x.ViewType == DB.ViewType.Legend).
                Select(x => Convert.ToDynamoType(x));

            return legends.ToList();
        }
    }
}
