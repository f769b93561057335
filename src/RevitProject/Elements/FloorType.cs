using Dynamo.Graph.Nodes;
using Revit.Elements;
using Orchid.Internals;

namespace Orchid.RevitProject.Elements
{
  public class FloorType
  {

    private FloorType()
    {
    }

    /// <summary>
    /// Query if floor type is foundation slab.
    /// </summary>
    [NodeCategory("Query")]
    public static bool IsFoundationSlab(Revit.Elements.Element FloorType)
    {
      var internalFloorType = FloorType.InternalElement as Autodesk.Revit.DB.FloorType;
      return internalFloorType.IsFoundationSlab;
    }

    /// <summary>
    ///  Gets the material associated with the compound structure layer of zero thickness
    ///  that this floor type uses for graphical (Coarse and partial medium) detail level display.
    /// </summary>
    [NodeCategory("Query")]
    public static Revit.Elements.Element StructuralMaterial(Revit.Elements.Element FloorType)
    {
      var internalFloorType = FloorType.InternalElement as Autodesk.Revit.DB.FloorType;
      return internalFloorType.StructuralMaterialId.ToDynamoType();
    }

  }
}
