// Stand-in for the element state Orchid's element nodes read and change (level, group, validity, phases, workset,
// design option, copy/monitor, worksharing tooltip), hosts, tags, assemblies and phases; the filters they collect with
// (several classes or categories, a level id rule, elements that intersect an element); moving, turning and copying
// several elements at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Autodesk.Revit.DB
{
    public partial class ElementId
    {
        public ElementId(BuiltInParameter parameterId) : this((long)parameterId) { }
    }

    public partial class Element
    {
        /// <summary>The level the element is on (a wall's base constraint, an instance's level).</summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;

        /// <summary>False once the element is deleted from its document.</summary>
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        /// <summary>The phase the element is created in: its "Phase Created" parameter.</summary>
        public ElementId CreatedPhaseId
        {
            get => IdParameter(BuiltInParameter.PHASE_CREATED);
            set => SetParameter(nameof(BuiltInParameter.PHASE_CREATED), StorageType.ElementId, value);
        }

        /// <summary>The phase the element is demolished in: its "Phase Demolished" parameter.</summary>
        public ElementId DemolishedPhaseId
        {
            get => IdParameter(BuiltInParameter.PHASE_DEMOLISHED);
            set => SetParameter(nameof(BuiltInParameter.PHASE_DEMOLISHED), StorageType.ElementId, value);
        }

        /// <summary>The element's workset: its "Workset" parameter (ELEM_PARTITION_PARAM).</summary>
        public WorksetId WorksetId
        {
            get => get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM) is Parameter p ? new WorksetId(p.AsInteger()) : WorksetId.InvalidWorksetId;
            set => SetParameter(nameof(BuiltInParameter.ELEM_PARTITION_PARAM), StorageType.Integer, value.IntegerValue);
        }

        public DesignOption DesignOption { get; set; }

        /// <summary>The elements this one copies and monitors.</summary>
        public List<ElementId> MonitoredElementIds { get; set; } = new List<ElementId>();

        public IList<ElementId> GetMonitoredLinkElementIds() => MonitoredElementIds.ToList();

        public bool IsMonitoringLinkElement() => MonitoredElementIds.Count > 0;

        /// <summary>Who owns, created and last changed the element, and who asks for it (a worksharing record of the model file).</summary>
        public WorksharingTooltipInfo WorksharingInfo { get; set; }

        /// <summary>The parameters of that name: a parameter's own name, or the label of a built-in one.</summary>
        public IList<Parameter> GetParameters(string name) => ParameterTable.Values
            .Where(p => p.Definition.Name == name || (Enum.TryParse(p.Name, out BuiltInParameter builtIn) && LabelUtils.GetLabelFor(builtIn) == name))
            .ToList();

        // An id parameter; the model file states ids as numbers, which it keeps as integers.
        internal ElementId IdParameter(BuiltInParameter parameterId) => get_Parameter(parameterId)?.Value switch
        {
            ElementId id => id,
            int i => new ElementId(i),
            _ => ElementId.InvalidElementId
        };
    }

    public partial class HostObject : Element
    {
    }

    public partial class CeilingAndFloor : HostObject
    {
    }

    public partial class ModelCurve : CurveElement
    {
    }

    public partial class ModelLine : ModelCurve
    {
    }

    public partial class Phase : Element
    {
    }

    public partial class PhaseArray : IEnumerable
    {
        private readonly List<Phase> phases;

        internal PhaseArray(IEnumerable<Phase> phases) { this.phases = phases.ToList(); }

        public IEnumerator GetEnumerator() => phases.GetEnumerator();
    }

    public partial class DesignOption : Element
    {
    }

    public partial class Group : Element
    {
    }

    public partial class Document
    {
        /// <summary>The document's phases, in the order of their ids.</summary>
        public PhaseArray Phases => new PhaseArray(Elements.Values.OfType<Phase>());
    }

    /// <summary>An assembly: the elements it holds.</summary>
    public partial class AssemblyInstance : Element
    {
        public List<ElementId> MemberIds { get; set; } = new List<ElementId>();

        public ICollection<ElementId> GetMemberIds() => MemberIds.ToList();
    }

    /// <summary>A tag of an element in a view (its owner view); the tag's head point and whether it has a leader (LEADER_LINE).</summary>
    public partial class IndependentTag : Element
    {
        public ElementId TaggedLocalElementId { get; set; } = ElementId.InvalidElementId;

        public bool HasLeader
        {
            get => get_Parameter(BuiltInParameter.LEADER_LINE)?.AsInteger() == 1;
            set => SetParameter(nameof(BuiltInParameter.LEADER_LINE), StorageType.Integer, value ? 1 : 0);
        }

        public XYZ TagHeadPosition { get; set; }
    }

    /// <summary>A room or space tag in a view; the tag's head point and whether it has a leader (LEADER_LINE).</summary>
    public partial class SpatialElementTag : Element
    {
        public ElementId TaggedLocalElementId { get; set; } = ElementId.InvalidElementId;

        public bool HasLeader
        {
            get => get_Parameter(BuiltInParameter.LEADER_LINE)?.AsInteger() == 1;
            set => SetParameter(nameof(BuiltInParameter.LEADER_LINE), StorageType.Integer, value ? 1 : 0);
        }

        public XYZ TagHeadPosition { get; set; }
    }

    /// <summary>Passes elements of any of the classes (or classes derived from them).</summary>
    public partial class ElementMulticlassFilter : ElementQuickFilter
    {
        private readonly List<Type> types;

        public ElementMulticlassFilter(IList<Type> typeList) { types = typeList.ToList(); }

        internal override bool Passes(Element element) => types.Any(x => x.IsInstanceOfType(element));
    }

    /// <summary>Passes elements of any of the categories.</summary>
    public partial class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly List<BuiltInCategory> categories;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { this.categories = categories.ToList(); }

        internal override bool Passes(Element element) => element.Category != null && categories.Any(x => (long)x == element.Category.Id.Value);
    }

    /// <summary>Passes elements whose solids share volume with the element's (touching does not count); never the element itself.</summary>
    public partial class ElementIntersectsElementFilter : ElementSlowFilter
    {
        private readonly Element element;

        public ElementIntersectsElementFilter(Element element) { this.element = element; }

        internal override bool Passes(Element other)
        {
            if (other.Id == element.Id) return false;
            var solids = element.get_Geometry(new Options())?.OfType<Solid>().ToList();
            if (solids == null) return false;
            return other.get_Geometry(new Options())?.OfType<Solid>().Any(x => solids.Any(s => BoxSolids.Intersect(x.Boxes, s.Boxes).Count > 0)) == true;
        }
    }

    /// <summary>Reads the value of one built-in parameter of an element.</summary>
    public partial class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }

        public ElementId Parameter { get; }

        internal Parameter Of(Element element) =>
            Enum.IsDefined(typeof(BuiltInParameter), (int)Parameter.Value) ? element.get_Parameter((BuiltInParameter)(int)Parameter.Value) : null;
    }

    public abstract partial class FilterNumericRuleEvaluator
    {
        internal abstract bool Evaluate(long value, long rule);
    }

    public partial class FilterNumericEquals : FilterNumericRuleEvaluator
    {
        internal override bool Evaluate(long value, long rule) => value == rule;
    }

    /// <summary>Passes elements whose parameter holds an id that the evaluator matches with the rule's id.</summary>
    public partial class FilterElementIdRule : FilterRule
    {
        private readonly ParameterValueProvider provider;

        private readonly FilterNumericRuleEvaluator evaluator;

        private readonly ElementId ruleValue;

        public FilterElementIdRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        {
            provider = valueProvider;
            this.evaluator = evaluator;
            this.ruleValue = ruleValue;
        }

        public override bool ElementPasses(Element element)
        {
            var parameter = provider.Of(element);
            if (parameter == null) return false;
            var id = element.IdParameter((BuiltInParameter)(int)provider.Parameter.Value);
            return id != ElementId.InvalidElementId && evaluator.Evaluate(id.Value, ruleValue.Value);
        }
    }

    public partial class LogicalAndFilter
    {
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) : this(new List<ElementFilter> { filter1, filter2 }) { }
    }

    public partial class Transform
    {
        public Transform(Transform source) : this(source.Origin, source.BasisX, source.BasisY, source.BasisZ) { }
    }

    public partial class FilteredElementCollector
    {
        /// <summary>Elements that no view owns.</summary>
        public FilteredElementCollector WhereElementIsViewIndependent() => WherePasses(new Test(x => x.OwnerViewId == null || x.OwnerViewId == ElementId.InvalidElementId));
    }

    public partial class Reference
    {
        public Reference(Element element) : this(element.Id, ElementReferenceType.REFERENCE_TYPE_NONE) { }
    }

    public static partial class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementsToCopy, XYZ translation) =>
            Copy(document, elementsToCopy, document, Transform.CreateTranslation(translation), null, null);

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (var id in elementsToMove) MoveElement(document, id, translation);
        }

        public static void RotateElements(Document document, ICollection<ElementId> elementsToRotate, Line axis, double angle)
        {
            foreach (var id in elementsToRotate) RotateElement(document, id, axis, angle);
        }
    }

    /// <summary>Who owns, created and last changed an element, and the users who asked for it.</summary>
    public partial class WorksharingTooltipInfo
    {
        public string Owner { get; set; } = string.Empty;

        public string Creator { get; set; } = string.Empty;

        public string LastChangedBy { get; set; } = string.Empty;

        public List<string> Requesters { get; set; } = new List<string>();

        public IList<string> GetRequesters() => Requesters.ToList();
    }

    public partial class RelinquishedItems
    {
        internal List<ElementId> Elements { get; set; } = new List<ElementId>();

        public ICollection<ElementId> GetRelinquishedElements() => Elements.ToList();
    }

    public static partial class WorksharingUtils
    {
        /// <summary>The element's worksharing record; an empty one when the model states none.</summary>
        public static WorksharingTooltipInfo GetWorksharingTooltipInfo(Document document, ElementId elementId)
        {
            var element = Workshared(document).GetElement(elementId) ?? throw new ArgumentException("The element is not in the document.");
            return element.WorksharingInfo ?? new WorksharingTooltipInfo();
        }
    }
}
