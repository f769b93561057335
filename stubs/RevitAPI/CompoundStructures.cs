// Stand-in for Revit's layered (system family) types: the compound structure of wall, floor, roof and ceiling types
// (layers, shells, core, wrapping, variable and structural layer), their thermal properties, floor type and stairs type.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum MaterialFunctionAssignment
    {
        None = 0,
        Structure = 1,
        Substrate = 2,
        Insulation = 3,
        Finish1 = 4,
        Finish2 = 5,
        Membrane = 100,
        StructuralDeck = 200
    }

    public enum ShellLayerType
    {
        Exterior = 0,
        Interior = 1
    }

    /// <summary>The type of a host object: a type that may have a compound structure and thermal properties.</summary>
    public partial class HostObjAttributes : ElementType
    {
        /// <summary>The structure as the model file states it; GetCompoundStructure gives a copy to edit, SetCompoundStructure applies one.</summary>
        public CompoundStructure CompoundStructure { get; set; }

        public ThermalProperties ThermalProperties { get; set; }

        public CompoundStructure GetCompoundStructure() => CompoundStructure?.Copy();

        public void SetCompoundStructure(CompoundStructure structure)
        {
            // A null structure throws ArgumentException in this stub, where Revit throws
            // ArgumentNullException; beyond having layers nothing else is checked here, while
            // Revit also rejects a structure that is not valid for the type.
            if (structure == null || structure.LayerCount == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("The compound structure has no layers.");
            CompoundStructure = structure.Copy();
        }
    }

    public partial class FloorType : HostObjAttributes
    {
        public bool IsFoundationSlab { get; set; }

        public ElementId StructuralMaterialId { get; set; } = ElementId.InvalidElementId;
    }

    public partial class RoofType : HostObjAttributes
    {
    }

    public partial class CeilingType : HostObjAttributes
    {
    }

    public partial class ThermalProperties
    {
        public double Absorptance { get; set; }

        /// <summary>
        /// This value is settable in this stub, and so are ThermalMass and ThermalResistance; in
        /// Revit these three are read-only and computed by Revit.
        /// </summary>
        public double HeatTransferCoefficient { get; set; }

        public int Roughness { get; set; }

        public double ThermalMass { get; set; }

        public double ThermalResistance { get; set; }
    }

    public partial class CompoundStructureLayer
    {
        public CompoundStructureLayer() { }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        /// <summary>Thickness in feet.</summary>
        public double Width { get; set; }

        public MaterialFunctionAssignment Function { get; set; }

        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;

        internal CompoundStructureLayer Copy() => new CompoundStructureLayer(Width, Function, MaterialId);
    }

    /// <summary>
    /// Layers from the exterior to the interior: the exterior shell layers, the core, the interior shell layers; which
    /// shell layers wrap at ends and inserts; the variable layer and the structural layer (-1 for none).
    /// </summary>
    public partial class CompoundStructure
    {
        /// <summary>
        /// The layers, shell counts and wrapping flags are public lists and counts in this stub;
        /// Revit's CompoundStructure has no such properties and gives its layers only as copies
        /// through GetLayers.
        /// </summary>
        public List<CompoundStructureLayer> Layers { get; set; } = new List<CompoundStructureLayer>();

        public int ExteriorShellLayers { get; set; }

        public int InteriorShellLayers { get; set; }

        /// <summary>Whether each layer wraps, by index.</summary>
        public List<bool> Wrapping { get; set; } = new List<bool>();

        public int VariableLayerIndex { get; set; } = -1;

        public int StructuralMaterialIndex { get; set; } = -1;

        public int LayerCount => Layers.Count;

        public IList<CompoundStructureLayer> GetLayers() => Layers.Select(x => x.Copy()).ToList();

        /// <summary>New layers; no layer wraps and there are no shell layers until they are set again.</summary>
        public void SetLayers(IList<CompoundStructureLayer> layers)
        {
            Layers = layers.Select(x => x.Copy()).ToList();
            Wrapping = Layers.Select(x => false).ToList();
            ExteriorShellLayers = InteriorShellLayers = 0;
            if (VariableLayerIndex >= Layers.Count) VariableLayerIndex = -1;
            if (StructuralMaterialIndex >= Layers.Count) StructuralMaterialIndex = -1;
        }

        public double GetWidth() => Layers.Sum(x => x.Width);

        public int GetNumberOfShellLayers(ShellLayerType shellLayerType) => shellLayerType == ShellLayerType.Exterior ? ExteriorShellLayers : InteriorShellLayers;

        public void SetNumberOfShellLayers(ShellLayerType shellLayerType, int numLayers)
        {
            var other = shellLayerType == ShellLayerType.Exterior ? InteriorShellLayers : ExteriorShellLayers;
            if (numLayers < 0 || numLayers + other >= LayerCount) throw new Autodesk.Revit.Exceptions.ArgumentException("The shell layers leave no core layer.");
            if (shellLayerType == ShellLayerType.Exterior) ExteriorShellLayers = numLayers;
            else InteriorShellLayers = numLayers;
        }

        public int GetFirstCoreLayerIndex() => ExteriorShellLayers;

        public int GetLastCoreLayerIndex() => LayerCount - InteriorShellLayers - 1;

        public bool ParticipatesInWrapping(int layerIdx) => Layer(layerIdx) != null && layerIdx < Wrapping.Count && Wrapping[layerIdx];

        public void SetParticipatesInWrapping(int layerIdx, bool participates)
        {
            Layer(layerIdx);
            while (Wrapping.Count < LayerCount) Wrapping.Add(false);
            Wrapping[layerIdx] = participates;
        }

        /// <summary>Removes the layer; the shell it was in and the later indices shrink by one.</summary>
        public bool DeleteLayer(int layerIdx)
        {
            Layer(layerIdx);
            if (layerIdx < ExteriorShellLayers) ExteriorShellLayers--;
            else if (layerIdx > GetLastCoreLayerIndex()) InteriorShellLayers--;
            Layers.RemoveAt(layerIdx);
            if (layerIdx < Wrapping.Count) Wrapping.RemoveAt(layerIdx);
            VariableLayerIndex = Shift(VariableLayerIndex, layerIdx);
            StructuralMaterialIndex = Shift(StructuralMaterialIndex, layerIdx);
            return true;
        }

        public void SetMaterialId(int layerIdx, ElementId materialId) => Layer(layerIdx).MaterialId = materialId;

        public void SetLayerWidth(int layerIdx, double width)
        {
            if (width < 0) throw new Autodesk.Revit.Exceptions.ArgumentException("A layer cannot be thinner than nothing.");
            Layer(layerIdx).Width = width;
        }

        internal CompoundStructure Copy() => new CompoundStructure
        {
            Layers = Layers.Select(x => x.Copy()).ToList(),
            ExteriorShellLayers = ExteriorShellLayers,
            InteriorShellLayers = InteriorShellLayers,
            Wrapping = Wrapping.ToList(),
            VariableLayerIndex = VariableLayerIndex,
            StructuralMaterialIndex = StructuralMaterialIndex
        };

        private CompoundStructureLayer Layer(int layerIdx) => layerIdx >= 0 && layerIdx < LayerCount
            ? Layers[layerIdx]
            : throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException($"There is no layer {layerIdx}.");

        private static int Shift(int index, int deleted) => index == deleted ? -1 : index > deleted ? index - 1 : index;
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId ThermalMass => new ForgeTypeId("autodesk.spec.aec.energy:thermalMass-2.0.0");
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId KilojoulesPerKelvin => new ForgeTypeId("autodesk.unit.unit:kilojoulesPerKelvin-1.0.0");

        public static ForgeTypeId BritishThermalUnitsPerDegreeFahrenheit => new ForgeTypeId("autodesk.unit.unit:britishThermalUnitsPerDegreeFahrenheit-1.0.0");
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class StairsType : ElementType
    {
    }
}
