// Categories and parameters: each line is a node wired the way a Dynamo graph wires it, each Watch a Watch node.
// A node that throws shows its warning, as Dynamo does (Try).
using Orchid.RevitProject.Categories;
using Orchid.RevitProject.Parameters;
using RvtElements = Revit.Elements;
object Try(Func<object> node) { try { return node(); } catch (Exception e) { return "Warning: " + e.Message; } }
var doc = RevitServices.Persistence.DocumentManager.Instance.CurrentDBDocument;
var wall = RvtElements.ElementSelector.ByElementId(401);
var wall2 = RvtElements.ElementSelector.ByElementId(402);
var door = RvtElements.ElementSelector.ByElementId(451);
var walls = RvtElements.Category.ByName("Walls");
var doors = RvtElements.Category.ByName("Doors");

// 1. Categories
Watch(Category.InDocument(null, true));
Watch(Category.ByCategoryType("Annotation", true));
Watch(Category.CategoryType("Walls"));
Watch(Try(() => Category.CategoryType("Nope")));
Watch(Category.Imported(null));
Watch(Category.ToDynamoType(Category.ToRevitType(walls)).Id);
Watch(Category.DeleteImported(null));
Watch(Category.Imported(null));

// 2. Discipline category sets
Watch(CategorySet.Architecture(false));
Watch(CategorySet.Architecture(true));
Watch(CategorySet.Structure(false));
Watch(CategorySet.Mechanical(false));
Watch(CategorySet.Electrical(true));
Watch(CategorySet.Piping(false));

// 3. Element parameter values
Watch(Parameter.ByName(wall, "Comments"));
Watch(Parameter.GetValue(wall, "Comments"));
Watch(Parameter.GetValue(wall, "Offset Depth"));
Watch(Parameter.GetValue(RvtElements.ElementSelector.ByElementId(311), "LEVEL_IS_BUILDING_STORY"));
Watch(Parameter.SetValue(wall, "Offset Depth", 300));
Watch(Parameter.GetValue(wall, "Offset Depth"));
Watch(Parameter.GetValue(Parameter.SetValue(Parameter.ByName(wall2, "Comments"), "south-east")));
Watch(Parameter.GetValue(wall2, "Offset Depth"));
Watch(Parameter.Exists(wall, "Fire Rating"));
Watch(Parameter.Exists(wall, "Nope"));
Watch(Parameter.ToDynamoType(Parameter.ToRevitType(Parameter.ByName(wall, "Fire Rating"))));
Watch(Try(() => Parameter.GetValue(wall, "Nope")));

// 4. Built-in parameters
Watch(BuiltInParameter.InDocument());
Watch(BuiltInParameter.ByName("VIEW_PHASE"));
Watch(BuiltInParameter.Name(BuiltInParameter.ByName("VIEW_PHASE")));
Watch(BuiltInParameter.Label(BuiltInParameter.ByName("VIEW_PHASE")));
Watch(BuiltInParameter.ByName("NOPE"));

// 5. Global parameters
var gp = RvtElements.ElementSelector.ByElementId(601);
Watch(GlobalParameter.HasAssociated(wall2, "Offset Depth"));
Watch(GlobalParameter.Associate(wall2, "Offset Depth", gp));
Watch(GlobalParameter.HasAssociated(wall2, "Offset Depth"));
Watch(GlobalParameter.GetAssociated(wall2, "Offset Depth"));
Watch(Try(() => Parameter.SetValue(wall2, "Offset Depth", 100)));
Watch(Try(() => GlobalParameter.Associate(wall, "Nope", gp)));
Watch(Try(() => GlobalParameter.GetAssociated(wall, "Comments")));

// 6. Project parameters
Watch(ProjectParameter.Exists("Fire Rating"));
Watch(ProjectParameter.Exists("Nope"));
Watch(ProjectParameter.ByName("Fire Rating"));
Watch(ProjectParameter.ById(502));
Watch(ProjectParameter.GetCategory("Offset Depth", true));
Watch(ProjectParameter.ChangeCategory("Fire Rating", false, new List<RvtElements.Category> { doors }));
Watch(ProjectParameter.GetCategory(ProjectParameter.ByName("Fire Rating"), false));
Watch(ProjectParameter.Purge(null));
Watch(ProjectParameter.Exists("Old Note"));
Watch(ProjectParameter.Create(new List<string> { "Cost Code", "Room Height" }, "Text", "PG_DATA", "a tooltip", true, false, new List<RvtElements.Category> { walls }, true));
Watch(ProjectParameter.GetCategory("Cost Code", true));
Watch(ProjectParameter.Delete("Fire Rating"));
Watch(ProjectParameter.Delete(ProjectParameter.ByName("Spare")));
Watch(ProjectParameter.Exists("Fire Rating"));
Watch(Try(() => ProjectParameter.ByName("Nope")));

// 7. Definitions
var offset = Definition.ByName("Offset Depth");
Watch(offset);
Watch(Definition.GetCategory(offset, false));
Watch(Definition.ByParameter(ProjectParameter.ByName("Cost Code")));
Watch(Definition.ByParameter(Parameter.ByName(wall, "Comments")));
Watch(Definition.ToOrchidType(Definition.ToRevitType(offset), false));
Watch(Try(() => Definition.ByName("Nope")));

// 8. Shared parameters
var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "orchid-shared-parameters.txt");
System.IO.File.WriteAllLines(file, new[] {
    "# This is a Revit shared parameter file.", "# Do not edit manually.",
    "*META\tVERSION\tMINVERSION", "META\t2\t1",
    "*GROUP\tID\tNAME", "GROUP\t1\tDynamo", "GROUP\t2\tDoors",
    "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE",
    "PARAM\t1d1b6a1e-0b0e-4a4e-8a35-0c1f2b3c4d5e\tMyText\tTEXT\t\t1\t1\t\t1",
    "PARAM\t2e2c7b2f-1c1f-4b5f-9b46-1d2a3c4d5e6f\tMyLength\tLENGTH\t\t1\t1\t\t1",
    "PARAM\t3f3d8c3a-2d2a-4c6a-8c57-2e3b4d5e6f7a\tDoor Code\tTEXT\t\t2\t1\t\t1" });
Watch(Try(() => SharedParameter.GetFile()));
Watch(Try(() => SharedParameter.SetFile("/nowhere/none.txt")));
Watch(SharedParameter.SetFile(file));
Watch(SharedParameter.GetFile());
Watch(SharedParameter.ByFile(null));
Watch(SharedParameter.GroupByTypeAndGroupName(null));
Watch(SharedParameter.GroupByGroupNameAndType(file));
Watch(SharedParameter.Create(new List<string> { "MyNumber" }, "Dynamo", "Number", "PG_DATA", "a number", true, false, new List<RvtElements.Category> { walls }, true));
Watch(SharedParameter.Add(new List<string> { "MyText", "MyLength" }, "Dynamo", "PG_IDENTITY_DATA", true, false, new List<RvtElements.Category> { walls, doors }, true));
Watch(Try(() => SharedParameter.Add(new List<string> { "Nope" }, "Dynamo", "PG_DATA", false, false, null, true)));
Watch(SharedParameter.AddByGroup(null, new List<string> { "Doors" }, new List<dynamic> { "PG_DATA" }, new List<bool> { false }, null, new List<RvtElements.Category> { doors }, true));
Watch(SharedParameter.AddByFile(null, file, new List<string> { "Dynamo" }, new List<dynamic> { "PG_DATA" }, new List<bool> { true }, null, new List<RvtElements.Category> { walls }, true));
Watch(ProjectParameter.GetCategory("MyText", false));
Watch(SharedParameter.AddIFC(null, new List<RvtElements.Category> { walls }, true));
Watch(SharedParameter.GetFile());
Watch(Definition.GetExternal("Door Code"));
Watch(ProjectParameter.GetCategory("Door Code", false));
Watch(Parameter.Exists(door, "Door Code"));
Watch(Parameter.Exists(wall, "IfcGUID"));

// 9. Spec and group types
var length = Orchid.AdeskApp.SpecType.ByName("Length");
Watch(length);
Watch(Orchid.AdeskApp.SpecType.Name(length));
Watch(Orchid.AdeskApp.SpecType.Name(Orchid.AdeskApp.SpecType.ByName("Yes/No")));
Watch(Try(() => Orchid.AdeskApp.SpecType.ByName("Nope")));
var ifc = Orchid.AdeskApp.GroupType.ByName("IFC Parameters");
Watch(ifc);
Watch(Orchid.AdeskApp.GroupType.Name(ifc));
Watch(Orchid.AdeskApp.GroupType.Name(Orchid.AdeskApp.GroupType.ByName("PG_IDENTITY_DATA")));
Watch(Try(() => Orchid.AdeskApp.GroupType.ByName("Nope")));
