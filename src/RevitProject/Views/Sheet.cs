/*
 * Provides static Dynamo nodes that query and edit Revit sheets: listing the project's sheets,
 * reading the views and schedules placed on a sheet, placing or removing views and schedules, and
 * deleting unused view templates. Queries run a FilteredElementCollector and turn Revit elements
 * into Dynamo wrappers with ToDynamoType, while sheet arguments are unwrapped to ViewSheet through
 * InternalElement. Each editing method names its transaction after its own class and method, calls
 * Services.TransactionEnsure before changing the document and Services.TransactionClose after, so
 * those two calls must stay paired around the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Revit.Application;
using Revit.Elements;
using Revit.Elements.Views;
using Revit.GeometryConversion;
using Convert = Orchid.Internals.Convert;
using Document = Orchid.RevitProject.Common.Document;
using Element = Revit.Elements.Element;
using Point = Autodesk.DesignScript.Geometry.Point;
using RevitDocument = Revit.Application.Document;
using RevitView = Revit.Elements.Views.View;

namespace Orchid.RevitProject.Views
{
    public class Sheet
    {
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private Sheet()
        {
        }

        /// <summary>
        /// Yields placed ViewSheet instances, not element types; the sequence is lazy, so the
        /// document is read again each time it is enumerated.
        /// </summary>
        private static IEnumerable<ViewSheet> Collector(Autodesk.Revit.DB.Document document)
        {
            var list = new ElementClassFilter(typeof(ViewSheet));
            return new FilteredElementCollector(document).WherePasses(list).WhereElementIsNotElementType()
                .OfType<ViewSheet>();
        }

        public static List<Element> InDocument
        {
            get
            {
                var document = Document.InitProjectDocument();
                // Sheets are ordered by name before conversion, so the list order is stable across
                // calls.
                return Collector(document).OrderBy(x => x.Name).Select(x => x.ToDynamoType()).ToList();
            }
        }

        [NodeCategory("Query")]
        public static List<Element> Content(RevitView sheet)
        {
            var views = View(sheet);
            var schedules = Schedule(sheet);
            // Views come first, then schedules; Union also drops any element that compares equal
            // to one already listed.
            return views.Union(schedules).ToList();
        }

        [NodeCategory("Query")]
        public static Element GetByNameAndNumber(string number, string name)
        {
            var document = Document.InitProjectDocument();
            // Both the sheet number and the name must match exactly; when no sheet matches,
            // FirstOrDefault yields null.
            var item = Collector(document).Where(x => x.SheetNumber == number && x.Name == name).FirstOrDefault();
            return item.ToDynamoType();
        }

        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> Associated(RevitView sheet, bool condense = true)
        {
            var _sheet = sheet.InternalElement as ViewSheet;
            // d0 is built from GetAllPlacedViews and d1 from GetAllViewports; with condense false
            // both are returned as lazy sequences, converted only when enumerated.
            var viewports = _sheet.GetAllPlacedViews().Select(x => (Element) x.ToDynamoType());
            var schedules = _sheet.GetAllViewports().Select(x => (Element) x.ToDynamoType());
            return new Dictionary<string, object>
            {
                {"d0", condense ? Services.SingleOrSeveral(viewports) : viewports},
                {"d1", condense ? Services.SingleOrSeveral(schedules) : schedules}
            };
        }

        public static string RemoveViewPort(RevitView sheet, Element viewport)
        {
            // Builds the transaction name from reflection, here "Sheet.RemoveViewPort".
            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _sheet = sheet.InternalElement as ViewSheet;
            var _document = _sheet.Document;
            var _viewport = viewport.InternalElement as Autodesk.Revit.DB.Viewport;
            // The name is read before deletion so the returned message can still use it.
            var name = _viewport.Name;
            Services.TransactionEnsure(_document, ms);
            _sheet.DeleteViewport(_viewport);
            Services.TransactionClose();
            return $"{name} viewport is deleted";
        }

        public static string Purge([DefaultArgument("null")] RevitDocument document)
        {
            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _document = Common.Document.InitProjectDocument(document);

            var views = Views.View.Collector(_document);
            // Collects the distinct ids of templates that some non-template view currently uses.
            var IdAppliedViews = views.Where(x => !x.IsTemplate)
                .Where(x => x.ViewTemplateId != ElementId.InvalidElementId)
                .Select(x => _document.GetElement(x.ViewTemplateId))
                .Select(x => x.Id).Distinct();
            // Candidates are every template not in that used set; for templates A, B and C where
            // two views both use A, B and C are deleted and count is 2.
            var IdCandlTones = views.Where(x => x.IsTemplate).Select(x => x.Id).Except(IdAppliedViews);
            // Counted before the transaction, while the templates still exist.
            var count = IdCandlTones.Count();
            Services.TransactionEnsure(_document, ms);
            try
            {
                // ToList fixes the id list before Delete runs.
                _document.Delete(IdCandlTones.ToList());
            }
            catch (Exception)
            {
                // The exception is rethrown as is, so TransactionClose below is not reached when
                // Delete fails.
                throw;
            }

            Services.TransactionClose();

            var st = $"{count} view template(s) is deleted!";
            return st;
        }


        [NodeCategory("Query")]
        public static List<RevitView> View(RevitView sheet)
        {
            var _sheet = sheet.InternalElement as ViewSheet;
            var views = _sheet.GetAllPlacedViews().Select(x => Convert.ToDynamoType(x) as RevitView);
            return views.ToList();
        }

        [NodeCategory("Query")]
        public static List<Element> Schedule(RevitView sheet)
        {
            var _sheet = sheet.InternalElement as ViewSheet;
            var _document = _sheet.Document;
            var list = new ElementClassFilter(typeof(ScheduleSheetInstance));
            // Keeps schedule instances owned by this sheet, maps each to its schedule view, and
            // drops any whose name contains "<Revision Schedule>".
            var schedules = new FilteredElementCollector(_document).WherePasses(list)
                .OfType<ScheduleSheetInstance>().Where(x => x.OwnerViewId == _sheet.Id)
                .Select(x => _document.GetElement(x.ScheduleId)).Where(x => !x.Name.Contains("<Revision Schedule>"))
                .Select(x => x.ToDynamoType());
            return schedules.ToList();
        }

        [NodeCategory("Create")]
        public static string AddView(RevitView sheet, RevitView view, Point location)
        {
            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _sheet = sheet.InternalElement as ViewSheet;
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var _document = _sheet.Document;
            // The Dynamo point is converted to a Revit XYZ for the placement position on the
            // sheet.
            var _location = location.ToXyz();
            Services.TransactionEnsure(_document, ms);
            // The viewport is created on the sheet id for the given view id at that position.
            Autodesk.Revit.DB.Viewport.Create(_document, _sheet.Id, _view.Id, _location);
            Services.TransactionClose();
            return $"{_view.Name} view placed on sheet";
        }

        [NodeCategory("Create")]
        public static string AddSchedule(RevitView sheet, Element schedule, Point location)
        {
            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _schedule = schedule.InternalElement as ViewSchedule;
            var _sheet = sheet.InternalElement as ViewSheet;
            var _document = _sheet.Document;
            var _location = location.ToXyz();
            Services.TransactionEnsure(_document, ms);

            // Places an instance of the schedule on the sheet at the converted position.
            ScheduleSheetInstance.Create(_document, _sheet.Id, _schedule.Id, _location);
            Services.TransactionClose();

            return $"{_schedule.Name} schedule placed on sheet";
        }
    }
}
