/*
 * Runs the document-level nodes against the Core.json model: document information, files,
 * settings, purge, transfers, datums, options, worksets, clouds, clipboard, and object and folder
 * helpers. Each test opens the model in the constructor. Afterwards Dispose closes, unsaved, every
 * open document not titled "Model", so background documents and saved copies don't carry into the
 * next test. Many tests change the model and then read the change back, so the steps within a test
 * must keep their order. Files a test writes go under a temporary folder made for that test
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Orchid.RevitProject.Common;
using Orchid.RevitProject.Datums;
using Xunit;
using DB = Autodesk.Revit.DB;
using Element = Revit.Elements.Element;

namespace Orchid.Tests
{
    /// <summary>The document core: document information, files, settings, purge, transfers, datums, options, worksets, revision clouds, clipboard, objects and folders.</summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// The model Start.Open returns; tests compare node results to it by reference.
        /// </summary>
        private readonly DB.Document document;

        /// <summary>
        /// A new, uniquely named folder under the system temp path, one per test instance, holding
        /// the copies, central files, images and folders that tests write.
        /// </summary>
        private readonly string tmp = Directory.CreateTempSubdirectory("orchid-core").FullName;

        /// <summary>
        /// Sample models are read from the Sample folder beside the test assembly.
        /// </summary>
        private static string Sample(string file) => Path.Combine(AppContext.BaseDirectory, "Sample", file);

        public CoreTests() => document = Start.Open("Core.json");

        /// <summary>Closes the models the test opened, so that the next test reads them from their files again.</summary>
        public void Dispose()
        {
            var app = RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication.Application;
            // ToList copies the documents first, so closing one doesn't change the collection
            // being walked. Close(false) saves nothing.
            foreach (var d in app.Documents.OfType<DB.Document>().Where(x => x.Title != "Model").ToList()) d.Close(false);
        }

        /// <summary>
        /// Turns an element id into the Dynamo element the nodes take.
        /// </summary>
        private static Element ById(long id) => Revit.Elements.ElementSelector.ByElementId(id);

        private static IEnumerable<string> Names(IEnumerable elements) => elements.Cast<Element>().Select(x => x.Name);

        /// <summary>
        /// Names of every element type, material and graphics style; the purge test checks which of
        /// them survive.
        /// </summary>
        private static IEnumerable<string> TypeNames(DB.Document doc) =>
            new DB.FilteredElementCollector(doc).Where(x => x is DB.ElementType || x is DB.Material || x is DB.GraphicsStyle).Select(x => x.Name);

        [Fact]
        public void DocumentInformation()
        {
            var current = Document.Current;
            Assert.Same(document, Document.ToRevitType(current));
            // A null document argument means the current document. Name gives the title "Core",
            // and with true it adds the extension.
            Assert.Equal("Core", Document.Name(null));
            Assert.Equal("Core.json", Document.Name(current, true));
            Assert.Equal(Path.GetDirectoryName(Sample("Core.json")), Document.Directory());
            // The unit system and the info text are compared exactly as the nodes return them.
            Assert.Equal("METRIC", Document.Unit(null));
            Assert.Equal("2024 CENTRAL file.", Document.Info(null));
            // Wrapping the Revit document for Dynamo and unwrapping it again returns the very same
            // instance.
            Assert.Same(document, Document.ToRevitType(Document.ToDynamoType(document)));
        }

        [Fact]
        public void DocumentFiles()
        {
            // The other model opens in the background without becoming current. Opened lists it,
            // compared by ToString.
            var other = Document.BackgroundOpen(Sample("CoreOther.json"));
            Assert.Contains(other.ToString(), Document.Opened().Select(x => x.ToString()));
            Assert.Equal("CoreCopy.json", Document.Name(Document.SaveAs(other, Path.Combine(tmp, "CoreCopy.json"), true), true));
            // Saving onto the existing Core.json with overwrite false throws instead of replacing
            // the file.
            Assert.Throws<InvalidOperationException>(() => Document.SaveAs(other, Sample("Core.json"), false));
            Assert.Equal("Worksharing enabled", Document.EnableWorksharing(other, "Main"));
            // With the fourth argument true, SaveAs writes a central file whose Info ends in
            // "CENTRAL file.". The central is then closed and reopened from disk with these
            // options, and it comes back no longer workshared.
            var central = Document.SaveAs(other, Path.Combine(tmp, "CoreCentral.json"), true, true);
            Assert.EndsWith("CENTRAL file.", Document.Info(central));
            Assert.Equal("Document closed", Document.Close(central));
            var detached = Document.BackgroundOpen(Path.Combine(tmp, "CoreCentral.json"), true, true, false, true);
            Assert.False(Document.ToRevitType(detached).IsWorkshared);

            var files = new List<string> { Path.Combine(tmp, "A.json"), Path.Combine(tmp, "B.json") };
            // One template serves both new files. Three file names with two templates return a
            // message starting "Length of new project files" instead of throwing.
            Assert.Equal("2 project file(s) created", Document.NewProject(files, new List<string> { Sample("CoreOther.json") }));
            Assert.All(files, x => Assert.True(File.Exists(x)));
            Assert.StartsWith("Length of new project files", Document.NewProject(new List<string> { "a", "b", "c" }, new List<string> { "x", "y" }));

            // Loading the family into the current document brings in both of its types, Standard
            // and Wide.
            Document.LoadFamily(new List<Revit.Application.Document> { Document.Current }, new List<string> { Sample("CoreFamily.json") });
            Assert.Equal(new[] { "Standard", "Wide" }, new DB.FilteredElementCollector(document).OfType<DB.FamilySymbol>().Where(x => x.Family.Name == "Chair").Select(x => x.Name));
        }

        [Fact]
        public void DocumentSettingsAndContents()
        {
            // Null again means the current document; the setting is checked on the Revit document
            // directly.
            Document.VolumeComputation(null, true);
            Assert.True(DB.AreaVolumeSettings.GetAreaVolumeSettings(document).ComputeVolumes);
            Assert.Null(Document.GetStartingView(null));
            var plan = (Revit.Elements.Views.View)ById(603);
            // The message text is compared exactly as returned. Setting the starting view leaves
            // the active view at Level 1.
            Assert.Equal("Level 2 is set as strating view", Document.SetStartingView(null, plan));
            Assert.Equal("Level 2", Document.GetStartingView(null).Name);
            Assert.Equal("Level 1", Document.ActiveView(null).Name);

            var image = Path.Combine(tmp, "logo.png");
            File.WriteAllBytes(image, new byte[] { 137, 80, 78, 71 });
            // Importing the same image a second time with true returns the element of the first
            // import, not a new one.
            var imported = (Element)Document.ImportImage(image);
            Assert.Same(imported.InternalElement, ((Element)Document.ImportImage(image, true)).InternalElement);

            // Each parameter query returns a dictionary: d0 holds the parameter elements, and for
            // shared parameters d2 holds their GUIDs.
            Assert.Equal(new[] { "Fire Rating" }, Names((IEnumerable)Document.ProjectParameters(null)["d0"]));
            Assert.Equal(new[] { "Storey Height" }, Names((IEnumerable)Document.GlobalParameters(null)["d0"]));
            Assert.Equal(new[] { new Guid("6e2c3f4a-0b8d-4c1e-9a57-3d2f1e0c9b71") }, ((IEnumerable<Guid>)Document.SharedParameters(null)["d2"]).ToArray());
            // A category can be named by its display name or by its OST_ name; both of these are
            // present.
            Assert.Equal(new List<bool> { true, true }, Document.ContainCategory(new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("Walls"), Revit.Elements.Category.ByName("OST_LightingFixtures") }));
            // A type can be given as a class name or as a Type; Room is absent from this model.
            Assert.Equal(new List<bool> { true, true, false }, Document.ContainType(new List<object> { "Grid", typeof(DB.Phase), "Room" }, false));
            // AllLevels gives two levels here, while Level.InDocument in the Levels test gives
            // three, including Roof.
            Assert.Equal(new[] { "Level 1", "Level 2" }, Names((IEnumerable)Document.AllLevels()));
        }

        [Fact]
        public void PurgeDeletesUnusedTypesThenStylesAndParameters()
        {
            // The false pass removes the unused wall type, material and family size and element
            // 526, but keeps "Unused Dash" and the type in use.
            Document.Purge(null, false);
            var left = TypeNames(document).ToList();
            Assert.DoesNotContain("Unused Partition", left);
            Assert.DoesNotContain("Unused Concrete", left);
            Assert.DoesNotContain("1600 x 800", left);
            Assert.Contains("Generic - 200mm", left);
            Assert.Contains("Unused Dash", left);
            Assert.Null(document.GetElement(new DB.ElementId(526)));

            // The true pass also removes "Unused Dash" and element 1001 while keeping "Thin
            // Lines", so the second argument widens the purge.
            Document.Purge(null, true);
            Assert.DoesNotContain("Unused Dash", TypeNames(document));
            Assert.Contains("Thin Lines", TypeNames(document));
            Assert.Null(document.GetElement(new DB.ElementId(1001)));
        }

        [Fact]
        public void CopiesAndTransfersGiveTheTargetsElements()
        {
            var target = Document.BackgroundOpen(Sample("CoreOther.json"));
            var targetDocument = Document.ToRevitType(target);
            // Two lighting fixtures go to the background document; the source argument null is the
            // current document.
            Assert.Equal(2, Document.TransferByCategory(null, target, new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("OST_LightingFixtures") }).Count);

            // The drafting view lands in the target together with the two elements it owns.
            var view = Document.CopyDraftingView(null, target, new List<Element> { ById(631) }).Single();
            Assert.Same(targetDocument, view.InternalElement.Document);
            Assert.Equal(2, new DB.FilteredElementCollector(targetDocument).Count(x => x.OwnerViewId == view.InternalElement.Id));
            Assert.Equal("1200 x 600", Document.CopyElement(null, target, new List<Element> { ById(524) }).Single().Name);
            Assert.Equal("Door Schedule", Document.CopySchedule(null, target, new List<Element> { ById(641) }).Single().Name);
            Assert.Equal("Exterior - Brick", Document.TransferByElementType(null, target, "Exterior - Brick").Name);
            var wall = Document.TransferByCategory(null, target, new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("Walls") }).Single();
            Assert.Same(targetDocument, wall.InternalElement.Document);
            Assert.Equal("Desk", Document.TransferByFamily(null, target, "Desk").Name);
            // Exactly one "1200 x 600" type exists in the target after the copies and transfers
            // above.
            Assert.Single(new DB.FilteredElementCollector(targetDocument).OfType<DB.FamilySymbol>(), x => x.Name == "1200 x 600");
            // Subcategories are passed as categories, looked up by parent category and subcategory
            // name.
            Assert.Equal("Hidden Edges", Document.TransferSubCategory(null, target, new List<Revit.Elements.Category> { Orchid.RevitProject.Categories.SubCategory.ByName("Walls", "Hidden Edges") }).Single().Name);

            // Failures surface as plain Exception with fixed messages: a null target, a family
            // absent from the source, and a repeat of the earlier "Exterior - Brick" transfer.
            Assert.Equal("The document is null.", Assert.Throws<Exception>(() => Document.CopyElement(null, null, new List<Element>())).Message);
            Assert.Equal("The family was not found.", Assert.Throws<Exception>(() => Document.TransferByFamily(null, target, "Sofa")).Message);
            Assert.Equal("The element type was not found.", Assert.Throws<Exception>(() => Document.TransferByElementType(null, target, "Exterior - Brick")).Message);
        }

        [Fact]
        public void Levels()
        {
            // Structural and BuildingStory filter the three levels: Level 1 is both, and Roof is
            // neither.
            Assert.Equal(new[] { "Level 1", "Level 2", "Roof" }, Names(Level.InDocument()));
            Assert.Equal(new[] { "Level 1" }, Names(Level.Structural()));
            Assert.Equal(new[] { "Level 1", "Level 2" }, Names(Level.BuildingStory()));
            var level1 = Level.ByName("Level 1");
            Assert.True(Level.IsStructural(level1));
            Assert.Equal(false, Level.IsBuildingStory(Level.ByName("Roof")));
            // AssociatedPlans includes the level's ceiling plan; AssociatedFloorPlan returns only
            // the floor plan.
            Assert.Equal("Level 1", Level.AssociatedFloorPlan(level1).Name);
            Assert.Equal(new[] { "Level 1", "Level 1 Ceiling" }, Names(Level.AssociatedPlans(level1)));
            Assert.Equal(3000, Level.GetElevation(Level.ByName("Level 2")), 6);
            // SetElevation and SetComputationHeight return the level, so each new value is read
            // back from the same call.
            Assert.Equal(6500, Level.GetElevation(Level.SetElevation(Level.ByName("Roof"), 6500)), 6);
            Assert.Equal(1200, Level.GetComputationHeight(level1), 3);
            Assert.Equal(1000, Level.GetComputationHeight(Level.SetComputationHeight(level1, 1000)), 6);
            // Level.ByName throws for an unknown name, whereas DesignOptionSet.ByName and
            // Workset.ByName return null.
            Assert.Equal("The element was not found.", Assert.Throws<Exception>(() => Level.ByName("Basement")).Message);
        }

        [Fact]
        public void GridsDatumsAndReferencePlanes()
        {
            // With false the result is a List<Element>, which the cast relies on.
            var grids = (List<Element>)Grid.InDocument(false);
            Assert.Equal(new[] { "A", "B" }, Names(grids));
            // After setting, d1 and d2 report the two given values. Moving grid B by 1000 gives d1
            // = 11000, so its d1 was 10000 before the move.
            var extents = Grid.GetVerticalExtents(Grid.SetVerticalExtents(grids[0], 12000, 500));
            Assert.Equal(12000, (double)extents["d1"], 6);
            Assert.Equal(500, (double)extents["d2"], 6);
            Assert.Equal(11000, (double)Grid.GetVerticalExtents(Grid.MoveVerticalExtents(grids[1], 1000))["d1"], 3);
            // A first value below the second, unlike 12000 over 500, makes the setter throw.
            Assert.ThrowsAny<Exception>(() => Grid.SetVerticalExtents(grids[1], -200, 100));

            var plan = (Revit.Elements.Views.View)ById(601);
            var north = (Revit.Elements.Views.View)ById(611);
            var level1 = Level.ByName("Level 1");
            // Grid A shows in plan 601 and Level 1 doesn't; setting propagation below succeeds
            // only for the grid.
            Assert.True(Datum.IsVisibleInView(grids[0], plan));
            Assert.False(Datum.IsVisibleInView(level1, plan));
            // For a grid in a plan with false, the result is a list of views; for a level in the
            // north elevation it is a single view.
            Assert.Equal(new[] { "Level 2" }, Names((IEnumerable)Datum.GetPropagationView(grids[0], plan, false)));
            Assert.Equal("South", ((Element)Datum.GetPropagationView(level1, north)).Name);
            Assert.True(Datum.SetPropagationView(grids[0], plan, new List<object> { ById(603) }));
            Assert.False(Datum.SetPropagationView(level1, plan, new List<object> { ById(603) }));

            Assert.Equal(new[] { "Centre", "Reference Plane" }, Names(ReferencePlane.InDocument()));
            // Reference returns d0, the wrapped reference, and d1, its plane. The plane's origin X
            // is 3048, and the Revit reference unwrapped from d0 points at element 711.
            var reference = ReferencePlane.Reference(ReferencePlane.ByName("Centre"));
            Assert.Equal("Reference : REFERENCE_TYPE_SURFACE", reference["d0"].ToString());
            Assert.Equal(3048, ((Autodesk.DesignScript.Geometry.Plane)reference["d1"]).Origin.X, 6);
            var revitReference = Orchid.RevitProject.Datums.Reference.ToRevitType((Orchid.RevitProject.Datums.Reference)reference["d0"]);
            Assert.Equal(711, revitReference.ElementId.Value);
            // ByName doesn't find "Reference Plane", even though InDocument lists that name.
            Assert.Equal("The element was not found.", Assert.Throws<Exception>(() => ReferencePlane.ByName("Reference Plane")).Message);
        }

        [Fact]
        public void DesignOptionsAndPhases()
        {
            // Options are listed in document order; Door is primary and Arch holds element 402.
            Assert.Equal(new[] { "Door", "Arch", "Flat" }, Names(DesignOption.InDocument()));
            Assert.Equal(true, DesignOption.IsPrimary(DesignOption.ByName("Door")));
            Assert.Equal(new long[] { 402 }, DesignOption.Element(DesignOption.ByName("Arch")).Select(x => x.InternalElement.Id.Value));
            Assert.Equal(new[] { "Entry", "Roof Shape" }, Names(DesignOptionSet.InDocument()));
            Assert.Equal("Roof Shape", DesignOptionSet.Get(DesignOption.ByName("Flat")).Name);
            // AcceptPrimary takes either an option or a set and returns the elements kept; both
            // forms keep element 403, the second call included.
            Assert.Equal(new long[] { 403 }, ((IEnumerable<Element>)DesignOptionSet.AcceptPrimary(DesignOption.ByName("Door"))).Select(x => x.InternalElement.Id.Value));
            Assert.Equal(new long[] { 403 }, ((IEnumerable<Element>)DesignOptionSet.AcceptPrimary(DesignOptionSet.ByName("Entry"))).Select(x => x.InternalElement.Id.Value));
            Assert.Null(DesignOptionSet.ByName("Dome"));
            Assert.Equal("New Construction", Phase.ByName("New Construction").Name);
        }

        [Fact]
        public void Worksets()
        {
            // The worksets come in document order, and three of the four are user worksets.
            Assert.Equal(new[] { "Shared Levels and Grids", "Workset1", "Facade", "Views" }, Workset.InDocument().Select(x => x.Name));
            Assert.Equal(3, Workset.UserWorkset().Count);
            Assert.Equal("Shared Levels and Grids", Workset.Active().Name);
            Assert.Equal(2, Workset.ByName("Facade").Id);
            Assert.Equal("Workset1", Workset.ById(1).Name);
            // The new workset gets id 101 and prints in this form. Names must be unique, so
            // creating Facade again throws.
            Assert.Equal("Workset : Structure [ 101 ]", Workset.Create("Structure").ToString());
            Workset.SetOwner(Workset.UserWorkset());
            // After the user worksets are taken over, Relinquish with id 1 returns the other user
            // worksets, the new Structure included.
            Assert.Equal(new[] { "Shared Levels and Grids", "Facade", "Structure" }, Workset.Relinquish(new List<object> { 1 }).Select(x => x.Name));
            Assert.ThrowsAny<ArgumentException>(() => Workset.Create("Facade"));
            // Unknown names and ids give null instead of throwing.
            Assert.Null(Workset.ByName("Roof"));
            Assert.Null(Workset.ById(-1));
        }

        [Fact]
        public void RevisionCloudsOfIssuedRevisionsAreDeleted()
        {
            var clouds = RevisionCloud.InDocument();
            Assert.Equal(new[] { "Cloud 1", "Cloud 2", "Cloud 3" }, Names(clouds));
            // Delete and DeleteAll return the same message; each delete is checked by listing the
            // clouds again.
            Assert.Equal("RevisionCloud successfully deleted", RevisionCloud.Delete(clouds[0]));
            Assert.Equal(new[] { "Cloud 2", "Cloud 3" }, Names(RevisionCloud.InDocument()));
            // Cloud 3 shares the issued revision of the deleted Cloud 1.
            Assert.Equal("RevisionCloud successfully deleted", RevisionCloud.DeleteAll());
            Assert.Empty(RevisionCloud.InDocument());
            // Deleting the clouds leaves revision 951 issued.
            Assert.True(((DB.Revision)document.GetElement(new DB.ElementId(951))).Issued);
        }

        [Fact]
        public void ClipboardCommandsSelectAndPost()
        {
            var uiapp = RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication;
            // Commands posted before this test are counted first and skipped in the final check.
            var posted = uiapp.PostedCommands.Count;
            // Copying selects the three levels before posting its command.
            Orchid.Common.Clipboard.CopyElementTo(Level.InDocument());
            Assert.Equal(new long[] { 311, 312, 313 }, uiapp.ActiveUIDocument.Selection.GetElementIds().Select(x => x.Value));
            // Items that aren't elements are skipped, leaving only Roof selected.
            Orchid.Common.Clipboard.CutElementTo(new List<object> { Level.ByName("Roof"), "not an element" });
            Assert.Equal(new long[] { 313 }, uiapp.ActiveUIDocument.Selection.GetElementIds().Select(x => x.Value));
            Orchid.Common.Clipboard.AlignedToSamePlace(true);
            Orchid.Common.Clipboard.CopyElementTo(Level.InDocument(), false);
            // The last CopyElementTo, called with false, posts no command, so only three new posts
            // appear.
            Assert.Equal(new[] { "CopyToClipboard", "CutToClipboard", "AlignedToSamePlace" }, uiapp.PostedCommands.Skip(posted).Select(x => x.ToString()));
        }

        [Fact]
        public void ObjectAndFolderHelpers()
        {
            var facade = Workset.ToRevitType(Workset.ByName("Facade"));
            // Converting a Revit workset yields an Orchid Workset, and converting back returns the
            // same instance.
            var orchid = Orchid.Common.Object.ToOrchidType(facade);
            Assert.IsType<Workset>(orchid);
            Assert.Same(facade, Orchid.Common.Object.ToRevitType(orchid));
            Assert.Equal("Reference : REFERENCE_TYPE_SURFACE", Orchid.Common.Object.ToOrchidType(Orchid.Common.Object.ToRevitType(ReferencePlane.Reference(ReferencePlane.ByName("Centre"))["d0"])).ToString());
            Assert.Equal("Level 2", ((Element)Orchid.Common.Object.ToDynamoType(Orchid.Common.Object.ToRevitType(Level.ByName("Level 2")))).Name);
            Assert.Same(document, Orchid.Common.Object.ToRevitType(Orchid.Common.Object.ToDynamoType(document)));
            // A plain int has no Orchid type and throws this message, while Hashing returns 42 for
            // 42.
            Assert.Equal("The type is not supported.", Assert.Throws<Exception>(() => Orchid.Common.Object.ToOrchidType(42)).Message);
            Assert.Equal(42, Orchid.Common.Object.Hashing(42));
            var mixed = new List<object> { 1, "a", 2.5, 3, Level.ByName("Level 1") };
            // ClassOf keeps the items of the given class, 1 and 3 but not 2.5. TypeOf returns the
            // one matching element itself, not a list.
            Assert.Equal(new List<object> { 1, 3 }, Orchid.Common.Object.ClassOf(mixed, typeof(int)));
            Assert.Equal("Level 1", ((Element)Orchid.Common.Object.TypeOf(mixed, typeof(Revit.Elements.Level))).Name);
            // The enum value is found by assembly name, enum name and member name.
            Assert.Equal(DB.ViewType.FloorPlan, Orchid.Common.Object.EnumByName("RevitAPI", "ViewType", "FloorPlan"));

            Assert.Equal(Environment.CurrentDirectory, Orchid.Common.Directory.Current);
            // FromPath creates both missing folders and returns the path.
            Assert.True(Directory.Exists(Orchid.Common.Directory.FromPath(Path.Combine(tmp, "made", "deeper"))));
            // SubPath drops two trailing segments: ...\Projects\Tower\Models becomes ...\Projects.
            Assert.Equal(tmp + @"\Projects", Orchid.Common.Directory.SubPath(tmp + @"\Projects\Tower\Models", 2));
            File.WriteAllText(Path.Combine(tmp, "made", "deeper", "a.json"), "{}");
            File.WriteAllText(Path.Combine(tmp, "b.json"), "{}");
            // Without recursion only b.json is found; with it, a.json in made\deeper counts as
            // well.
            Assert.Equal(new[] { "b.json" }, ((IEnumerable<string>)Orchid.Common.Directory.Contents(tmp, "*.json", false, false)).Select(Path.GetFileName));
            Assert.Equal(2, ((IEnumerable<string>)Orchid.Common.Directory.Contents(tmp, "*.json", true, false)).Count());
        }
    }
}
