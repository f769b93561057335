// Views, sheets, schedules, filters, overrides and browser organization: each line a node wired as a Dynamo graph wires it.
using Orchid.RevitProject.Views;
using Orchid.RevitProject.Common;
using Orchid.RevitProject.Schedules;
using Orchid.RevitProject.Filters;
using SubCategory = Orchid.RevitProject.Categories.SubCategory;
using OView = Orchid.RevitProject.Views.View;
using DSPoint = Autodesk.DesignScript.Geometry.Point;

// A node that fails shows its warning; the graph goes on.
object Try(Func<object> node) { try { return node(); } catch (Exception e) { return "Warning: " + (e.InnerException ?? e).Message; } }
Revit.Elements.Views.View AsView(object element) => (Revit.Elements.Views.View)element;

// 1. View queries
Watch(OView.InDocument(false));
Watch(OView.Model(false));
Watch(OView.Plan(false));
Watch(OView.ThreeD());
Watch(OView.ByViewType("Legend", false));
Watch(Try(() => OView.ByViewType("Perspective", false)));
var floorPlanType = ViewFamilyType.ByName("Floor Plan", "FloorPlan");
Watch(OView.ByViewFamilyType(floorPlanType, false));
var plan1 = AsView(OView.ByName("Level 1")[0]);
var plan2 = AsView(OView.ByName("Level 2")[0]);
var sheet = AsView(OView.ByName("Plans", true)[0]);
var schedule = AsView(OView.ByName("Wall Schedule")[0]);
Watch(OView.ByName("Level 1"));
Watch(OView.ByName("Plans"));
Watch(new[] { OView.OnSheet(plan1), OView.OnSheet(plan2) });
Watch(new[] { OView.IsSheet(sheet), OView.IsSheet(plan1), OView.IsShedule(schedule), OView.IsShedule(plan1) });
Watch(OView.AssociatedLevel(plan2));
Watch(Try(() => OView.AssociatedLevel(sheet)));
Watch(OView.Associated(plan1));
Watch(Try(() => OView.Associated(plan2)));
var dependent = AsView(OView.Duplicate(plan2, "Level 2 - Part A", "AsDependent"));
Watch(new[] { OView.IsPrimary(plan2), OView.IsPrimary(dependent) });
Watch(OView.Primary(dependent));
Watch(new[] { OView.HasDependent(plan2), OView.HasDependent(plan1) });
Watch(OView.Dependent(plan2));
Watch(OView.GetPhase(plan1));
var existing = OView.GetPhase(AsView(ViewTemplate.ByName("Architectural Plan")));
Watch(OView.GetPhase(AsView(OView.SetPhase(plan1, existing))));
Watch(Orchid.RevitProject.Views.ViewType.InDocument().Count);
Watch(Orchid.RevitProject.Views.ViewType.ByName("FloorPlan"));
Watch(ViewFamily.InDocument().Take(3));
Watch(ViewFamily.ByName("Section"));
Watch(ViewFamilyType.InDocument());
Watch(ViewFamilyType.ByType("FloorPlan"));
Watch(Legend.InDocument(false));
Watch(Legend.OnSheet(sheet));

// 2. View edits, crop and section boxes
var copy = AsView(OView.Duplicate(plan1, "Level 1", "Duplicate"));
Watch(copy);
Watch(OView.Duplicate(plan1, "Level 1 - Detailing", "WithDetailing"));
var template = AsView(OView.CreateViewTemplate(plan2, "Level 2 Template"));
Watch(template);
Watch(OView.CreateViewTemplate(plan2, "Level 2 Template"));
Watch(OView.GetCropBox(plan1));
Watch(OView.GetCropBox(AsView(OView.SetCropBox(AsView(copy), Autodesk.DesignScript.Geometry.BoundingBox.ByCorners(DSPoint.ByCoordinates(0, 0, 0), DSPoint.ByCoordinates(3000, 2000, 1000)))))["d0"]);
Watch(OView.GetCropBox(AsView(OView.MoveCropBox(copy, DSPoint.ByCoordinates(1000, 0, 0))))["d1"]);
Watch(OView.GetCropBox(AsView(OView.RotateCropBox(copy, DSPoint.ByCoordinates(0, 0, 0), 90)))["d1"]);
var threeD = AsView(OView.ThreeD());
var north = AsView(OView.ByName("North")[0]);
Watch(OView.Move(north, DSPoint.ByCoordinates(1000, 0, 0)));
Watch(OView.Rotate(north, DSPoint.ByCoordinates(0, 0, 0), 90));
Watch(OView.MoveSectionBox(threeD, DSPoint.ByCoordinates(0, 0, 500)));
Watch(OView.RotateSectionBox(threeD, DSPoint.ByCoordinates(0, 0, 0), 45));
Watch(OView.RevealHiddenMode(plan1));

// 3. Visibility in a view
Watch(OView.RemoveCategoryOverrides(plan1));
Watch(OView.RemoveElementOverrides(plan1));
var walls = new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(401), Revit.Elements.ElementSelector.ByElementId(402) };
Watch(OView.RemoveCategoryOverrides(plan1, Revit.Elements.Category.ByName("Walls")));
Watch(OView.RemoveElementOverrides(plan1, walls));
OView.RemoveCategoryOverrides((Revit.Application.Document)null);
OView.RemoveElementOverrides((Revit.Application.Document)null);
Watch(OView.HideElement(plan1, walls));
Watch(OView.HiddenElement(plan1));
Watch(Orchid.RevitProject.Elements.Element.ByView(plan1).Count);
Watch(Orchid.RevitProject.Elements.Element.ByView(plan1, true).Count);
Watch(new[] { Orchid.RevitProject.Elements.Element.IsVisibleInView(walls[0], plan1), Orchid.RevitProject.Elements.Element.IsVisibleInView(walls[0], plan2) });
Watch(OView.UnhideElement(plan1, new List<Revit.Elements.Element> { walls[0] }));
Watch(OView.HiddenElement(plan1));
Watch(OView.UnhideElement(plan1));
Watch(OView.HiddenElement(plan1));

// 4. View templates
Watch(ViewTemplate.InDocument());
var planTemplate = AsView(ViewTemplate.ByName("Architectural Plan"));
Watch(planTemplate);
Watch(ViewTemplate.ByName("No Such Template"));
var duplicateTemplate = AsView(ViewTemplate.Duplicate(planTemplate, "Architectural Plan"));
Watch(duplicateTemplate);
Watch(ViewTemplate.Delete(duplicateTemplate));
Watch(ViewTemplate.GetParameterIds(planTemplate));
Watch(Try(() => ViewTemplate.GetParameterNames(planTemplate)));
Watch(ViewTemplate.GetTemplateParameter(planTemplate));
Watch(ViewTemplate.Get(AsView(ViewTemplate.Set(plan2, planTemplate))));
Watch(Try(() => ViewTemplate.Set(threeD, planTemplate)));
Watch(ViewTemplate.Apply(plan1, planTemplate));
Watch(OView.GetPhase(plan1));
Watch(Try(() => ViewTemplate.Apply(threeD, planTemplate)));
Watch(ViewTemplate.Get(AsView(ViewTemplate.SetNone(plan2))));
ViewTemplate.Set(plan1, planTemplate);
Watch(ViewTemplate.Purge(null));
Watch(ViewTemplate.InDocument()["d0"]);

// 5. Sheets, sheet sets and viewports
Watch(Sheet.InDocument);
Watch(Sheet.GetByNameAndNumber("A101", "Plans"));
Watch(Sheet.GetByNameAndNumber("A999", "Plans"));
Watch(Sheet.Content(sheet));
Watch(Sheet.Associated(sheet, false));
Watch(Sheet.View(sheet));
Watch(Sheet.Schedule(sheet));
var sheet2 = AsView(Sheet.GetByNameAndNumber("A102", "Sections"));
Watch(Sheet.AddView(sheet2, north, DSPoint.ByCoordinates(300, 200, 0)));
Watch(Try(() => Sheet.AddView(sheet2, plan1, DSPoint.ByCoordinates(300, 200, 0))));
Watch(Sheet.AddSchedule(sheet2, schedule, DSPoint.ByCoordinates(100, 100, 0)));
Watch(Sheet.Content(sheet2));
Watch(OView.OnSheet(north));
var viewports = (List<Revit.Elements.Element>)Viewport.InDocument(false);
Watch(viewports);
var northViewport = viewports.First(x => Viewport.Associated(x)["d0"].ToString().Contains("North"));
Watch(Viewport.Associated(northViewport));
Watch(Viewport.BoxCenter(northViewport));
Watch(Viewport.BoxCenter(Viewport.Move(northViewport, DSPoint.ByCoordinates(10000, 0, 0))));
Watch(Viewport.BoxOutline(viewports[0]));
Watch(Viewport.BoxOutline(Viewport.Rotate(viewports[0], "Clockwise")));
Watch(Try(() => Viewport.Rotate(viewports[0], "Sideways")));
Watch(Viewport.Label());
Watch(Viewport.GetLabel(viewports[0]));
Watch(Viewport.GetLabel(Viewport.SetLabel(viewports[0], Viewport.LabelByName("No Title"))));
Watch(Sheet.RemoveViewPort(sheet2, northViewport));
Watch(OView.OnSheet(north));
Watch(Sheet.Purge(null));
Watch(SheetSet.InDocument);
Watch(SheetSet.GetView("All plans", false));
var set = SheetSet.Create(new List<Revit.Elements.Views.View> { sheet, sheet2, planTemplate }, "Both sheets");
Watch(set);
Watch(SheetSet.GetView(set, false));
Watch(SheetSet.GetView(SheetSet.Change(new List<Revit.Elements.Views.View> { plan2 }, "All plans")));
Watch(Try(() => SheetSet.GetView(null)));
SheetSet.Delete("Both sheets");
Watch(SheetSet.InDocument);

// 6. Schedules
Watch(Schedule.InDocument);
var scheduleInstance = Revit.Elements.ElementSelector.ByElementId(1051);
Watch(new[] { Schedule.OnSheet(scheduleInstance), Schedule.OnSheet(schedule) });
Watch(Schedule.LocationOnSheet(scheduleInstance));
Watch(Schedule.RotateOnSheet(scheduleInstance, "Counterclockwise"));
Watch(Try(() => Schedule.RotateOnSheet(scheduleInstance, "Upside")));
var wallSchedule = (Revit.Elements.Views.ScheduleView)schedule;
Watch(Schedule.GetData(wallSchedule, null));
Watch(Schedule.GetData(wallSchedule, null, 0.1));
Watch(Schedule.GetData(Schedule.SortingGrouping(wallSchedule, new List<string> { "Comments", "Mark" }, new List<object> { "Ascending", "Descending" }, null, null, null, "None", null), null));
Watch(Schedule.GetData(Schedule.SortingGrouping(wallSchedule, new List<string> { "Comments" }, null, null, null, null, "TitleTotals", "Total", false), null));
Watch(Try(() => Schedule.SortingGrouping(wallSchedule, new List<string> { "Comments", "Mark" }, new List<object> { "Ascending" }, null, null, null, "None", null)));
Watch(Schedule.GetData(Schedule.Formatting(wallSchedule, "Comments", "Side", "Horizontal", "Center", false, "Standard", 25), null));
Watch(Schedule.GetData(Schedule.Formatting(wallSchedule, "Mark", null, "Horizontal", "Left", true, "Standard", 0), null));
Watch(wallSchedule.SchedulableFields);
Watch(SchedulableField.ByName(wallSchedule.SchedulableFields, "Comments"));
Watch(SchedulableField.ByName(wallSchedule.SchedulableFields, "Volume"));

// 7. Parameter filters and rules
var north1 = FilterRule.Create("Comments", "Contains", "nor");
var notSouth = FilterRule.Create("Comments", "!=", "south");
Watch(new[] { north1, notSouth });
Watch(FilterRule.Create("Thickness", ">", 150));
Watch(FilterRule.Create(Revit.Elements.ElementSelector.ByElementId(451), "BeginsWith", "so"));
Watch(Try(() => FilterRule.Create("Fire Rating", "Equals", "60")));
Watch(Try(() => FilterRule.Create("Comments", "Around", "north")));
var wallsCategory = new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("Walls") };
var northFilter = ParameterFilter.Create("North walls", new[] { north1, notSouth }, wallsCategory, true);
Watch(northFilter);
Watch(ParameterFilter.InDocument(false));
Watch(ParameterFilter.ByName("North walls"));
Watch(Try(() => ParameterFilter.ByName("No such filter")));
Watch(ParameterFilter.GetCategories(northFilter, false));
Watch(ParameterFilter.GetRule(northFilter));
var tree = (System.Collections.IList)ParameterFilter.RuleTree(northFilter);
Watch(tree);
Watch(ElementFilter.GetRule((ElementFilter)tree[0]));
var markRule = FilterRule.Create("Comments", "EndsWith", "th");
Watch(ParameterFilter.GetRule(ParameterFilter.AddRule(northFilter, tree, null, new[] { markRule }, false)));
Watch(ParameterFilter.RuleTree(northFilter));
Watch(ParameterFilter.GetRule(ParameterFilter.RemoveRule(northFilter, (System.Collections.IList)ParameterFilter.RuleTree(northFilter), new List<object> { 1 })));
Watch(ParameterFilter.RuleTree(ParameterFilter.ReplaceRule(northFilter, (System.Collections.IList)ParameterFilter.RuleTree(northFilter), new List<object> { 1 }, new[] { north1 }, true)));
Watch(OView.AddFilter(plan2, northFilter, false));
Watch(Try(() => OView.AddFilter(plan1, northFilter)));
var emptyFilter = ParameterFilter.Create("Empty", new[] { north1 }, wallsCategory, false);
Watch(ParameterFilter.ClearRules(emptyFilter));
Watch(ParameterFilter.Purge(null));
Watch(ParameterFilter.InDocument(false));

// 8. Graphic overrides
var dash = Revit.Elements.ElementSelector.ByElementId(551) as Revit.Elements.LinePatternElement;
var solid = Revit.Elements.ElementSelector.ByElementId(552) as Revit.Elements.FillPatternElement;
var red = DSCore.Color.ByARGB(255, 255, 0, 0);
var projection = Orchid.RevitProject.Filters.OverrideGraphicSettings.Projection(null, dash, red, 5, true, solid, red, true, null, null, 50);
Watch(projection);
var cut = Orchid.RevitProject.Filters.OverrideGraphicSettings.Cut(projection, null, null, 3, false, null, null, true, solid, red);
Watch(cut);
Watch(Orchid.RevitProject.Filters.OverrideGraphicSettings.Detail(cut, true, Orchid.Internals.Enums.Revit("ViewDetailLevel.Fine")));
Watch(Try(() => Orchid.RevitProject.Filters.OverrideGraphicSettings.Detail(null, true, Orchid.Internals.Enums.Revit("ViewType.FloorPlan"))));
Watch(Try(() => Orchid.RevitProject.Filters.OverrideGraphicSettings.Projection(null, null, null, -1, true, null, null, true, null, null, 120)));

// 9. Project browser organization
Watch(BrowserOrganization.InDocument());
Watch(BrowserOrganization.Current(Orchid.Internals.Enums.Revit("BrowserOrganizationType.Views")));
Watch(BrowserOrganization.Current(Orchid.Internals.Enums.Revit("BrowserOrganizationType.Sheets")));
Watch(BrowserOrganization.ByName("All", Orchid.Internals.Enums.Revit("BrowserOrganizationType.Views")));
Watch(Try(() => BrowserOrganization.ByName("All", Orchid.Internals.Enums.Revit("BrowserOrganizationType.Sheets"))));
Watch(Try(() => BrowserOrganization.Current(Orchid.Internals.Enums.Revit("ViewType.FloorPlan"))));
BrowserOrganization.PostCommand(false);
BrowserOrganization.PostCommand(true);
Watch(RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication.PostedCommands);

// 10. Subcategories and line and text styles
Watch(SubCategory.ByCategory(null, "Walls"));
var cutLines = SubCategory.Create("Walls", "Cut Lines");
Watch(cutLines);
Watch(SubCategory.ByName("Walls", "Cut Lines"));
Watch(SubCategory.ByName("Hidden Lines"));
Watch(Try(() => SubCategory.Create("Levels", "Heads")));
Watch(SubCategory.Delete("Walls", cutLines));
Watch(SubCategory.ByCategory(null, "Walls"));
Watch(Orchid.RevitProject.Common.Attribute.InDocument());
Watch(Orchid.RevitProject.Common.Attribute.ByName("Spot Elevation"));
Watch(Orchid.RevitProject.Common.Attribute.ByFamilyName("Linear Dimension Style"));
Watch(Orchid.RevitProject.Common.Attribute.ByName("No such style"));

// 11. IFC
Watch(IFC.About());
