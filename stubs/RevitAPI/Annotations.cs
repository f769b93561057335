// Stand-in for Revit's tags and dimension styles: element tags, room, space and area tags, kept as plain elements of the view they are drawn in, and the style of a dimension type.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TagMode
    {
        TM_ADDBY_CATEGORY = 0,
        TM_ADDBY_MULTICATEGORY = 1,
        TM_ADDBY_MATERIAL = 2
    }

    public enum TagOrientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum SpatialElementTagOrientation
    {
        Horizontal = 0,
        Vertical = 1,
        Model = 2
    }

    /// <summary>A tag of one element in one view; its head is where it is placed.</summary>
    public partial class IndependentTag : Element
    {
        public TagOrientation TagOrientation { get; set; }

        public Element GetTaggedLocalElement() => Document.GetElement(TaggedLocalElementId);

        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            if (!(document.GetElement(ownerDBViewId) is View)) throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a view's.");
            var tagged = document.GetElement(referenceToTag.ElementId) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The reference is not to an element of the document.");
            // The tagMode argument is ignored: the tag comes out the same for every mode, whereas
            // Revit tags by the element's category, by any category or by material according to
            // it.
            var tag = new IndependentTag
            {
                Name = "Tag",
                OwnerViewId = ownerDBViewId,
                TaggedLocalElementId = tagged.Id,
                HasLeader = addLeader,
                TagOrientation = tagOrientation,
                TagHeadPosition = pnt
            };
            document.Add(tag);
            tag.SetParameter(nameof(BuiltInParameter.LEADER_OFFSET_SHEET), StorageType.Integer, addLeader ? 1 : 0);
            return tag;
        }
    }

    /// <summary>A room, space or area tag in a view, placed at a point of the plan.</summary>
    public abstract partial class SpatialElementTag : Element
    {
        public SpatialElementTagOrientation TagOrientation { get; set; }

        public View View => Document.GetElement(OwnerViewId) as View;

        internal void Place(Document document, ElementId viewId, ElementId tagged, UV point)
        {
            Name = GetType().Name;
            OwnerViewId = viewId;
            TaggedLocalElementId = tagged;
            TagHeadPosition = new XYZ(point.U, point.V, 0);
            Location = new LocationPoint(TagHeadPosition);
            document.Add(this);
            SetParameter(nameof(BuiltInParameter.LEADER_OFFSET_SHEET), StorageType.Integer, 0);
        }
    }

    public partial class AreaTagType : FamilySymbol
    {
    }

    public partial class AreaTag : SpatialElementTag
    {
        public Area Area => Document.GetElement(TaggedLocalElementId) as Area;

        public AreaTagType AreaTagType
        {
            get => Document.GetElement(TypeId) as AreaTagType;
            set => TypeId = value?.Id;
        }
    }

    /// <summary>The id of an element of this document (or of a linked one).</summary>
    public partial class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }

        public ElementId HostElementId { get; }
    }

    public enum DimensionStyleType
    {
        Linear = 0,
        Angular = 1,
        Radial = 2,
        ArcLength = 3,
        SpotElevation = 4,
        SpotCoordinate = 5,
        SpotSlope = 6,
        Diameter = 7,
        AlignmentStationLabel = 8,
        LinearFixed = 9
    }

    public partial class DimensionType
    {
        public DimensionStyleType StyleType { get; set; }
    }

}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class RoomTagType : FamilySymbol
    {
    }

    public partial class RoomTag : SpatialElementTag
    {
        public Room Room => Document.GetElement(TaggedLocalElementId) as Room;

        public RoomTagType RoomTagType
        {
            get => Document.GetElement(TypeId) as RoomTagType;
            set => TypeId = value?.Id;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public partial class SpaceTagType : FamilySymbol
    {
    }

    public partial class SpaceTag : SpatialElementTag
    {
        public Space Space => Document.GetElement(TaggedLocalElementId) as Space;

        public SpaceTagType SpaceTagType
        {
            get => Document.GetElement(TypeId) as SpaceTagType;
            set => TypeId = value?.Id;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Mechanical;

    public partial class Document
    {
        public RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            // Only the host id is looked up, so a room inside a linked model cannot be tagged
            // here, unlike Revit, whose LinkElementId can also name a link instance and an element
            // in the linked document.
            if (!(document.GetElement(roomId.HostElementId) is Room room)) throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a room's.");
            var tag = new RoomTag { Category = new Category(BuiltInCategory.OST_RoomTags) };
            tag.Place(document, viewId, room.Id, point);
            return tag;
        }

        public SpaceTag NewSpaceTag(Space space, UV point, View view)
        {
            var tag = new SpaceTag { Category = new Category(BuiltInCategory.OST_MEPSpaceTags) };
            tag.Place(document, view.Id, space.Id, point);
            return tag;
        }

        public AreaTag NewAreaTag(ViewPlan areaViewPlan, Area area, UV point)
        {
            var tag = new AreaTag { Category = new Category(BuiltInCategory.OST_AreaTags) };
            tag.Place(document, areaViewPlan.Id, area.Id, point);
            return tag;
        }
    }
}
