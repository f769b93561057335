/*
 * Provides Dynamo nodes that list, create, change, delete and read Revit view sheet sets, the
 * named sets of views kept by the print manager. Edits go through the document's PrintManager and
 * its ViewSheetSetting: the set to work on is made current, its Views are replaced with a ViewSet
 * of the printable input views, and it is then saved, saved under a new name or deleted, all
 * between TransactionEnsure and TransactionClose. Existing sets are found by exact name through
 * Collector, and GetSheetSetName lets callers pass either a wrapped element or a plain name
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Revit.Elements;
using Convert = Orchid.Internals.Convert;
using Document = Orchid.RevitProject.Common.Document;
using Element = Revit.Elements.Element;
using RevitView = Revit.Elements.Views.View;

namespace Orchid.RevitProject.Views
{
    public class SheetSet
    {
        private SheetSet()
        {
            
        }

        /// <summary>
        /// Yields ViewSheetSet instances lazily; internal so other classes in the assembly can
        /// reuse it.
        /// </summary>
        internal static IEnumerable<ViewSheetSet> Collector(Autodesk.Revit.DB.Document document)
        {
            var list = new ElementClassFilter(typeof(ViewSheetSet));
            return new FilteredElementCollector(document).WherePasses(list).WhereElementIsNotElementType()
                .OfType<ViewSheetSet>();
        }

        /// <summary>
        /// A Dynamo Element gives its Name; anything else is cast to string, and a non-string value
        /// throws InvalidCastException.
        /// </summary>
        private static string GetSheetSetName(object viewSheetSet)
        {
            if (viewSheetSet is Element element) return element.Name;
            return (string)viewSheetSet;
        }

        public static object InDocument
        {
            get
            {
                var document = Document.InitProjectDocument();
                // Returns the lazy, unsorted sequence rather than a list.
                return Collector(document).Select(x => Convert.ToDynamoType(x));
            }
        }

        [NodeCategory("Create")]
        public static object Create(List<RevitView> view, string name)
        {
            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";
            var _document = Common.Document.InitProjectDocument();
            var printManager = _document.PrintManager;
            var viewSet = new ViewSet();
            // Views that cannot be printed are left out without notice; with three input views of
            // which one is not printable, the set holds two.
            view.Select(x => x.InternalElement as Autodesk.Revit.DB.View)
                .Where(x => x.CanBePrinted)
                .ToList()
                .ForEach(x => viewSet.Insert(x));
            Services.TransactionEnsure(_document, ms);
            // The print range is set to Select before ViewSheetSetting is used, so the setting
            // applies to a selected set of views.
            printManager.PrintRange = PrintRange.Select;
            var viewSheetSetting = printManager.ViewSheetSetting;
            // The in-session set is made current and filled, then SaveAs stores it as a new named
            // set.
            viewSheetSetting.CurrentViewSheetSet = printManager.ViewSheetSetting.InSession;
            viewSheetSetting.CurrentViewSheetSet.Views = viewSet;
            viewSheetSetting.SaveAs(name);
            printManager?.Dispose();
            Services.TransactionClose();
            // The new set is looked up by name after the transaction closes, so the returned
            // element is the saved one.
            var item = Collector(_document).Where(x => x.Name == name).FirstOrDefault();
            return item.ToDynamoType();
        }


        public static object Change(List<RevitView> view, object viewSheetSet)
        {
            if (viewSheetSet is null)
                throw new Exception(OrchidBase.NoViewSheetSet);

            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";
            var _document = Common.Document.InitProjectDocument();
            var printManager = _document.PrintManager;
            var elemString = GetSheetSetName(viewSheetSet);
            // When no set has that name, _viewSheetSet is null.
            var _viewSheetSet = Collector(_document).Where(x => x.Name == elemString).FirstOrDefault();
            var viewSet = new ViewSet();
            view.Select(x => x.InternalElement as Autodesk.Revit.DB.View)
                .Where(x => x.CanBePrinted)
                .ToList()
                .ForEach(x => viewSet.Insert(x));
            Services.TransactionEnsure(_document, ms);
            printManager.PrintRange = PrintRange.Select;
            var viewSheetSetting = printManager.ViewSheetSetting;
            // The found set is made current so that Save below writes the new views into it rather
            // than creating another set.
            viewSheetSetting.CurrentViewSheetSet = _viewSheetSet;
            viewSheetSetting.CurrentViewSheetSet.Views = viewSet;
            viewSheetSetting.Save();
            printManager?.Dispose();
            Services.TransactionClose();
            return _viewSheetSet.ToDynamoType();
        }

        public static void Delete(object viewSheetSet)
        {
            if (viewSheetSet is null)
                throw new Exception(OrchidBase.NoViewSheetSet);

            var ms = $"{MethodBase.GetCurrentMethod().DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";
            var _document = Common.Document.InitProjectDocument();
            var printManager = _document.PrintManager;
            var elemString = GetSheetSetName(viewSheetSet);
            // The set is found by name and made current before Delete, which removes the current
            // set.
            var _viewSheetSet = Collector(_document).Where(x => x.Name == elemString).FirstOrDefault();
            Services.TransactionEnsure(_document, ms);
            printManager.PrintRange = PrintRange.Select;
            var viewSheetSetting = printManager.ViewSheetSetting;
            viewSheetSetting.CurrentViewSheetSet = _viewSheetSet;
            viewSheetSetting.Delete();
            printManager?.Dispose();
            Services.TransactionClose();
        }

        [NodeCategory("Query")]
        public static object GetView(object viewSheetSet, bool condense = true)
        {
            if (viewSheetSet is null)
                throw new Exception(OrchidBase.NoViewSheetSet);
            var _document = Common.Document.InitProjectDocument();
            var elemString = GetSheetSetName(viewSheetSet);
            // Every set with the given name contributes its views, in order; only members that are
            // Revit View objects are kept.
            var views = Collector(_document).Where(x => x.Name == elemString).Select(x => x.Views)
                .SelectMany(x => x.OfType<Autodesk.Revit.DB.View>().Select(y => y.ToDynamoType())).ToList();

            // With condense false the flat list is returned as built.
            return condense ? Services.SingleOrSeveral(views) : views.ToList();
        }
    }
}
