/*
 * Checks the project-side family nodes on the Families.json model. It covers families, family
 * types and element types, light data of family types, placement and querying of family instances,
 * and system-family hosts with their analytical model and sweeps. The constructor closes a first
 * opening without saving and opens the file again, so edits from an earlier test are thrown away.
 * Small helpers resolve elements by id and types by name, and they flatten the untyped list
 * results of the nodes so the assertions can compare names and values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Orchid.RevitProject.Elements;
using Xunit;
using Category = Revit.Elements.Category;
using Point = Autodesk.DesignScript.Geometry.Point;
using Vector = Autodesk.DesignScript.Geometry.Vector;
using ProjectFamily = Orchid.RevitProject.Elements.Family;
using ProjectFamilyInstance = Orchid.RevitProject.Elements.FamilyInstance;
using ProjectFamilyType = Orchid.RevitProject.Elements.FamilyType;

namespace Orchid.Tests
{
    /// <summary>Project families and instances (Families.json), opened afresh for each test.</summary>
    public class FamiliesTests
    {
        private readonly Autodesk.Revit.DB.Document document;

        public FamiliesTests()
        {
            // Close(false) discards unsaved changes, so the second Open starts from the file on
            // disk.
            Start.Open("Families.json").Close(false);
            document = Start.Open("Families.json");
        }

        /// <summary>
        /// Sample files are resolved under the test binaries' "Sample" folder.
        /// </summary>
        private static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, "Sample", name);

        /// <summary>
        /// Node results are untyped lists. Casting to IEnumerable and then to object lets any of
        /// them be compared.
        /// </summary>
        private static List<object> Items(object list) => ((IEnumerable)list).Cast<object>().ToList();

        private static Revit.Elements.Element Element(int id) => Revit.Elements.ElementSelector.ByElementId(id, true);

        /// <summary>
        /// A name that is not found gives null, and casting null keeps it null.
        /// </summary>
        private static Revit.Elements.FamilyType Type(string name) => (Revit.Elements.FamilyType)ProjectFamilyType.ByName(null, name);

        private static IEnumerable<string> Names(object list) => Items(list).Select(x => ((Revit.Elements.Element)x).Name);

        [Fact]
        public void ProjectFamiliesFamilyTypesAndElementTypes()
        {
            Assert.Equal(new[] { "Door-A 900", "Door-A 1000" }, Names(ProjectFamilyType.ByCategory("Doors")));
            Assert.Null(ProjectFamilyType.ByName(null, "Nope"));
            // "d1" holds each family's category, in the order of the families in the model.
            Assert.Equal(new object[] { "Doors", "Lighting Fixtures", "Generic Models", "Furniture" }, Items(ProjectFamily.InDocument()["d1"]).Select(x => x.ToString()));

            // Editing opens the family's own model file (Box: Family.json, whose Count drives a nested chair's Seats).
            var box = (Revit.Elements.Family)ProjectFamily.ByName(null, "Box");
            var chair = (Revit.Elements.Family)ProjectFamily.ByName(null, "Chair");
            Assert.IsType<Revit.Application.Document>(ProjectFamily.Edit(new List<Revit.Elements.Family> { box }));
            // Relies on the edited family document being the last of the application's open
            // documents.
            var edited = document.Application.Documents.Cast<Autodesk.Revit.DB.Document>().Last();
            Assert.True(edited.IsFamilyDocument);
            Assert.Equal("Box", edited.Title);
            // Box carries two family types in its own file.
            Assert.Equal(2, edited.FamilyManager.Types.Size);
            Assert.Equal(true, ProjectFamily.HasAssociated(box));
            Assert.Equal(false, ProjectFamily.HasAssociated(chair));
            Assert.True(ProjectFamilyType.HasAssociated(Type("Small")));
            Assert.True(ProjectFamily.HasSpatialCalculationPoint(chair));

            // Loading from a background-opened family document returns the loaded family. Its
            // types then appear among the project's Furniture types.
            Assert.Equal("Shelf", ProjectFamily.Load(Orchid.RevitProject.Common.Document.BackgroundOpen(Sample("Shelf.json"))).Name);
            Assert.Contains("Shelf 2100", Names(ProjectFamilyType.ByCategory("Furniture")));
            // Load(Family) loads a family document's own family, or the family document of a family loaded in a project.
            var lampDocument = Orchid.RevitProject.Common.Document.BackgroundOpen(Sample("Lamp.json"));
            Assert.Equal("Lamp", ProjectFamily.Load((Revit.Elements.Family)Orchid.RevitFamily.Family.GetNestedByName(lampDocument, "Lamp")).Name);
            // Element 10 is a family already in the project, and Load returns it by name.
            Assert.Equal("Door-A", ProjectFamily.Load((Revit.Elements.Family)Element(10)).Name);

            var folder = Directory.CreateTempSubdirectory("orchid-families").FullName;
            // The in-place sink is not saved, nor counted.
            var sink = (Revit.Elements.Family)ProjectFamily.ByName(null, "Sink");
            // The message counts the saved files and lists their categories, not their names. Box
            // and chair give "Generic Models, Furniture".
            Assert.Equal("2 File(s) Saved: Generic Models, Furniture", ProjectFamily.Save(new List<Revit.Elements.Family> { box, chair, sink }, folder));
            // The path is built with a Windows separator, and the file is named after the family
            // with ".rfa".
            Assert.True(File.Exists(folder + "\\Box.rfa"));

            Assert.Equal("Basic Wall", ElementType.FamilyName(Element(801)));
            Assert.Equal("Door-A", ElementType.FamilyName(Type("Door-A 900")));
            Assert.Equal(801, ElementType.ByName(null, "Generic 200").Id);
            // Duplicating with a name that already exists adds a counter: the first copy is "(1)"
            // and the next "(2)".
            Assert.Equal("Generic 200 (1)", ((Revit.Elements.Element)ElementType.Duplicate(Element(801), "Generic 200")).Name);
            Assert.Equal("Generic 200 (2)", ((Revit.Elements.Element)ElementType.Duplicate(Element(801), "Generic 200")).Name);
            Assert.Equal(new[] { "Lamp 60W", "Lamp 100W" }, Names(ElementType.ByCategory(Category.ByName("Lighting Fixtures"))));
        }

        [Fact]
        public void LightingDataOfProjectFamilyTypes()
        {
            var lamp60 = Type("Lamp 60W");
            var lamp100 = Type("Lamp 100W");
            // A type of a non-light family throws instead of returning empty data.
            Assert.Equal("The family is not a light family.", Assert.Throws<Exception>(() => ProjectFamilyType.GetLightIntensity(Type("Door-A 900"))).Message);

            // SetLightIntensity takes the values in the order GetLightIntensity gives them back.
            ProjectFamilyType.SetLightIntensity(lamp60, "Wattage", 60, 90);
            ProjectFamilyType.SetLightIntensity(lamp100, "Illuminance", 50, 1000);
            Assert.Equal(new[] { 60.0, 90.0 }, Items(Items(ProjectFamilyType.GetLightIntensity(lamp60)["d1"])[0]).Select(System.Convert.ToDouble));
            // Illuminance is rounded to 6 places because it comes back as a floating value that
            // may not be exact.
            Assert.Equal(new[] { 50.0, 1000.0 }, Items(Items(ProjectFamilyType.GetLightIntensity(lamp100)["d1"])[0]).Select(x => Math.Round(System.Convert.ToDouble(x), 6)));

            // The shape goes through the family editor (Lamp.json) and back; the type keeps its intensity.
            ProjectFamilyType.SetLightShape(lamp60, "Rectangle");
            // The shape is set through one type and read through the other, so it applies to the
            // whole light family.
            Assert.Equal("Rectangle", Items(ProjectFamilyType.GetLightShape(lamp100)["d0"])[0].ToString());
            Assert.Equal("Wattage", Items(ProjectFamilyType.GetLightIntensity(lamp60)["d0"])[0].ToString());

            ProjectFamilyType.SetAdvancedLossFactor(lamp100, 1, 1, 0.9, 1, 1, 0.95, 1);
            // Setting the advanced factors switches the loss method to "Advanced".
            Assert.Equal("Advanced", Items(ProjectFamilyType.GetLightLossFactor(lamp100)["d0"])[0].ToString());
        }

        [Fact]
        public void FamilyInstances()
        {
            var door = (Revit.Elements.AbstractFamilyInstance)Element(601);
            var chair = (Revit.Elements.AbstractFamilyInstance)Element(602);

            // The point is in millimetres. 3048 mm lands at X = 10 in Revit's feet, as the next
            // lines check, hosted on wall 401.
            var placed = ProjectFamilyInstance.ByHostAndPoint(Type("Door-A 1000"), Element(401), Point.ByCoordinates(3048, 0, 0));
            var location = ((Autodesk.Revit.DB.LocationPoint)placed.InternalElement.Location).Point;
            Assert.Equal(10, location.X, 9);
            Assert.Equal(401, ((Autodesk.Revit.DB.FamilyInstance)placed.InternalElement).Host.Id.IntegerValue);
            // SetType changes the instance's symbol, and the wrapper's Name follows it.
            ProjectFamilyInstance.SetType(placed, Type("Door-A 900"));
            Assert.Equal("Door-A 900", ((Autodesk.Revit.DB.FamilyInstance)placed.InternalElement).Symbol.Name);
            Assert.Equal("Door-A 900", placed.Name);
            Assert.Equal("Chair-A", ProjectFamilyInstance.ByLineReference(Type("Chair-A"), (Revit.Elements.Level)Element(311), Point.ByCoordinates(1000, 2000, 300), Vector.ByCoordinates(1, 0, 0)).Name);
            Assert.NotNull(ProjectFamilyInstance.ByHostFace(Type("Door-A 900"), Element(401), Point.ByCoordinates(1524, -200, 500), Vector.ByCoordinates(0, 1, 0)));

            Assert.True(ProjectFamilyInstance.IsTypeOf(door));
            Assert.False(ProjectFamilyInstance.IsTypeOf(Element(401)));
            Assert.True(ProjectFamilyInstance.IsHandFlipped(door));
            // HandFlipped splits the input, and "d0" holds only the flipped instances: the door,
            // not the chair.
            Assert.Equal(new[] { "Door-A 900" }, Names(ProjectFamilyInstance.HandFlipped(new List<Revit.Elements.AbstractFamilyInstance> { door, chair })["d0"]));
            Assert.Equal(new[] { "Left", "Center", "Right" }, Items(ProjectFamilyInstance.Reference(door)["d1"]));
            Assert.Equal("Reference : Left", ProjectFamilyInstance.ByReferenceType(door, "Left")["d0"].ToString());
            // Maps a name onto Revit's FamilyInstanceReferenceType enum.
            Assert.Equal(Autodesk.Revit.DB.FamilyInstanceReferenceType.Right, ProjectFamilyInstance.ReferenceTypeByName("Right"));

            var point = ProjectFamilyInstance.GetSpatialCalculationPoint(chair);
            // 609.6 and 1219.2 mm are 2 ft and 4 ft, rounded to remove floating noise.
            Assert.Equal((609.6, 1219.2), (Math.Round(point.X, 6), Math.Round(point.Y, 6)));
            Assert.Equal(2, ProjectFamilyInstance.GetFromToCalculationPoints(door).Count);
            Assert.False(ProjectFamilyInstance.HasSpatialCalculationPoint(door));
            // A door has from/to points but no spatial point, so asking for one throws. ThrowsAny
            // accepts any exception type.
            Assert.ThrowsAny<Exception>(() => ProjectFamilyInstance.GetSpatialCalculationPoint(door));
            // The result is a list per input instance, and the first holds the chair's nested
            // component.
            Assert.Equal(new[] { "Chair-A" }, Names(Items(ProjectFamilyInstance.GetNestedComponent(new List<Revit.Elements.AbstractFamilyInstance> { chair }))[0]));
        }

        [Fact]
        public void HostsInsertsAnalyticalModelAndSweeps()
        {
            // Walls, floors and roofs are system families, whatever their exact class.
            Assert.True(SystemFamily.IsTypeOf(Element(401)));
            Assert.True(SystemFamily.IsTypeOf(Element(402)));
            Assert.True(SystemFamily.IsTypeOf(Element(403)));
            Assert.False(SystemFamily.IsTypeOf(Element(601)));
            // "d1" holds the elements hosted by the inputs. Only the wall hosts the door.
            Assert.Equal(new[] { "Door-A 900" }, Names(SystemFamily.Hosting(new List<Revit.Elements.Element> { Element(401), Element(601) })["d1"]));
            Assert.Equal(new[] { "Door-A 900" }, Names(SystemFamily.Inserts(Element(401))));

            Assert.Equal("Analytical Floor", ((Revit.Elements.Element)SystemFamily.GetAnalytical(Element(402))).Name);
            // An element without an analytical model throws with this message.
            Assert.Equal("The type is not valid.", Assert.Throws<Exception>(() => SystemFamily.GetAnalytical(Element(601))).Message);
            // Two load values give two items.
            Assert.Equal(2, Items(SystemFamily.SetAreaLoad(Element(402), Element(901), new List<double> { 2.5, 5 })).Count);

            // Interior faces are the bottom or interior projection, exterior faces the top or exterior one.
            SystemFamily.SetAnalyticalLocation(new List<Revit.Elements.Element> { Element(401) }, "Interior Face of Element");
            // The wall's analytical surface is read back as element 501 to see the projection
            // applied.
            Assert.Equal(Autodesk.Revit.DB.Structure.SurfaceElementProjectionZ.BottomOrInterior, ((Autodesk.Revit.DB.Structure.AnalyticalModelSurface)document.GetElement(new Autodesk.Revit.DB.ElementId(501))).ProjectionZ);
            // The location name is matched regardless of case.
            SystemFamily.SetAnalyticalLocation(new List<Revit.Elements.Element> { Element(401) }, "exterior face of element");
            Assert.Equal(Autodesk.Revit.DB.Structure.SurfaceElementProjectionZ.TopOrExterior, ((Autodesk.Revit.DB.Structure.AnalyticalModelSurface)document.GetElement(new Autodesk.Revit.DB.ElementId(501))).ProjectionZ);

            // Sweeps are listed in this order.
            Assert.Equal(new[] { "Gutter - Bevel", "Slab Edge - Thickened" }, Sweep.InDocument().Select(x => x.Name));
        }
    }
}
