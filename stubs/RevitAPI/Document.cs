// Stand-in for Revit's Document: an in-memory table of elements keyed by ElementId, read from a model file.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        IMPERIAL = 0,
        METRIC = 1
    }

    public partial class Document
    {
        internal readonly SortedDictionary<long, Element> Elements = new SortedDictionary<long, Element>();

        public Autodesk.Revit.ApplicationServices.Application Application { get; internal set; }

        public string Title { get; set; }

        public string PathName { get; set; }

        public bool IsFamilyDocument { get; set; }

        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.METRIC;

        public Element GetElement(ElementId id)
        {
            // A null id gives null here, where Revit throws ArgumentNullException.
            return id != null && Elements.TryGetValue(id.Value, out var element) ? element : null;
        }

        public Units GetUnits() => new Units(DisplayUnitSystem);

        internal void Add(Element element)
        {
            if (element.Id == null) element.Id = new ElementId(Elements.Keys.DefaultIfEmpty(0).Max() + 1);
            element.Document = this;
            Elements[element.Id.Value] = element;
        }
    }
}
