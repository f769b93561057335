// Stand-in for Revit's category names: the (English) names Revit gives the built-in categories whose name is not their enum name.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Category
    {
        /// <summary>
        /// These are fixed English names, unlike Revit, whose category names follow the language of
        /// the running Revit.
        /// </summary>
        private static readonly Dictionary<BuiltInCategory, string> Names = new Dictionary<BuiltInCategory, string>
        {
            [BuiltInCategory.OST_ImportObjectStyles] = "Imports in Families",
            [BuiltInCategory.OST_GenericModel] = "Generic Models",
            [BuiltInCategory.OST_ElectricalEquipment] = "Electrical Equipment",
            [BuiltInCategory.OST_ElectricalFixtures] = "Electrical Fixtures",
            [BuiltInCategory.OST_LightingFixtures] = "Lighting Fixtures",
            [BuiltInCategory.OST_MechanicalEquipment] = "Mechanical Equipment",
            [BuiltInCategory.OST_PlumbingFixtures] = "Plumbing Fixtures",
            [BuiltInCategory.OST_StructuralFoundation] = "Structural Foundations",
            [BuiltInCategory.OST_StructuralFraming] = "Structural Framing",
            [BuiltInCategory.OST_StructuralColumns] = "Structural Columns",
            [BuiltInCategory.OST_DuctCurves] = "Ducts",
            [BuiltInCategory.OST_DuctFitting] = "Duct Fittings",
            [BuiltInCategory.OST_DuctTerminal] = "Air Terminals",
            [BuiltInCategory.OST_PipeCurves] = "Pipes",
            [BuiltInCategory.OST_PipeFitting] = "Pipe Fittings",
            [BuiltInCategory.OST_CableTray] = "Cable Trays",
            [BuiltInCategory.OST_Conduit] = "Conduits",
            [BuiltInCategory.OST_Rebar] = "Structural Rebar",
            [BuiltInCategory.OST_IOSModelGroups] = "Model Groups",
            [BuiltInCategory.OST_IOSDetailGroups] = "Detail Groups",
            [BuiltInCategory.OST_MEPSpaces] = "Spaces",
            [BuiltInCategory.OST_DoorTags] = "Door Tags",
            [BuiltInCategory.OST_RoomTags] = "Room Tags",
            [BuiltInCategory.OST_AreaTags] = "Area Tags",
            [BuiltInCategory.OST_MEPSpaceTags] = "Space Tags",
            [BuiltInCategory.OST_CurtainWallPanels] = "Curtain Panels",
            [BuiltInCategory.OST_DuctSystem] = "Duct Systems",
            [BuiltInCategory.OST_DuctAccessory] = "Duct Accessories",
            [BuiltInCategory.OST_ElectricalCircuit] = "Electrical Circuits",
            [BuiltInCategory.OST_PipingSystem] = "Piping Systems",
            [BuiltInCategory.OST_PipeAccessory] = "Pipe Accessories",
            [BuiltInCategory.OST_LightingDevices] = "Lighting Devices",
            [BuiltInCategory.OST_DuctInsulations] = "Duct Insulations"
        };
    }
}
