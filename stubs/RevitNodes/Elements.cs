// Stand-in for RevitNodes' wrappers: Dynamo's view of Revit elements, categories, parameters and filters, each holding the Revit object it wraps.
using System.Linq;
using RevitServices.Persistence;
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public abstract partial class Element
    {
        public int Id => InternalElement.Id.IntegerValue;

        public string Name => InternalElement.Name;

        public Category GetCategory => InternalElement.Category == null ? null : new Category(InternalElement.Category);

        public Parameter[] Parameters => InternalElement.Parameters.OfType<DB.Parameter>().Select(x => new Parameter(x)).ToArray();

        public override string ToString() => $"{GetType().Name}(Name = {Name})";

        public override bool Equals(object obj) => obj is Element other && other.InternalElement?.UniqueId == InternalElement?.UniqueId;

        public override int GetHashCode() => InternalElement?.UniqueId.GetHashCode() ?? 0;
    }

    /// <summary>An element of a class that has no wrapper of its own.</summary>
    public partial class UnknownElement : Element
    {
        internal UnknownElement(DB.Element element) { InternalElement = element; }

        public override DB.Element InternalElement { get; }
    }

    public partial class Family : Element
    {
        internal Family(DB.Family family) { InternalFamily = family; }

        internal DB.Family InternalFamily { get; }

        public override DB.Element InternalElement => InternalFamily;
    }

    public partial class FamilyType : Element
    {
        internal FamilyType(DB.FamilySymbol symbol) { InternalFamilySymbol = symbol; }

        internal DB.FamilySymbol InternalFamilySymbol { get; }

        public override DB.Element InternalElement => InternalFamilySymbol;
    }

    public abstract partial class AbstractFamilyInstance : Element
    {
        internal DB.FamilyInstance InternalFamilyInstance { get; set; }

        public override DB.Element InternalElement => InternalFamilyInstance;
    }

    public partial class FamilyInstance : AbstractFamilyInstance
    {
        internal FamilyInstance(DB.FamilyInstance instance) { InternalFamilyInstance = instance; }
    }

    public partial class Level : Element
    {
        internal Level(DB.Level level) { InternalLevel = level; }

        internal DB.Level InternalLevel { get; }

        public override DB.Element InternalElement => InternalLevel;
    }

    public partial class FillPatternElement : Element
    {
        internal FillPatternElement(DB.FillPatternElement pattern) { InternalElement = pattern; }

        public override DB.Element InternalElement { get; }
    }

    public partial class LinePatternElement : Element
    {
        internal LinePatternElement(DB.LinePatternElement pattern) { InternalElement = pattern; }

        public override DB.Element InternalElement { get; }
    }

    public partial class Category
    {
        internal Category(DB.Category category) { InternalCategory = category; }

        internal DB.Category InternalCategory { get; }

        public string Name => InternalCategory.Name;

        public int Id => InternalCategory.Id.IntegerValue;

        public static Category ByName(string name)
        {
            var categories = DocumentManager.Instance.CurrentDBDocument.Settings.Categories.Cast<DB.Category>();
            var category = categories.FirstOrDefault(x => x.Name == name || x.BuiltInCategory.ToString() == name);
            return category == null ? throw new System.ArgumentException($"\"{name}\" is not a category name.") : new Category(category);
        }

        public static Category ById(long id)
        {
            var category = DB.Category.GetCategory(DocumentManager.Instance.CurrentDBDocument, new DB.ElementId(id));
            return category == null ? null : new Category(category);
        }

        public override string ToString() => Name;

        public override bool Equals(object obj) => obj is Category other && other.Id == Id;

        public override int GetHashCode() => Id;
    }

    public partial class Parameter
    {
        internal Parameter(DB.Parameter parameter) { InternalParameter = parameter; }

        internal DB.Parameter InternalParameter { get; }

        public string Name => InternalParameter.Definition.Name;

        public override string ToString() => Name;
    }

    /// <summary>Wraps a Revit element in the Dynamo class that stands for its Revit class.</summary>
    public static partial class ElementWrapper
    {
        /// <summary>
        /// isRevitOwned is never read in this stub. In RevitNodes, it marks whether the wrapped
        /// element belongs to Revit rather than to Dynamo, so that Dynamo does not delete it when
        /// the wrapper goes away.
        /// </summary>
        public static Element ToDSType(this DB.Element element, bool isRevitOwned)
        {
            switch (element)
            {
                case null: return null;
                case DB.FamilyInstance x: return new FamilyInstance(x);
                case DB.FamilySymbol x: return new FamilyType(x);
                case DB.Family x: return new Family(x);
                case DB.Level x: return new Level(x);
                case DB.Wall x: return new Wall(x);
                case DB.ViewSchedule x: return new Views.ScheduleView(x);
                case DB.View x: return new Views.View(x);
                case DB.FillPatternElement x: return new FillPatternElement(x);
                case DB.LinePatternElement x: return new LinePatternElement(x);
                case DB.ParameterFilterElement x: return new Revit.Filter.ParameterFilterElement(x);
                case DB.RevisionCloud x: return new RevisionCloud(x);
                default: return WrapGeometryElement(element) ?? new UnknownElement(element);
            }
        }
    }

    public static partial class ElementSelector
    {
        public static Element ByElementId(long elementId, bool isRevitOwned = true)
        {
            return DocumentManager.Instance.CurrentDBDocument.GetElement(new DB.ElementId(elementId)).ToDSType(isRevitOwned);
        }
    }
}

namespace Revit.Elements.Views
{
    public partial class View : Element
    {
        internal View(DB.View view) { InternalView = view; }

        internal DB.View InternalView { get; }

        public override DB.Element InternalElement => InternalView;
    }
}

namespace Revit.GeometryObjects
{
    /// <summary>Selects Revit geometry objects in Dynamo; held here so that the namespace Orchid imports exists.</summary>
    public static partial class GeometryObjectSelector
    {
    }
}

namespace Revit.Filter
{
    public partial class ParameterFilterElement : Revit.Elements.Element
    {
        internal ParameterFilterElement(DB.ParameterFilterElement filter) { InternalRevitElement = filter ?? throw new System.ArgumentNullException(nameof(filter)); }

        internal DB.ParameterFilterElement InternalRevitElement { get; }

        public override DB.Element InternalElement => InternalRevitElement;
    }

    public partial class FilterRule
    {
        internal FilterRule(DB.FilterRule rule) { InternalFilterRule = rule; }

        internal DB.FilterRule InternalFilterRule { get; }
    }

    public partial class OverrideGraphicSettings
    {
        internal OverrideGraphicSettings(DB.OverrideGraphicSettings settings) { InternalOverrideGraphicSettings = settings; }

        internal DB.OverrideGraphicSettings InternalOverrideGraphicSettings { get; }
    }
}
