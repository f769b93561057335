/*
 * Runs the element nodes against the Elements.json model: queries, edits, deletion, solids and
 * clashes, filters, selection, walls, curtain panels and compound layers, all checked by element
 * id. The constructor gives each test a freshly read model, so deleted elements or changed layers
 * in one test don't reach another. ById and Ids convert between ids and Dynamo elements for the
 * asserts. Within a test, later asserts often depend on earlier edits, so their order matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Orchid.RevitProject.Elements;
using Xunit;
using DB = Autodesk.Revit.DB;
using RN = Revit.Elements;
using Wall = Orchid.RevitProject.Elements.Wall;
using WallType = Orchid.RevitProject.Elements.WallType;

namespace Orchid.Tests
{
    /// <summary>
    /// Element nodes on Sample/Elements.json: walls 401 (level 1), 402 (level 2, flipped), 403 (crossing 401, in a group,
    /// a design option, monitoring 401), curtain wall 404 (panels 601, doors 602 and 604, wall 603), stacked wall 405 (members
    /// 406, 407), door 411 in wall 401 (tagged in plan 351), layered wall type 201, floor types 211 and 212, assembly 901.
    /// </summary>
    public class ElementsTests
    {
        /// <summary>Each test on the model as the file holds it: a copy left open by another test is closed unsaved first.</summary>
        public ElementsTests()
        {
            Start.Open("Elements.json").Close(false);
            Start.Open("Elements.json");
        }

        /// <summary>
        /// Returns null for an element that no longer exists, as the stacked-wall delete shows.
        /// </summary>
        private static RN.Element ById(int id) => Element.ById(id);

        /// <summary>
        /// Casts every item to a Dynamo element, so nested results must be flattened first.
        /// </summary>
        private static List<int> Ids(object items) => ((IEnumerable)items).Cast<RN.Element>().Select(x => x.Id).ToList();

        [Fact]
        public void ElementQueries()
        {
            Assert.Equal("Footing 600", Element.ByName("Footing 600").Name);
            Assert.Equal("The element was not found.", Assert.Throws<Exception>(() => Element.ByName("Nope")).Message);
            // ByLevel's d0 nests lists, which are flattened here; the ids are sorted so only
            // membership counts.
            Assert.Equal(new[] { 401, 403, 404, 411 }, Ids(((IEnumerable)Element.ByLevel(ById(311), null, false, false)["d0"]).Cast<IEnumerable>().SelectMany(x => x.Cast<object>())).OrderBy(x => x));
            // d1 and d2 of Info hold two user names recorded for wall 401.
            Assert.Equal(new[] { "ben", "anna" }, new[] { Element.Info(ById(401))["d1"], Element.Info(ById(401))["d2"] });
            Assert.Equal(951, ((RN.Element)Element.GetGroup(ById(403))).Id);
            Assert.False(Element.IsPinned(ById(403)));
            // d0 of GetPhase is the phase an element was created in; d2 is true for level 311.
            Assert.Equal(502, ((RN.Element)Element.GetPhase(ById(401))["d0"]).Id);
            Assert.True((bool)Element.GetPhase(ById(311))["d2"]);
            Assert.Equal("Shell", ((Orchid.RevitProject.Common.Workset)Element.GetWorkset(ById(401), false)).Name);
            Assert.Equal(801, ((RN.Element)Element.GetTag(ById(411), null, true)).Id);
            // The elements are reordered to follow the point list: 601's location comes first, so
            // 601 leads.
            Assert.Equal(new[] { 601, 411 }, Ids(Element.OrderByPoints(new List<object> { ById(411), ById(601) }, new List<object> { ById(601).GetLocation(), ById(411).GetLocation() })));
        }

        [Fact]
        public void ElementEdits()
        {
            // Copied to level 312, the wall takes that level's id and its start sits at Z 3048.
            var copy = (RN.Element)Element.CopyToLevel(new List<RN.Element> { ById(401) }, (RN.Level)ById(312), true);
            Assert.Equal(new DB.ElementId(312), copy.InternalElement.LevelId);
            Assert.Equal(3048, ((Line)copy.GetLocation()).StartPoint.Z, 6);
            // Moving by 1000 in X puts the start of wall 403 at X 4048, so it started at 3048.
            var moved = Element.Move(new List<RN.Element> { ById(403) }, Point.ByCoordinates(1000, 0, 0));
            Assert.Equal(4048, ((Line)moved[0].GetLocation()).StartPoint.X, 6);
            // With a null view, the tag of door 411 moves to X 3.0 and loses its leader.
            Element.MoveTagToLocation(ById(411), null, false);
            var tag = (DB.IndependentTag)ById(801).InternalElement;
            Assert.Equal((3.0, false), (tag.TagHeadPosition.X, tag.HasLeader));
            Element.SetPhase(new List<RN.Element> { ById(411) }, Element.PhaseByName("Existing"), null);
            Assert.Equal(501, ((RN.Element)Element.GetPhase(ById(411))["d0"]).Id);
            // Once door 411 is Existing, only wall 401 still matches New Construction.
            Assert.Equal(new[] { 401 }, Ids(Filter.ByParameter(new List<RN.Element> { ById(401), ById(411) }, "Equals", "Phase Created", Element.PhaseByName("New Construction"))));
            // An element whose parameter is empty stays in step with the others.
            Element.SetPhase(new List<RN.Element> { ById(403) }, Element.PhaseByName("Existing"), Element.PhaseByName("New Construction"));
            Assert.Equal(new[] { 403 }, Ids(Filter.ByParameter(new List<RN.Element> { ById(411), ById(403) }, "Equals", "Phase Demolished", Element.PhaseByName("New Construction"))));
            var application = ById(401).InternalElement.Document.Application;
            var user = application.Username;
            // Relinquish runs under another user name; finally restores the name even if the
            // assert fails, so later code sees the original user.
            application.Username = "anna";
            try
            {
                Assert.Equal(new[] { 401 }, Ids(Element.Relinquish(new List<object> { 1 })));
            }
            finally
            {
                application.Username = user;
            }
        }

        [Fact]
        public void DeleteCountsOnlyValidElementsAsDeleted()
        {
            var door = ById(411);
            // A valid element counts as deleted. Passed again, the same door is no longer valid
            // and counts as failed, while 403 is deleted.
            Assert.Equal("1 Element(s) deleted, 0 Element(s) failed", Element.Delete(new List<RN.Element> { door }));
            Assert.False(Element.IsValid(door));
            Assert.Equal("1 Element(s) deleted, 1 Element(s) failed", Element.Delete(new List<RN.Element> { door, ById(403) }));
            // A member of a stacked wall deletes the stacked wall.
            Element.Delete(new List<RN.Element> { ById(406) });
            Assert.Null(ById(405));
        }

        [Fact]
        public void SolidsAndClashes()
        {
            // The OcSolid of wall 401 has a volume of 5.0970, to three places.
            Assert.Equal(5.0970, Orchid.Geometry.OcSolid.Volumne((Orchid.Geometry.OcSolid)Element.OcSolid(ById(401), true)), 3);
            // Wall 401 meets the crossing wall 403 and its door 411; filtering by Doors leaves the
            // door alone.
            Assert.Equal(new[] { 403, 411 }, Ids(Element.Intersect(ById(401), false)));
            Assert.Equal(411, ((RN.Element)Element.IntersectCategory(ById(401), new List<RN.Category> { RN.Category.ByName("Doors") }, true)).Id);
            // The curtain wall touches nothing, so the result, cast to bool, is false.
            Assert.False((bool)Element.DoesIntersectOther(ById(404)));
            Assert.True(Element.DoesIntersect(ById(401), new List<RN.Element> { ById(411) }));
        }

        [Fact]
        public void AssembliesFloorTypesAndFilters()
        {
            // Assembly 901 holds walls 401 and 403.
            Assert.Equal(new[] { 401, 403 }, Ids(Assembly.Members(ById(901), false)));
            Assert.True(FloorType.IsFoundationSlab(ById(212)));
            Assert.Equal("Concrete", FloorType.StructuralMaterial(ById(211)).Name);
            var some = new List<RN.Element> { ById(401), ById(411), ById(404) };
            // Each filter takes an operator name, and an unknown one such as Between throws.
            Assert.Equal(new[] { 401 }, Ids(Filter.ByName(some, "BeginsWith", "ext")));
            Assert.Equal(new[] { 411 }, Ids(Filter.ByCategory(some, "Equals", "Doors")));
            // Contains matches part of the Comments value.
            Assert.Equal(new[] { 401 }, Ids(Filter.ByParameter(some, "Contains", "Comments", "nor")));
            Assert.Throws<Exception>(() => Filter.ByName(some, "Between", "a"));
        }

        [Fact]
        public void NumericFiltersCompareValues()
        {
            var walls = new List<RN.Element> { ById(401), ById(403), ById(404) };
            // Room Bounding compares as a number: 401 and 404 are at least 1 and 403 equals 0, so
            // NotEquals 0 gives the complement of Equals 0.
            Assert.Equal(new[] { 401, 404 }, Ids(Filter.ByParameter(walls, ">=", "Room Bounding", 1)));
            Assert.Equal(new[] { 403 }, Ids(Filter.ByParameter(walls, "Equals", "Room Bounding", 0)));
            Assert.Equal(new[] { 401, 404 }, Ids(Filter.ByParameter(walls, "NotEquals", "Room Bounding", 0)));
        }

        [Fact]
        public void SelectionAndClassLookup()
        {
            var doors = Selection.ElementByCategory(null, new List<RN.Category> { RN.Category.ByName("Doors") }, true);
            // The curtain panel doors 602 and 604 are found along with door 411; d1 is the
            // category.
            Assert.Equal(new[] { 411, 602, 604 }, Ids(doors["d0"]).OrderBy(x => x));
            Assert.Equal("Doors", doors["d1"].ToString());
            // Class.ByName returns the Revit class for a name and throws for an unknown one;
            // Types.Name turns a type back into its name.
            Assert.Equal(typeof(DB.WallType), Class.ByName("WallType"));
            Assert.Equal("AssemblyInstance", Types.Name(Types.ByName("AssemblyInstance")));
            Assert.Throws<Exception>(() => Class.ByName("NoSuchClass"));
        }

        [Fact]
        public void WallsAndWallTypes()
        {
            // A panel wall's owner is its curtain wall, so StackedWalls lists that too.
            Assert.Equal(new[] { 405, 404 }, Ids(Wall.StackedWalls(true)));
            // d0 holds the flipped walls and d1 the rest.
            var flipped = Wall.Flipped(new List<RN.Wall> { (RN.Wall)ById(401), (RN.Wall)ById(402) });
            Assert.Equal(new[] { 402 }, Ids(flipped["d0"]));
            Assert.Equal(new[] { 401 }, Ids(flipped["d1"]));
            var north = (Vector)Wall.Orientation((RN.Wall)ById(401));
            var east = (Vector)Wall.Orientation((RN.Wall)ById(402));
            // Wall 401 faces +Y and wall 402 faces +X.
            Assert.Equal((0.0, 1.0, 1.0, 0.0), (north.X, north.Y, east.X, east.Y));
            // Function is read from type 201, and Kind from type 202.
            Assert.Equal(("Exterior", "Curtain"), (WallType.Function(ById(201)), WallType.Kind(ById(202))));
            Assert.Equal(274.32, WallType.Width(ById(201)), 6);
        }

        [Fact]
        public void CurtainPanels()
        {
            // All four panels are listed; doors 602 and 604 and wall 603 are among them, and there
            // are no window panels.
            Assert.Equal(new[] { 601, 602, 603, 604 }, Ids(CurtainPanel.InDocument(false)));
            Assert.Equal(new[] { 602, 604 }, Ids(CurtainPanel.Doors(true)));
            // d0 of FamilyInstances holds a single group, the two door panels.
            Assert.Equal(new[] { 602, 604 }, Ids(((IEnumerable)CurtainPanel.FamilyInstances(false)["d0"]).Cast<IEnumerable>().Single()));
            Assert.Empty((IEnumerable)CurtainPanel.Windows(false));
            Assert.Equal(new[] { 603 }, Ids(CurtainPanel.Walls(false)));
        }

        [Fact]
        public void CompoundLayers()
        {
            var type = ById(201);
            // d2 of type 201's thermal properties is 9.290304.
            Assert.Equal(9.290304, (double)SystemFamilyType.ThermalProperties(type)["d2"], 6);
            // The new layer goes in at index 1, which moves Concrete to index 2 and leaves four
            // layers.
            SystemFamilyType.CreateCompoundLayer(type, new List<string> { "Insulation" }, new List<RN.Element> { ById(703) }, new List<double> { 100 },
                new List<bool> { true }, new List<bool> { false }, new List<bool> { false }, new List<string> { "Exterior" }, new List<int> { 1 });
            Assert.Equal(new[] { "Plaster", "Insulation", "Concrete", "Plaster" }, SystemFamilyType.GetCompoundLayerMaterial(type).Select(x => x.Name));
            // Index 2 is Concrete at this point; its 250 width shows again after the deletes.
            SystemFamilyType.SetCompoundLayerWidth(type, new List<double> { 250 }, new List<int> { 2 });
            SystemFamilyType.SetCompoundLayerMaterial(type, new List<RN.Element> { ById(701) }, new List<int> { 0 });
            SystemFamilyType.SetCompoundLayerVariable(type, new List<bool> { true }, new List<int> { 2 });
            var structure = ((DB.WallType)type.InternalElement).GetCompoundStructure();
            // Layer 2 is now the variable layer and the only core layer, and the inserted layer 1
            // takes part in wrapping.
            Assert.Equal((2, 2, 2, true), (structure.VariableLayerIndex, structure.GetFirstCoreLayerIndex(), structure.GetLastCoreLayerIndex(), structure.ParticipatesInWrapping(1)));
            // A false entry for another layer leaves the variable layer as it is.
            SystemFamilyType.SetCompoundLayerVariable(type, new List<bool> { true, false }, new List<int> { 2, 3 });
            Assert.Equal(2, ((DB.WallType)type.InternalElement).GetCompoundStructure().VariableLayerIndex);
            // On floor type 211, marking layer 0 structural makes it the structural material
            // layer.
            SystemFamilyType.SetCompoundLayerStructural(ById(211), new List<bool> { true }, new List<int> { 0 });
            Assert.Equal(0, ((DB.FloorType)ById(211).InternalElement).GetCompoundStructure().StructuralMaterialIndex);
            // The indices name the layers as they are before any is deleted.
            SystemFamilyType.DeleteCompoundLayer(type, new List<int> { 0, 1 });
            // Deleting layers 0 and 1 leaves Concrete at 250 and the last Plaster at 15.24.
            Assert.Equal(new[] { "Concrete", "Plaster" }, SystemFamilyType.GetCompoundLayerMaterial(type).Select(x => x.Name));
            Assert.Equal(new[] { 250, 15.24 }, SystemFamilyType.GetCompoundLayerWidth(type).Select(x => Math.Round(x, 6)));
            // Element 231 is rejected with this message instead of returning widths.
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => SystemFamilyType.GetCompoundLayerWidth(ById(231))).Message);
        }
    }
}
