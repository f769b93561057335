/*
 * Checks the category, parameter, global parameter, project parameter and shared parameter nodes.
 * Most tests read back what a node has just changed, both through the nodes and through the Revit
 * API. Values cross between display millimetres and Revit's internal feet, so several expected
 * numbers divide by 304.8. A helper writes a small tab-separated shared parameter file into the
 * app data folder. The shared parameter tests point the document at that file before reading its
 * groups and binding its definitions. Steps within a test run in sequence, so later checks depend
 * on earlier calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Orchid.RevitProject.Categories;
using Orchid.RevitProject.Parameters;
using Xunit;
using RvtElements = Revit.Elements;

namespace Orchid.Tests
{
    /// <summary>Categories and parameters, on Sample/Parameters.json (walls 401 and 402, a door 451, project, shared and global parameters).</summary>
    public class ParametersTests
    {
        /// <summary>
        /// Kept so tests can check bindings, raw parameter values and the application's shared
        /// parameter file setting directly.
        /// </summary>
        private readonly Autodesk.Revit.DB.Document document;

        public ParametersTests() => document = Start.Open("Parameters.json");

        private static RvtElements.Element Element(int id) => RvtElements.ElementSelector.ByElementId(id);

        private static RvtElements.Category Category(string name) => RvtElements.Category.ByName(name);

        /// <summary>
        /// Compares results by their string form, which for categories and elements is their name.
        /// </summary>
        private static IEnumerable<string> Names(object items) => ((IEnumerable)items).Cast<object>().Select(x => x.ToString());

        /// <summary>
        /// Rewrites the file on every call. Lines starting with "*" name the columns of the META,
        /// GROUP and PARAM rows that follow. Each PARAM row points at a group by its number: MyText
        /// and MyLength belong to group 1 (Dynamo), and Door Code belongs to group 2 (Doors).
        /// </summary>
        private static string SharedParameterFile()
        {
            var file = Path.Combine(Start.AppData, "shared-parameters.txt");
            File.WriteAllLines(file, new[]
            {
                "# This is a Revit shared parameter file.", "*META\tVERSION\tMINVERSION", "META\t2\t1",
                "*GROUP\tID\tNAME", "GROUP\t1\tDynamo", "GROUP\t2\tDoors",
                "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE",
                "PARAM\t1d1b6a1e-0b0e-4a4e-8a35-0c1f2b3c4d5e\tMyText\tTEXT\t\t1\t1\t\t1",
                "PARAM\t2e2c7b2f-1c1f-4b5f-9b46-1d2a3c4d5e6f\tMyLength\tLENGTH\t\t1\t1\t\t1",
                "PARAM\t3f3d8c3a-2d2a-4c6a-8c57-2e3b4d5e6f7a\tDoor Code\tTEXT\t\t2\t1\t\t1"
            });
            return file;
        }

        [Fact]
        public void CategoriesAreListedQueriedAndImportsDeleted()
        {
            var all = Names(Orchid.RevitProject.Categories.Category.InDocument(null, false)).ToList();
            Assert.Contains("Walls", all);
            // The listing is expected to be sorted by name, so comparing it with its own ordering
            // checks that.
            Assert.Equal(all.OrderBy(x => x), all);
            Assert.Equal(new[] { "Area Tags", "Dimensions", "Door Tags", "Grids", "Levels", "Room Tags", "Space Tags" }, Names(Orchid.RevitProject.Categories.Category.ByCategoryType("Annotation", false)));
            Assert.Equal("Model", Orchid.RevitProject.Categories.Category.CategoryType("Walls"));
            // An unknown category name raises ArgumentException rather than returning null.
            Assert.Throws<ArgumentException>(() => Orchid.RevitProject.Categories.Category.CategoryType("Nope"));
            // Converting to the Revit category and back keeps the same category id.
            Assert.Equal(-2000011, Orchid.RevitProject.Categories.Category.ToDynamoType(Orchid.RevitProject.Categories.Category.ToRevitType(Category("Walls"))).Id);

            Assert.Equal(new[] { "site.dwg", "survey.dwg" }, Names(Orchid.RevitProject.Categories.Category.Imported(null)));
            // Deleting the two imported categories reports their count in the message, and the
            // next line finds none left.
            Assert.Equal("2 imported category(ies) is deleted!", Orchid.RevitProject.Categories.Category.DeleteImported(null));
            Assert.Empty(Orchid.RevitProject.Categories.Category.Imported(null));
        }

        [Fact]
        public void DisciplineSetsReadTheirEmbeddedListsForThisRevit()
        {
            Assert.DoesNotContain("Rooms", Names(CategorySet.Architecture(false)));
            // The flag widens the architecture set, since Rooms appears only when it is true.
            Assert.Contains("Rooms", Names(CategorySet.Architecture(true)));
            Assert.Contains("Structural Framing", Names(CategorySet.Structure(false)));
            Assert.Equal(new[] { "Air Terminals", "Duct Fittings", "Ducts", "Mechanical Equipment" }, Names(CategorySet.Mechanical(false)));
            Assert.Contains("Lighting Fixtures", Names(CategorySet.Electrical(true)));
            Assert.Equal(4, CategorySet.Piping(false).Count);
        }

        [Fact]
        public void ParameterValuesAreReadAndSetInDisplayUnits()
        {
            var wall = Element(401);
            Assert.Equal("Comments", Parameter.ByName(wall, "Comments").Name);
            Assert.Equal("north", Parameter.GetValue(wall, "Comments"));
            // The internal value is in feet: 152.4 mm displayed equals 0.5 ft stored.
            Assert.Equal(152.4, (double)Parameter.GetValue(wall, "Offset Depth"), 6);
            // GetValue also accepts a built-in parameter name. The level value reads 1219.2 mm,
            // which is 4 ft internally.
            Assert.Equal(1219.2, (double)Parameter.GetValue(Element(311), "LEVEL_ROOM_COMPUTATION_HEIGHT"), 6);

            Parameter.SetValue(wall, "Offset Depth", 300);
            Assert.Equal(300, (double)Parameter.GetValue(wall, "Offset Depth"), 6);
            // Setting 300 in display units stores 300 / 304.8 ≈ 0.984 ft in the Revit parameter.
            Assert.Equal(300 / 304.8, document.GetElement(new Autodesk.Revit.DB.ElementId(401)).LookupParameter("Offset Depth").AsDouble(), 9);
            // SetValue returns the parameter, so the round trip through the Revit type can be
            // chained straight into GetValue.
            Assert.Equal("west", Parameter.GetValue(Parameter.SetValue(Parameter.ToDynamoType(Parameter.ToRevitType(Parameter.ByName(wall, "Comments"))), "west")));
            Assert.False(Parameter.Exists(wall, "Nope"));

            // A parameter driven by a global parameter is read-only: setting it refuses.
            var wall2 = Element(402);
            GlobalParameter.Associate(wall2, "Comments", Element(602));
            Assert.Throws<Exception>(() => Parameter.SetValue(wall2, "Comments", "x"));
            // The refused set leaves the earlier value unchanged.
            Assert.Equal("south", Parameter.GetValue(wall2, "Comments"));
        }

        [Fact]
        public void BuiltInParametersByNameIdAndLabel()
        {
            var all = BuiltInParameter.InDocument();
            // Built-in parameters are expected in name order.
            Assert.Equal(all.Select(BuiltInParameter.Name).OrderBy(x => x), all.Select(BuiltInParameter.Name));
            var phase = BuiltInParameter.ByName("VIEW_PHASE");
            Assert.Equal("VIEW_PHASE", BuiltInParameter.Name(phase));
            Assert.Equal("Phase", BuiltInParameter.Label(phase));
            // An unknown name does not throw. It yields a value whose name reads "0".
            Assert.Equal("0", BuiltInParameter.Name(BuiltInParameter.ByName("x")));
        }

        [Fact]
        public void GlobalParametersAreAssociatedAndFound()
        {
            var wall2 = Element(402);
            Assert.False(GlobalParameter.HasAssociated(wall2, "Offset Depth"));
            GlobalParameter.Associate(wall2, "Offset Depth", Element(601));
            Assert.True(GlobalParameter.HasAssociated(wall2, "Offset Depth"));
            Assert.Equal(601, GlobalParameter.GetAssociated(wall2, "Offset Depth").Id);
            // Associating a parameter the element lacks throws, and so does reading an association
            // that was never made.
            Assert.Throws<Exception>(() => GlobalParameter.Associate(Element(401), "Nope", Element(601)));
            Assert.Throws<Exception>(() => GlobalParameter.GetAssociated(Element(401), "Comments"));
        }

        [Fact]
        public void ProjectParametersAreFoundReboundPurgedAndDeleted()
        {
            Assert.True(ProjectParameter.Exists("Fire Rating"));
            Assert.False(ProjectParameter.Exists("Nope"));
            Assert.Equal("Fire Rating", ProjectParameter.ByName("Fire Rating").Name);
            Assert.Equal("Offset Depth", ProjectParameter.ById(502).Name);
            // Categories come back in the order the binding holds them, Walls before Doors.
            Assert.Equal(new[] { "Walls", "Doors" }, Names(ProjectParameter.GetCategory("Offset Depth", false)));

            ProjectParameter.ChangeCategory("Fire Rating", false, new List<RvtElements.Category> { Category("Doors") });
            Assert.Equal(new[] { "Doors" }, Names(ProjectParameter.GetCategory(ProjectParameter.ByName("Fire Rating"), false)));
            // After rebinding with false, the document's binding for this definition is a
            // TypeBinding.
            Assert.IsType<Autodesk.Revit.DB.TypeBinding>(document.ParameterBindings[((Autodesk.Revit.DB.ParameterElement)ProjectParameter.ByName("Fire Rating").InternalElement).GetDefinition()]);

            // The purge count is matched by pattern, and the following checks pin down which
            // parameters go and which stay.
            Assert.Matches(@"^\d+ parameter\(s\) is deleted!$", ProjectParameter.Purge(null));
            Assert.False(ProjectParameter.Exists("Old Note"));
            Assert.True(ProjectParameter.Exists("Offset Depth"));

            Assert.True(ProjectParameter.Delete("Fire Rating"));
            // Deleting the project parameter also removes it from the wall.
            Assert.False(Parameter.Exists(Element(401), "Fire Rating"));
            // Delete accepts the project parameter element as well as its name.
            Assert.True(ProjectParameter.Delete(ProjectParameter.ByName("Spare")));
            Assert.False(ProjectParameter.Exists("Fire Rating"));
            Assert.False(ProjectParameter.Exists("Spare"));
        }

        [Fact]
        public void ProjectParametersAreCreatedFromTheEmbeddedFileWithoutTheUsersFile()
        {
            var user = document.Application.SharedParametersFilename;
            // Both names are created in one call, and the result lists them in input order.
            var created = (IList)ProjectParameter.Create(new List<string> { "Cost Code", "Room Height" }, "Text", "PG_DATA", "a tooltip", true, false,
                new List<RvtElements.Category> { Category("Walls") }, false);
            Assert.Equal(new[] { "Cost Code", "Room Height" }, created.Cast<RvtElements.Element>().Select(x => x.Name));
            Assert.Equal("Walls", ProjectParameter.GetCategory("Cost Code", true).ToString());
            Assert.True(Parameter.Exists(Element(401), "Room Height"));
            // The application's shared parameter file setting is the same after Create as before
            // it.
            Assert.Equal(user, document.Application.SharedParametersFilename);
        }

        [Fact]
        public void DefinitionsOfProjectSharedAndElementParameters()
        {
            var offset = Definition.ByName("Offset Depth");
            // A project parameter resolves to an internal definition.
            Assert.Equal("InternalDefinition : Offset Depth", offset.ToString());
            Assert.Equal(new[] { "Walls", "Doors" }, Names(Definition.GetCategory(offset, false)));
            // Acoustic Rating resolves to an external definition, so ByName looks beyond the
            // project parameters.
            Assert.Equal("ExternalDefinition : Acoustic Rating", Definition.ByName("Acoustic Rating").ToString());
            Assert.Equal("InternalDefinition : Comments", Definition.ByParameter(Parameter.ByName(Element(401), "Comments")).ToString());
            // ByParameter accepts the parameter element 502 as well as a parameter taken from an
            // element.
            Assert.Equal("InternalDefinition : Offset Depth", Definition.ByParameter(Element(502)).ToString());
            Assert.Equal("InternalDefinition : Offset Depth", Definition.ToOrchidType(Definition.ToRevitType(offset), false).ToString());
            Assert.Throws<Exception>(() => Definition.ByName("Nope"));
        }

        [Fact]
        public void SharedParametersAreReadFromTheFileAndBound()
        {
            var file = SharedParameterFile();
            Assert.Throws<Exception>(() => SharedParameter.SetFile(Path.Combine(Start.AppData, "none.txt")));
            // SetFile returns the path it set, and GetFile then reports the same path. A missing
            // file throws instead.
            Assert.Equal(file, SharedParameter.SetFile(file));
            Assert.Equal(file, SharedParameter.GetFile());

            var byFile = SharedParameter.ByFile(null);
            // A null argument reads the current file. The d0 key holds group names in file order,
            // and d1 holds one list of parameter names per group.
            Assert.Equal(new[] { "Dynamo", "Doors" }, Names(byFile["d0"]));
            Assert.Equal(new[] { "MyText", "MyLength" }, Names(((IEnumerable)byFile["d1"]).Cast<object>().First()));
            // Grouping by type labels the data types as "Text" and "Length", taken from the TEXT
            // and LENGTH columns.
            Assert.Equal(new[] { "Text", "Length" }, Names(SharedParameter.GroupByTypeAndGroupName(null)["d0"]));
            Assert.Equal(new[] { "Dynamo", "Doors" }, Names(SharedParameter.GroupByGroupNameAndType(file)["d0"]));

            Assert.Equal("MyNumber", ((RvtElements.Element)SharedParameter.Create(new List<string> { "MyNumber" }, "Dynamo", "Number", "PG_DATA", "a number", true, false,
                new List<RvtElements.Category> { Category("Walls") }, true)).Name);
            // Create appends a PARAM row for the new name in the Dynamo group, with the
            // description in place.
            Assert.Contains("MyNumber\tNUMBER\t\t1\t1\ta number", File.ReadAllText(file));
            SharedParameter.Add(new List<string> { "MyText", "MyLength" }, "Dynamo", "PG_IDENTITY_DATA", true, false, new List<RvtElements.Category> { Category("Walls"), Category("Doors") }, true);
            Assert.Equal(new[] { "Walls", "Doors" }, Names(ProjectParameter.GetCategory("MyText", false)));
            // A name missing from the file makes Add throw.
            Assert.Throws<Exception>(() => SharedParameter.Add(new List<string> { "Nope" }, "Dynamo", "PG_DATA", false, false, null, true));

            var byGroup = SharedParameter.AddByGroup(null, new List<string> { "Doors" }, new List<dynamic> { "PG_DATA" }, new List<bool> { false }, null, new List<RvtElements.Category> { Category("Doors") }, true);
            // d1 lists the groups that were added.
            Assert.Equal(new[] { "Doors" }, Names(byGroup["d1"]));
            Assert.Equal("Doors", ProjectParameter.GetCategory("Door Code", true).ToString());
            // Bound to Doors with false, Door Code is still not reported on door 451.
            Assert.False(Parameter.Exists(Element(451), "Door Code"));

            var ifc = (IList)SharedParameter.AddIFC(null, new List<RvtElements.Category> { Category("Walls") }, true);
            // The IFC node adds two parameters and leaves the test file as the current shared
            // parameter file.
            Assert.Equal(2, ifc.Count);
            Assert.True(Parameter.Exists(Element(401), "IfcGUID"));
            Assert.Equal(file, SharedParameter.GetFile());
            Assert.Equal("ExternalDefinition : Door Code", Definition.GetExternal("Door Code").ToString());
        }

        [Fact]
        public void SharedParametersAddedAgainAreRebound()
        {
            var file = SharedParameterFile();
            var walls = new List<RvtElements.Category> { Category("Walls") };
            SharedParameter.AddByFile(null, file, new List<string> { "Dynamo" }, new List<dynamic> { "PG_DATA" }, new List<bool> { false }, null,
                new List<RvtElements.Category> { Category("Walls"), Category("Doors") }, true);
            // Adding the same group again with true and only Walls replaces the earlier Walls and
            // Doors binding instead of adding to it.
            SharedParameter.AddByFile(null, file, new List<string> { "Dynamo" }, new List<dynamic> { "PG_DATA" }, new List<bool> { true }, null, walls, true);
            Assert.Equal(new[] { "Walls" }, Names(ProjectParameter.GetCategory("MyLength", false)));
            Assert.True(Parameter.Exists(Element(401), "MyLength"));
        }

        [Fact]
        public void SpecAndGroupTypesByNameAndLabel()
        {
            var length = Orchid.AdeskApp.SpecType.ByName("Length");
            Assert.Equal("Length", Orchid.AdeskApp.SpecType.Name(length));
            // ByName accepts the display label and returns a spec whose name drops spaces and
            // slashes, for example "Yes/No" becomes YesNo.
            Assert.Equal("YesNo", Orchid.AdeskApp.SpecType.Name(Orchid.AdeskApp.SpecType.ByName("Yes/No")));
            Assert.Equal("MassDensity", Orchid.AdeskApp.SpecType.Name(Orchid.AdeskApp.SpecType.ByName("Mass Density")));
            Assert.Throws<ArgumentException>(() => Orchid.AdeskApp.SpecType.ByName("Nope"));

            // Group types follow the same rule, label "IFC Parameters" to name Ifc, and unknown
            // labels throw ArgumentException.
            Assert.Equal("Ifc", Orchid.AdeskApp.GroupType.Name(Orchid.AdeskApp.GroupType.ByName("IFC Parameters")));
            Assert.Throws<ArgumentException>(() => Orchid.AdeskApp.GroupType.ByName("Nope"));
        }
    }
}
