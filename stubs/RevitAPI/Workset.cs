// Stand-in for Revit's worksets: records kept in the document (from the model file or created), owned by user name.
// There is no central model here: checking out and relinquishing only record the owner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum WorksetKind
    {
        OtherWorkset = 0,
        UserWorkset = 1,
        FamilyWorkset = 2,
        StandardWorkset = 3,
        ViewWorkset = 4
    }

    public partial class WorksetId : IEquatable<WorksetId>
    {
        public WorksetId(int integerValue) { IntegerValue = integerValue; }

        public static WorksetId InvalidWorksetId => new WorksetId(-1);

        public int IntegerValue { get; }

        public bool Equals(WorksetId other) => other is not null && other.IntegerValue == IntegerValue;

        public override bool Equals(object obj) => Equals(obj as WorksetId);

        public override int GetHashCode() => IntegerValue;

        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);

        public override string ToString() => IntegerValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public partial class Workset
    {
        public WorksetId Id { get; set; }

        public string Name { get; set; }

        public Guid UniqueId { get; set; } = Guid.NewGuid();

        public WorksetKind Kind { get; set; } = WorksetKind.UserWorkset;

        /// <summary>The user name of the user who has the workset checked out, or empty.</summary>
        public string Owner { get; set; } = string.Empty;

        /// <summary>
        /// Unlike Revit, where Workset.Create changes the document and so throws outside an open
        /// transaction, this stub needs no transaction and adds the workset to the list at once.
        /// </summary>
        public static Workset Create(Document document, string name)
        {
            if (!document.IsWorkshared) throw new InvalidOperationException("The document is not workshared.");
            if (document.Worksets.Any(x => x.Kind == WorksetKind.UserWorkset && x.Name == name)) throw new ArgumentException($"A workset named {name} exists.");
            var workset = new Workset { Id = new WorksetId(document.Worksets.Select(x => x.Id.IntegerValue).DefaultIfEmpty(0).Max() + 1), Name = name };
            document.Worksets.Add(workset);
            return workset;
        }
    }

    public partial class Document
    {
        /// <summary>The model's worksets (model file field).</summary>
        public List<Workset> Worksets { get; set; } = new List<Workset>();

        /// <summary>The active workset (model file field); the first user workset when the model names none.</summary>
        public WorksetId ActiveWorksetId
        {
            get => activeWorksetId ?? Worksets.FirstOrDefault(x => x.Kind == WorksetKind.UserWorkset)?.Id ?? WorksetId.InvalidWorksetId;
            set => activeWorksetId = value;
        }

        private WorksetId activeWorksetId;

        public WorksetTable GetWorksetTable() => new WorksetTable(this);
    }

    public partial class WorksetTable
    {
        private readonly Document document;

        internal WorksetTable(Document document) { this.document = document; }

        public Workset GetWorkset(WorksetId id) => document.Worksets.FirstOrDefault(x => x.Id == id);

        public WorksetId GetActiveWorksetId() => document.ActiveWorksetId;
    }

    public partial class FilteredWorksetCollector : IEnumerable<Workset>
    {
        private readonly Document document;

        private WorksetKind? kind;

        public FilteredWorksetCollector(Document document) { this.document = document; }

        public FilteredWorksetCollector OfKind(WorksetKind worksetKind)
        {
            kind = worksetKind;
            return this;
        }

        public IEnumerator<Workset> GetEnumerator() => document.Worksets.Where(x => kind == null || x.Kind == kind).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class TransactWithCentralOptions
    {
    }

    public partial class RelinquishOptions
    {
        public RelinquishOptions(bool relinquishEverything)
        {
            UserWorksets = StandardWorksets = FamilyWorksets = ViewWorksets = relinquishEverything;
            CheckedOutElements = relinquishEverything;
        }

        public bool CheckedOutElements { get; set; }

        public bool UserWorksets { get; set; }

        public bool StandardWorksets { get; set; }

        public bool FamilyWorksets { get; set; }

        public bool ViewWorksets { get; set; }

        /// <summary>Whether worksets of the kind are relinquished.</summary>
        internal bool Worksets(WorksetKind kind) => kind switch
        {
            WorksetKind.UserWorkset => UserWorksets,
            WorksetKind.StandardWorkset => StandardWorksets,
            WorksetKind.FamilyWorkset => FamilyWorksets,
            WorksetKind.ViewWorkset => ViewWorksets,
            _ => false
        };
    }

    public partial class RelinquishedItems
    {
        private readonly List<WorksetId> worksets;

        internal RelinquishedItems(IEnumerable<WorksetId> worksets) { this.worksets = worksets.ToList(); }

        public ICollection<WorksetId> GetRelinquishedWorksets() => worksets.ToList();
    }

    public static partial class WorksharingUtils
    {
        /// <summary>Makes the application's user the owner of the worksets nobody else owns; gives the worksets the user owns.</summary>
        public static ISet<WorksetId> CheckoutWorksets(Document document, ICollection<WorksetId> worksetsToCheckout)
        {
            var user = Workshared(document).Application.Username;
            var worksets = document.Worksets.Where(x => worksetsToCheckout.Contains(x.Id)).ToList();
            worksets.Where(x => string.IsNullOrEmpty(x.Owner)).ToList().ForEach(x => x.Owner = user);
            return new HashSet<WorksetId>(worksets.Where(x => x.Owner == user).Select(x => x.Id));
        }

        /// <summary>
        /// The options argument is never read in this stub. In Revit, it sets how the central model
        /// is accessed, such as a lock callback.
        /// </summary>
        public static RelinquishedItems RelinquishOwnership(Document document, RelinquishOptions generalCategories, TransactWithCentralOptions options)
        {
            var user = Workshared(document).Application.Username;
            var worksets = document.Worksets.Where(x => x.Owner == user && generalCategories.Worksets(x.Kind)).ToList();
            worksets.ForEach(x => x.Owner = string.Empty);
            // Elements the user has checked out (owns) outside worksets the user owns.
            var elements = generalCategories.CheckedOutElements
                ? document.Elements.Values.Where(x => x.WorksharingInfo?.Owner == user).ToList()
                : new List<Element>();
            elements.ForEach(x => x.WorksharingInfo.Owner = string.Empty);
            return new RelinquishedItems(worksets.Select(x => x.Id)) { Elements = elements.Select(x => x.Id).ToList() };
        }

        private static Document Workshared(Document document) => document.IsWorkshared ? document : throw new ArgumentException("The document is not workshared.");
    }
}
