// Stand-in for Revit's categories in depth: what each category allows, subcategories and the graphics styles behind them, line and fill patterns.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum CategoryType
    {
        Invalid = 0,
        Model = 1,
        Annotation = 2,
        Internal = 3,
        AnalyticalModel = 4
    }

    public enum GraphicsStyleType
    {
        Projection = 0,
        Cut = 1
    }

    public partial class Category
    {
        /// <summary>What Revit fixes for a built-in category: its type, bound parameters, subcategories, material quantities.</summary>
        private static readonly Dictionary<BuiltInCategory, (CategoryType Type, bool BoundParameters, bool Subcategories, bool MaterialQuantities)> Kinds =
            new Dictionary<BuiltInCategory, (CategoryType, bool, bool, bool)>
            {
                [BuiltInCategory.OST_Walls] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_Levels] = (CategoryType.Annotation, true, false, false),
                [BuiltInCategory.OST_Lines] = (CategoryType.Model, false, true, false),
                [BuiltInCategory.OST_ImportObjectStyles] = (CategoryType.Model, false, false, false),
                [BuiltInCategory.OST_LightingFixtures] = (CategoryType.Model, true, true, false),
                [BuiltInCategory.OST_Grids] = (CategoryType.Annotation, true, false, false),
                [BuiltInCategory.OST_Rooms] = (CategoryType.Model, true, false, false),
                [BuiltInCategory.OST_Doors] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_Windows] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_Floors] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_Roofs] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_GenericModel] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_CurtainWallPanels] = (CategoryType.Model, true, true, true),
                [BuiltInCategory.OST_Assemblies] = (CategoryType.Model, true, false, false),
                [BuiltInCategory.OST_Materials] = (CategoryType.Internal, true, false, false),
                [BuiltInCategory.OST_Dimensions] = (CategoryType.Annotation, true, true, false),
                [BuiltInCategory.OST_DoorTags] = (CategoryType.Annotation, true, true, false),
                [BuiltInCategory.OST_RoomTags] = (CategoryType.Annotation, true, true, false),
                [BuiltInCategory.OST_AreaTags] = (CategoryType.Annotation, true, true, false),
                [BuiltInCategory.OST_MEPSpaceTags] = (CategoryType.Annotation, true, true, false)
            };

        internal Category(ElementId id, string name, Category parent)
        {
            Id = id;
            Name = name;
            Parent = parent;
        }

        internal readonly Dictionary<GraphicsStyleType, ElementId> LinePatternIds = new Dictionary<GraphicsStyleType, ElementId>();

        /// <summary>
        /// A built-in category missing from the table gets a fixed answer here (model, binds
        /// parameters, takes subcategories, no material quantities), unlike Revit, which reports
        /// each category's own values.
        /// </summary>
        private (CategoryType Type, bool BoundParameters, bool Subcategories, bool MaterialQuantities) Kind =>
            Parent != null ? (Parent.CategoryType, false, false, false)
            : Kinds.TryGetValue(BuiltInCategory, out var kind) ? kind : (CategoryType.Model, true, true, false);

        public CategoryType CategoryType => Kind.Type;

        public bool AllowsBoundParameters => Kind.BoundParameters;

        public bool CanAddSubcategory => Kind.Subcategories;

        public bool HasMaterialQuantities => Kind.MaterialQuantities;

        /// <summary>Built-in categories and subcategories alike can be edited; none of the stand-in's is read-only.</summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// The view argument is ignored and only the category type decides, whereas Revit answers
        /// per view.
        /// </summary>
        public bool get_AllowsVisibilityControl(View view) => CategoryType == CategoryType.Model || CategoryType == CategoryType.Annotation;

        public ElementId GetLinePatternId(GraphicsStyleType graphicsStyleType) =>
            LinePatternIds.TryGetValue(graphicsStyleType, out var id) ? id : ElementId.InvalidElementId;
    }

    public partial class Settings
    {
        /// <summary>Set once by the document; the categories then take in the subcategories its graphics styles stand for.</summary>
        internal Document Document
        {
            get => Categories.Document;
            set
            {
                Categories.Document = value;
                foreach (var style in value.Elements.Values.OfType<GraphicsStyle>().Where(x => x.GraphicsStyleType == GraphicsStyleType.Projection))
                {
                    var parent = Categories.FirstOrDefault(x => x.Id == style.Category?.Id);
                    if (parent == null || parent.SubCategories.Any(x => x.Id == style.Id)) continue;
                    var subcategory = new Category(style.Id, style.Name, parent);
                    if (style.LinePatternId != null) subcategory.LinePatternIds[GraphicsStyleType.Projection] = style.LinePatternId;
                    parent.SubCategories.Categories.Add(subcategory);
                }
            }
        }
    }

    public partial class Categories
    {
        internal Document Document { get; set; }

        /// <summary>Revit's API also names the getter get_Item, so the indexer's own accessor goes by another name.</summary>
        [System.Runtime.CompilerServices.IndexerName("ItemOf")]
        public Category this[BuiltInCategory categoryId] => get_Item(categoryId);

        public Category get_Item(BuiltInCategory categoryId) => Categories.FirstOrDefault(x => x.Id.Value == (long)categoryId);

        /// <summary>A new subcategory, with the graphics style that holds its look, under a category that takes subcategories.</summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (parentCategory == null || parentCategory.Parent != null || !parentCategory.CanAddSubcategory)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The category cannot have subcategories.");
            if (string.IsNullOrWhiteSpace(name) || parentCategory.SubCategories.Any(x => x.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is empty or already in use.");
            // Only a projection style is created for the new subcategory; Revit also gives a model
            // subcategory a cut style.
            var style = new GraphicsStyle { Name = name, Category = parentCategory, GraphicsStyleType = GraphicsStyleType.Projection };
            Document.Add(style);
            var subcategory = new Category(style.Id, name, parentCategory);
            parentCategory.SubCategories.Categories.Add(subcategory);
            return subcategory;
        }
    }

    /// <summary>The look of a category or subcategory; a subcategory's style has the subcategory's id.</summary>
    public partial class GraphicsStyle : Element
    {
        public GraphicsStyleType GraphicsStyleType { get; set; }

        public ElementId LinePatternId { get; set; }

        public Category GraphicsStyleCategory => Document == null ? null : Category.GetCategory(Document, Id);
    }

    /// <summary>A model or detail line.</summary>
    public partial class CurveElement : Element
    {
        public Element LineStyle { get; set; }
    }

    public partial class LinePatternElement : Element
    {
    }

    public partial class FillPatternElement : Element
    {
    }
}
