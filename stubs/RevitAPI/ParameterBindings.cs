// Stand-in for Revit's parameter bindings: project and shared parameter elements bound to categories through the
// document's BindingMap (kept on the parameter element as IsInstanceBinding and BoundCategories), and the bindings the application creates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class CategorySet
    {
        public bool Insert(Category category)
        {
            if (category == null || Categories.Any(x => x.Id == category.Id)) return false;
            Categories.Add(category);
            return true;
        }
    }

    public partial class ParameterElement
    {
        public bool VariesAcrossGroups { get; set; }

        internal bool IsBound => BoundCategories.Count > 0;

        /// <summary>Whether the binding gives this parameter to the element: instance bindings to instances, type bindings to types.</summary>
        internal bool IsBoundTo(Element element) =>
            IsBound && IsInstanceBinding != (element is ElementType) && element.Category != null && BoundCategories.Any(x => (long)x == element.Category.Id.Value);
    }

    public partial class SharedParameterElement
    {
        public static SharedParameterElement Lookup(Document document, Guid guid) =>
            document.Elements.Values.OfType<SharedParameterElement>().FirstOrDefault(x => x.GuidValue == guid);
    }

    public partial class InternalDefinition
    {
        /// <summary>The parameter element's id, or the built-in parameter's.</summary>
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public void SetAllowVaryBetweenGroups(Document document, bool allowVaryBetweenGroups)
        {
            var parameter = document.GetElement(Id) as ParameterElement;
            if (parameter == null || !parameter.IsInstanceBinding) throw new Autodesk.Revit.Exceptions.InvalidOperationException($"\"{Name}\" is not an instance project parameter.");
            parameter.VariesAcrossGroups = allowVaryBetweenGroups;
        }
    }

    public partial class BindingMap : IEnumerable
    {
        private IEnumerable<ParameterElement> Parameters => document.Elements.Values.OfType<ParameterElement>().Where(x => !(x is GlobalParameter));

        public IEnumerator GetEnumerator() => Parameters.Where(x => x.IsBound).Select(x => this[x.GetDefinition()]).ToList().GetEnumerator();

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(Parameters.Where(x => x.IsBound).Select(x => x.GetDefinition()).ToList(), this);

        /// <summary>
        /// Both Insert overloads ignore the group argument in this stub, while Revit lists the
        /// parameter under that group in the element's properties.
        /// </summary>
        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId) => Bind(key, item, true);

        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup) => Bind(key, item, true);

        public bool ReInsert(Definition key, Binding item) => Bind(key, item, false);

        public bool Remove(Definition key)
        {
            var parameter = Find(key);
            if (parameter == null || !parameter.IsBound) return false;
            parameter.BoundCategories.Clear();
            return true;
        }

        // A shared parameter by its GUID, any other by its name.
        private ParameterElement Find(Definition key) => key is ExternalDefinition external
            ? Parameters.OfType<SharedParameterElement>().FirstOrDefault(x => x.GuidValue == external.GUID)
            : Parameters.FirstOrDefault(x => x.Name == key.Name);

        /// <summary>Binds the definition's parameter element, making it first from an external definition; Insert leaves a bound one as it is.</summary>
        private bool Bind(Definition key, Binding item, bool insert)
        {
            if (key == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(key));
            if (!(item is ElementBinding binding)) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(item));
            var parameter = Find(key);
            if (parameter == null)
            {
                if (key is InternalDefinition) throw new Autodesk.Revit.Exceptions.ArgumentException($"\"{key.Name}\" is not a project parameter.");
                parameter = key is ExternalDefinition external ? new SharedParameterElement { GuidValue = external.GUID } : new ParameterElement();
                parameter.Name = key.Name;
                parameter.DataType = key.GetDataType();
                document.Add(parameter);
            }
            else if (insert && parameter.IsBound)
            {
                return false;
            }
            parameter.IsInstanceBinding = binding is InstanceBinding;
            parameter.BoundCategories = binding.Categories.Categories.Select(x => x.BuiltInCategory).Where(x => x != BuiltInCategory.INVALID).ToList();
            return true;
        }
    }

    public partial class DefinitionBindingMapIterator
    {
        private readonly List<InternalDefinition> keys;
        private int index = -1;

        internal DefinitionBindingMapIterator(List<InternalDefinition> keys, BindingMap map)
        {
            this.keys = keys;
        }

        public Definition Key => keys[index];

        public bool MoveNext() => ++index < keys.Count;

        public void Reset() => index = -1;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    /// <summary>Makes the application's sets and bindings (both bindings typed alike, as Orchid picks one or the other in a conditional).</summary>
    public partial class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();

        public ElementBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);

        public ElementBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public Autodesk.Revit.Creation.Application Create => new Autodesk.Revit.Creation.Application();
    }
}
