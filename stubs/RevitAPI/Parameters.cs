// Stand-in for Revit's parameter definitions and bindings: built-in parameters, project/shared/global parameter
// elements, the categories they are bound to, the shared parameter file, and the document's categories.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameter
    {
        INVALID = -1,
        LEVEL_IS_BUILDING_STORY = -1000000,
        LEVEL_IS_STRUCTURAL,
        LEVEL_ROOM_COMPUTATION_HEIGHT,
        FAMILY_CONTENT_PART_TYPE,
        SPATIAL_ELEMENT_HAS_CALCULATION_POINT,
        VIEW_PHASE,
        VIEWPORT_SHEET_NUMBER,
        DEFAULT_VIEW_TEMPLATE,
        OPTION_SET_ID,
        RBS_CABLETRAY_HEIGHT_PARAM,
        RBS_CABLETRAY_WIDTH_PARAM,
        RBS_CONDUIT_DIAMETER_PARAM,
        RBS_CURVE_DIAMETER_PARAM,
        RBS_CURVE_HEIGHT_PARAM,
        RBS_CURVE_WIDTH_PARAM,
        RBS_PIPE_DIAMETER_PARAM,
        RBS_DUCT_SYSTEM_TYPE_PARAM,
        RBS_PIPING_SYSTEM_TYPE_PARAM,
        PROPERTY_SET_ANALYSIS_TYPE_PARAM,
        PHASE_CREATED,
        PHASE_DEMOLISHED,
        ELEM_PARTITION_PARAM,
        LEADER_LINE,
        WALL_BASE_CONSTRAINT,
        FAMILY_LEVEL_PARAM,
        LEVEL_PARAM,
        SCHEDULE_SHEET_NUMBER,
        ROOM_LEVEL_ID,
        LEADER_OFFSET_SHEET
    }

    public partial class Element
    {
        /// <summary>
        /// This stub finds the parameter by the enum member's name, so it finds any parameter
        /// carrying that name; Revit finds a built-in parameter by its id, whatever the parameter
        /// is called.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId) => LookupParameter(parameterId.ToString());
    }

    public partial class Parameter
    {
        public Element Element { get; internal set; }

        private ParameterElement ParameterElement => Element?.Document?.Elements.Values.OfType<ParameterElement>().FirstOrDefault(x => x.Name == Name);

        /// <summary>The definition of the project, shared or global parameter of this name, else a built-in one.</summary>
        public Definition Definition => ParameterElement?.GetDefinition() ?? new InternalDefinition(Name, BuiltInSpecs.Of(Name))
        {
            Id = Enum.TryParse(Name, out BuiltInParameter builtIn) && builtIn != BuiltInParameter.INVALID ? new ElementId((long)builtIn) : ElementId.InvalidElementId
        };

        public bool IsShared => ParameterElement is SharedParameterElement;

        public bool Set(double value) => Store(StorageType.Double, value);
    }

    public partial class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ForgeTypeId dataType) : base(name, dataType) { }
    }

    /// <summary>A definition read from the shared parameter file.</summary>
    public partial class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId dataType) : base(name, dataType) { }
    }

    /// <summary>A project parameter; its binding is given by the model file fields IsInstanceBinding and BoundCategories.</summary>
    public partial class ParameterElement : Element
    {
        public ForgeTypeId DataType { get; set; } = new ForgeTypeId(string.Empty);

        public bool IsInstanceBinding { get; set; } = true;

        public List<BuiltInCategory> BoundCategories { get; set; } = new List<BuiltInCategory>();

        public InternalDefinition GetDefinition() => new InternalDefinition(Name, DataType) { Id = Id };
    }

    public partial class SharedParameterElement : ParameterElement
    {
        public Guid GuidValue { get; set; }
    }

    public partial class GlobalParameter : ParameterElement
    {
    }

    public abstract partial class Binding
    {
    }

    public abstract partial class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }

        public CategorySet Categories { get; }
    }

    public partial class InstanceBinding : ElementBinding
    {
        internal InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public partial class TypeBinding : ElementBinding
    {
        internal TypeBinding(CategorySet categories) : base(categories) { }
    }

    public partial class CategorySet : IEnumerable
    {
        internal readonly List<Category> Categories = new List<Category>();

        public IEnumerator GetEnumerator() => Categories.GetEnumerator();
    }

    /// <summary>The bindings of the document's project and shared parameters to categories.</summary>
    public partial class BindingMap
    {
        private readonly Document document;

        internal BindingMap(Document document) { this.document = document; }

        public Binding this[Definition key]
        {
            get
            {
                var parameter = document.Elements.Values.OfType<ParameterElement>().FirstOrDefault(x => x.Name == key.Name && x.IsBound);
                if (parameter == null) return null;
                var categories = new CategorySet();
                categories.Categories.AddRange(parameter.BoundCategories.Select(x => Category.GetCategory(document, new ElementId((long)x))));
                return parameter.IsInstanceBinding ? new InstanceBinding(categories) : new TypeBinding(categories);
            }
        }
    }

    public partial class Document
    {
        public BindingMap ParameterBindings => new BindingMap(this);
    }

    public partial class Category
    {
        public BuiltInCategory BuiltInCategory => Enum.IsDefined(typeof(BuiltInCategory), (int)Id.Value) ? (BuiltInCategory)Id.Value : BuiltInCategory.INVALID;

        public Category Parent { get; internal set; }

        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        public static Category GetCategory(Document document, ElementId categoryId)
        {
            var all = document.Settings.Categories.Concat(document.Settings.Categories.SelectMany(x => x.SubCategories));
            return all.FirstOrDefault(x => x.Id == categoryId);
        }
    }

    public partial class CategoryNameMap : IEnumerable<Category>
    {
        internal readonly List<Category> Categories = new List<Category>();

        public IEnumerator<Category> GetEnumerator() => Categories.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The document's categories: one for each built-in category.</summary>
    public partial class Categories : CategoryNameMap
    {
        internal Categories()
        {
            Categories.AddRange(Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(x => x != BuiltInCategory.INVALID).Select(x => new Category(x)));
        }
    }

    public partial class DefinitionFile
    {
        internal DefinitionFile(DefinitionGroups groups) { Groups = groups; }

        public DefinitionGroups Groups { get; }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        internal readonly List<DefinitionGroup> Groups = new List<DefinitionGroup>();

        public IEnumerator<DefinitionGroup> GetEnumerator() => Groups.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal DefinitionGroup(string name) { Name = name; }

        public string Name { get; }

        public Definitions Definitions { get; } = new Definitions();
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        internal readonly List<Definition> Items = new List<Definition>();

        public IEnumerator<Definition> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
