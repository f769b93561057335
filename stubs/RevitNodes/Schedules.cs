// Stand-in for RevitNodes' schedule views and the fields a schedule can show.
using System.Collections.Generic;
using System.Linq;
using DB = Autodesk.Revit.DB;

namespace Revit.Elements.Views
{
    public partial class ScheduleView : View
    {
        internal ScheduleView(DB.ViewSchedule schedule) : base(schedule) { }

        internal DB.ViewSchedule InternalViewSchedule => (DB.ViewSchedule)InternalView;

        /// <summary>The fields the schedule can show.</summary>
        public IEnumerable<Revit.Schedules.SchedulableField> SchedulableFields =>
            InternalViewSchedule.Definition.GetSchedulableFields().Select(x => new Revit.Schedules.SchedulableField(x, InternalViewSchedule.Document)).ToList();
    }
}

namespace Revit.Schedules
{
    public partial class SchedulableField
    {
        /// <summary>
        /// Keeps only the name, dropping the Revit field that RevitNodes' class holds.
        /// </summary>
        internal SchedulableField(DB.SchedulableField field, DB.Document document)
        {
            Name = field.GetName(document);
        }

        public string Name { get; }

        public override string ToString() => $"SchedulableField(Name = {Name})";
    }
}
