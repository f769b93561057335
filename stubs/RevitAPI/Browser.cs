// Stand-in for Revit's project browser organizations: how the browser sorts views, sheets and schedules; the current
// one of each kind is the one the model file marks IsCurrent, else the first of its kind.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BrowserOrganizationType
    {
        Views = 0,
        Sheets = 1,
        Schedules = 2
    }

    public partial class BrowserOrganization : Element
    {
        public BrowserOrganizationType Type { get; set; }

        public bool IsCurrent { get; set; }

        private static BrowserOrganization Current(Document document, BrowserOrganizationType type)
        {
            var kind = document.Elements.Values.OfType<BrowserOrganization>().Where(x => x.Type == type).ToList();
            return kind.FirstOrDefault(x => x.IsCurrent) ?? kind.FirstOrDefault()
                ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The document has no browser organization for {type}.");
        }

        public static BrowserOrganization GetCurrentBrowserOrganizationForViews(Document document) => Current(document, BrowserOrganizationType.Views);

        public static BrowserOrganization GetCurrentBrowserOrganizationForSheets(Document document) => Current(document, BrowserOrganizationType.Sheets);

        public static BrowserOrganization GetCurrentBrowserOrganizationForSchedules(Document document) => Current(document, BrowserOrganizationType.Schedules);
    }
}
