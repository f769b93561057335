// Stand-in for the light of a project's lighting-fixture types: each family symbol holds a light type, which loading a
// family takes from the family types and editing the family gives back to them.
using System.Linq;
using Autodesk.Revit.DB.Lighting;

namespace Autodesk.Revit.DB.Lighting
{
    public partial class LightType
    {
        /// <summary>The light of a lighting-fixture type of the document.</summary>
        public static LightType GetLightType(Document document, ElementId typeId)
        {
            var symbol = document.GetElement(typeId) as FamilySymbol
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a family type of the document.");
            if (symbol.Category?.Id.Value != (long)BuiltInCategory.OST_LightingFixtures)
                throw new Autodesk.Revit.Exceptions.ArgumentException($"\"{symbol.Name}\" is not a lighting fixture type.");
            return symbol.Light;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class FamilySymbol
    {
        private LightType light;

        internal LightType Light => light ??= new LightType(LightShapeStyle.Point, LightDistributionStyle.Spherical);

        internal void TakeLightOf(FamilyType type) => light = type.Light.Copy();
    }

    public partial class FamilyType
    {
        internal void TakeLightOf(FamilySymbol symbol) => light = symbol.Light.Copy();
    }
}
