// Stand-in for Revit's parameter values: setting them on their element, the project parameters an element gets from
// its category's bindings, association with global parameters, and the labels of built-in parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Parameter
    {
        private ElementId associatedGlobalParameter = ElementId.InvalidElementId;

        public ElementId Id => ((InternalDefinition)Definition).Id;

        public bool HasValue => Value != null;

        /// <summary>A parameter driven by a global parameter takes its value from it.</summary>
        public bool IsReadOnly => associatedGlobalParameter != ElementId.InvalidElementId;

        public bool Set(int value) => Store(StorageType.Integer, value);

        public bool Set(string value) => Store(StorageType.String, value);

        public bool Set(ElementId value) => Store(StorageType.ElementId, value);

        /// <summary>The value as Revit shows it: lengths, areas and volumes in the document's display units, an element by its name.</summary>
        public string AsValueString()
        {
            if (!HasValue) return null;
            switch (StorageType)
            {
                case StorageType.Double:
                    var value = AsDouble();
                    try
                    {
                        var unit = Element.Document.GetUnits().GetFormatOptions(Definition.GetDataType()).GetUnitTypeId();
                        value = UnitUtils.ConvertFromInternalUnits(value, unit);
                    }
                    catch (KeyNotFoundException)
                    {
                        // a spec without display units: the value as stored
                    }
                    return value.ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId:
                    return Element?.Document?.GetElement(AsElementId())?.Name ?? string.Empty;
                default:
                    return AsString();
            }
        }

        public void AssociateWithGlobalParameter(ElementId globalParameterId)
        {
            if (!(Element?.Document?.GetElement(globalParameterId) is GlobalParameter))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not of a global parameter of the parameter's document.");
            associatedGlobalParameter = globalParameterId;
            Keep();
        }

        public ElementId GetAssociatedGlobalParameter() => associatedGlobalParameter;

        // Writable parameters of the right storage only; the value is kept on the element (a bound parameter gets its first value).
        private bool Store(StorageType storageType, object value)
        {
            if (StorageType != storageType || IsReadOnly) return false;
            Value = value;
            Keep();
            return true;
        }

        private void Keep() => Element.ParameterTable[Name] = this;
    }

    public partial class Element
    {
        /// <summary>The project and shared parameters the element's category is bound to that have no value on it yet.</summary>
        private IEnumerable<Parameter> BoundParameters() => Document == null
            ? Enumerable.Empty<Parameter>()
            : Document.Elements.Values.OfType<ParameterElement>()
                .Where(x => !(x is GlobalParameter) && !ParameterTable.ContainsKey(x.Name) && x.IsBoundTo(this))
                .Select(x => new Parameter(x.Name, ParameterSpecs.StorageOf(x.DataType), null) { Element = this });
    }

    public static partial class LabelUtils
    {
        // Revit's (English) labels of the built-in parameters Orchid names.
        private static readonly Dictionary<string, string> Labels = new Dictionary<string, string>
        {
            ["LEVEL_IS_BUILDING_STORY"] = "Building Story",
            ["LEVEL_IS_STRUCTURAL"] = "Structural",
            ["LEVEL_ROOM_COMPUTATION_HEIGHT"] = "Computation Height",
            ["FAMILY_CONTENT_PART_TYPE"] = "Part Type",
            ["VIEWPORT_SHEET_NUMBER"] = "Sheet Number",
            ["VIEW_PHASE"] = "Phase",
            ["SPATIAL_ELEMENT_HAS_CALCULATION_POINT"] = "Room Calculation Point",
            ["PHASE_CREATED"] = "Phase Created",
            ["PHASE_DEMOLISHED"] = "Phase Demolished",
            ["ELEM_PARTITION_PARAM"] = "Workset",
            ["LEADER_LINE"] = "Leader Line",
            ["WALL_BASE_CONSTRAINT"] = "Base Constraint",
            ["FAMILY_LEVEL_PARAM"] = "Level",
            ["LEVEL_PARAM"] = "Level"
        };

        /// <summary>The parameter's label; its name where the stand-in knows no label.</summary>
        public static string GetLabelFor(BuiltInParameter parameterId)
        {
            if (parameterId == BuiltInParameter.INVALID) throw new Autodesk.Revit.Exceptions.ArgumentException("The built-in parameter is invalid.");
            return Labels.TryGetValue(parameterId.ToString(), out var label) ? label : parameterId.ToString();
        }
    }
}
