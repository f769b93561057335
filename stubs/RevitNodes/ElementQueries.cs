// Stand-in for RevitNodes' element members Orchid's element nodes call: the element's type, a parameter value by name, its location.
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Revit.GeometryConversion;
using DB = Autodesk.Revit.DB;

namespace Revit.Elements
{
    public abstract partial class Element
    {
        /// <summary>The element's type, or null.</summary>
        public Element ElementType => InternalElement.Document.GetElement(InternalElement.GetTypeId()).ToDSType(true);

        /// <summary>The value of the parameter of that name: text, integer, an element, or a number in the document's display units; empty text when there is no such parameter or it has no value.</summary>
        public object GetParameterValueByName(string parameterName)
        {
            var parameter = InternalElement.LookupParameter(parameterName);
            if (parameter == null || !parameter.HasValue) return string.Empty;
            switch (parameter.StorageType)
            {
                case DB.StorageType.String: return parameter.AsString();
                case DB.StorageType.Integer: return parameter.AsInteger();
                case DB.StorageType.ElementId: return InternalElement.Document.GetElement(parameter.AsElementId()).ToDSType(true);
                case DB.StorageType.Double:
                    try
                    {
                        var unit = InternalElement.Document.GetUnits().GetFormatOptions(parameter.Definition.GetDataType()).GetUnitTypeId();
                        return DB.UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), unit);
                    }
                    catch (System.Collections.Generic.KeyNotFoundException)
                    {
                        return parameter.AsDouble();
                    }
                default: return null;
            }
        }

        /// <summary>The element's location point or curve, in Dynamo's units; null when it has none.</summary>
        public Geometry GetLocation()
        {
            switch (InternalElement.Location)
            {
                case DB.LocationPoint point: return point.Point.ToPoint();
                case DB.LocationCurve curve: return curve.Curve.ToProtoType();
                default: return null;
            }
        }
    }
}

namespace Revit.Filter
{
    public partial class FilterRule
    {
        /// <summary>The kinds of test a rule makes.</summary>
        public enum RuleType
        {
            BeginsWith,
            Contains,
            EndsWith,
            Equals,
            GreaterOrEqual,
            Greater,
            LessOrEqual,
            Less,
            NotBeginsWith,
            NotContains,
            NotEndsWith,
            NotEquals
        }
    }
}
