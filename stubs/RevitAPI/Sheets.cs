// Stand-in for Revit's sheets: sheets and the views and schedules placed on them (viewports and schedule instances),
// saved sets of views to print (view sheet sets) and the print manager that keeps them.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum PrintRange
    {
        Current = 0,
        Visible = 1,
        Select = 2
    }

    /// <summary>A sheet: what is placed on it are the viewports and schedule instances whose sheet it is.</summary>
    public partial class ViewSheet : View
    {
        public ViewSheet() => ViewType = ViewType.DrawingSheet;

        public string SheetNumber { get; set; }

        public ISet<ElementId> GetAllPlacedViews() =>
            Document.Elements.Values.OfType<Viewport>().Where(x => x.SheetId == Id).Select(x => x.ViewId).ToHashSet();

        public IList<ElementId> GetAllViewports() =>
            Document.Elements.Values.OfType<Viewport>().Where(x => x.SheetId == Id).Select(x => x.Id).ToList();

        public bool DeleteViewport(Viewport viewport)
        {
            if (viewport == null || viewport.SheetId != Id) return false;
            Document.GetElement(viewport.ViewId)?.ParameterTable.Remove(nameof(BuiltInParameter.VIEWPORT_SHEET_NUMBER));
            return Document.Delete(viewport.Id).Count > 0;
        }
    }

    public partial class Viewport
    {
        /// <summary>A view goes on one sheet at most (legends and schedules apart), and not on a sheet or template.</summary>
        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId)
        {
            if (!(document.GetElement(viewSheetId) is ViewSheet) || !(document.GetElement(viewId) is View view)) return false;
            if (view is ViewSheet || view.IsTemplate || view.ViewType == ViewType.Schedule) return false;
            return view.ViewType == ViewType.Legend || !document.Elements.Values.OfType<Viewport>().Any(x => x.ViewId == viewId);
        }

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            if (!CanAddViewToSheet(document, viewSheetId, viewId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view cannot be added to the sheet.");
            var view = (View)document.GetElement(viewId);
            var viewport = new Viewport { ViewId = viewId, SheetId = viewSheetId, BoxCenter = point, OwnerViewId = viewSheetId, Name = view.Name };
            document.Add(viewport);
            view.SetParameter(nameof(BuiltInParameter.VIEWPORT_SHEET_NUMBER), StorageType.String, ((ViewSheet)document.GetElement(viewSheetId)).SheetNumber);
            return viewport;
        }
    }

    /// <summary>A schedule placed on a sheet (the sheet is its owner view) at a point.</summary>
    public partial class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; set; }

        /// <summary>Where the schedule sits on the sheet: its location, so that moving the instance moves it.</summary>
        public XYZ Point
        {
            get => (Location as LocationPoint)?.Point ?? new XYZ(0, 0, 0);
            set => Location = new LocationPoint(value);
        }

        public ViewportRotation Rotation { get; set; }

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
        {
            if (!(document.GetElement(viewSheetId) is ViewSheet) || !(document.GetElement(scheduleId) is ViewSchedule schedule))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The ids are not a sheet's and a schedule's.");
            var instance = new ScheduleSheetInstance { ScheduleId = scheduleId, Point = origin, OwnerViewId = viewSheetId, Name = schedule.Name };
            document.Add(instance);
            instance.SetParameter(nameof(BuiltInParameter.SCHEDULE_SHEET_NUMBER), StorageType.String, ((ViewSheet)document.GetElement(viewSheetId)).SheetNumber);
            return instance;
        }
    }

    public partial class View
    {
        /// <summary>Templates and browsers cannot be printed.</summary>
        public bool CanBePrinted => !IsTemplate && ViewType != ViewType.ProjectBrowser && ViewType != ViewType.SystemBrowser
            && ViewType != ViewType.Internal && ViewType != ViewType.Undefined;
    }

    public partial interface IViewSheetSet
    {
        ViewSet Views { get; set; }
    }

    /// <summary>A saved set of views to print (its views are given in Export.cs).</summary>
    public partial class ViewSheetSet : IViewSheetSet
    {
    }

    /// <summary>The unsaved set of the print settings.</summary>
    public partial class InSessionViewSheetSet : IViewSheetSet
    {
        public ViewSet Views { get; set; } = new ViewSet();
    }

    /// <summary>Which set of views prints: the current one is a saved set or the in-session one.</summary>
    public partial class ViewSheetSetting
    {
        private readonly Document document;

        internal ViewSheetSetting(Document document) { this.document = document; }

        public InSessionViewSheetSet InSession { get; } = new InSessionViewSheetSet();

        public IViewSheetSet CurrentViewSheetSet { get; set; }

        /// <summary>Saves the current set's views as a new set of that name (names are unique).</summary>
        public bool SaveAs(string newName)
        {
            if (string.IsNullOrWhiteSpace(newName) || document.Elements.Values.OfType<ViewSheetSet>().Any(x => x.Name == newName))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The name \"{newName}\" is empty or already in use.");
            var set = new ViewSheetSet { Name = newName };
            document.Add(set);
            ((IViewSheetSet)set).Views = CurrentViewSheetSet?.Views ?? new ViewSet();
            CurrentViewSheetSet = set;
            return true;
        }

        /// <summary>Saves the current set; the in-session set has no element to save to.</summary>
        public bool Save()
        {
            if (!(CurrentViewSheetSet is ViewSheetSet)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The current set is not a saved set.");
            return true;
        }

        public bool Delete()
        {
            if (!(CurrentViewSheetSet is ViewSheetSet set)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The current set is not a saved set.");
            document.Delete(set.Id);
            CurrentViewSheetSet = InSession;
            return true;
        }
    }

    public partial class PrintManager : System.IDisposable
    {
        internal PrintManager(Document document)
        {
            ViewSheetSetting = new ViewSheetSetting(document);
            ViewSheetSetting.CurrentViewSheetSet = ViewSheetSetting.InSession;
        }

        public PrintRange PrintRange { get; set; }

        public ViewSheetSetting ViewSheetSetting { get; }

        public void Dispose() { }
    }

    public partial class Document
    {
        public PrintManager PrintManager => new PrintManager(this);
    }
}
