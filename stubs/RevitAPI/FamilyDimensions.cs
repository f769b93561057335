// Stand-in for Revit's dimensions in a family document: a dimension element holding its view, line, references and type.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> references = new List<Reference>();

        public int Size => references.Count;

        public void Append(Reference reference) => references.Add(reference);

        public IEnumerator GetEnumerator() => references.GetEnumerator();
    }

    public partial class DimensionType : LineAndTextAttrSymbol
    {
    }

    public partial class Dimension : Element
    {
        public View View { get; set; }

        public Curve Curve { get; set; }

        public ReferenceArray References { get; set; } = new ReferenceArray();

        public DimensionType DimensionType { get; set; }
    }

    public partial class Document
    {
        /// <summary>Makes elements in a family document; null in a project.</summary>
        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate => IsFamilyDocument ? new Autodesk.Revit.Creation.FamilyItemFactory(this) : null;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    /// <summary>What project and family documents both make: dimensions.</summary>
    public abstract partial class ItemFactoryBase
    {
        internal abstract Autodesk.Revit.DB.Document ItemDocument { get; }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) =>
            NewDimension(view, line, references, null);

        /// <summary>A dimension along the line through at least two references, in the view; the type's default when none is given.</summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (view == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(view));
            if (line == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(line));
            // Only the number of references is checked in this stub; Revit also throws for
            // references it cannot dimension along the given line.
            if (references == null || references.Size < 2) throw new Autodesk.Revit.Exceptions.ArgumentException("A dimension needs at least two references.");
            var dimension = new Dimension { Name = dimensionType?.Name ?? "Linear Dimension", View = view, Curve = line, References = references, DimensionType = dimensionType };
            dimension.Category = new Category(BuiltInCategory.OST_Dimensions);
            dimension.OwnerViewId = view.Id;
            ItemDocument.Add(dimension);
            return dimension;
        }
    }

    public partial class FamilyItemFactory : ItemFactoryBase
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) { this.document = document; }

        internal override Autodesk.Revit.DB.Document ItemDocument => document;
    }

    public partial class Document : ItemFactoryBase
    {
        internal override Autodesk.Revit.DB.Document ItemDocument => document;
    }
}
