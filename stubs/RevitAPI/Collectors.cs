// Stand-in for Revit's collector and category filter members: element types only, the ids collected, category filters by id (inverted or not).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FilteredElementCollector
    {
        public FilteredElementCollector WhereElementIsElementType() => WherePasses(new Test(x => x is ElementType));

        public FilteredElementCollector OfClass(System.Type type) => WherePasses(new ElementClassFilter(type));

        public ICollection<ElementId> ToElementIds() => this.Select(x => x.Id).ToList();
    }

    public partial class ElementCategoryFilter
    {
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }

        /// <summary>Inverted: passes the elements not of the category.</summary>
        public ElementCategoryFilter(ElementId categoryId, bool inverted)
        {
            this.categoryId = categoryId ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(categoryId));
            this.inverted = inverted;
        }
    }
}
