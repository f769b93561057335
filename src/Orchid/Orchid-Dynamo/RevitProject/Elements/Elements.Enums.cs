/*
 * Declares four option enums, hidden from the Dynamo library, for choosing the initial colour
 * source, intensity measure, layer placement and loss-factor mode.
 */
using Autodesk.DesignScript.Runtime;

namespace Orchid.RevitProject.Elements
{
    [IsVisibleInDynamoLibrary(false)]
    public enum InitialColor { PresetColor, CustomColor }
    [IsVisibleInDynamoLibrary(false)]
    public enum InitialIntensity { Flux, Luminous, Illuminance, Wattage }
    [IsVisibleInDynamoLibrary(false)]
    public enum LayerPlacement{ Core, Exterior, Interior }
    [IsVisibleInDynamoLibrary(false)]
    public enum LossFactor{ Basic, Advanced }
}
