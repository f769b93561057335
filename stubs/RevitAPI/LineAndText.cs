// Stand-in for Revit's line and text attribute types: the types of dimensions, text and filled regions.
namespace Autodesk.Revit.DB
{
    public partial class LineAndTextAttrSymbol : ElementType
    {
    }

    public partial class SpotDimensionType : DimensionType
    {
    }

    public partial class TextElementType : LineAndTextAttrSymbol
    {
    }

    public partial class TextNoteType : TextElementType
    {
    }

    public partial class FilledRegionType : LineAndTextAttrSymbol
    {
    }
}
