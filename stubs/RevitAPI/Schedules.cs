// Stand-in for Revit's schedules: a schedule lists the elements of its category, one column per field (a parameter of
// theirs), sorted and grouped by its sort/group fields; its table is computed from the model when read. Also the older
// units API (UnitType, DisplayUnitType, UnitSymbolType) that schedule field formatting uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SectionType
    {
        None = -1,
        Header = 0,
        Body = 1,
        Summary = 2,
        Footer = 3
    }

    public enum ScheduleSortOrder
    {
        Ascending = 0,
        Descending = 1
    }

    public enum ScheduleHeadingOrientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ScheduleHorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public enum ScheduleFieldDisplayType
    {
        Standard = 0,
        Totals = 1,
        MinMax = 2,
        Max = 3,
        Min = 4
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_GENERAL = -1,
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_SQUARE_FEET = 12,
        DUT_SQUARE_METERS = 14,
        DUT_CUBIC_FEET = 19,
        DUT_CUBIC_METERS = 21
    }

    public enum UnitSymbolType
    {
        UST_NONE = 0,
        UST_M = 101,
        UST_MM = 103,
        UST_FOOT_SINGLE_QUOTE = 107,
        UST_M_SUP_2 = 301,
        UST_FT_SUP_2 = 305,
        UST_M_SUP_3 = 401,
        UST_FT_SUP_3 = 404
    }

    /// <summary>The older units API: a display unit, its accuracy and symbol; UseDefault takes the document's.</summary>
    public partial class FormatOptions
    {
        private static readonly Dictionary<DisplayUnitType, (ForgeTypeId Unit, string Symbol)> Known = new Dictionary<DisplayUnitType, (ForgeTypeId, string)>
        {
            { DisplayUnitType.DUT_METERS, (UnitTypeId.Meters, "m") },
            { DisplayUnitType.DUT_MILLIMETERS, (UnitTypeId.Millimeters, "mm") },
            { DisplayUnitType.DUT_DECIMAL_FEET, (UnitTypeId.Feet, "'") },
            { DisplayUnitType.DUT_SQUARE_METERS, (UnitTypeId.SquareMeters, "m²") },
            { DisplayUnitType.DUT_SQUARE_FEET, (UnitTypeId.SquareFeet, "ft²") },
            { DisplayUnitType.DUT_CUBIC_METERS, (UnitTypeId.CubicMeters, "m³") },
            { DisplayUnitType.DUT_CUBIC_FEET, (UnitTypeId.CubicFeet, "ft³") }
        };

        public FormatOptions() { UseDefault = true; }

        public FormatOptions(FormatOptions other)
        {
            unitTypeId = other.unitTypeId;
            UseDefault = other.UseDefault;
            DisplayUnits = other.DisplayUnits;
            Accuracy = other.Accuracy;
            UnitSymbol = other.UnitSymbol;
        }

        internal FormatOptions(DisplayUnitType displayUnits, double accuracy)
        {
            DisplayUnits = displayUnits;
            Accuracy = accuracy;
        }

        public bool UseDefault { get; set; }

        public DisplayUnitType DisplayUnits { get; set; } = DisplayUnitType.DUT_GENERAL;

        public double Accuracy { get; set; } = 0.01;

        public UnitSymbolType UnitSymbol { get; set; }

        /// <summary>A value in internal units as text: in the display unit, rounded to the accuracy, with the symbol if one is set.</summary>
        internal string Format(double value)
        {
            var symbol = string.Empty;
            if (Known.TryGetValue(DisplayUnits, out var known))
            {
                value = UnitUtils.ConvertFromInternalUnits(value, known.Unit);
                if (UnitSymbol != UnitSymbolType.UST_NONE) symbol = " " + known.Symbol;
            }
            var accuracy = Accuracy > 0 ? Accuracy : 0.01;
            var decimals = System.Math.Max(0, (int)System.Math.Ceiling(-System.Math.Log10(accuracy) - 1e-9));
            var rounded = System.Math.Round(value / accuracy) * accuracy;
            return rounded.ToString("F" + decimals, CultureInfo.InvariantCulture) + symbol;
        }
    }

    public partial class Units
    {
        /// <summary>The document's display unit for a unit type (older API), at Revit's default accuracy for it.</summary>
        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            // Here area and volume take metric or imperial units from the length unit alone, while
            // Revit keeps a separate format for each unit type.
            var metric = units[SpecTypeId.Length].Equals(UnitTypeId.Millimeters);
            switch (unitType)
            {
                case UnitType.UT_Length: return metric ? new FormatOptions(DisplayUnitType.DUT_MILLIMETERS, 1) : new FormatOptions(DisplayUnitType.DUT_DECIMAL_FEET, 0.01);
                case UnitType.UT_Area: return new FormatOptions(metric ? DisplayUnitType.DUT_SQUARE_METERS : DisplayUnitType.DUT_SQUARE_FEET, 0.01);
                case UnitType.UT_Volume: return new FormatOptions(metric ? DisplayUnitType.DUT_CUBIC_METERS : DisplayUnitType.DUT_CUBIC_FEET, 0.01);
                default: return new FormatOptions(DisplayUnitType.DUT_GENERAL, 0.01);
            }
        }
    }

    /// <summary>The id of a field within its schedule (its place in the order fields were added).</summary>
    public partial class ScheduleFieldId : IEquatable<ScheduleFieldId>
    {
        public ScheduleFieldId(int id) { IntegerValue = id; }

        public int IntegerValue { get; }

        public bool Equals(ScheduleFieldId other) => other is not null && other.IntegerValue == IntegerValue;

        public override bool Equals(object obj) => Equals(obj as ScheduleFieldId);

        public override int GetHashCode() => IntegerValue;
    }

    /// <summary>A column of a schedule: the parameter (by name) it shows, its heading and its look.
    /// UnitType says what the values measure (the model file gives it, UT_Undefined when they are no measure).</summary>
    public partial class ScheduleField
    {
        private FormatOptions formatOptions = new FormatOptions();

        internal ScheduleDefinition Definition { get; set; }

        public string Name { get; set; }

        private string columnHeading;

        public string ColumnHeading
        {
            get => columnHeading ?? Name;
            set => columnHeading = value;
        }

        public UnitType UnitType { get; set; } = UnitType.UT_Undefined;

        public bool IsHidden { get; set; }

        public ScheduleHeadingOrientation HeadingOrientation { get; set; }

        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }

        public ScheduleFieldDisplayType DisplayType { get; set; }

        /// <summary>The column's width on a sheet, in feet.</summary>
        public double SheetColumnWidth { get; set; } = 1.0 / 12;

        /// <summary>
        /// The id here is the field's current position in the list, so it changes when fields are
        /// moved or removed; in Revit a field's id stays the same and its index is separate.
        /// </summary>
        public ScheduleFieldId FieldId => new ScheduleFieldId(Definition.Fields.IndexOf(this));

        public string GetName() => Name;

        public FormatOptions GetFormatOptions() => new FormatOptions(formatOptions);

        public void SetFormatOptions(FormatOptions formatOptions) => this.formatOptions = new FormatOptions(formatOptions);

        /// <summary>The cell text of the field for an element, as the schedule shows it.</summary>
        internal string Text(Element element)
        {
            var parameter = element.LookupParameter(Name);
            if (parameter == null || !parameter.HasValue) return string.Empty;
            if (parameter.StorageType == StorageType.Double && UnitType != UnitType.UT_Undefined)
            {
                var options = formatOptions.UseDefault ? element.Document.GetUnits().GetFormatOptions(UnitType) : formatOptions;
                return options.Format(parameter.AsDouble());
            }
            return parameter.AsValueString() ?? string.Empty;
        }
    }

    public partial class ScheduleSortGroupField
    {
        public ScheduleSortGroupField() { }

        public ScheduleSortGroupField(ScheduleFieldId fieldId) { FieldId = fieldId; }

        public ScheduleFieldId FieldId { get; set; }

        public ScheduleSortOrder SortOrder { get; set; }

        public bool ShowHeader { get; set; }

        public bool ShowFooter { get; set; }

        public bool ShowFooterTitle { get; set; }

        public bool ShowFooterCount { get; set; }

        public bool ShowBlankLine { get; set; }
    }

    /// <summary>What a schedule lists (the elements of CategoryId) and how: its fields, sorting, grouping and totals.</summary>
    public partial class ScheduleDefinition
    {
        private List<ScheduleField> fields = new List<ScheduleField>();

        private readonly List<ScheduleSortGroupField> sortGroupFields = new List<ScheduleSortGroupField>();

        public ElementId CategoryId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Revit's ScheduleDefinition has no public list of fields; fields are added there through
        /// AddField with a SchedulableField.
        /// </summary>
        public List<ScheduleField> Fields
        {
            get
            {
                foreach (var item in fields) item.Definition = this;
                return fields;
            }
            set => fields = value ?? new List<ScheduleField>();
        }

        public bool IsItemized { get; set; } = true;

        public bool ShowGrandTotal { get; set; }

        public bool ShowGrandTotalTitle { get; set; }

        public bool ShowGrandTotalCount { get; set; }

        public string GrandTotalTitle { get; set; } = "Grand total";

        public int GetFieldCount() => Fields.Count;

        public ScheduleField GetField(int index)
        {
            if (index < 0 || index >= Fields.Count) throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(index));
            return Fields[index];
        }

        public ScheduleField GetField(ScheduleFieldId fieldId) => GetField(fieldId?.IntegerValue ?? -1);

        public IList<ScheduleFieldId> GetFieldOrder() => Fields.Select(x => x.FieldId).ToList();

        public int GetSortGroupFieldCount() => sortGroupFields.Count;

        public IList<ScheduleSortGroupField> GetSortGroupFields() => sortGroupFields.ToList();

        public void ClearSortGroupFields() => sortGroupFields.Clear();

        public void AddSortGroupField(ScheduleSortGroupField sortGroupField)
        {
            if (sortGroupField?.FieldId == null || sortGroupField.FieldId.IntegerValue < 0 || sortGroupField.FieldId.IntegerValue >= Fields.Count)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field is not in the schedule.");
            sortGroupFields.Add(sortGroupField);
        }

        /// <summary>The fields that may be added: the parameters the elements of the category carry.</summary>
        public IList<SchedulableField> GetSchedulableFields() =>
            Elements().SelectMany(x => x.ParameterTable.Keys).Distinct().OrderBy(x => x).Select(x => new SchedulableField(x)).ToList();

        internal Document Document { get; set; }

        internal IEnumerable<Element> Elements() => Document.Elements.Values
            .Where(x => !(x is ElementType) && !(x is View) && !(x is GraphicsStyle) && x.Category != null && x.Category.Id == CategoryId);
    }

    /// <summary>A parameter a schedule can show.</summary>
    public partial class SchedulableField
    {
        internal SchedulableField(string name) { Name = name; }

        internal string Name { get; }

        /// <summary>
        /// The document argument is ignored here; Revit uses it to look up the parameter's name.
        /// </summary>
        public string GetName(Document document) => Name;
    }

    public partial class ViewSchedule : View
    {
        private ScheduleDefinition definition = new ScheduleDefinition();

        public ViewSchedule() => ViewType = ViewType.Schedule;

        public ScheduleDefinition Definition
        {
            get
            {
                definition.Document = Document;
                return definition;
            }
            set => definition = value ?? new ScheduleDefinition();
        }

        public TableData GetTableData() => new TableData(this);

        public string GetCellText(SectionType sectionType, int row, int column) => GetTableData().GetSectionData(sectionType).GetCellText(row, column);

        /// <summary>The body: a row of headings, then a row per element (per group when not itemized), in the sort fields' order.</summary>
        internal List<List<string>> Body()
        {
            var fields = Definition.Fields.Where(x => !x.IsHidden).ToList();
            var rows = Definition.Elements().Select(e => Definition.Fields.Select(f => f.Text(e)).ToList()).ToList();
            IOrderedEnumerable<List<string>> sorted = null;
            foreach (var sort in Definition.GetSortGroupFields())
            {
                var index = sort.FieldId.IntegerValue;
                Func<List<string>, IComparable> key = row => double.TryParse(row[index], NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (IComparable)(1, d, string.Empty) : (2, 0.0, row[index]);
                sorted = sorted == null
                    ? (sort.SortOrder == ScheduleSortOrder.Ascending ? rows.OrderBy(key) : rows.OrderByDescending(key))
                    : (sort.SortOrder == ScheduleSortOrder.Ascending ? sorted.ThenBy(key) : sorted.ThenByDescending(key));
            }
            var ordered = (sorted ?? (IEnumerable<List<string>>)rows).ToList();
            if (!Definition.IsItemized && Definition.GetSortGroupFieldCount() > 0)
            {
                var keys = Definition.GetSortGroupFields().Select(x => x.FieldId.IntegerValue).ToList();
                ordered = ordered.GroupBy(row => string.Join("\u0001", keys.Select(k => row[k])))
                    .Select(g => Enumerable.Range(0, Definition.Fields.Count).Select(i => g.Select(r => r[i]).Distinct().Count() == 1 ? g.First()[i] : string.Empty).ToList())
                    .ToList();
            }
            var visible = fields.Select(x => x.FieldId.IntegerValue).ToList();
            var body = new List<List<string>> { fields.Select(x => x.ColumnHeading).ToList() };
            body.AddRange(ordered.Select(row => visible.Select(i => row[i]).ToList()));
            return body;
        }
    }

    public partial class TableData
    {
        private readonly ViewSchedule schedule;

        internal TableData(ViewSchedule schedule) { this.schedule = schedule; }

        public TableSectionData GetSectionData(SectionType sectionType) => new TableSectionData(schedule, sectionType);
    }

    /// <summary>A section of a schedule's table; the body is read from the model, the header holds the schedule's name.</summary>
    public partial class TableSectionData
    {
        private readonly ViewSchedule schedule;

        private readonly SectionType sectionType;

        private List<List<string>> cells;

        internal TableSectionData(ViewSchedule schedule, SectionType sectionType)
        {
            this.schedule = schedule;
            this.sectionType = sectionType;
            RefreshData();
        }

        public int NumberOfRows => cells.Count;

        public int NumberOfColumns => cells.Count == 0 ? 0 : cells.Max(x => x.Count);

        public string GetCellText(int row, int column)
        {
            if (row < 0 || row >= NumberOfRows || column < 0 || column >= NumberOfColumns)
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The cell is outside the section.");
            return column < cells[row].Count ? cells[row][column] : string.Empty;
        }

        public void RefreshData()
        {
            cells = sectionType == SectionType.Body ? schedule.Body()
                : sectionType == SectionType.Header ? new List<List<string>> { new List<string> { schedule.Name } }
                : new List<List<string>>();
        }
    }
}
