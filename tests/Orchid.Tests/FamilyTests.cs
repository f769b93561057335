/*
 * Checks the family-editor nodes on the Box family document (Family.json). It covers category,
 * parameters and lookup tables, family types, nested families and loading, parameter values,
 * formulas and associations, shared parameters, light data and dimensions. The constructor closes
 * a first opening without saving and reopens the file, so each test starts from the file on disk.
 * Tests that need shared parameters first write a temporary shared parameter file and point the
 * application at it, and later calls that add, create or convert shared parameters read from and
 * write to that file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Orchid.RevitFamily;
using Xunit;
using Category = Revit.Elements.Category;
using FamilyParameter = Orchid.RevitFamily.FamilyParameter;
using FamilyType = Orchid.RevitFamily.FamilyType;

namespace Orchid.Tests
{
    /// <summary>Family documents: the generic-model family "Box" (Family.json), opened afresh for each test.</summary>
    public class FamilyTests
    {
        private readonly Autodesk.Revit.DB.Document document;

        public FamilyTests()
        {
            // Close(false) drops unsaved edits left by an earlier test, and the second Open
            // reloads from disk.
            Start.Open("Family.json").Close(false);
            document = Start.Open("Family.json");
        }

        private static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, "Sample", name);

        /// <summary>
        /// Turns untyped node results into a list of objects for comparison.
        /// </summary>
        private static List<object> Items(object list) => ((IEnumerable)list).Cast<object>().ToList();

        /// <summary>
        /// Each call creates a new, uniquely named temporary folder, so files from different calls
        /// never collide.
        /// </summary>
        private static string TempFolder() => Directory.CreateTempSubdirectory("orchid-family").FullName;

        // A shared parameter file with the group "Orchid" (P1 length, Code and Note text), set in Revit's options.
        private void SetSharedParameterFile()
        {
            var file = Path.Combine(TempFolder(), "Shared.txt");
            // The file is tab-separated. Each starred row names the columns of the rows of that
            // kind, and each PARAM row points to the group by its id in the GROUP column.
            File.WriteAllText(file, "*META\tVERSION\tMINVERSION\nMETA\t2\t1\n*GROUP\tID\tNAME\nGROUP\t1\tOrchid\n"
                + "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\n"
                + "PARAM\t5a2b1c3d-0000-4000-8000-000000000001\tP1\tLENGTH\t\t1\t1\t\t1\n"
                + "PARAM\t5a2b1c3d-0000-4000-8000-000000000002\tCode\tTEXT\t\t1\t1\t\t1\n"
                + "PARAM\t5a2b1c3d-0000-4000-8000-000000000003\tNote\tTEXT\t\t1\t1\t\t1\n");
            // Shared parameter nodes read whichever file the application names here, so this must
            // run before them.
            document.Application.SharedParametersFilename = file;
        }

        [Fact]
        public void FamilyDocumentBasics()
        {
            Assert.Equal("Generic Models", FamilyDocument.GetCategory(null).ToString());
            FamilyDocument.SetCategory(null, Category.ByName("Furniture"));
            Assert.Equal("Furniture", FamilyDocument.GetCategory(null).ToString());
            // Parameters come back in the family's order, not alphabetically.
            Assert.Equal(new[] { "Width", "Count", "Note", "Code" }, Items(FamilyDocument.Parameters(null)).Select(x => ((FamilyParameter)x).Name));
            // With a single shared parameter, the result is that parameter itself, not a list. The
            // later test gets a list when there are four.
            Assert.Equal("Code", ((FamilyParameter)FamilyDocument.SharedParameters(null)).Name);

            var folder = TempFolder();
            // The CSV column header follows Revit's lookup-table form of name, type and unit
            // separated by "##".
            File.WriteAllText(Path.Combine(folder, "Sizes.csv"), "Size,Width##length##millimeters\nS,300\n");
            FamilyDocument.AddLookupTable(null, Path.Combine(folder, "Sizes.csv"));
            // A missing file gives a message instead of an exception.
            Assert.StartsWith("LookupTable not added", FamilyDocument.AddLookupTable(null, Path.Combine(folder, "Missing.csv")));
            // The table is stored under the file name without its extension.
            Assert.StartsWith("Size,", document.OwnerFamily.SizeTables["Sizes"]);

            var files = new List<string> { Path.Combine(folder, "A.json"), Path.Combine(folder, "B.json") };
            // A single template serves both new files. The result counts the created files.
            Assert.Equal("2 family file(s) created", FamilyDocument.NewFamily(files, new List<string> { Sample("Shelf.json") }));
            Assert.All(files, f => Assert.True(File.Exists(f)));
            // Two files against three templates are refused with a message, and no exception is
            // thrown.
            Assert.Equal("Length of new family files and templates doesnt math!", FamilyDocument.NewFamily(files, new List<string> { "a", "b", "c" }));

            // Purge takes the nested door type that no instance uses; the chair's stays.
            FamilyDocument.Purge(null);
            // With one nested type left, GetNested returns that element itself rather than a list.
            Assert.Equal("Chair-A", ((Revit.Elements.Element)FamilyType.GetNested(null)).Name);
        }

        [Fact]
        public void FamilyTypesInAFamily()
        {
            Assert.Equal("Small", FamilyType.Current().Name);
            // Creating a type also makes it the current type.
            Assert.Equal("Medium", ((FamilyType)FamilyType.Create(null, "Medium")).Name);
            Assert.Equal("Medium", FamilyType.Current().Name);
            // Old and new names are paired by position: Small becomes S and Large becomes L.
            Assert.Equal(new[] { "S", "L" }, Items(FamilyType.Rename(null, new List<string> { "Small", "Large" }, new List<string> { "S", "L" })).Select(x => ((FamilyType)x).Name));
            Assert.Equal(true, FamilyType.Delete(null, FamilyType.ByName("Medium")));
            // Once Medium is deleted, only the renamed types remain, in this order.
            Assert.Equal(new[] { "L", "S" }, FamilyType.InDocument().Select(x => x.Name));
            Assert.Equal("S", FamilyType.ToRevitType(FamilyType.ByName("S")).Name);
            // Unlike the project-side ByName, an unknown type name throws here.
            Assert.Equal("The type was not found.", Assert.Throws<Exception>(() => FamilyType.ByName("Nope")).Message);
        }

        [Fact]
        public void NestedFamiliesAndLoading()
        {
            // A single match comes back as the element, not a list.
            Assert.Equal("Door-1 900", ((Revit.Elements.Element)FamilyType.GetNestedByCategory(null, Category.ByName("Doors"))).Name);
            Assert.Equal("Chair", Orchid.RevitFamily.Family.GetNestedByName(null, "Chair").Name);
            Assert.Contains("Doors", Items(Orchid.RevitFamily.Family.GetNested(null)["d1"]).Select(x => x.ToString()));

            var shelf = Orchid.RevitProject.Common.Document.BackgroundOpen(Sample("Shelf.json"));
            Assert.Equal("Shelf", Orchid.RevitFamily.Family.Load(shelf).Name);
            // After loading, the shelf's two types sit beside the nested chair's type under
            // Furniture.
            Assert.Equal(new[] { "Chair-A", "Shelf 1800", "Shelf 2100" },
                Items(FamilyType.GetNestedByCategory(null, Category.ByName("Furniture"))).Select(x => ((Revit.Elements.Element)x).Name));
            // Load(Family) loads the family's own document: the shelf's family, by the family element it holds; it gives the loaded family.
            var shelfFamily = (Revit.Elements.Family)Orchid.RevitFamily.Family.GetNestedByName(shelf, "Shelf");
            // Assert.Same shows that the loaded family belongs to this test's family document.
            Assert.Same(document, Orchid.RevitFamily.Family.Load(shelfFamily).InternalElement.Document);

            var project = Orchid.RevitProject.Common.Document.BackgroundOpen(Sample("Model.json"));
            // Only family documents can be loaded, and a project document throws with this
            // message.
            Assert.Equal("The document is not a Revit family document.", Assert.Throws<Exception>(() => Orchid.RevitFamily.Family.Load(project)).Message);
        }

        [Fact]
        public void FamilyParameters()
        {
            // One parameter is created per name, all with the same type and group.
            Assert.Equal(new[] { "Depth", "Height" }, Items(FamilyParameter.Create(null, new List<string> { "Depth", "Height" }, "Length", "PG_GEOMETRY", "a tip")).Select(x => ((FamilyParameter)x).Name));
            Assert.Equal("Seat", ((FamilyParameter)FamilyParameter.Create(null, new List<string> { "Seat" }, Category.ByName("Furniture"), "PG_DATA", null, true)).Name);
            // The group name string is mapped onto the BuiltInParameterGroup value.
            Assert.Equal(Autodesk.Revit.DB.BuiltInParameterGroup.PG_CONSTRUCTION, ((FamilyParameter)FamilyParameter.Create(null, new List<string> { "Finish" }, "Text", "PG_CONSTRUCTION", null)).WrappedType.Definition.ParameterGroup);
            // With these trailing flags, Area comes out both reporting and instance, as the next
            // two lines check.
            var area = (FamilyParameter)FamilyParameter.Create(null, new List<string> { "Area" }, "Area", "PG_GEOMETRY", null, false, true);
            Assert.True(FamilyParameter.IsReporting(null, "Area"));
            Assert.True(area.WrappedType.IsInstance);
            // Looks up a parameter by its element id.
            Assert.Equal("Count", FamilyParameter.ById(21).Name);
            Assert.Equal(true, FamilyParameter.Rename(null, "Height", "H"));
            // Renaming an unknown parameter throws, while a known one returns true.
            Assert.Throws<Exception>(() => FamilyParameter.Rename(null, "Nope", "N"));
            Assert.True(FamilyParameter.Reorder(null, new List<FamilyParameter> { FamilyParameter.ByName("Width") }));
            // Reordering with only Width leaves Width last among the parameters.
            Assert.Equal("Width", Items(FamilyDocument.Parameters(null)).Cast<FamilyParameter>().Last().Name);
            Assert.True(FamilyParameter.Delete(null, "H"));
            // Deleting a parameter that is already gone returns false instead of throwing.
            Assert.False(FamilyParameter.Delete(null, "H"));
        }

        [Fact]
        public void ValuesPerFamilyType()
        {
            var types = FamilyType.InDocument();
            // Names and values are paired by position and set on the first type only.
            FamilyParameter.SetValue(null, types[0], new List<string> { "Width", "Count", "Note" }, new List<object> { 450.0, 3, "front" });
            // "d0" holds one row per type with one value per name, so byType[t][n] is type t's
            // value of parameter n.
            var byType = Items(FamilyParameter.GetValue(null, types, new List<string> { "Width", "Count", "Note" })["d0"]).Select(Items).ToList();
            Assert.Equal(450.0, (double)byType[0][0], 6);
            Assert.Equal(new object[] { 3, "front" }, byType[0].Skip(1));
            // The untouched second type keeps its Width of 304.8 mm (1 ft), Count 2 and no Note.
            Assert.Equal(304.8, (double)byType[1][0], 6);
            Assert.Equal(new object[] { 2, null }, byType[1].Skip(1));
            // One unknown name makes the whole call throw, not just that entry.
            Assert.Equal("The parameter was not found.",
                Assert.Throws<Exception>(() => FamilyParameter.GetValue(null, types, new List<string> { "Width", "Nope" })).Message);
            // Two names with one value are rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => FamilyParameter.SetValue(null, types[0], new List<string> { "Width", "Count" }, new List<object> { 1.0 }));
        }

        [Fact]
        public void FormulasAssociationsAndToggles()
        {
            Formula.Set(null, "Width", "Count * 2");
            // Get returns the formula text exactly as it was set.
            Assert.Equal("Count * 2", Formula.Get(null, "Width"));
            Assert.True(Formula.Remove(null, "Width"));
            // After removal, Get returns null, but an unknown parameter throws.
            Assert.Null(Formula.Get(null, "Width"));
            Assert.Throws<Exception>(() => Formula.Get(null, "Nope"));

            var chair = Revit.Elements.ElementSelector.ByElementId(40, true);
            // Ties the family's Width to the Depth parameter of nested chair element 40.
            FamilyParameter.Associate(null, "Width", chair, "Depth");
            Assert.True(FamilyParameter.HasAssociated(null, "Width"));
            // Count already has an association in the model, while Note has none.
            Assert.True(FamilyParameter.HasAssociated(null, "Count"));
            Assert.False(FamilyParameter.HasAssociated(null, "Note"));
            // "d0" holds the element whose parameter is associated.
            Assert.Equal("Chair-A", ((Revit.Elements.Element)FamilyParameter.GetAssociated(null, "Width")["d0"]).Name);
            Assert.Throws<Exception>(() => FamilyParameter.Associate(null, "Width", chair, "Nope"));

            // A parameter that is not shared is toggled through a file of its own, with or without the user's file.
            document.Application.SharedParametersFilename = null;
            Assert.True(FamilyParameter.ToggleInstanceType(null, FamilyParameter.ByName("Width"), true).WrappedType.IsInstance);
            SetSharedParameterFile();
            var width = FamilyParameter.ToggleInstanceType(null, FamilyParameter.ByName("Width"), true);
            Assert.True(width.WrappedType.IsInstance);
            // The toggled parameter keeps its name.
            Assert.Equal("Width", width.Name);
            Assert.Equal(Autodesk.Revit.DB.BuiltInParameterGroup.PG_DATA, FamilyParameter.ChangeGroup(null, width, "PG_DATA").WrappedType.Definition.ParameterGroup);
            Assert.True(FamilyParameter.ToggleFamilyShared(null, FamilyParameter.ByName("Note"), true).WrappedType.IsShared);
            Assert.False(FamilyParameter.ToggleFamilyShared(null, FamilyParameter.ByName("Code"), false).WrappedType.IsShared);
            // Note was made shared just above. Converting it turns it back into a family
            // parameter.
            Assert.False(Orchid.RevitFamily.SharedParameter.Convert(null, "Note").WrappedType.IsShared);
            // Converting from the external definition of Code in the file makes the parameter
            // shared.
            Assert.True(FamilyParameter.Convert(null, Definition.GetExternal("Code")).WrappedType.IsShared);
            // The association made earlier survives the toggles and conversions.
            Assert.True(FamilyParameter.HasAssociated(null, "Width"));
        }

        [Fact]
        public void SharedParametersIntoFamilies()
        {
            SetSharedParameterFile();
            // P1 is read from the group named "Orchid" in the file written above.
            Assert.Equal("P1", ((FamilyParameter)Orchid.RevitFamily.SharedParameter.Add(null, new List<string> { "P1" }, "Orchid", "PG_DATA")).Name);
            // Create writes the new definitions, of the type asked for, into the file.
            Assert.Equal(2, Items(Orchid.RevitFamily.SharedParameter.Create(null, new List<string> { "P2", "P3" }, "Orchid", "Length", "PG_GEOMETRY", "new")).Count);
            Assert.Contains("\tP2\tLENGTH\t", File.ReadAllText(document.Application.SharedParametersFilename));
            // An unknown group throws.
            Assert.Throws<Exception>(() => Orchid.RevitFamily.SharedParameter.Add(null, new List<string> { "P1" }, "Nope", "PG_DATA"));
            // A name missing from the group throws, and the message starts with the quoted name.
            Assert.Equal("\"P9\" No shared parameter was found.", Assert.Throws<Exception>(() => Orchid.RevitFamily.SharedParameter.Add(null, new List<string> { "P9" }, "Orchid", "PG_DATA")).Message);
            var byGroup = Orchid.RevitFamily.SharedParameter.AddByGroup(null, new List<string> { "Orchid" }, new List<object> { "PG_DATA" }, null, null);
            // "d0" holds one list per group, in the order of the group's definitions in the file,
            // including the newly created P2 and P3.
            Assert.Equal(new[] { "P1", "Code", "Note", "P2", "P3" }, Items(Items(byGroup["d0"])[0]).Select(x => ((FamilyParameter)x).Name));
            var byFile = Orchid.RevitFamily.SharedParameter.AddByFile(null, document.Application.SharedParametersFilename, new List<string> { "Orchid" }, new List<object> { "PG_DATA" }, null, null);
            // "d1" holds the group names that were read.
            Assert.Equal(new object[] { "Orchid" }, Items(byFile["d1"]));
            Assert.Equal(new[] { "Code", "P1", "P2", "P3" }, Items(FamilyDocument.SharedParameters(null)).Select(x => ((FamilyParameter)x).Name));
            // AddIFC takes the IFC groups of Orchid's own shared parameter file.
            Assert.Equal(new[] { 5, 2 }, Items(Orchid.RevitFamily.SharedParameter.AddIFC(null)).Select(x => Items(x).Count));
            // External definitions print as "ExternalDefinition : name", while a family
            // parameter's definition prints as InternalDefinition.
            Assert.Equal("ExternalDefinition : P1", Definition.GetExternal("P1").ToString());
            Assert.Equal("ExternalDefinition : P1", Definition.ByName("P1").ToString());
            Assert.Equal("InternalDefinition : Width", Definition.ByParameter(FamilyParameter.ByName("Width")).ToString());
        }

        [Fact]
        public void LightingPhotometrics()
        {
            var lamps = FamilyType.InDocument();
            // Before the category change, the family is not a light family, so reading throws.
            Assert.Equal("The family is not a light family.", Assert.Throws<Exception>(() => FamilyParameter.GetLightIntensity(null, lamps)).Message);
            // Switching the category to Lighting Fixtures makes the light nodes usable.
            FamilyDocument.SetCategory(null, Category.ByName("Lighting Fixtures"));

            // SetLightIntensity takes the values in the order GetLightIntensity gives them back.
            FamilyParameter.SetLightIntensity(null, lamps.Take(1).ToList(), "Wattage", 20, 80);
            // The first type gets wattage values and the second gets illuminance values.
            FamilyParameter.SetLightIntensity(null, lamps.Skip(1).ToList(), "Illuminance", 50, 1000);
            var intensity = FamilyParameter.GetLightIntensity(null, lamps);
            Assert.Equal(new object[] { "Wattage", "Illuminance" }, Items(intensity["d0"]).Select(x => x.ToString()));
            Assert.Equal(new[] { 20.0, 80.0 }, Items(Items(intensity["d1"])[0]).Select(System.Convert.ToDouble));
            // Illuminance is rounded to 6 places because it may not come back exactly.
            Assert.Equal(new[] { 50.0, 1000.0 }, Items(Items(intensity["d1"])[1]).Select(x => Math.Round(System.Convert.ToDouble(x), 6)));

            // Each node re-creates the types: the other settings stay.
            FamilyParameter.SetLightShape(null, lamps, "Line");
            FamilyParameter.SetBasicLossFactor(null, lamps.Take(1).ToList(), 0.8);
            // The shape is applied to every type in the list, so both read "Line".
            Assert.Equal(new object[] { "Line", "Line" }, Items(FamilyParameter.GetLightShape(null, lamps)["d0"]).Select(x => x.ToString()));
            // "d1" holds the loss factor per type, and the first type has 0.8.
            Assert.Equal(0.8, Items(FamilyParameter.GetLightLossFactor(null, lamps)["d1"])[0]);
            Assert.Equal("Wattage", Items(FamilyParameter.GetLightIntensity(null, lamps)["d0"])[0].ToString());
            FamilyParameter.SetLightColorFilter(null, lamps, DSCore.Color.ByARGB(255, 255, 200, 100));
            // The colour is applied to all types, and the second type's green channel reads 200.
            Assert.Equal(200, FamilyParameter.GetLightColorFilter(null, lamps)[1].Green);
        }

        [Fact]
        public void DimensionsInAFamily()
        {
            var chair = (Autodesk.Revit.DB.FamilyInstance)document.GetElement(new Autodesk.Revit.DB.ElementId(40));
            // The chair's left and right references are wrapped for the dimension node.
            var references = new[] { Autodesk.Revit.DB.FamilyInstanceReferenceType.Left, Autodesk.Revit.DB.FamilyInstanceReferenceType.Right }
                .Select(t => Orchid.RevitProject.Datums.Reference.ToOrchidType(chair.GetReferences(t)[0], chair)).ToList();
            var line = Autodesk.DesignScript.Geometry.Line.ByStartPointEndPoint(Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0), Autodesk.DesignScript.Geometry.Point.ByCoordinates(1000, 0, 0));
            var dimension = (Autodesk.Revit.DB.Dimension)Orchid.RevitFamily.Dimension.ByReference(null, line, references, null).InternalElement;
            Assert.Equal(2, dimension.References.Size);
            // The dimension is drawn in the active view.
            Assert.Equal(document.ActiveView.Id, dimension.OwnerViewId);
            // With only one reference, the call throws.
            Assert.ThrowsAny<Exception>(() => Orchid.RevitFamily.Dimension.ByReference(null, line, references.Take(1).ToList(), null));
        }
    }
}
