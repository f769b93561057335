/*
 * Exercises the Orchid view, sheet, schedule, filter, override and category nodes against the
 * Views.json sample. xUnit builds a new instance for each test method, so the constructor reopens
 * that sample and makes it the active document before every test. The helpers fetch views by name,
 * elements by id, and names from any element list. Many node results are dictionaries read through
 * their "d0" and "d1" keys. Values read straight from the Revit API are the node inputs divided by
 * 304.8, which the crop box, section box and filter rule checks rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Orchid.RevitProject.Common;
using Orchid.RevitProject.Filters;
using Orchid.RevitProject.Schedules;
using Orchid.RevitProject.Views;
using Xunit;
using DB = Autodesk.Revit.DB;
using DSPoint = Autodesk.DesignScript.Geometry.Point;
using OView = Orchid.RevitProject.Views.View;
using RevitView = Revit.Elements.Views.View;
using SubCategory = Orchid.RevitProject.Categories.SubCategory;

namespace Orchid.Tests
{
    public class ViewsTests
    {
        public ViewsTests() => Start.Open("Views.json");

        /// <summary>
        /// Takes the first match from OView.ByName; isSheet is set when looking up sheets such as
        /// "Plans" and "Sections".
        /// </summary>
        private static RevitView View(string name, bool isSheet = false) => (RevitView)OView.ByName(name, isSheet)[0];

        private static Revit.Elements.Element Element(long id) => Revit.Elements.ElementSelector.ByElementId(id);

        /// <summary>
        /// Casts every item of any node output to a Revit element, so a list holding anything else
        /// fails here.
        /// </summary>
        private static IEnumerable<string> Names(object elements) => ((IEnumerable)elements).Cast<Revit.Elements.Element>().Select(x => x.Name);

        [Fact]
        public void ViewQueries()
        {
            // Plan returns three views, two of them named "Level 1", so the View helper's "Level
            // 1" depends on the order ByName returns them in.
            Assert.Equal(new[] { "Level 1", "Level 2", "Level 1" }, Names(OView.Plan(false)));
            Assert.Equal(new[] { "Wall Legend", "Door Legend" }, Names(OView.ByViewType("Legend", false)));
            Assert.Equal("{3D}", ((RevitView)OView.ThreeD()).Name);
            var plan1 = View("Level 1");
            var plan2 = View("Level 2");
            // "Level 1" is placed on the "Plans" sheet and "Level 2" on none; the sheet test
            // relies on that when it expects adding "Level 1" to another sheet to throw.
            Assert.True(OView.OnSheet(plan1));
            Assert.False(OView.OnSheet(plan2));
            Assert.True(OView.IsSheet(View("Plans", true)));
            Assert.Equal("Level 2", OView.AssociatedLevel(plan2).Name);
            Assert.Equal("Plans", ((Revit.Elements.Element)OView.Associated(plan1)["d1"]).Name);
            Assert.Equal("New Construction", OView.GetPhase(plan1).Name);
            // The "d1" entry of ViewFamilyType.InDocument holds view families, which is why it is
            // cast to DB.ViewFamily.
            Assert.Contains(DB.ViewFamily.FloorPlan, ((IEnumerable)ViewFamilyType.InDocument()["d1"]).Cast<DB.ViewFamily>());
            Assert.Equal(DB.ViewFamily.Section, ViewFamily.ByName("Section"));
            Assert.Equal(new[] { "Wall Legend" }, Names(Legend.OnSheet(View("Plans", true))));
        }

        [Fact]
        public void DependentViewsAndPhases()
        {
            var plan2 = View("Level 2");
            // Duplicating with "AsDependent" ties the copy to plan2, which is then reported as
            // primary with one dependent.
            var dependent = (RevitView)OView.Duplicate(plan2, "Level 2 - Part A", "AsDependent");
            Assert.True(OView.IsPrimary(plan2));
            Assert.False(OView.IsPrimary(dependent));
            Assert.Equal("Level 2", OView.Primary(dependent).Name);
            Assert.Equal(new[] { "Level 2 - Part A" }, Names(OView.Dependent(plan2)));
            Assert.False(OView.HasDependent(View("Level 1")));
            // Primary throws when given a view that is itself primary, as plan2 is.
            Assert.Throws<Exception>(() => OView.Primary(plan2));
            // The "Architectural Plan" template's phase is read only to be handed to SetPhase; the
            // check expects it to be "Existing".
            var existing = OView.GetPhase((RevitView)ViewTemplate.ByName("Architectural Plan"));
            Assert.Equal("Existing", OView.GetPhase((RevitView)OView.SetPhase(plan2, existing)).Name);
        }

        [Fact]
        public void ViewEditsCropAndSectionBoxes()
        {
            var plan1 = View("Level 1");
            // Duplicating under a name already in use gives that name with " (1)" appended instead
            // of failing.
            Assert.Equal("Level 1 (1)", OView.Duplicate(plan1, "Level 1", "Duplicate").Name);
            var copy = (RevitView)OView.Duplicate(plan1, "Level 1 copy", "Duplicate");
            // The box spans 0 to 3000 in X and 0 to 2000 in Y; the checks below follow the start
            // point of the first crop curve, which the assertions place at the box's lower corner.
            var box = Autodesk.DesignScript.Geometry.BoundingBox.ByCorners(DSPoint.ByCoordinates(0, 0, 0), DSPoint.ByCoordinates(3000, 2000, 1000));
            OView.SetCropBox(copy, box);
            OView.MoveCropBox(copy, DSPoint.ByCoordinates(1000, 0, 0));
            var moved = (List<Autodesk.DesignScript.Geometry.Curve>)OView.GetCropBox(copy)["d1"];
            Assert.Equal(1000, moved[0].StartPoint.X, 6);
            Assert.Equal(1000, ((Autodesk.DesignScript.Geometry.BoundingBox)OView.GetCropBox(copy)["d0"]).MinPoint.X, 6);
            // Turning 90 degrees about the origin takes that start point from (1000, 0) to (0,
            // 1000).
            OView.RotateCropBox(copy, DSPoint.ByCoordinates(0, 0, 0), 90);
            var turned = (List<Autodesk.DesignScript.Geometry.Curve>)OView.GetCropBox(copy)["d1"];
            Assert.Equal(0, turned[0].StartPoint.X, 6);
            Assert.Equal(1000, turned[0].StartPoint.Y, 6);
            // About the pivot (3048, 0): (0, 1000) minus the pivot is (-3048, 1000), turned 90
            // degrees that is (-1000, -3048), and adding the pivot back gives (2048, -3048).
            OView.RotateCropBox(copy, DSPoint.ByCoordinates(3048, 0, 0), 90);
            var about = ((List<Autodesk.DesignScript.Geometry.Curve>)OView.GetCropBox(copy)["d1"])[0].StartPoint;
            Assert.Equal((2048.0, -3048.0, 0.0), (Math.Round(about.X, 6), Math.Round(about.Y, 6), Math.Round(about.Z, 6)));
            // Setting the same box again also drops the rotation, so the start point's Y is 0
            // again.
            OView.SetCropBox(copy, box);
            Assert.Equal(0, ((List<Autodesk.DesignScript.Geometry.Curve>)OView.GetCropBox(copy)["d1"])[0].StartPoint.Y, 6);

            var threeD = (RevitView)OView.ThreeD();
            // The section box is read from the View3D in internal units, so a move of 3048 in Z is
            // checked as a minimum Z of 10.
            OView.MoveSectionBox(threeD, DSPoint.ByCoordinates(0, 0, 3048));
            Assert.Equal(10, ((DB.View3D)threeD.InternalElement).GetSectionBox().Min.Z, 6);
            // The pivot is (10, 0) internally; the box origin is expected to go from (0, 0) to
            // (10, -10), and its X axis to turn to (0, 1).
            OView.RotateSectionBox(threeD, DSPoint.ByCoordinates(3048, 0, 0), 90);
            var sectionBox = ((DB.View3D)threeD.InternalElement).GetSectionBox().Transform;
            Assert.Equal((0.0, 1.0, 0.0, 10.0, -10.0), (Math.Round(sectionBox.BasisX.X, 6), Math.Round(sectionBox.BasisX.Y, 6), Math.Round(sectionBox.BasisX.Z, 6), Math.Round(sectionBox.Origin.X, 6), Math.Round(sectionBox.Origin.Y, 6)));
            // A second turn about the origin swings the X axis to (-1, 0) and the origin from (10,
            // -10) to (10, 10).
            OView.RotateSectionBox(threeD, DSPoint.ByCoordinates(0, 0, 0), 90);
            sectionBox = ((DB.View3D)threeD.InternalElement).GetSectionBox().Transform;
            Assert.Equal((-1.0, 10.0, 10.0), (Math.Round(sectionBox.BasisX.X, 6), Math.Round(sectionBox.Origin.X, 6), Math.Round(sectionBox.Origin.Y, 6)));
            // The 3D view's crop box is expected as turned once about (10, 0), apart from the two
            // section box turns above.
            OView.RotateCropBox(threeD, DSPoint.ByCoordinates(3048, 0, 0), 90);
            var cropBox = ((DB.View3D)threeD.InternalElement).CropBox.Transform;
            Assert.Equal((1.0, -10.0), (Math.Round(cropBox.BasisX.Y, 6), Math.Round(cropBox.Origin.Y, 6)));

            // Moving the "North" view by 3048 is checked on element 1502, whose location X is
            // expected at 20 internal units afterwards.
            OView.Move(View("North"), DSPoint.ByCoordinates(3048, 0, 0));
            var marker = threeD.InternalElement.Document.GetElement(new DB.ElementId(1502));
            Assert.Equal(20, ((DB.LocationPoint)marker.Location).Point.X, 6);
            // The result is expected to carry the source view's name, not the template name passed
            // in.
            Assert.Equal("Level 2", OView.CreateViewTemplate(View("Level 2"), "Architectural Plan").Name);
        }

        [Fact]
        public void VisibilityInAView()
        {
            var plan1 = View("Level 1");
            // Elements 401 and 402 are the two walls hidden below; the unhide checks refer to them
            // by these ids.
            var walls = new List<Revit.Elements.Element> { Element(401), Element(402) };
            OView.HideElement(plan1, walls);
            Assert.Equal(2, OView.HiddenElement(plan1).Count);
            Assert.Equal(new[] { "Basic Wall" }, Names(Orchid.RevitProject.Elements.Element.ByView(plan1)));
            // With true, ByView returns three elements, which matches the one visible "Basic Wall"
            // plus the two hidden walls.
            Assert.Equal(3, Orchid.RevitProject.Elements.Element.ByView(plan1, true).Count);
            Assert.False(Orchid.RevitProject.Elements.Element.IsVisibleInView(walls[0], plan1));
            // Hiding applies to one view only, so the same wall is still visible in "Level 2".
            Assert.True(Orchid.RevitProject.Elements.Element.IsVisibleInView(walls[0], View("Level 2")));
            OView.UnhideElement(plan1, new List<Revit.Elements.Element> { walls[0] });
            Assert.Equal(new[] { 402 }, OView.HiddenElement(plan1).Select(x => x.Id));
            // Called without an element list, UnhideElement unhides all that is still hidden in
            // the view.
            OView.UnhideElement(plan1);
            Assert.Empty(OView.HiddenElement(plan1));
            // Both override removals hand back the very view they were given.
            Assert.Same(plan1, OView.RemoveCategoryOverrides(plan1, Revit.Elements.Category.ByName("Walls")));
            Assert.Same(plan1, OView.RemoveElementOverrides(plan1, walls));
        }

        [Fact]
        public void ViewTemplates()
        {
            // An unknown template name gives null here, whereas ParameterFilter.ByName throws for
            // an unknown filter.
            var template = (RevitView)ViewTemplate.ByName("Architectural Plan");
            Assert.Null(ViewTemplate.ByName("No Such Template"));
            Assert.Equal(new[] { "Phase", "Thickness" }, ((IEnumerable)ViewTemplate.GetParameterNames(template)).Cast<string>());
            // A clashing name gets " (1)" appended, and Delete reports the removal as a message
            // string rather than a flag.
            var copy = (RevitView)ViewTemplate.Duplicate(template, "Architectural Plan");
            Assert.Equal("Architectural Plan (1)", copy.Name);
            Assert.Equal("Architectural Plan (1) is deleted", ViewTemplate.Delete(copy));

            var plan1 = View("Level 1");
            Assert.Equal("Architectural Plan", ((Revit.Elements.Element)ViewTemplate.Get((RevitView)ViewTemplate.Set(plan1, template))).Name);
            // Set throws when asked to put this plan template on the 3D view.
            Assert.Throws<Exception>(() => ViewTemplate.Set((RevitView)OView.ThreeD(), template));
            ViewTemplate.Apply(View("Level 2"), template);
            // After Apply, "Level 2" reports the template's phase, "Existing".
            Assert.Equal("Existing", OView.GetPhase(View("Level 2")).Name);
            // Purge(null) returns its count inside a message string; SetNone then leaves plan1
            // with no template, so Get gives null.
            Assert.Equal("2 view template(s) is deleted!", ViewTemplate.Purge(null));
            Assert.Null(ViewTemplate.Get((RevitView)ViewTemplate.SetNone(plan1)));
        }

        [Fact]
        public void SheetsSheetSetsAndViewports()
        {
            var plans = View("Plans", true);
            // The sheet number comes first, then the name; a number that matches no sheet gives
            // null.
            var sections = (RevitView)Sheet.GetByNameAndNumber("A102", "Sections");
            Assert.Equal(new[] { "Level 1", "Wall Legend", "Wall Schedule" }, Names(Sheet.Content(plans)));
            Assert.Null(Sheet.GetByNameAndNumber("A999", "Plans"));
            // Success comes back as a message string, while placing "Level 1", already on "Plans",
            // lets Revit's own ArgumentException through.
            Assert.Equal("North view placed on sheet", Sheet.AddView(sections, View("North"), DSPoint.ByCoordinates(300, 200, 0)));
            Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => Sheet.AddView(sections, View("Level 1"), DSPoint.ByCoordinates(0, 0, 0)));
            Assert.True(OView.OnSheet(View("North")));

            // The new viewport is found by the "d0" entry of Associated, whose text holds the name
            // of the view it shows.
            var viewport = ((List<Revit.Elements.Element>)Viewport.InDocument(false)).First(x => Viewport.Associated(x)["d0"].ToString().Contains("North"));
            Viewport.Move(viewport, DSPoint.ByCoordinates(10000, 0, 0));
            // Placed at (300, 200) and then moved by 10000 in X, the box centre is expected at X
            // 400.
            Assert.Equal(400, Viewport.BoxCenter(viewport).X, 6);
            // An unknown rotation name throws a plain Exception.
            Assert.Throws<Exception>(() => Viewport.Rotate(viewport, "Sideways"));
            Assert.Equal("No Title", Viewport.GetLabel(Viewport.SetLabel(viewport, Viewport.LabelByName("No Title"))).Name);
            Assert.Equal("North viewport is deleted", Sheet.RemoveViewPort(sections, viewport));
            // Removing the viewport takes "North" off the sheet again.
            Assert.False(OView.OnSheet(View("North")));

            // GetView returns only the two sheets, so the template view passed along with them
            // does not end up in the set.
            var set = SheetSet.Create(new List<RevitView> { plans, sections, (RevitView)ViewTemplate.ByName("Architectural Plan") }, "Both sheets");
            Assert.Equal(new[] { "Plans", "Sections" }, Names(SheetSet.GetView(set, false)));
            // Change stores the list under "All plans"; for that one-view set, GetView's result is
            // a single element, not a list.
            Assert.Equal("Level 2", ((Revit.Elements.Element)SheetSet.GetView(SheetSet.Change(new List<RevitView> { View("Level 2") }, "All plans"))).Name);
            SheetSet.Delete("Both sheets");
            Assert.Equal(new[] { "All plans" }, Names(SheetSet.InDocument));
            // A null set throws rather than giving an empty result.
            Assert.Throws<Exception>(() => SheetSet.GetView(null));
        }

        [Fact]
        public void Schedules()
        {
            // Element 1051 is a ScheduleSheetInstance, so OnSheet holds for it but not for the
            // schedule view itself.
            var schedule = (Revit.Elements.Views.ScheduleView)View("Wall Schedule");
            var instance = Element(1051);
            Assert.True(Schedule.OnSheet(instance));
            Assert.False(Schedule.OnSheet(schedule));
            Assert.Equal(762, Schedule.LocationOnSheet(instance).X, 6);
            Assert.Equal(DB.ViewportRotation.Counterclockwise, ((DB.ScheduleSheetInstance)Schedule.RotateOnSheet(instance, "Counterclockwise").InternalElement).Rotation);
            Assert.Throws<Exception>(() => Schedule.RotateOnSheet(instance, "Upside"));
            // GetData returns rows of cells with the header row at index 0; text cells stay
            // strings and the length stays numeric.
            Assert.Equal(new object[] { "W3", "north", 2012 }, Schedule.GetData(schedule, null)[3]);
            Assert.Equal(2011.7, (double)Schedule.GetData(schedule, null, 0.1)[3][2], 6);

            // Fields and orders pair up by position, here "Comments" ascending and then "Mark"
            // descending; lists of different lengths throw ArgumentException, as the next check
            // shows.
            Schedule.SortingGrouping(schedule, new List<string> { "Comments", "Mark" }, new List<object> { "Ascending", "Descending" }, null, null, null, "None", null);
            // Skip(1) drops the header row before reading each row's first cell.
            Assert.Equal(new[] { "W3", "W2", "W1" }, Schedule.GetData(schedule, null).Skip(1).Select(x => x[0]));
            Assert.Throws<ArgumentException>(() => Schedule.SortingGrouping(schedule, new List<string> { "Comments", "Mark" }, new List<object> { "Ascending" }, null, null, null, "None", null));
            // After formatting the "Mark" field, the header row no longer lists it.
            Schedule.Formatting(schedule, "Mark", "Tag", "Horizontal", "Left", true, "Standard", 0);
            Assert.Equal(new object[] { "Comments", "Length" }, Schedule.GetData(schedule, null)[0]);
            // ByName gives null for a field the schedule cannot list.
            Assert.Equal("Comments", SchedulableField.ByName(schedule.SchedulableFields, "Comments").Name);
            Assert.Null(SchedulableField.ByName(schedule.SchedulableFields, "Volume"));
        }

        [Fact]
        public void ParameterFiltersAndRules()
        {
            // Operators are passed as text, such as "Contains", "!=", ">" and "EndsWith"; the
            // "Fire Rating" and "Around" cases below throw plain Exceptions.
            var north = FilterRule.Create("Comments", "Contains", "nor");
            var notSouth = FilterRule.Create("Comments", "!=", "south");
            // 150 shows up in the rule as 150 / 304.8 = 0.49212598425196, so the number is
            // converted before the rule is built.
            Assert.Contains("Greater 0.49212598425196", FilterRule.Create("Thickness", ">", 150).ToString());
            Assert.Throws<Exception>(() => FilterRule.Create("Fire Rating", "Equals", "60"));
            Assert.Throws<Exception>(() => FilterRule.Create("Comments", "Around", "north"));
            var walls = new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("Walls") };
            var filter = ParameterFilter.Create("North walls", new[] { north, notSouth }, walls, true);
            Assert.Equal("North walls", ParameterFilter.ByName("North walls").Name);
            Assert.Throws<Exception>(() => ParameterFilter.ByName("No such filter"));
            Assert.Equal(2, ParameterFilter.GetRule(filter).Count);


            // RuleTree is a nested list whose first item names the logical filter at that level.
            var tree = (IList)ParameterFilter.RuleTree(filter);
            Assert.Equal("AND Filter", tree[0].ToString());
            // AddRule, called here with false, nests the new rule in an "OR Filter" that appears
            // at index 3 of the top list, and the rule count goes from 2 to 3.
            ParameterFilter.AddRule(filter, tree, null, new[] { FilterRule.Create("Comments", "EndsWith", "th") }, false);
            Assert.Equal("OR Filter", ((IList)((IList)ParameterFilter.RuleTree(filter))[3])[0].ToString());
            Assert.Equal(3, ParameterFilter.GetRule(filter).Count);

            var plan2 = View("Level 2");
            // AddFilter returns the view it was given; once "Level 1" carries the "Architectural
            // Plan" template, adding the filter to it throws.
            Assert.Same(plan2, OView.AddFilter(plan2, filter, false));
            ViewTemplate.Set(View("Level 1"), (RevitView)ViewTemplate.ByName("Architectural Plan"));
            Assert.Throws<Exception>(() => OView.AddFilter(View("Level 1"), filter));
            // "Unused" is put on no view, and Purge(null) reports exactly one deletion, so "North
            // walls", added to "Level 2", is kept.
            ParameterFilter.Create("Unused", new[] { north }, walls, false);
            Assert.Equal("1 parameter filter(s) is deleted!", ParameterFilter.Purge(null));
        }

        [Fact]
        public void GraphicOverrides()
        {
            // Elements 551 and 552 are the sample's line pattern and fill pattern.
            var dash = (Revit.Elements.LinePatternElement)Element(551);
            var solid = (Revit.Elements.FillPatternElement)Element(552);
            var red = DSCore.Color.ByARGB(255, 255, 0, 0);
            // Projection, Cut and Detail each take the previous settings, null to start, and
            // return new ones; ToString lists only the overrides that were set.
            var settings = Orchid.RevitProject.Filters.OverrideGraphicSettings.Projection(null, dash, red, 5, true, solid, red, true, null, null, 50);
            settings = Orchid.RevitProject.Filters.OverrideGraphicSettings.Cut(settings, null, null, 3, false, null, null, true, solid, red);
            settings = Orchid.RevitProject.Filters.OverrideGraphicSettings.Detail(settings, true, Orchid.Internals.Enums.Revit("ViewDetailLevel.Fine"));
            Assert.Equal("OverrideGraphicSettings(ProjectionLinePattern = 551, ProjectionLineColor = 255, 0, 0, ProjectionLineWeight = 5, SurfaceForegroundPattern = 552, "
                + "SurfaceForegroundColor = 255, 0, 0, Transparency = 50, CutLineWeight = 3, CutForegroundVisible = False, CutBackgroundPattern = 552, "
                + "CutBackgroundColor = 255, 0, 0, DetailLevel = Fine, Halftone = True)", settings.ToString());
            // Detail rejects an enum value of another type, here a view type, with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Orchid.RevitProject.Filters.OverrideGraphicSettings.Detail(null, true, Orchid.Internals.Enums.Revit("ViewType.FloorPlan")));
            // The settings given are copied, not changed.
            var plain = Orchid.RevitProject.Filters.OverrideGraphicSettings.Projection(null, null, null, 5, true, null, null, true, null, null, -1);
            Orchid.RevitProject.Filters.OverrideGraphicSettings.Detail(plain, true, Orchid.Internals.Enums.Revit("ViewDetailLevel.Fine"));
            Assert.Equal("OverrideGraphicSettings(ProjectionLineWeight = 5)", plain.ToString());
        }

        [Fact]
        public void BrowserOrganizations()
        {
            var views = Orchid.Internals.Enums.Revit("BrowserOrganizationType.Views");
            // The "d1" entry holds the names of the browser organization types.
            Assert.Equal(new[] { "Views", "Sheets", "Schedules" }, (List<string>)BrowserOrganization.InDocument()["d1"]);
            Assert.Equal("Phase", BrowserOrganization.Current(views).Name);
            Assert.Equal("Sheet Number", BrowserOrganization.Current(Orchid.Internals.Enums.Revit("BrowserOrganizationType.Sheets")).Name);
            Assert.Equal("All", BrowserOrganization.ByName("All", views).Name);
            // ByName searches only within the given type, so "All" is found for views but not for
            // sheets.
            Assert.Throws<Exception>(() => BrowserOrganization.ByName("All", Orchid.Internals.Enums.Revit("BrowserOrganizationType.Sheets")));
            var uiapp = RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication;
            // The count taken first limits the check to this test's posts: of the two calls, only
            // one command is expected, named "BrowserOrganization".
            var posted = uiapp.PostedCommands.Count;
            BrowserOrganization.PostCommand(false);
            BrowserOrganization.PostCommand(true);
            Assert.Equal("BrowserOrganization", uiapp.PostedCommands.Skip(posted).Single().ToString());
        }

        [Fact]
        public void SubcategoriesAndAttributes()
        {
            // Create makes a subcategory under the named parent and returns it; under "Levels"
            // Revit refuses with its own ArgumentException.
            var cutLines = SubCategory.Create("Walls", "Cut Lines");
            Assert.Equal(new[] { "Cut Lines", "Hidden Lines" }, SubCategory.ByCategory(null, "Walls").Select(x => x.Name));
            Assert.Equal("Hidden Lines", SubCategory.ByName("Hidden Lines").Name);
            Assert.Throws<Autodesk.Revit.Exceptions.ArgumentException>(() => SubCategory.Create("Levels", "Heads"));
            // Delete takes the parent name and the subcategory and reports in a message string;
            // afterwards only "Hidden Lines" remains under Walls.
            Assert.Equal("SubCategory Cut Lines deleted", SubCategory.Delete("Walls", cutLines));
            Assert.Equal(new[] { "Hidden Lines" }, SubCategory.ByCategory(null, "Walls").Select(x => x.Name));

            // The "d1" entry lists family names; ByFamilyName gives two entries for the first of
            // them, and an unknown name gives null.
            Assert.Equal(new[] { "Linear Dimension Style", "Spot Elevations" }, (List<string>)Orchid.RevitProject.Common.Attribute.InDocument()["d1"]);
            Assert.Equal(2, Orchid.RevitProject.Common.Attribute.ByFamilyName("Linear Dimension Style").Count);
            Assert.Null(Orchid.RevitProject.Common.Attribute.ByName("No such style"));
        }

        [Fact]
        public void IfcAbout()
        {
            // Only the fixed opening sentence of the returned text is checked.
            Assert.StartsWith("To get full coverage for IFC exporting", IFC.About());
        }
    }
}
