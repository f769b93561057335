/*
 * Reads and edits Revit schedules and their placements on sheets for Dynamo. Each mutator opens a
 * named transaction through Services.TransactionEnsure, changes the ViewSchedule definition, a
 * ScheduleField or a ScheduleSheetInstance, ends with Services.TransactionClose and returns its
 * input. GetData turns the body rows into lists, parsing each cell as an int, then as a double,
 * and otherwise keeping its text. The accuracy overload first rewrites every field's number format
 * through GetSetField, refreshes and reads the table, then restores the saved formats. SetFooter
 * and SetGrand map one ScheduleFooter choice onto footer and grand-total flags for
 * SortingGrouping.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Orchid.Common.Global;
using Autodesk.DesignScript.Geometry;
using Orchid.Internals;
using Orchid.Notifications;
using Revit.GeometryConversion;
using Convert = Orchid.Internals.Convert;
using Element = Revit.Elements.Element;
using NodeCategory = Dynamo.Graph.Nodes.NodeCategoryAttribute;
using Point = Autodesk.DesignScript.Geometry.Point;
using ScheduleView = Revit.Elements.Views.ScheduleView;
using Services = Orchid.Internals.Services;

#endregion
namespace Orchid.RevitProject.Schedules
{
    #region Schedule

    public class Schedule
    {
        #region Constructor

        /// <summary>
        /// The private constructor leaves the class as a holder of static nodes only.
        /// </summary>
        private Schedule() { }

        #endregion

        #region Deconstructors

        /// <summary>
        ///     Schedule.InDocument
        /// </summary>
        [NodeCategory("Query")]
        public static object InDocument
        {
            get
            {
                // Collects every ViewSchedule in the document that InitProjectDocument returns for
                // a null argument, converted to Dynamo elements.
                var doc = Orchid.RevitProject.Common.Document.InitProjectDocument(null);
                var collector = new FilteredElementCollector(doc);
                var elementClass = new ElementClassFilter(typeof(ViewSchedule));

                return collector.WherePasses(elementClass).Select(x => Convert.ToDynamoType(x)).ToList();
            }
        }

        /// <summary>
        ///     Schedule.OnSheet
        /// </summary>
        [NodeCategory("Query")]
        public static bool OnSheet(Element schedule)
        {
            // The input must wrap a sheet placement of a schedule. Any other element makes the
            // cast null, and the resulting exception is caught below and reported as false.
            var internalScheduleSheet = schedule.InternalElement as ScheduleSheetInstance;

            try
            {
                var result = internalScheduleSheet.get_Parameter(BuiltInParameter.SCHEDULE_SHEET_NUMBER).AsValueString();

                // A placement whose sheet number is null or empty counts as not on a sheet; a
                // missing parameter also ends in the catch and gives false.
                if (result == null || result == "") return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Mutators

        /// <summary>
        ///     ScheduleOnSheet.Rotate
        /// </summary>
        public static Element RotateOnSheet(Element schedule, string rotation)
        {
            // The transaction name is the declaring class and method, here Schedule.RotateOnSheet.
            var name =
                $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var internalScheduleSheet = schedule.InternalElement as ScheduleSheetInstance;
            var doc = internalScheduleSheet.Document;
            var viewportRotation = ViewportRotation.None;

            // Parsing ignores case, so "clockwise" matches ViewportRotation.Clockwise. A null
            // rotation skips parsing and sets the rotation to None.
            if (rotation != null && !Enum.TryParse(rotation, true, out viewportRotation))
            {
                throw new Exception($"\"{rotation}\" {OrchidBase.InvalidInput}");
            }

            Services.TransactionEnsure(doc, name);

            internalScheduleSheet.Rotation = viewportRotation;

            Services.TransactionClose();

            return schedule;
        }

        /// <summary>
        ///     Schedule.LocationOnSheet
        /// </summary>
        [NodeCategory("Query")]
        public static Point LocationOnSheet(Element schedule)
        {
            var internalScheduleSheet = schedule.InternalElement as ScheduleSheetInstance;

            // Converts the placement's Revit point to a Dynamo point through
            // Revit.GeometryConversion.
            return internalScheduleSheet.Point.ToPoint();
        }

        /// <summary>
        ///     Schedule.GetData
        /// </summary>
        [NodeCategory("Query")]
        public static List<List<object>> GetData(ScheduleView scheduleView,
            [DefaultArgument("null")] Culture culture)
        {
            var internalSchedule = scheduleView.InternalElement as ViewSchedule;
            // The resolved culture is used only for the double parse; int.Parse uses the thread's
            // current culture.
            var culturer = Culture.GetCultureInfo(ref culture);
            var sectionData = internalSchedule.GetTableData().GetSectionData(SectionType.Body);
            var numberOfRows = sectionData.NumberOfRows;
            var numberOfColumns = sectionData.NumberOfColumns;
            var result = new List<List<object>>();

            for (var i = 0; i < numberOfRows; i++)
            {
                var cells = new List<object>();

                for (var j = 0; j < numberOfColumns; j++)
                {
                    object value = null;

                    try
                    {
                        // Each cell tries int first, so "12" gives 12. Text that is not an int, or
                        // that overflows one such as "99999999999", falls through to a double
                        // parse with NumberStyles.Any, which accepts signs, group separators and
                        // currency symbols; "3,5" under a comma-decimal culture gives 3.5.
                        // Anything still unparsed, such as "Door" or an empty cell, is kept as the
                        // schedule's text.
                        value = int.Parse(sectionData.GetCellText(i, j));
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                        try
                        {
                            value = double.Parse(sectionData.GetCellText(i, j), NumberStyles.Any, culturer);
                        }
                        catch (FormatException)
                        {
                            value = internalSchedule.GetCellText(SectionType.Body, i, j);
                        }
                    }

                    cells.Add(value);
                }

                result.Add(cells);
            }

            return result;
        }

        /// <summary>
        ///     Schedule.GetData
        /// </summary>
        [NodeCategory("Query")]
        public static List<List<object>> GetData(ScheduleView scheduleView,
            [DefaultArgument("null")] Culture culture, double accuracy = 0.01)
        {
            // This overload reads numbers at a chosen accuracy without unit symbols. The field
            // formats are changed inside one transaction and put back before it closes.
            var name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var culturer = Culture.GetCultureInfo(ref culture);
            var internalSchedule = scheduleView.InternalElement as ViewSchedule;
            var doc = internalSchedule.Document;
            var sectionData = internalSchedule.GetTableData().GetSectionData(SectionType.Body);
            var numberOfRows = sectionData.NumberOfRows;
            var numberOfColumns = sectionData.NumberOfColumns;
            // This counts definition fields, not body columns, so the format loops and the cell
            // loops use separate counts.
            var fieldCount = internalSchedule.Definition.GetFieldCount();

            Services.TransactionEnsure(doc, name);

            var formatOptionsCollection = new List<FormatOptions>();

            for (var i = 0; i < fieldCount; i++)
            {
                var internalField = internalSchedule.Definition.GetField(i);
                var formatOptions = internalField.GetFormatOptions();
                // A copy of each format is saved before GetSetField edits the field, so the
                // original can be restored after reading; the list index matches the field index.
                var fo = new FormatOptions(formatOptions);

                formatOptionsCollection.Add(fo);

                GetSetField(doc, internalField, accuracy);
            }

            // Refreshes the body so the cell text reflects the new formats before it is read; the
            // row and column counts were taken earlier.
            sectionData.RefreshData();

            var result = new List<List<object>>();

            for (var i = 0; i < numberOfRows; i++)
            {
                var cells = new List<object>();

                for (var j = 0; j < numberOfColumns; j++)
                {
                    object value = null;

                    try
                    {
                        // The cells are parsed in the same int, then double, then text order as
                        // the other overload. With unit symbols removed, a value such as 2.50 now
                        // parses as a double.
                        value = int.Parse(sectionData.GetCellText(i, j));
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                        try
                        {
                            value = double.Parse(sectionData.GetCellText(i, j), NumberStyles.Any, culturer);
                        }
                        catch (FormatException)
                        {
                            value = internalSchedule.GetCellText(SectionType.Body, i, j);
                        }
                    }

                    cells.Add(value);
                }

                result.Add(cells);
            }

            // Restores each field's saved format by index, so the schedule keeps its original
            // formatting after the call and only the reading above sees the temporary formats.
            for (var i = 0; i < fieldCount; i++)
            {
                var internalField = internalSchedule.Definition.GetField(i);

                internalField.SetFormatOptions(formatOptionsCollection[i]);
            }

            Services.TransactionClose();

            return result;
        }

        /// <summary>
        /// Sets a group footer from one choice. None and unknown values hide it; the other cases
        /// turn on the footer plus the title and count flags their names include. Flags that a case
        /// does not name are left as they are, so a newly created field keeps its defaults.
        /// </summary>
        internal static void SetFooter(ScheduleSortGroupField value, ScheduleFooter type)
        {
            switch (type)
            {
                case ScheduleFooter.None:
                    value.ShowFooter = false;
                    break;
                case ScheduleFooter.TitleCountTotals:
                    value.ShowFooterTitle = true;
                    value.ShowFooterCount = true;
                    value.ShowFooter = true;
                    break;
                case ScheduleFooter.TitleTotals:
                    value.ShowFooterTitle = true;
                    value.ShowFooter = true;
                    break;
                case ScheduleFooter.CountTotals:
                    value.ShowFooterCount = true;
                    value.ShowFooter = true;
                    break;
                case ScheduleFooter.Totals:
                    value.ShowFooter = true;
                    break;
                default:
                    value.ShowFooter = false;
                    break;
            }
        }

        /// <summary>
        /// Applies the same mapping to the grand totals of the whole definition. Because the
        /// definition already exists, title and count flags that are already on stay on, and None
        /// or an unknown value only hides the grand total.
        /// </summary>
        internal static void SetGrand(ScheduleDefinition value, ScheduleFooter type)
        {
            switch (type)
            {
                case ScheduleFooter.None:
                    value.ShowGrandTotal = false;
                    break;
                case ScheduleFooter.TitleCountTotals:
                    value.ShowGrandTotalTitle = true;
                    value.ShowGrandTotalCount = true;
                    value.ShowGrandTotal = true;
                    break;
                case ScheduleFooter.TitleTotals:
                    value.ShowGrandTotalTitle = true;
                    value.ShowGrandTotal = true;
                    break;
                case ScheduleFooter.CountTotals:
                    value.ShowGrandTotalCount = true;
                    value.ShowGrandTotal = true;
                    break;
                case ScheduleFooter.Totals:
                    value.ShowGrandTotal = true;
                    break;
                default:
                    value.ShowGrandTotal = false;
                    break;
            }
        }

        /// <summary>
        ///     Schedule.SortingGrouping
        /// </summary>
        public static ScheduleView SortingGrouping(ScheduleView scheduleView,
            List<string> name,
            [DefaultArgument("null")] List<object> sortOrder,
            [DefaultArgument("null")] List<bool> header,
            [DefaultArgument("null")] List<object> footer,
            [DefaultArgument("null")] List<bool> blankLine,
            [DefaultArgument("Util.Dif(\"ScheduleFooter.None\")")] object grandTotals,
            [DefaultArgument("null")] string customTitle,
            bool itemize = false)
        {
            // default parameters
            var count = name.Count;

            // A null sortOrder means ascending for each name, and a null footer means Totals for
            // each. Header and blankLine are also replaced when their length differs from name.
            // SortOrder and footer lists are not length-checked, so a shorter one fails inside the
            // try below.
            if (sortOrder == null)
            {
                sortOrder = Enumerable.Repeat<object>(ScheduleSortOrder.Ascending, count).ToList();
            }

            if (header == null || header.Count != count)
            {
                header = Enumerable.Repeat(false, count).ToList();
            }

            if (footer == null)
            {
                footer = Enumerable.Repeat<object>(ScheduleFooter.Totals, count).ToList();
            }

            if (blankLine == null || blankLine.Count != count)
            {
                blankLine = Enumerable.Repeat(false, count).ToList();
            }

            var internalSchedule = scheduleView.InternalElement as ViewSchedule;
            var definition = internalSchedule.Definition;
            var transactionName =
                $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            Services.TransactionEnsure(internalSchedule.Document, transactionName);

            // Existing sorting and grouping is cleared first, so the result holds only the fields
            // passed in, in the given order.
            if (definition.GetSortGroupFieldCount() != 0)
            {
                definition.ClearSortGroupFields();
            }

            try
            {
                // The projection is lazy, so index errors from shorter lists arise in the foreach
                // inside the try. Example: three names with two footers fail at the third item and
                // surface as an ArgumentException.
                var zip = name.Select((n, i) => new
                {
                    n,
                    s = sortOrder[i],
                    h = header[i],
                    f = footer[i],
                    b = blankLine[i]
                });

                foreach (var item in zip)
                {
                    var sortGroupField = new ScheduleSortGroupField();
                    // Fields are matched by display name; the first match wins, and no match gives
                    // null.
                    var fieldId = definition.GetFieldOrder()
                        .Where(x => definition.GetField(x).GetName() == item.n).FirstOrDefault();

                    if (sortOrder != null)
                    {
                        sortGroupField.SortOrder =
                            (ScheduleSortOrder)Services.ParseToEnum(typeof(ScheduleSortOrder), item.s);
                    }

                    var footerType = (ScheduleFooter)Services.ParseToEnum(typeof(ScheduleFooter), item.f);

                    sortGroupField.FieldId = fieldId;
                    sortGroupField.ShowHeader = item.h;

                    SetFooter(sortGroupField, footerType);

                    sortGroupField.ShowBlankLine = item.b;

                    definition.AddSortGroupField(sortGroupField);
                }

                // The grand-total choice applies once to the whole schedule. A null customTitle
                // keeps the existing title.
                var footerGrand = (ScheduleFooter)Services.ParseToEnum(typeof(ScheduleFooter), grandTotals);

                SetGrand(definition, footerGrand);

                if (customTitle != null)
                {
                    definition.GrandTotalTitle = customTitle;
                }

                // IsItemized is always written, so the default false turns itemizing off even if
                // it was on.
                definition.IsItemized = itemize;
            }
            catch (Exception)
            {
                // Every failure in the block, whatever its cause, is reported with the same
                // key-length message.
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }

            Services.TransactionClose();

            return scheduleView;
        }

        /// <summary>
        ///     Schedule.Formatting
        /// </summary>
        public static ScheduleView Formatting(ScheduleView scheduleView, string name,
            [DefaultArgument("null")] string columnHeading,
            [DefaultArgument("Util.Def(\"ScheduleHeadingOrientation.Horizontal\")")]
            object headingOrientation,
            [DefaultArgument("Util.Def(\"ScheduleHorizontalAlignment.Left\")")]
            object horizontalAlignment,
            [DefaultArgument("false")] bool hidden,
            [DefaultArgument("Util.Def(\"ScheduleFieldDisplayType.Standard\")")]
            object calculate,
            double columnWidth = 0)
        {
            var internalSchedule = scheduleView.InternalElement as ViewSchedule;
            var definition = internalSchedule.Definition;
            // The field is found by display name, first match only. If no field matches,
            // scheduleField is null and the first assignment below throws.
            var scheduleField = definition.GetFieldOrder()
                .Where(x => definition.GetField(x).GetName() == name)
                .Select(x => definition.GetField(x)).FirstOrDefault();
            var transactionName =
                $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            Services.TransactionEnsure(internalSchedule.Document, transactionName);

            // Orientation, alignment and display type are always written from the parsed
            // arguments; only columnHeading and columnWidth have a value that keeps the current
            // setting.
            scheduleField.HeadingOrientation =
                (ScheduleHeadingOrientation)Services.ParseToEnum(typeof(ScheduleHeadingOrientation), headingOrientation);
            scheduleField.HorizontalAlignment =
                (ScheduleHorizontalAlignment)Services.ParseToEnum(typeof(ScheduleHorizontalAlignment),
                    horizontalAlignment);
            scheduleField.DisplayType =
                (ScheduleFieldDisplayType)Services.ParseToEnum(typeof(ScheduleFieldDisplayType), calculate);

            if (columnHeading != null)
            {
                scheduleField.ColumnHeading = columnHeading;
            }

            scheduleField.IsHidden = hidden;

            // A width of 0 keeps the current width. Other values are multiplied by the length
            // factor from Specimens.ToInternalUnits before they are stored.
            if (columnWidth != 0)
            {
                scheduleField.SheetColumnWidth = columnWidth *
                                                 Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
            }

            Services.TransactionClose();

            return scheduleView;
        }

        /// <summary>
        /// Sets one field to show numbers in the document's display units for its unit type, at the
        /// given accuracy and with no unit symbol, overriding the project default. Fields with an
        /// undefined unit type are left alone.
        /// </summary>
        internal static void GetSetField(Document document, ScheduleField field, double accuracy)
        {
            var unitType = field.UnitType;

            if (unitType == UnitType.UT_Undefined) return;

            var units = document.GetUnits();
            var displayUnitType = units.GetFormatOptions(unitType).DisplayUnits;
            var formatOptions = field.GetFormatOptions();

            formatOptions.UseDefault = false;
            formatOptions.DisplayUnits = displayUnitType;

            // For the general display format, accuracy has a floor of 0.000001: an input of 0
            // becomes 0.000001, while 0.01 passes through. Other display units take the value as
            // given.
            if (accuracy < 0.000001 && displayUnitType == DisplayUnitType.DUT_GENERAL)
            {
                accuracy = 0.000001;
            }

            formatOptions.Accuracy = accuracy;
            formatOptions.UnitSymbol = UnitSymbolType.UST_NONE;

            field.SetFormatOptions(formatOptions);
        }

        #endregion
    }

    #endregion
}
