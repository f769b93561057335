/*
 * Hidden enum of schedule footer options; None is 0 and the others follow as 1 to 4.
 */
using Autodesk.DesignScript.Runtime;

namespace Orchid.RevitProject.Schedules
{
    [IsVisibleInDynamoLibrary(false)]
    public enum ScheduleFooter
    {
        None = 0,
        TitleCountTotals,
        TitleTotals,
        CountTotals,
        Totals
    }
}
