// Stand-in for Revit's family editing: family parameter formulas (the text kept on its family parameter, not evaluated),
// the parameter groups family parameters go in, and a new family type taking the light of the type it is made from.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyParameter
    {
        /// <summary>The parameter's formula; null when it has none.</summary>
        public string Formula { get; set; }

        private Dictionary<string, string> statedAssociations;

        /// <summary>The element parameters the family parameter drives, as the model file states them: element id to parameter name.</summary>
        public Dictionary<string, string> Associations
        {
            get => ResolvedAssociated().Where(p => p.Element != null).ToDictionary(p => p.Element.Id.ToString(), p => p.Name);
            set
            {
                Associated.Clear();
                statedAssociations = value;
            }
        }

        // The stated associations are looked up once all elements have their parameters.
        internal List<Parameter> ResolvedAssociated()
        {
            foreach (var (id, name) in statedAssociations ?? new Dictionary<string, string>())
            {
                var parameter = Document?.GetElement(new ElementId(long.Parse(id, System.Globalization.CultureInfo.InvariantCulture)))?.LookupParameter(name);
                if (parameter != null) Associated.Add(parameter);
            }
            statedAssociations = null;
            return Associated;
        }
    }

    public partial class FamilyManager
    {
        /// <summary>Sets the parameter's formula; null or empty removes it.</summary>
        public void SetFormula(FamilyParameter familyParameter, string formula)
        {
            if (familyParameter == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyParameter));
            if (familyParameter.IsReporting && !string.IsNullOrEmpty(formula))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException($"The reporting parameter \"{familyParameter.Name}\" cannot have a formula.");
            familyParameter.Formula = string.IsNullOrEmpty(formula) ? null : formula;
        }
    }

    public static partial class GroupTypeId
    {
        public static ForgeTypeId LightPhotometrics => new ForgeTypeId("autodesk.parameter.group:lightPhotometrics-1.0.0");
    }

    public partial class FamilyType
    {
        /// <summary>A new type starts with the photometrics of the type it was made from.</summary>
        internal void TakeLightOf(FamilyType source)
        {
            if (source?.light != null) light = source.light.Copy();
        }
    }
}

namespace Autodesk.Revit.DB.Lighting
{
    public partial class LightType
    {
        internal LightType Copy() => (LightType)MemberwiseClone();
    }
}
