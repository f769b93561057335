// Geometry graph: each line is a node wired as a Dynamo graph wires it, each Watch a Watch node. The model is metric: Dynamo lengths in mm.
using Orchid.Geometry;
using Orchid.RevitProject.Annotations;
using Orchid.RevitProject.Datums;
using Orchid.RevitProject.Elements;
using DS = Autodesk.DesignScript.Geometry;
using RE = Revit.Elements;

RE.Element ById(int id) => RE.ElementSelector.ByElementId(id);
DS.Point P(double x, double y, double z) => DS.Point.ByCoordinates(x, y, z);
object Try(Func<object> node) { try { return node(); } catch (Exception e) { return "Warning: " + e.Message; } }
var view = (RE.Views.View)ById(501);
var door = ById(801);

// 1. Bounding boxes and points
var box = DS.BoundingBox.ByCorners(P(0, 0, 0), P(3048, 2438.4, 3048));
Watch(Orchid.Geometry.BoundingBox.Intersect(box, 0).Select(x => x.Id));
Watch(Orchid.Geometry.BoundingBox.Intersect(box, new List<RE.Element> { door, ById(1603) }, 0));
Watch(Orchid.Geometry.BoundingBox.Intersect(box, new List<RE.Element>(), 0));
Watch(Orchid.Geometry.BoundingBox.PointInside(box, P(100, 100, 100), 0));
Watch(Orchid.Geometry.BoundingBox.PointInside(box, P(5000, 100, 100), 0));
Watch(Orchid.Geometry.BoundingBox.Center(box));
Watch(Orchid.Geometry.Point.Reverse(P(1, 2, 3)));
Watch(Orchid.Geometry.Point.Closest(new List<DS.Point> { P(10, 0, 0), P(0, 0, 0), P(3, 0, 0), P(4, 4, 0) }, true));

// 2. Solids, forms, faces and surfaces
var forms = (List<RE.Element>)Form.Get(false);
Watch(forms);
var massA = ById(901);
var massB = ById(902);
Watch(Form.Solid(massA, true));
var solidA = (OcSolid)Form.OcSolid(massA, true);
var solidB = (OcSolid)Form.OcSolid(massB, true);
Watch(OcSolid.Volumne(solidA));
Watch(OcSolid.Area(solidA));
Watch(OcSolid.Volumne(OcSolid.Union(new List<OcSolid> { solidA, solidB })));
Watch(Form.Intersect(massA, false));
Watch(Form.Intersect(massA, new List<RE.Element> { massB, ById(903), door }, false));
Watch(Form.DoesIntersect(massA, (object)massB));
Watch(Form.DoesIntersect(massA, (object)ById(903)));
Watch(OcSolid.Intersect(solidA, new List<RE.Element> { massB, ById(903) }, true));
Watch(OcSolid.DoesIntersect(solidA, solidB));
var faces = OcSolid.OcFace(solidA);
Watch(faces.Count);
Watch(OcFace.Horizontal(faces).Count);
Watch(OcFace.Vertical(faces).Count);
Watch(OcFace.Upward(faces).Count);
Watch(OcFace.Downward(faces).Count);
var xFaces = OcFace.AtDirection(faces, DS.Vector.ByCoordinates(1, 0, 0));
Watch(xFaces.Count);
Watch(OcFace.Reference(xFaces[0]));
var edges = OcFace.Curve(xFaces[0]);
Watch(edges);
var surfaces = faces.Select(OcFace.ToDynamoType).ToList();
Watch(Orchid.Geometry.Surface.Vertical(surfaces).Count);
Watch(Orchid.Geometry.Surface.Upward(surfaces).Count);
Watch(Orchid.Geometry.Surface.AtDirection(surfaces, DS.Vector.ByCoordinates(0, -1, 0)).Count);
Watch(Orchid.Geometry.Surface.Reference(surfaces[0]));
var dsA = (DS.Solid)Form.Solid(massA, true);
Watch(Orchid.Geometry.Solid.DoesIntersect(dsA, (DS.Solid)Form.Solid(massB, true)));
Watch(Orchid.Geometry.Solid.Intersect(dsA, false));
Watch(OcSolid.Volumne(Orchid.Geometry.Solid.ToOrchidType(Orchid.Geometry.Solid.Copy(dsA))));
var row = new List<DS.Solid> { (DS.Solid)Form.Solid(ById(903), true), (DS.Solid)Form.Solid(ById(905), true), (DS.Solid)Form.Solid(ById(904), true) };
var coherent = Orchid.Geometry.Solid.ByCoherency(row, 0);
Watch(coherent);
Watch(((List<DS.Solid>)coherent["Solids"]).Select(x => OcSolid.Volumne(Orchid.Geometry.Solid.ToOrchidType(x))));

// 3. Line patterns and line styles
Watch(LinePattern.InDocument(null));
Watch(LineStyle.InDocument(null));
var red = LineStyle.ByName("Red");
var blue = LineStyle.ByName("Blue");
Watch(red);
Watch(Try(() => LineStyle.ByName("Purple")));

// 4. Detail and model curves
var line = DS.Line.ByStartPointEndPoint(P(0, 0, 0), P(1000, 0, 0));
var detail = DetailCurve.ByCurve(view, line, red);
Watch(detail);
Watch(((Autodesk.Revit.DB.CurveElement)detail.InternalElement).LineStyle.Name);
DetailCurve.SetLineStyle(new List<RE.DetailCurve> { detail }, blue);
Watch(((Autodesk.Revit.DB.CurveElement)detail.InternalElement).LineStyle.Name);
Watch(Try(() => DetailCurve.ByCurve((RE.Views.View)ById(502), line, red)));
var model = ModelCurve.ByCurve(DS.Line.ByStartPointEndPoint(P(0, 0, 3000), P(0, 2000, 3000)), red);
Watch(model);
ModelCurve.SetLineStyle(new List<RE.ModelCurve> { model }, blue);
Watch(((Autodesk.Revit.DB.CurveElement)model.InternalElement).LineStyle.Name);
Watch(Orchid.Geometry.Curve.Reference(model.Curve));
Watch(Orchid.Geometry.Curve.Reference(line).WrappedType);

// 5. Sketch planes
Watch(SketchPlane.InDocument());
Watch(SketchPlane.ByName("Ref A"));
Watch(SketchPlane.ByName("Nowhere"));

// 6. Floors from faces and rooms
var floorType = (RE.FloorType)ById(1401);
var top = OcFace.Upward(faces)[0];
var roof = Orchid.RevitProject.Elements.Floor.ByOcFaceAndLevel(top, floorType, (RE.Level)ById(312));
Watch(roof);
Watch(roof.InternalElement.BoundingBox.Min + " " + roof.InternalElement.BoundingBox.Max);
var slab = Orchid.RevitProject.Elements.Floor.BySpatialElement(ById(701), floorType);
Watch(slab.InternalElement.BoundingBox.Min + " " + slab.InternalElement.BoundingBox.Max);
Watch(Try(() => Orchid.RevitProject.Elements.Floor.BySpatialElement(ById(703), floorType)));

// 7. Rooms and spaces
var office = ById(701);
var server = ById(702);
Watch(SpatialElement.InDocument());
Watch(SpatialElement.InDocument("Space"));
var lab = SpatialElement.CreateRoom(null, ById(601), ById(311), P(4000, 1000, 0), "Lab", "103");
Watch(lab);
Watch(Try(() => SpatialElement.CreateRoom(null, ById(601), ById(311), P(1000, 1000, 0), "Extra", "104")));
Watch(SpatialElement.Location(lab));
Watch(SpatialElement.Area(lab));
Watch(SpatialElement.CenterLocation(lab));
Watch(SpatialElement.Location(lab));
var duct = SpatialElement.CreateSpace(null, ById(601), ById(311), P(4572, 1219.2, 0), "Shaft", "S2");
Watch(SpatialElement.Number(duct));
Watch(SpatialElement.Area(duct));
SpatialElement.SetName(office, "Main Office");
SpatialElement.SetNumber(office, "100");
Watch(SpatialElement.Name(office) + " " + SpatialElement.Number(office));
Watch(SpatialElement.Area(office));
Watch(SpatialElement.Height(office));
Watch(SpatialElement.Volume(office));
Watch(SpatialElement.Level(office));
Watch(SpatialElement.Phase(office));
Watch(SpatialElement.Phase(lab));
Watch(SpatialElement.Status(office) + " " + SpatialElement.Status(ById(703)));
Watch(SpatialElement.GetUpperLimit(office));
SpatialElement.SetUpperLimit(office, ById(311));
SpatialElement.SetLimitOffset(office, 2500);
Watch(SpatialElement.GetUpperLimit(office));
Watch(SpatialElement.GetLimitOffset(office));
Watch(SpatialElement.Height(office));
Watch(Try(() => SpatialElement.SetBaseOffset(office, 100)));
Watch(SpatialElement.GetBaseOffset(office));
Watch(SpatialElement.Boundary(null, office, "Finish"));
Watch(SpatialElement.CenterBoundary(lab)["d0"]);
Watch(SpatialElement.CoreBoundary(office)["d0"]);
Watch(SpatialElement.FinishBoundary(office)["d0"]);
Watch(SpatialElement.CoreCenterBoundary(office)["d0"]);
Watch(SpatialElement.SeparationLines());
Watch(SpatialElement.GetSeparationLine(null, lab));
Watch(SpatialElement.IsInsideRoom(office, P(1000, 1000, 1000)));
Watch(SpatialElement.IsInsideRoom(office, P(4000, 1000, 1000)));
Watch(Try(() => SpatialElement.IsInsideRoom(server, P(1000, 1000, 1000))));
Watch(SpatialElement.IsInsideSpace(server, P(1000, 1000, 1000)));
Watch(SpatialElement.Occupiable(server) + " " + SpatialElement.Occupiable(duct));
SpatialElement.SetBoundaryConditions(null, "Center", "Room");
Watch(Autodesk.Revit.DB.AreaVolumeSettings.GetAreaVolumeSettings(office.InternalElement.Document).GetSpatialElementBoundaryLocation(Autodesk.Revit.DB.SpatialElementType.Room));

// 8. Tags
var doorTag = Tag.ByElement(view, door, ById(803));
Watch(doorTag);
Watch(((Autodesk.Revit.DB.IndependentTag)doorTag.InternalElement).TagHeadPosition);
Watch(Tag.ByElement(view, door, ById(803)));
var placed = Tag.ByElementAndLocation(view, door, ById(803), P(1000, 2000, 0), true, true, true);
Watch(((Autodesk.Revit.DB.IndependentTag)placed.InternalElement).TagHeadPosition);
Tag.MoveToHostLocation(placed, false);
Watch(((Autodesk.Revit.DB.IndependentTag)placed.InternalElement).TagHeadPosition);
Watch(Try(() => Tag.ByElement(view, office, ById(803))));
var roomTag = Tag.BySpatialElement(view, office, ById(804));
Watch(roomTag);
Watch(((Autodesk.Revit.DB.SpatialElementTag)roomTag.InternalElement).TagHeadPosition);
Watch(Tag.BySpatialElement(view, office, ById(804)));
var spaceTag = Tag.BySpatialElementAndLocation(view, server, ById(805), P(600, 600, 0));
Watch(((Autodesk.Revit.DB.SpatialElementTag)spaceTag.InternalElement).TagHeadPosition);
Tag.MoveToHostLocation(spaceTag, view, false);
Watch(((Autodesk.Revit.DB.SpatialElementTag)spaceTag.InternalElement).TagHeadPosition);
Watch(Try(() => Tag.BySpatialElement(view, office, ById(803))));

// 9. Dimensions
var ends = new List<Orchid.RevitProject.Datums.Reference> { OcFace.Reference(OcFace.AtDirection(faces, DS.Vector.ByCoordinates(-1, 0, 0))[0]), OcFace.Reference(xFaces[0]) };
var dimension = Dimension.ByReference(view, DS.Line.ByStartPointEndPoint(P(0, -1000, 0), P(3048, -1000, 0)), ends, ById(1501));
Watch(dimension);
Watch(Dimension.Reference(dimension, true));
Watch(Try(() => Dimension.ByReference(null, DS.Line.ByStartPointEndPoint(P(0, -1000, 0), P(3048, -1000, 0)), ends.Take(1).ToList(), null)));
Watch(DimensionType.InDocument(true));
Watch(DimensionType.Style(ById(1502)));

// 10. Group types
Watch(GroupType.InDocument(true));
Watch(GroupType.Model(true));
Watch(GroupType.Detail(true));
var g1 = ById(1601);
var g2 = ById(1621);
Watch(GroupType.HasNestedGroup(g1) + " " + GroupType.HasNestedGroup(g2));
Watch(GroupType.GetNestedGroup(g2, true));
Watch(GroupType.HasNestedElement(g1) + " " + GroupType.HasNestedElement(ById(1611)));
Watch(GroupType.GetNestedElement(g1, false));
Watch(GroupType.GetByName("G1", true));
Watch(GroupType.GetByName("Nothing", true));
Watch(GroupType.GetByGroup(ById(1602), true));
Watch(GroupType.GetElement(g1, true));
var placedGroup = GroupType.Place(g1, P(0, 6096, 0));
Watch(placedGroup);
Watch(((Autodesk.Revit.DB.Group)((RE.Element)placedGroup).InternalElement).GetMemberIds().Select(x => ((Autodesk.Revit.DB.Wall)office.InternalElement.Document.GetElement(x)).Location is Autodesk.Revit.DB.LocationCurve c ? c.Curve.GetEndPoint(0).ToString() : ""));
GroupType.Delete("D1");
GroupType.Delete(g2);
Watch(GroupType.InDocument(true));

// 3. (end) Purge: the line patterns and line styles nothing uses
Watch(LinePattern.Purge(null));
Watch(LineStyle.Purge(null));
Watch(LineStyle.InDocument(null));
