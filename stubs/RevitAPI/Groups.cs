// Stand-in for Revit's groups: a group type, its placed groups, and the members a group holds (the elements whose GroupId is the group's).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class GroupType : ElementType
    {
        public GroupSet Groups => new GroupSet(Document.Elements.Values.OfType<Group>().Where(x => x.GroupType == this));
    }

    public partial class GroupSet : IEnumerable
    {
        private readonly List<Group> groups;

        internal GroupSet(IEnumerable<Group> groups) { this.groups = groups.ToList(); }

        public IEnumerator GetEnumerator() => groups.GetEnumerator();
    }

    public partial class Group : Element
    {
        public GroupType GroupType
        {
            get => Document?.GetElement(TypeId) as GroupType;
            set => TypeId = value?.Id;
        }

        public IList<ElementId> GetMemberIds() => Document.Elements.Values.Where(x => x.GroupId == Id).Select(x => x.Id).ToList();
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        /// <summary>A new group of the type at the point: copies of the members of the type's first group, moved as far as the
        /// new group's point lies from that group's (nested groups copied with their members).</summary>
        public Group PlaceGroup(XYZ location, GroupType groupType)
        {
            if (groupType == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(groupType));
            // With no placed group of the type, the new group gets no members, while Revit builds
            // them from the group type itself.
            var model = groupType.Groups.OfType<Group>().FirstOrDefault();
            var group = new Group { Name = groupType.Name, Category = groupType.Category, GroupType = groupType, Location = new LocationPoint(location) };
            document.Add(group);
            if (model != null)
            {
                var translation = location - ((model.Location as LocationPoint)?.Point ?? XYZ.Zero);
                CopyMembers(model, group, translation);
            }
            return group;
        }

        private void CopyMembers(Group from, Group to, XYZ translation)
        {
            foreach (var member in from.GetMemberIds().Select(document.GetElement).ToList())
            {
                var copy = member.Clone();
                document.Add(copy);
                copy.GroupId = to.Id;
                copy.Location?.Map(p => p + translation);
                if (copy.BoundingBox != null) copy.BoundingBox = new BoundingBoxXYZ { Min = copy.BoundingBox.Min + translation, Max = copy.BoundingBox.Max + translation };
                if (member is Group nested) CopyMembers(nested, (Group)copy, translation);
            }
        }
    }
}
