// Stand-in for Revit's FamilyManager values and parameters: a family type's values set and read, family parameters added, described, made reporting and replaced.
using System;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    public partial class FamilyManager
    {
        public void Set(FamilyParameter familyParameter, ElementId value) => SetValue(familyParameter, StorageType.ElementId, value);

        public void Set(FamilyParameter familyParameter, int value) => SetValue(familyParameter, StorageType.Integer, value);

        public void Set(FamilyParameter familyParameter, double value) => SetValue(familyParameter, StorageType.Double, value);

        public void Set(FamilyParameter familyParameter, string value) => SetValue(familyParameter, StorageType.String, value);

        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, ForgeTypeId specTypeId, bool isInstance) =>
            Add(parameterName, GroupOf(groupTypeId), specTypeId, ParameterSpecs.StorageOf(specTypeId), isInstance, false);

        /// <summary>A family type parameter: its values are ids of types of the category.</summary>
        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, Category familyCategory, bool isInstance) =>
            Add(parameterName, GroupOf(groupTypeId), new ForgeTypeId("autodesk.revit.category.family:" + (familyCategory ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyCategory))).Name),
                StorageType.ElementId, isInstance, false);

        public FamilyParameter AddParameter(ExternalDefinition familyDefinition, BuiltInParameterGroup parameterGroup, bool isInstance) =>
            Add((familyDefinition ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyDefinition))).Name, parameterGroup,
                familyDefinition.GetDataType(), ParameterSpecs.StorageOf(familyDefinition.GetDataType()), isInstance, true);

        public FamilyParameter AddParameter(ExternalDefinition familyDefinition, ForgeTypeId groupTypeId, bool isInstance) =>
            AddParameter(familyDefinition, GroupOf(groupTypeId), isInstance);

        public void SetDescription(FamilyParameter familyParameter, string description) =>
            (familyParameter ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter))).Description = description;

        public void MakeReporting(FamilyParameter familyParameter)
        {
            if (familyParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter));
            if (!familyParameter.IsInstance) throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The type parameter \"{familyParameter.Name}\" cannot be a reporting parameter.");
            familyParameter.IsReporting = true;
        }

        /// <summary>Makes the shared family parameter a non-shared one of the name and group, keeping its values and associations.</summary>
        public FamilyParameter ReplaceParameter(FamilyParameter currentParameter, string parameterName, BuiltInParameterGroup parameterGroup, bool isInstance)
        {
            if (currentParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(currentParameter));
            if (!currentParameter.IsShared) throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The family parameter \"{currentParameter.Name}\" is not shared.");
            if (parameterName != currentParameter.Name) RenameParameter(currentParameter, parameterName);
            currentParameter.IsShared = false;
            currentParameter.ParameterGroup = parameterGroup;
            currentParameter.IsInstance = isInstance;
            return currentParameter;
        }

        private void SetValue(FamilyParameter familyParameter, StorageType storageType, object value)
        {
            if (familyParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter));
            if (familyParameter.StorageType != storageType)
                throw new Autodesk.Revit.Exceptions.ArgumentException($"The family parameter \"{familyParameter.Name}\" holds {familyParameter.StorageType} values, not {storageType}.");
            // A parameter that has a Formula is set here like any other, whereas Revit's
            // FamilyManager.Set throws InvalidOperationException when the parameter's value is
            // determined by a formula.
            if (familyParameter.IsReporting) throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The reporting parameter \"{familyParameter.Name}\" takes its value from the geometry.");
            (CurrentType ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no type.")).SetParameter(familyParameter.Name, storageType, value);
        }

        private FamilyParameter Add(string name, BuiltInParameterGroup group, ForgeTypeId dataType, StorageType storageType, bool isInstance, bool isShared)
        {
            if (string.IsNullOrEmpty(name)) throw new Autodesk.Revit.Exceptions.ArgumentException("A parameter name must not be empty.");
            if (get_Parameter(name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"The name \"{name}\" is already in use.");
            var parameter = new FamilyParameter { Name = name, ParameterGroup = group, DataType = dataType, StorageType = storageType, IsInstance = isInstance, IsShared = isShared };
            document.Add(parameter);
            return parameter;
        }

        // The old group of a group id (GroupTypeId.IdentityData: PG_IDENTITY_DATA), names compared without case, "PG_" and underscores.
        private static BuiltInParameterGroup GroupOf(ForgeTypeId groupTypeId)
        {
            var name = typeof(GroupTypeId).GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.GetValue(null).Equals(groupTypeId))?.Name
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException($"\"{groupTypeId}\" is not a parameter group.");
            return Enum.GetValues<BuiltInParameterGroup>()
                .FirstOrDefault(x => string.Equals(x.ToString().Replace("PG_", string.Empty).Replace("_", string.Empty), name, StringComparison.OrdinalIgnoreCase), BuiltInParameterGroup.INVALID);
        }
    }

    public partial class FamilyParameter
    {
        /// <summary>The tooltip SetDescription gives.</summary>
        public string Description { get; set; }
    }

    /// <summary>A family type's values: its parameters under the family parameters' names; null when the type has no value of that kind.</summary>
    public partial class FamilyType
    {
        public string AsString(FamilyParameter familyParameter) => ValueOf(familyParameter) as string;

        public int? AsInteger(FamilyParameter familyParameter) => ValueOf(familyParameter) as int?;

        public double? AsDouble(FamilyParameter familyParameter) => ValueOf(familyParameter) as double?;

        public ElementId AsElementId(FamilyParameter familyParameter) => ValueOf(familyParameter) as ElementId;

        private object ValueOf(FamilyParameter familyParameter) =>
            LookupParameter((familyParameter ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter))).Name)?.Value;
    }
}
