// Stand-in for Revit's families: families, their types (symbols) and instances, loading a family into a project,
// and a family document's FamilyManager, whose family types and family parameters are elements of that document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        /// <summary>
        /// This stub has only the non-structural value, so no other kind can be asked for. Revit's
        /// StructuralType also has Beam, Brace, Column, Footing and UnknownFraming.
        /// </summary>
        NonStructural = 0
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ElementType : Element
    {
    }

    public partial class Family : Element
    {
        public Category FamilyCategory { get; set; }

        /// <summary>The family's named references (reference planes marked "Is Reference"): name to FamilyInstanceReferenceType name.</summary>
        public Dictionary<string, string> References { get; set; } = new Dictionary<string, string>();

        /// <summary>Where the named references lie: their offset (feet) from the family's origin along their axis (hand, facing or up).</summary>
        public Dictionary<string, double> ReferenceOffsets { get; set; }

        /// <summary>Room calculation point, in the family's coordinates; null when the family has none.</summary>
        public XYZ SpatialElementCalculationPoint { get; set; }

        /// <summary>From and To room points, in the family's coordinates; null when the family has none.</summary>
        public List<XYZ> SpatialElementFromToCalculationPoints { get; set; }

        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document.Elements.Values.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public partial class FamilySymbol : ElementType
    {
        public Family Family { get; set; }

        /// <summary>
        /// Settable here, unlike Revit, where IsActive is read-only; Activate in this stub only
        /// sets the flag.
        /// </summary>
        public bool IsActive { get; set; }

        public void Activate() => IsActive = true;
    }

    public enum FamilyInstanceReferenceType
    {
        Left,
        CenterLeftRight,
        Right,
        Front,
        CenterFrontBack,
        Back,
        Bottom,
        CenterElevation,
        Top,
        NotAReference,
        StrongReference,
        WeakReference
    }

    public partial class FamilyInstance : Element
    {
        public FamilySymbol Symbol
        {
            get => Document?.GetElement(TypeId) as FamilySymbol;
            set => TypeId = value?.Id;
        }

        /// <summary>An instance's name is its type's name.</summary>
        public override string Name
        {
            get => Symbol?.Name ?? base.Name;
            set => base.Name = value;
        }

        /// <summary>
        /// Host and SuperComponent are read-only in Revit. Here they are plain settable properties,
        /// and Host holds whatever element the creating call passed.
        /// </summary>
        public Element Host { get; set; }

        public Element SuperComponent { get; set; }

        public StructuralType StructuralType { get; set; }

        /// <summary>
        /// HandFlipped and FacingFlipped are read-only in Revit, which flips through flipHand and
        /// flipFacing. Here they are settable flags that ToModel and PlaneOf do not read.
        /// </summary>
        public bool HandFlipped { get; set; }

        public bool FacingFlipped { get; set; }

        /// <summary>The instance's local X axis in the model (BasisX until the model says otherwise).</summary>
        public XYZ HandOrientation { get; set; } = new XYZ(1, 0, 0);

        internal XYZ Origin => (Location as LocationPoint)?.Point ?? ((Location as LocationCurve)?.Curve as Line)?.Start ?? new XYZ(0, 0, 0);

        /// <summary>
        /// Private in this stub, whereas Revit's FacingOrientation is a public read-only property.
        /// Here it is up crossed with hand, so a hand of (1,0,0) gives a facing of (0,1,0).
        /// </summary>
        private XYZ FacingOrientation => new XYZ(0, 0, 1).CrossProduct(HandOrientation).Normalize();

        // From the family's coordinates to the model's: origin at the instance's location, axes hand, facing, up.
        private XYZ ToModel(XYZ p) => Origin + HandOrientation.Normalize().Multiply(p.X) + FacingOrientation.Multiply(p.Y) + new XYZ(0, 0, p.Z);

        public bool HasSpatialElementCalculationPoint => Symbol?.Family?.SpatialElementCalculationPoint != null;

        public bool HasSpatialElementFromToCalculationPoints => Symbol?.Family?.SpatialElementFromToCalculationPoints != null;

        public XYZ GetSpatialElementCalculationPoint() =>
            ToModel(Symbol?.Family?.SpatialElementCalculationPoint ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no spatial calculation point."));

        public IList<XYZ> GetSpatialElementFromToCalculationPoints() =>
            (Symbol?.Family?.SpatialElementFromToCalculationPoints ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no from/to calculation points."))
            .Select(ToModel).ToList();

        public ICollection<ElementId> GetSubComponentIds() =>
            Document.Elements.Values.OfType<FamilyInstance>().Where(x => x.SuperComponent == this).Select(x => x.Id).ToList();

        public IList<Reference> GetReferences(FamilyInstanceReferenceType referenceType) =>
            (Symbol?.Family?.References ?? new Dictionary<string, string>())
            .Where(r => Enum.Parse<FamilyInstanceReferenceType>(r.Value) == referenceType)
            .Select(r => new Reference(Id, ElementReferenceType.REFERENCE_TYPE_NONE, r.Key, PlaneOf(referenceType, r.Key)))
            .ToList();

        public string GetReferenceName(Reference reference) => reference.ElementId == Id ? reference.Name ?? string.Empty : string.Empty;

        public FamilyInstanceReferenceType GetReferenceType(Reference reference) =>
            reference.ElementId == Id && reference.Name != null && Symbol?.Family?.References.TryGetValue(reference.Name, out var type) == true
                ? Enum.Parse<FamilyInstanceReferenceType>(type)
                : FamilyInstanceReferenceType.NotAReference;

        // The centre references lie through the family's origin; the others where the family's ReferenceOffsets put them (else the model states no place).
        private Plane PlaneOf(FamilyInstanceReferenceType type, string name)
        {
            double? offset = Symbol?.Family?.ReferenceOffsets?.TryGetValue(name, out var stated) == true ? stated
                : type is FamilyInstanceReferenceType.CenterLeftRight or FamilyInstanceReferenceType.CenterFrontBack or FamilyInstanceReferenceType.CenterElevation ? 0 : null;
            if (offset == null) return null;
            return type switch
            {
                FamilyInstanceReferenceType.Left or FamilyInstanceReferenceType.CenterLeftRight or FamilyInstanceReferenceType.Right =>
                    new Plane(Origin + HandOrientation.Normalize().Multiply(offset.Value), HandOrientation),
                FamilyInstanceReferenceType.Front or FamilyInstanceReferenceType.CenterFrontBack or FamilyInstanceReferenceType.Back =>
                    new Plane(Origin + FacingOrientation.Multiply(offset.Value), FacingOrientation),
                FamilyInstanceReferenceType.Bottom or FamilyInstanceReferenceType.CenterElevation or FamilyInstanceReferenceType.Top =>
                    new Plane(Origin + new XYZ(0, 0, offset.Value), new XYZ(0, 0, 1)),
                _ => null
            };
        }
    }

    public partial class Element
    {
        /// <summary>The element's type, set from the model file as "TypeId" (for a family instance: "Symbol").</summary>
        public ElementId TypeId { get; set; }

        public ElementId GetTypeId() => TypeId ?? ElementId.InvalidElementId;
    }

    public interface IFamilyLoadOptions
    {
        bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues);
    }

    public partial class Document
    {
        private FamilyManager familyManager;

        public Autodesk.Revit.Creation.Document Create => new Autodesk.Revit.Creation.Document(this);

        /// <summary>A family document's family: its name and category.</summary>
        public Family OwnerFamily { get; set; }

        public FamilyManager FamilyManager => IsFamilyDocument ? familyManager ??= new FamilyManager(this) : null;

        /// <summary>Loads this family document into a project: its family, and a family symbol for each family type with the type's values.</summary>
        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            if (!IsFamilyDocument) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not a family document.");
            var name = OwnerFamily?.Name ?? Title;
            var family = targetDocument.Elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == name);
            var overwrite = true;
            if (family != null)
            {
                var inUse = targetDocument.Elements.Values.OfType<FamilyInstance>().Any(i => i.Symbol?.Family == family);
                if (!familyLoadOptions.OnFamilyFound(inUse, out overwrite)) return family;
            }
            else
            {
                family = new Family { Name = name, FamilyCategory = OwnerFamily?.FamilyCategory };
                targetDocument.Add(family);
            }

            foreach (var type in FamilyManager.Types.Cast<FamilyType>())
            {
                var symbol = targetDocument.Elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == family && s.Name == type.Name);
                var isNew = symbol == null;
                if (isNew)
                {
                    symbol = new FamilySymbol { Name = type.Name, Family = family, Category = family.FamilyCategory };
                    targetDocument.Add(symbol);
                }
                if (!isNew && !overwrite) continue;
                symbol.TakeLightOf(type);
                foreach (var parameter in FamilyManager.Parameters.Cast<FamilyParameter>().Where(p => !p.IsInstance))
                {
                    var value = type.LookupParameter(parameter.Name);
                    if (value != null) symbol.SetParameter(parameter.Name, value.StorageType, value.Value);
                }
            }
            if (!string.IsNullOrEmpty(PathName)) family.FileName = PathName;
            return family;
        }
    }

    /// <summary>A family document's types and parameters: both kept as elements of that document; a type keeps its values as its parameters, by family parameter name.</summary>
    public partial class FamilyManager
    {
        private readonly Document document;
        private FamilyType currentType;

        internal FamilyManager(Document document) { this.document = document; }

        public FamilyTypeSet Types => new FamilyTypeSet(document.Elements.Values.OfType<FamilyType>());

        public FamilyParameterSet Parameters => new FamilyParameterSet(document.Elements.Values.OfType<FamilyParameter>().OrderBy(p => p.Order).ThenBy(p => p.Id.Value));

        public FamilyType CurrentType
        {
            get => currentType != null && document.Elements.ContainsKey(currentType.Id.Value) ? currentType : currentType = Types.Cast<FamilyType>().FirstOrDefault();
            set => currentType = value ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value));
        }

        public FamilyParameter get_Parameter(string name) => Parameters.Cast<FamilyParameter>().FirstOrDefault(p => p.Name == name);

        /// <summary>Makes a type with the current type's values, and makes it current.</summary>
        public FamilyType NewType(string typeName)
        {
            CheckTypeName(typeName);
            var type = new FamilyType { Name = typeName };
            document.Add(type);
            foreach (var p in CurrentType?.ParameterTable.Values.ToList() ?? new List<Parameter>()) type.SetParameter(p.Name, p.StorageType, p.Value);
            type.TakeLightOf(CurrentType);
            return currentType = type;
        }

        public void RenameCurrentType(string typeName)
        {
            CheckTypeName(typeName);
            (CurrentType ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no type.")).Name = typeName;
        }

        public void DeleteCurrentType()
        {
            var type = CurrentType ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no type.");
            document.Elements.Remove(type.Id.Value);
            currentType = null;
        }

        public void RenameParameter(FamilyParameter familyParameter, string name)
        {
            if (familyParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter));
            if (get_Parameter(name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is already in use.");
            foreach (var type in Types.Cast<FamilyType>()) type.RenameValue(familyParameter.Name, name);
            familyParameter.Name = name;
        }

        public void RemoveParameter(FamilyParameter familyParameter)
        {
            if (familyParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter));
            foreach (var type in Types.Cast<FamilyType>()) type.ParameterTable.Remove(familyParameter.Name);
            document.Elements.Remove(familyParameter.Id.Value);
        }

        /// <summary>Sets the order of all the family's parameters.</summary>
        public void ReorderParameters(IList<FamilyParameter> parameters)
        {
            var all = Parameters.Cast<FamilyParameter>().ToList();
            if (parameters.Count != all.Count || all.Except(parameters).Any())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The list must hold every family parameter once.");
            for (var i = 0; i < parameters.Count; i++) parameters[i].Order = i;
        }

        /// <summary>Makes the family parameter the shared one of the definition: its name, spec and group, keeping its values and associations.</summary>
        public FamilyParameter ReplaceParameter(FamilyParameter currentParameter, ExternalDefinition familyDefinition, BuiltInParameterGroup parameterGroup, bool isInstance)
        {
            if (currentParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(currentParameter));
            if (familyDefinition.Name != currentParameter.Name) RenameParameter(currentParameter, familyDefinition.Name);
            currentParameter.IsShared = true;
            currentParameter.DataType = familyDefinition.GetDataType();
            currentParameter.ParameterGroup = parameterGroup;
            currentParameter.IsInstance = isInstance;
            return currentParameter;
        }

        /// <summary>Drives the element parameter by the family parameter (null: by none).</summary>
        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            if (elementParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementParameter));
            foreach (var p in Parameters.Cast<FamilyParameter>()) p.Associated.Remove(elementParameter);
            familyParameter?.Associated.Add(elementParameter);
        }

        private void CheckTypeName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) throw new Autodesk.Revit.Exceptions.ArgumentException("A type name must not be empty.");
            if (Types.Cast<FamilyType>().Any(t => t.Name == typeName)) throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{typeName}\" is already in use.");
        }
    }

    /// <summary>A family type; its values are its parameters, by family parameter name.</summary>
    public partial class FamilyType : Element
    {
        internal void RenameValue(string oldName, string newName)
        {
            if (!ParameterTable.Remove(oldName, out var value)) return;
            SetParameter(newName, value.StorageType, value.Value);
        }
    }

    public partial class FamilyTypeSet : IEnumerable
    {
        private readonly List<FamilyType> types;

        internal FamilyTypeSet(IEnumerable<FamilyType> types) { this.types = types.ToList(); }

        public IEnumerator GetEnumerator() => types.GetEnumerator();
    }

    /// <summary>A parameter of a family document, with the element parameters it drives.</summary>
    public partial class FamilyParameter : Element
    {
        internal readonly List<Parameter> Associated = new List<Parameter>();

        public bool IsInstance { get; set; }

        public bool IsShared { get; set; }

        public bool IsReporting { get; set; }

        public StorageType StorageType { get; set; }

        public BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.INVALID;

        public ForgeTypeId DataType { get; set; } = new ForgeTypeId(string.Empty);

        public Definition Definition => new InternalDefinition(Name, DataType) { ParameterGroup = ParameterGroup };

        /// <summary>Place in the family's parameter order.</summary>
        internal int Order { get; set; } = int.MaxValue;

        public ParameterSet AssociatedParameters => new ParameterSet(ResolvedAssociated());
    }

    public partial class FamilyParameterSet : IEnumerable
    {
        private readonly List<FamilyParameter> parameters;

        internal FamilyParameterSet(IEnumerable<FamilyParameter> parameters) { this.parameters = parameters.ToList(); }

        public IEnumerator GetEnumerator() => parameters.GetEnumerator();
    }

    public partial class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> parameters;

        internal ParameterSet(IEnumerable<Parameter> parameters) { this.parameters = parameters.ToList(); }

        public int Size => parameters.Count;

        public IEnumerator GetEnumerator() => parameters.GetEnumerator();
    }

    public partial class Element
    {
        public ParameterSet Parameters => new ParameterSet(ParameterTable.Values.Concat(BoundParameters()));
    }

    public enum BuiltInParameterGroup
    {
        /// <summary>
        /// This stub holds a subset of Revit's groups, numbered from 0 after INVALID. Revit's enum
        /// has many more members, and its groups carry other numbers, so integer casts do not match
        /// Revit's values.
        /// </summary>
        INVALID = -1,
        PG_CONSTRAINTS,
        PG_CONSTRUCTION,
        PG_DATA,
        PG_ELECTRICAL,
        PG_GENERAL,
        PG_GEOMETRY,
        PG_GRAPHICS,
        PG_IDENTITY_DATA,
        PG_IFC,
        PG_LIGHT_PHOTOMETRICS,
        PG_MATERIALS,
        PG_MECHANICAL,
        PG_PHASING,
        PG_PLUMBING,
        PG_STRUCTURAL,
        PG_TEXT,
        PG_VISIBILITY
    }

    public abstract partial class Definition
    {
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    /// <summary>Makes family instances in a document.</summary>
    public partial class Document
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal Document(Autodesk.Revit.DB.Document document) { this.document = document; }

        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Add(symbol, new LocationCurve(curve), null, level?.Id, structuralType, null);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) =>
            Add(symbol, new LocationPoint(location), host, null, structuralType, null);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType) =>
            Add(symbol, new LocationPoint(location), host, null, structuralType, referenceDirection);

        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            Add(symbol, new LocationPoint(location), document.GetElement(reference.ElementId), null, StructuralType.NonStructural, referenceDirection);

        private FamilyInstance Add(FamilySymbol symbol, Location location, Element host, ElementId levelId, StructuralType structuralType, XYZ handOrientation)
        {
            if (symbol == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(symbol));
            if (!symbol.IsActive) throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not active.");
            var instance = new FamilyInstance
            {
                Category = symbol.Category,
                Location = location,
                Host = host,
                LevelId = levelId ?? (host as FamilyInstance)?.LevelId ?? (host as Wall)?.LevelId ?? ElementId.InvalidElementId,
                StructuralType = structuralType
            };
            if (handOrientation != null) instance.HandOrientation = handOrientation.Normalize();
            document.Add(instance);
            instance.Symbol = symbol;
            return instance;
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { }
    }

    public partial class ArgumentException : ApplicationException
    {
        public ArgumentException(string message) : base(message) { }
    }

    public partial class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException(string parameterName) : base($"The argument \"{parameterName}\" is null.") { }
    }

    public partial class ArgumentOutOfRangeException : ArgumentException
    {
        public ArgumentOutOfRangeException(string parameterName) : base($"The argument \"{parameterName}\" is out of range.") { }
    }

    public partial class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }
}
