/*
 * Tests the Orchid geometry, line, spatial, tag, dimension and group nodes against the
 * Geometry.json model. Inputs and results in Dynamo units are in millimetres, while values read
 * straight from Revit elements are in feet (304.8 mm per foot), so 3048 mm is 10 ft. xUnit builds
 * a new instance for each test, so the constructor opens a fresh copy of the model and Dispose
 * closes it without saving. Edits made in one test, such as purges, deletions and renames, never
 * reach another test. Elements are fetched by fixed ids from the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orchid.Geometry;
using Orchid.RevitProject.Annotations;
using Orchid.RevitProject.Datums;
using Orchid.RevitProject.Elements;
using Xunit;
using DB = Autodesk.Revit.DB;
using DS = Autodesk.DesignScript.Geometry;
using RE = Revit.Elements;

namespace Orchid.Tests
{
    /// <summary>The geometry nodes on Geometry.json (metric: Dynamo lengths in mm, the model in feet); each test gets the model fresh.</summary>
    public class GeometryTests : IDisposable
    {
        /// <summary>
        /// Opened by the constructor and closed by Dispose; tests use it only to read elements
        /// directly through the Revit API.
        /// </summary>
        private readonly DB.Document document;

        public GeometryTests() => document = Start.Open("Geometry.json");

        public void Dispose() => document.Close(false);

        /// <summary>
        /// Wraps an element id from the model as a Dynamo element; each test depends on these ids
        /// being stable in Geometry.json.
        /// </summary>
        private static RE.Element ById(int id) => RE.ElementSelector.ByElementId(id);

        /// <summary>
        /// Coordinates are Dynamo millimetres, not Revit feet.
        /// </summary>
        private static DS.Point P(double x, double y, double z) => DS.Point.ByCoordinates(x, y, z);

        /// <summary>
        /// View 501 is the plan that hosts the detail curves, tags and dimensions below.
        /// </summary>
        private static RE.Views.View Plan => (RE.Views.View)ById(501);

        [Fact]
        public void BoundingBoxesFindElementsAndPoints()
        {
            // The box spans 10 ft by 8 ft by 10 ft (3048 by 2438.4 by 3048 mm).
            var box = DS.BoundingBox.ByCorners(P(0, 0, 0), P(3048, 2438.4, 3048));
            // With no element list the whole document is searched, and the hits come back in
            // ascending id order.
            Assert.Equal(new[] { 401, 402, 403, 404, 701, 702, 801, 901, 902 }, Orchid.Geometry.BoundingBox.Intersect(box, 0).Select(x => x.Id));
            // With a list, only those elements are tested; 1603 lies outside the box.
            Assert.Equal(new[] { 801 }, Orchid.Geometry.BoundingBox.Intersect(box, new List<RE.Element> { ById(801), ById(1603) }, 0).Select(x => x.Id));
            // An empty list gives an empty result rather than falling back to the whole document.
            Assert.Empty(Orchid.Geometry.BoundingBox.Intersect(box, new List<RE.Element>(), 0));
            Assert.True(Orchid.Geometry.BoundingBox.PointInside(box, P(100, 100, 100), 0));
            Assert.False(Orchid.Geometry.BoundingBox.PointInside(box, P(5000, 100, 100), 0));
            // The centre lies halfway across the Y span: 2438.4 / 2 = 1219.2.
            Assert.Equal(1219.2, Orchid.Geometry.BoundingBox.Center(box).Y, 6);
            // Reverse negates each coordinate, so Y 2 becomes -2.
            Assert.Equal(-2, Orchid.Geometry.Point.Reverse(P(1, 2, 3)).Y);
            var path = Orchid.Geometry.Point.Closest(new List<DS.Point> { P(10, 0, 0), P(0, 0, 0), P(3, 0, 0), P(4, 4, 0) }, true);
            // This order is what a nearest-neighbour walk from the origin gives: a step of 3 to
            // (3,0), about 4.12 to (4,4), then about 7.2 to (10,0).
            Assert.Equal(new double[] { 0, 3, 4, 10 }, path.Select(p => p.X));
        }

        [Fact]
        public void FormsSolidsFacesAndSurfaces()
        {
            var massA = ById(901);
            var solidA = (OcSolid)Form.OcSolid(massA, true);
            var solidB = (OcSolid)Form.OcSolid(ById(902), true);
            // Form.Get(false) returns a list; the model has five mass forms.
            Assert.Equal(5, ((List<RE.Element>)Form.Get(false)).Count);
            // 1000 cubic feet, returned in cubic metres (1 ft³ = 0.028316846592 m³).
            Assert.Equal(28.316846592, OcSolid.Volumne(solidA), 6);
            // The union of masses A and B measures 1875 cubic feet.
            Assert.Equal(1875 * 0.028316846592, OcSolid.Volumne(OcSolid.Union(new List<OcSolid> { solidA, solidB })), 6);
            // 903 does not touch A and is dropped; the result is in id order (801, 902), not input
            // order (902, 801).
            Assert.Equal(new[] { 801, 902 }, ((List<RE.Element>)Form.Intersect(massA, new List<RE.Element> { ById(902), ById(903), ById(801) }, false)).Select(x => x.Id));
            Assert.True(Form.DoesIntersect(massA, (object)ById(902)));
            Assert.False(Form.DoesIntersect(massA, (object)ById(903)));

            var faces = OcSolid.OcFace(solidA);
            // Mass A is a box: 6 faces, with 2 horizontal (one up, one down) and 4 vertical.
            Assert.Equal(new[] { 6, 2, 4, 1, 1 }, new[] { faces.Count, OcFace.Horizontal(faces).Count, OcFace.Vertical(faces).Count, OcFace.Upward(faces).Count, OcFace.Downward(faces).Count });
            // The +X direction picks out the single east face.
            var east = OcFace.AtDirection(faces, DS.Vector.ByCoordinates(1, 0, 0));
            Assert.Single(east);
            var surfaces = faces.Select(OcFace.ToDynamoType).ToList();
            // Converting the faces to Dynamo surfaces keeps the 4 vertical ones.
            Assert.Equal(4, Orchid.Geometry.Surface.Vertical(surfaces).Count);
            // Each converted surface still carries the Revit surface reference it came from.
            Assert.Equal(DB.ElementReferenceType.REFERENCE_TYPE_SURFACE, Orchid.Geometry.Surface.Reference(surfaces[0]).WrappedType.ElementReferenceType);
            // The "d1" entry of the face's curve dictionary holds the references of the face's
            // edges, all of them linear.
            Assert.All((List<Orchid.RevitProject.Datums.Reference>)OcFace.Curve(east[0])["d1"], x => Assert.Equal(DB.ElementReferenceType.REFERENCE_TYPE_LINEAR, x.WrappedType.ElementReferenceType));
            // The Dynamo-solid check agrees with Form.DoesIntersect for masses A and 902.
            Assert.True(Orchid.Geometry.Solid.DoesIntersect((DS.Solid)Form.Solid(massA, true), (DS.Solid)Form.Solid(ById(902), true)));
        }

        [Fact]
        public void ByCoherencyPutsEachSolidInOneGroup()
        {
            // C touches D and D touches E: in the order C, E, D, all three form one group.
            var row = new[] { 903, 905, 904 }.Select(x => (DS.Solid)Form.Solid(ById(x), true)).ToList();
            // Tolerance 0 means only solids that touch join the same group.
            var result = Orchid.Geometry.Solid.ByCoherency(row, 0);
            var volumes = ((List<DS.Solid>)result["Solids"]).Select(x => OcSolid.Volumne(Orchid.Geometry.Solid.ToOrchidType(x)));
            // The one group's merged volume is 3000 cubic feet once the cubic-metre factor is
            // divided out.
            Assert.Equal(new[] { 3000.0 }, volumes.Select(x => System.Math.Round(x / 0.028316846592, 6)));
            // Populated holds one flag per group, so a single group gives a single entry.
            Assert.Equal(new[] { true }, (List<bool>)result["Populated"]);
        }

        [Fact]
        public void LinePatternsAndLineStylesListAndPurge()
        {
            // Passing null makes the nodes read the model opened for this test; names come back in
            // alphabetical order.
            Assert.Equal(new[] { "Center", "Dash", "Dot" }, LinePattern.InDocument(null).Select(x => x.Name));
            Assert.Equal(new[] { "Blue", "Green", "Lines", "Red" }, LineStyle.InDocument(null).Select(x => x.Name));
            Assert.Equal("Red", LineStyle.ByName("Red").Name);
            // Center is used by no style; Blue and Green are drawn by no line.
            Assert.Equal("1 line pattern(s) is deleted!", LinePattern.Purge(null));
            Assert.Equal("2 line style(s) is deleted!", LineStyle.Purge(null));
            // After the purge only the styles that draw a line are left.
            Assert.Equal(new[] { "Lines", "Red" }, LineStyle.InDocument(null).Select(x => x.Name));
        }

        [Fact]
        public void DetailAndModelCurvesTakeALineStyle()
        {
            var red = LineStyle.ByName("Red");
            var line = DS.Line.ByStartPointEndPoint(P(0, 0, 0), P(1000, 0, 0));
            var detail = DetailCurve.ByCurve(Plan, line, red);
            Assert.Equal("Red", ((DB.CurveElement)detail.InternalElement).LineStyle.Name);
            // The curve is owned by the plan it was drawn in.
            Assert.Equal(501, ((DB.CurveElement)detail.InternalElement).OwnerViewId.IntegerValue);
            // The style is changed on the existing element; no new curve is made.
            DetailCurve.SetLineStyle(new List<RE.DetailCurve> { detail }, LineStyle.ByName("Blue"));
            Assert.Equal("Blue", ((DB.CurveElement)detail.InternalElement).LineStyle.Name);
            // View 502 does not accept a detail curve, so the node throws.
            Assert.Throws<Exception>(() => DetailCurve.ByCurve((RE.Views.View)ById(502), line, red));

            var model = ModelCurve.ByCurve(DS.Line.ByStartPointEndPoint(P(0, 0, 3000), P(0, 2000, 3000)), red);
            ModelCurve.SetLineStyle(new List<RE.ModelCurve> { model }, LineStyle.ByName("Green"));
            var element = (DB.ModelLine)model.InternalElement;
            Assert.Equal("Green", element.LineStyle.Name);
            // The 2000 mm end comes back in feet: 2000 / 304.8 ≈ 6.5617.
            Assert.Equal(2000 / 304.8, element.GeometryCurve.GetEndPoint(1).Y, 9);
            // A curve taken from the element keeps its reference; one drawn in Dynamo has none.
            Assert.Equal(element.Id, Orchid.Geometry.Curve.Reference(model.Curve).WrappedType.ElementId);
            Assert.Null(Orchid.Geometry.Curve.Reference(line).WrappedType);
        }

        [Fact]
        public void SketchPlanesByName()
        {
            // Names come back sorted.
            Assert.Equal(new[] { "Level 1", "Ref A" }, SketchPlane.InDocument().Select(x => x.Name));
            // ByName returns a list of matches rather than one plane.
            Assert.Equal(new[] { 1302 }, SketchPlane.ByName("Ref A").Select(x => x.Id));
            // An unknown name gives an empty list, not an exception.
            Assert.Empty(SketchPlane.ByName("Nowhere"));
        }

        [Fact]
        public void FloorsFromAFaceAndFromARoom()
        {
            var floorType = (RE.FloorType)ById(1401);
            var top = OcFace.Upward(OcSolid.OcFace((OcSolid)Form.OcSolid(ById(901), true)))[0];
            // The floor is built from the top face of mass 901 on level 312 and covers 10 ft by 10
            // ft.
            var roof = (DB.Floor)Orchid.RevitProject.Elements.Floor.ByOcFaceAndLevel(top, floorType, (RE.Level)ById(312)).InternalElement;
            Assert.Equal((312, 10.0, 10.0), (roof.LevelId.IntegerValue, roof.BoundingBox.Max.X, roof.BoundingBox.Max.Y));
            // A room's floor follows its boundary: 10 ft by 8 ft on the room's level 311, with its
            // top at Z 0.
            var slab = (DB.Floor)Orchid.RevitProject.Elements.Floor.BySpatialElement(ById(701), floorType).InternalElement;
            Assert.Equal((311, 10.0, 8.0, 0.0), (slab.LevelId.IntegerValue, slab.BoundingBox.Max.X, slab.BoundingBox.Max.Y, slab.BoundingBox.Max.Z));
            // The floor takes the floor type that was passed in.
            Assert.Equal(1401, slab.GetTypeId().IntegerValue);
        }

        [Fact]
        public void RoomsAndSpaces()
        {
            var office = ById(701);
            var server = ById(702);
            // With no argument, rooms and spaces are listed together; the "Space" filter keeps
            // only 702.
            Assert.Equal(new[] { "Office", "Store", "Server" }, SpatialElement.InDocument().Select(x => x.Name));
            Assert.Equal(new[] { 702 }, SpatialElement.InDocument("Space").Select(x => x.Id));
            // Area is 10 ft × 8 ft = 80 ft², which is 80 × 0.09290304 = 7.4322432 m²; height is
            // 3048 mm.
            Assert.Equal((7.4322432, 3048.0), (System.Math.Round(SpatialElement.Area(office), 7), SpatialElement.Height(office)));
            // 800 ft³ × 0.028316846592 = 22.6534772736 m³.
            Assert.Equal(22.6534772736, SpatialElement.Volume(office), 9);
            Assert.Equal("New Construction", SpatialElement.Phase(office).Name);
            // 703 has no location in the model, so it reports as unplaced.
            Assert.Equal("placed unplaced", SpatialElement.Status(office) + " " + SpatialElement.Status(ById(703)));
            SpatialElement.SetName(office, "Main Office");
            SpatialElement.SetNumber(office, "100");
            SpatialElement.SetUpperLimit(office, ById(311));
            SpatialElement.SetLimitOffset(office, 2500);
            // The upper limit is the room's own level, so the height equals the 2500 mm limit
            // offset.
            Assert.Equal(("Main Office", "100", "Level 1", 2500.0), (SpatialElement.Name(office), SpatialElement.Number(office), SpatialElement.GetUpperLimit(office).Name, SpatialElement.Height(office)));
            SpatialElement.SetBaseOffset(office, 100);
            // The base offset is read back in millimetres.
            Assert.Equal(100, SpatialElement.GetBaseOffset(office), 6);

            // The "Finish" boundary lists the bounding walls under "d0" in loop order.
            var boundary = SpatialElement.Boundary(null, office, "Finish");
            Assert.Equal(new[] { 401, 404, 402, 403 }, ((IEnumerable<RE.Element>)boundary["d0"]).Select(x => x.Id));
            Assert.True(SpatialElement.IsInsideRoom(office, P(1000, 1000, 1000)));
            // X 4000 mm is past the room's 3048 mm east edge.
            Assert.False(SpatialElement.IsInsideRoom(office, P(4000, 1000, 1000)));
            Assert.True(SpatialElement.IsInsideSpace(server, P(1000, 1000, 1000)));
            // The server space is marked as not occupiable.
            Assert.False(SpatialElement.Occupiable(server));

            // The second free circuit takes the new room; none is left for another.
            var lab = SpatialElement.CreateRoom(null, ById(601), ById(311), P(4000, 1000, 0), "Lab", "103");
            // The room is placed at the given point, 4000 mm along X.
            Assert.Equal(("Lab", "103", 4000.0), (SpatialElement.Name(lab), SpatialElement.Number(lab), System.Math.Round(SpatialElement.Location(lab).X, 6)));
            // CenterLocation moves the room point to the middle of its circuit, at 4572 mm (15
            // ft).
            Assert.Equal(4572, SpatialElement.Location(SpatialElement.CenterLocation(lab)).X, 6);
            Assert.Equal(new[] { 1202 }, ((IEnumerable<RE.Element>)SpatialElement.GetSeparationLine(null, lab)["d0"]).Select(x => x.Id));
            // No free circuit is left at this point, so CreateRoom throws with this message.
            Assert.Equal("No boundary was found.", Assert.Throws<Exception>(() => SpatialElement.CreateRoom(null, ById(601), ById(311), P(1000, 1000, 0), "Extra", "104")).Message);
            var shaft = SpatialElement.CreateSpace(null, ById(601), ById(311), P(4572, 1219.2, 0), "Shaft", "S2");
            // The new space takes the same 7.4322432 m² (80 ft²) area as the office.
            Assert.Equal(("Shaft", 7.4322432), (SpatialElement.Name(shaft), System.Math.Round(SpatialElement.Area(shaft), 7)));
        }

        [Fact]
        public void SpatialNodesRejectTheOtherKind()
        {
            // A space passed to a room check, or a room passed to a space check, is refused with
            // one message.
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => SpatialElement.IsInsideRoom(ById(702), P(0, 0, 0))).Message);
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => SpatialElement.IsInsideSpace(ById(701), P(0, 0, 0))).Message);
            // Tag.ByElement refuses a room.
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => Tag.ByElement(Plan, ById(701), ById(803))).Message);
            // Tag type 803 is for elements; a room needs a room tag type such as 804.
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => Tag.BySpatialElement(Plan, ById(701), ById(803))).Message);
        }

        [Fact]
        public void TagsOnElementsAndRooms()
        {
            var door = ById(801);
            var tag = (DB.IndependentTag)Tag.ByElement(Plan, door, ById(803)).InternalElement;
            // The door's tag head sits at X 3 ft.
            Assert.Equal((3.0, 801), (tag.TagHeadPosition.X, tag.TaggedLocalElementId.IntegerValue));
            // A second tag of the same type on the same element is not made, and null is returned.
            Assert.Null(Tag.ByElement(Plan, door, ById(803)));
            var placed = Tag.ByElementAndLocation(Plan, door, ById(803), P(1000, 2000, 0), true, true, true);
            // The given 2000 mm point lands at 2000 / 304.8 ft.
            Assert.Equal(2000 / 304.8, ((DB.IndependentTag)placed.InternalElement).TagHeadPosition.Y, 9);
            Tag.MoveToHostLocation(placed, false);
            // Moving the tag to its host puts the head at the door's location, X 2 ft.
            Assert.Equal(2, ((DB.IndependentTag)placed.InternalElement).TagHeadPosition.X);

            var roomTag = (DB.Architecture.RoomTag)Tag.BySpatialElement(Plan, ById(701), ById(804)).InternalElement;
            // The room tag sits at (5, 4) ft, the middle of the 10 ft by 8 ft room.
            Assert.Equal((701, 5.0, 4.0), (roomTag.Room.Id.IntegerValue, roomTag.TagHeadPosition.X, roomTag.TagHeadPosition.Y));
            // As with element tags, a duplicate room tag comes back as null.
            Assert.Null(Tag.BySpatialElement(Plan, ById(701), ById(804)));
            var spaceTag = Tag.BySpatialElementAndLocation(Plan, ById(702), ById(805), P(600, 600, 0));
            Tag.MoveToHostLocation(spaceTag, Plan, false);
            // Moving the space tag to its host puts the head at X 5 ft.
            Assert.Equal(5, ((DB.SpatialElementTag)spaceTag.InternalElement).TagHeadPosition.X);
            // A wall's tag goes to the middle of the wall.
            var wallTag = Tag.ByElementAndLocation(Plan, ById(401), ById(803), P(1000, 2000, 0), true, false, true);
            Tag.MoveToHostLocation(wallTag, false);
            // The wall's midpoint lies at X 10 ft.
            Assert.Equal(10, ((DB.IndependentTag)wallTag.InternalElement).TagHeadPosition.X, 6);
        }

        [Fact]
        public void DimensionsBetweenFaceReferences()
        {
            var faces = OcSolid.OcFace((OcSolid)Form.OcSolid(ById(901), true));
            // The references come from the west (-X) and east (+X) faces of mass 901, in that
            // order.
            var ends = new[] { -1, 1 }.Select(x => OcFace.Reference(OcFace.AtDirection(faces, DS.Vector.ByCoordinates(x, 0, 0))[0])).ToList();
            // The dimension line runs parallel to X, 1000 mm south of the mass, and uses dimension
            // type 1501.
            var dimension = Dimension.ByReference(Plan, DS.Line.ByStartPointEndPoint(P(0, -1000, 0), P(3048, -1000, 0)), ends, ById(1501));
            // The dimension's name is taken from its type.
            Assert.Equal("Linear 2.5mm", dimension.Name);
            var references = Dimension.Reference(dimension, false);
            // The "d0" entry holds the two face references that were measured.
            Assert.Equal(2, ((List<Orchid.RevitProject.Datums.Reference>)references["d0"]).Count);
            // The "d1" entry holds one plane per reference, with normals matching the face
            // directions -1 and +1.
            Assert.Equal(new double[] { -1, 1 }, ((List<DS.Plane>)references["d1"]).Select(x => x.Normal.X));
            Assert.Equal(new[] { "Linear 2.5mm", "Angular 2.5mm" }, ((List<RE.Element>)DimensionType.InDocument(false)).Select(x => x.Name));
            // Style reports the type's kind of dimension.
            Assert.Equal("Angular", DimensionType.Style(ById(1502)));
        }

        [Fact]
        public void GroupTypesNestingPlacingAndDeleting()
        {
            // With false, these group nodes return a list; with true, the casts below expect a
            // single element.
            Assert.Equal(new[] { "G1", "G2" }, ((List<RE.Element>)GroupType.Model(false)).Select(x => x.Name));
            Assert.Equal(1611, ((RE.Element)GroupType.Detail(true)).Id);
            var g1 = ById(1601);
            var g2 = ById(1621);
            // Only G2 holds a nested group.
            Assert.Equal((false, true), (GroupType.HasNestedGroup(g1), GroupType.HasNestedGroup(g2)));
            Assert.Equal(1623, ((RE.Element)GroupType.GetNestedGroup(g2, true)).Id);
            // The detail group type 1611 reports no members.
            Assert.Equal((true, false), (GroupType.HasNestedElement(g1), GroupType.HasNestedElement(ById(1611))));
            Assert.Equal(new[] { 1603, 1604 }, ((List<RE.Element>)GroupType.GetNestedElement(g1, false)).Select(x => x.Id));
            Assert.Equal(1601, ((RE.Element)GroupType.GetByGroup(ById(1602), true)).Id);
            // When no name matches, the result is an empty list even with true.
            Assert.Empty((System.Collections.IList)GroupType.GetByName("Nothing", true));
            // A type whose groups are all gone has no members to show.
            Element.Delete(new List<RE.Element> { ById(1612) });
            Assert.False(GroupType.HasNestedElement(ById(1611)));

            // The placement point 6096 mm is 20 ft along Y.
            var group = (DB.Group)((RE.Element)GroupType.Place(g1, P(0, 6096, 0))).InternalElement;
            var starts = group.GetMemberIds().Select(x => ((DB.LocationCurve)document.GetElement(x).Location).Curve.GetEndPoint(0).Y);
            // The member lines start at Y 20 ft and 25 ft, which follows the 20 ft placement.
            Assert.Equal(new double[] { 20, 25 }, starts);
            // G1 has three instances after the placement.
            Assert.Equal(3, ((List<RE.Element>)GroupType.GetElement(g1, false)).Count);

            // Group types can be deleted both by name and by element.
            GroupType.Delete("D1");
            GroupType.Delete(g2);
            // With true, InDocument returns the G1 type.
            Assert.Equal(1601, ((RE.Element)GroupType.InDocument(true)).Id);
            // Deleting D1 and G2 leaves two instances of G1, one fewer than before.
            Assert.Equal(2, ((List<RE.Element>)GroupType.GetElement(g1, false)).Count);
        }
    }
}
