/*
 * Creates Revit floors as Dynamo nodes, either from the edges of a wrapped face on a given level
 * or from the top boundary of a room-like spatial element. Both nodes get their document from an
 * input element. Each opens a transaction through Services.TransactionEnsure, creates the floor,
 * regenerates, and closes it with Services.TransactionClose before wrapping the result through
 * AlterFloor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Orchid.Internals;
using Orchid.Resources;
using Revit.Elements;
using Dynamo.Graph.Nodes;
using Orchid.Geometry;
using Autodesk.Revit.DB;

#nullable disable
namespace Orchid.RevitProject.Elements;

public class Floor
{
  private Floor()
  {
  }

  /// <summary>
  /// Computes the spatial element's solid with free boundary faces stored. It then collects the
  /// boundary subfaces of every solid face and keeps only those of type Top. The edges of the first
  /// matching face become the floor outline. If no top subface exists, FirstOrDefault yields null
  /// and the GetEdgesAsCurveLoops call throws.
  /// </summary>
  internal static IList<CurveLoop> FreeBoundaryCurveLoop(Autodesk.Revit.DB.SpatialElement spatialElement)
  {
    Document document = spatialElement.Document;
    SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();
    options.StoreFreeBoundaryFaces = true;
    SpatialElementGeometryCalculator geometryCalculator = new SpatialElementGeometryCalculator(document, options);
    SpatialElementGeometryResults geometryResult = geometryCalculator.CalculateSpatialElementGeometry(spatialElement);
    Autodesk.Revit.DB.Solid endGeometry = geometryResult.GetGeometry();
    IEnumerable<IList<SpatialElementBoundarySubface>> boundaryFaceRequest = endGeometry.Faces.OfType<Face>().Select<Face, IList<SpatialElementBoundarySubface>>((Func<Face, IList<SpatialElementBoundarySubface>>) (x => geometryResult.GetBoundaryFaceInfo(x)));
    return boundaryFaceRequest.SelectMany<IList<SpatialElementBoundarySubface>, SpatialElementBoundarySubface>((Func<IList<SpatialElementBoundarySubface>, IEnumerable<SpatialElementBoundarySubface>>) (x => x.Where<SpatialElementBoundarySubface>((Func<SpatialElementBoundarySubface, bool>) (y => y.SubfaceType == SubfaceType.Top)))).Select<SpatialElementBoundarySubface, Face>((Func<SpatialElementBoundarySubface, Face>) (x => x.GetSpatialElementFace())).FirstOrDefault<Face>().GetEdgesAsCurveLoops();
  }

  [NodeCategory("Create")]
  public static Revit.Elements.Floor ByOcFaceAndLevel(OcFace ocFace, Revit.Elements.FloorType floorType, Revit.Elements.Level level)
  {
    // Builds the transaction name from reflection, for example "Floor.ByOcFaceAndLevel".
    string name = $"{MethodBase.GetCurrentMethod()?.DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";
    Autodesk.Revit.DB.Element element1 = ((Revit.Elements.Element) level).InternalElement;
    Document document = element1.Document;
    Face wrappedType = ocFace.WrappedType;
    // The floor outline is exactly the face's edge loops, so the face shape, holes included,
    // decides the floor boundary.
    IList<CurveLoop> edgesAsCurveLoops = wrappedType.GetEdgesAsCurveLoops();
    Autodesk.Revit.DB.Element element2 = ((Revit.Elements.Element) floorType).InternalElement;
    Services.TransactionEnsure(document, name);
    Autodesk.Revit.DB.Floor revitType = Autodesk.Revit.DB.Floor.Create(document, edgesAsCurveLoops, element2.Id, element1.Id);
    // Regenerates inside the transaction so the new floor is up to date before the transaction
    // closes and the floor is wrapped.
    document.Regenerate();
    Services.TransactionClose();
    return revitType.ToDynamoType();
  }

  [NodeCategory("Create")]
  public static Revit.Elements.Floor BySpatialElement(
    Revit.Elements.Element spatialElement,
    Revit.Elements.FloorType floorType)
  {
    string name = $"{MethodBase.GetCurrentMethod()?.DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";
    Autodesk.Revit.DB.SpatialElement internalElement = (Autodesk.Revit.DB.SpatialElement) spatialElement.InternalElement;
    Document document = internalElement.Document;
    // The level comes from the spatial element itself, so the floor is placed on the same level as
    // the room it follows.
    ElementId levelId = internalElement.LevelId;
    IList<CurveLoop> loop = Floor.FreeBoundaryCurveLoop(internalElement);
    Autodesk.Revit.DB.Element element = ((Revit.Elements.Element) floorType).InternalElement;
    Services.TransactionEnsure(document, name);
    Autodesk.Revit.DB.Floor revitType = Autodesk.Revit.DB.Floor.Create(document, loop, element.Id, levelId);
    document.Regenerate();
    Services.TransactionClose();
    return revitType.ToDynamoType();
  }
}
