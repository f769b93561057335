// The document core: each block tries a group of the document, datum, option, workset and clipboard nodes.
using Orchid.RevitProject.Common;
using Orchid.RevitProject.Datums;

var tmp = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "orchid-core")).FullName;
var sample = System.IO.Path.GetDirectoryName(Document.Path(null));

// 1. Document information
var current = Document.Current;
Watch(current);
Watch(Document.Name(null));
Watch(Document.Name(current, true));
Watch(Document.Directory() == sample);
Watch(Document.Unit(null));
Watch(Document.Info(null));
Watch(Document.ToRevitType(current).Title);
Watch(Document.ToDynamoType(Document.ToRevitType(current)));

// 2. Document files
var other = Document.BackgroundOpen(System.IO.Path.Combine(sample, "CoreOther.json"));
Watch(Document.Opened());
var saved = Document.SaveAs(other, System.IO.Path.Combine(tmp, "CoreCopy.json"), true);
Watch(Document.Name(saved, true));
try { Document.SaveAs(other, System.IO.Path.Combine(sample, "Core.json"), false); } catch (Exception e) { Watch(e.Message); }
Watch(Document.EnableWorksharing(other, "Main"));
var central = Document.SaveAs(other, System.IO.Path.Combine(tmp, "CoreCentral.json"), true, true);
Watch(Document.Info(central));
Watch(Document.Name(Document.Save(central)));
Watch(Document.Close(central));
var detached = Document.BackgroundOpen(System.IO.Path.Combine(tmp, "CoreCentral.json"), true, true, false, true);
Watch(Document.ToRevitType(detached).Title);
Watch(Document.ToRevitType(detached).IsWorkshared);
Watch(Document.Close(detached, false));
Watch(Document.NewProject(new List<string> { System.IO.Path.Combine(tmp, "New A.json"), System.IO.Path.Combine(tmp, "New B.json") }, new List<string> { System.IO.Path.Combine(sample, "CoreOther.json") }));
Watch(Document.Name(Document.BackgroundOpen(System.IO.Path.Combine(tmp, "New B.json"))));
Watch(Document.NewProject(new List<string> { "a", "b", "c" }, new List<string> { "x", "y" }));
Watch(Document.LoadFamily(new List<Revit.Application.Document> { current }, new List<string> { System.IO.Path.Combine(sample, "CoreFamily.json") }));
Watch(new Autodesk.Revit.DB.FilteredElementCollector(Document.ToRevitType(current)).OfType<Autodesk.Revit.DB.Family>().Select(x => x.Name));

// 3. Document settings and contents
Document.VolumeComputation(null, true);
Watch(Autodesk.Revit.DB.AreaVolumeSettings.GetAreaVolumeSettings(Document.ToRevitType(current)).ComputeVolumes);
var plan2 = (Revit.Elements.Views.View)Revit.Elements.ElementSelector.ByElementId(603);
Watch(Document.GetStartingView(null));
Watch(Document.SetStartingView(null, plan2));
Watch(Document.GetStartingView(null));
Watch(Document.ActiveView(null));
Watch(Document.OpenView(plan2));
Watch(Document.ActiveView(null));
var image = System.IO.Path.Combine(tmp, "logo.png");
System.IO.File.WriteAllBytes(image, new byte[] { 137, 80, 78, 71 });
Watch(Document.ImportImage(image));
Watch(Document.ImportImage(image, true));
Watch(Document.ProjectParameters(null));
Watch(Document.GlobalParameters(null));
Watch(Document.SharedParameters(null));
Watch(Document.ContainCategory(new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("Walls"), Revit.Elements.Category.ByName("OST_LightingFixtures") }));
Watch(Document.ContainType(new List<object> { "Grid", typeof(Autodesk.Revit.DB.Phase), "Room" }, false));
Watch(Document.AllLevels());
Watch(Document.AllLevels(false));

// 4. Purge
string Types(Revit.Application.Document d) => string.Join(", ", new Autodesk.Revit.DB.FilteredElementCollector(Document.ToRevitType(d)).Where(x => x is Autodesk.Revit.DB.ElementType || x is Autodesk.Revit.DB.Material || x is Autodesk.Revit.DB.GraphicsStyle || x is Autodesk.Revit.DB.ParameterElement).Select(x => x.Name));
Watch(Types(current));
Document.Purge(null, false);
Watch(Types(current));
Document.Purge(null, true);
Watch(Types(current));

// 5. Copy and transfer between documents
var target = Document.BackgroundOpen(System.IO.Path.Combine(sample, "CoreOther.json"));
Watch(Document.CopyDraftingView(null, target, new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(631) }));
Watch(Document.CopyElement(null, target, new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(524) }));
Watch(Document.CopySchedule(null, target, new List<Revit.Elements.Element> { Revit.Elements.ElementSelector.ByElementId(641) }));
Watch(Document.TransferByElementType(null, target, "Exterior - Brick"));
Watch(Document.TransferByCategory(null, target, new List<Revit.Elements.Category> { Revit.Elements.Category.ByName("Walls") }));
Watch(Document.TransferByFamily(null, target, "Desk"));
Watch(Document.TransferSubCategory(null, target, new List<Revit.Elements.Category> { Orchid.RevitProject.Categories.SubCategory.ByName("Walls", "Hidden Edges") }));
Watch(Types(target));
try { Document.CopyElement(null, null, new List<Revit.Elements.Element>()); } catch (Exception e) { Watch(e.Message); }
try { Document.TransferByFamily(null, target, "Sofa"); } catch (Exception e) { Watch(e.Message); }
try { Document.TransferByElementType(null, target, "Exterior - Brick"); } catch (Exception e) { Watch(e.Message); }

// 6. Levels
Watch(Level.InDocument());
Watch(Level.Structural());
Watch(Level.BuildingStory());
Watch(Level.IsStructural(Level.ByName("Level 1")));
Watch(Level.IsBuildingStory(Level.ByName("Roof")));
Watch(Level.AssociatedFloorPlan(Level.ByName("Level 1")));
Watch(Level.AssociatedPlans(Level.ByName("Level 1")));
Watch(Level.AllAssociatedPlans(Level.ByName("Level 1")));
Watch(Level.GetElevation(Level.ByName("Level 2")));
Watch(Level.GetElevation(Level.SetElevation(Level.ByName("Roof"), 6500)));
Watch(Level.GetComputationHeight(Level.ByName("Level 1")));
Watch(Level.GetComputationHeight(Level.SetComputationHeight(Level.ByName("Level 1"), 1000)));
try { Watch(Level.ByName("Basement")); } catch (Exception e) { Watch(e.Message); }

// 7. Grids and datums
var grids = (List<Revit.Elements.Element>)Grid.InDocument(false);
Watch(grids);
Watch(Grid.GetVerticalExtents(grids[0]));
Watch(Grid.GetVerticalExtents(Grid.SetVerticalExtents(grids[0], 12000, 500)));
Watch(Grid.GetVerticalExtents(Grid.MoveVerticalExtents(grids[1], 1000)));
try { Grid.SetVerticalExtents(grids[1], -200, 100); } catch (Exception e) { Watch(e.Message); }
var north = (Revit.Elements.Views.View)Revit.Elements.ElementSelector.ByElementId(611);
var plan = (Revit.Elements.Views.View)Revit.Elements.ElementSelector.ByElementId(601);
Watch(Datum.IsVisibleInView(grids[0], plan));
Watch(Datum.IsVisibleInView(Level.ByName("Level 1"), plan));
Watch(Datum.GetPropagationView(grids[0], plan, false));
Watch(Datum.GetPropagationView(Level.ByName("Level 1"), north));
Watch(Datum.SetPropagationView(grids[0], plan, new List<object> { Revit.Elements.ElementSelector.ByElementId(603) }));
Watch(Datum.SetPropagationView(Level.ByName("Level 1"), plan, new List<object> { Revit.Elements.ElementSelector.ByElementId(603) }));
Watch(ReferencePlane.InDocument());
var centre = ReferencePlane.ByName("Centre");
Watch(ReferencePlane.Reference(centre));
var reference = (Orchid.RevitProject.Datums.Reference)ReferencePlane.Reference(centre)["d0"];
Watch(Orchid.RevitProject.Datums.Reference.ToOrchidType(Orchid.RevitProject.Datums.Reference.ToRevitType(reference)));
try { Watch(ReferencePlane.ByName("Reference Plane")); } catch (Exception e) { Watch(e.Message); }

// 8. Design options and phases
Watch(DesignOption.InDocument());
Watch(DesignOption.IsPrimary(DesignOption.ByName("Door")));
Watch(DesignOption.Element(DesignOption.ByName("Arch")));
Watch(DesignOptionSet.InDocument());
Watch(DesignOptionSet.ByName("Entry"));
Watch(DesignOptionSet.Get(DesignOption.ByName("Flat")));
Watch(DesignOptionSet.AcceptPrimary(DesignOption.ByName("Door")));
Watch(DesignOptionSet.AcceptPrimary(DesignOptionSet.ByName("Entry")));
try { Watch(DesignOption.ByName("Dome")); } catch (Exception e) { Watch(e.Message); }
Watch(DesignOptionSet.ByName("Dome"));
Watch(Phase.ByName("New Construction"));
Watch(Phase.ByName("Demolished"));

// 9. Worksets
Watch(Workset.InDocument());
Watch(Workset.UserWorkset());
Watch(Workset.Active());
Watch(Workset.ByName("Facade"));
Watch(Workset.ById(1));
Watch(Workset.Create("Structure"));
Watch(Workset.SetOwner(Workset.UserWorkset()));
Watch(Workset.Relinquish(new List<object> { 1 }));
Watch(Workset.ToRevitType(Workset.ByName("Facade")).Name);
try { Watch(Workset.Create("Facade")); } catch (Exception e) { Watch(e.Message); }
Watch(Workset.ByName("Roof"));
Watch(Workset.ById(-1));

// 10. Revision clouds
Watch(RevisionCloud.InDocument());
Watch(RevisionCloud.Delete(RevisionCloud.InDocument()[0]));
Watch(RevisionCloud.InDocument());
Watch(RevisionCloud.DeleteAll());
Watch(RevisionCloud.InDocument());
Watch(((Autodesk.Revit.DB.Revision)Revit.Elements.ElementSelector.ByElementId(951).InternalElement).Issued);

// 11. Revit clipboard commands
var uiapp = RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication;
Orchid.Common.Clipboard.CopyElementTo(Level.InDocument());
Watch(uiapp.ActiveUIDocument.Selection.GetElementIds());
Orchid.Common.Clipboard.CutElementTo(new List<object> { Level.ByName("Roof"), "not an element" });
Watch(uiapp.ActiveUIDocument.Selection.GetElementIds());
Orchid.Common.Clipboard.AlignedToSamePlace(true);
Orchid.Common.Clipboard.CopyElementTo(Level.InDocument(), false);
Watch(uiapp.PostedCommands);

// 12. Object and folder helpers
var facade = Workset.ToRevitType(Workset.ByName("Facade"));
Watch(Orchid.Common.Object.ToOrchidType(facade));
Watch(Orchid.Common.Object.ToRevitType(Orchid.Common.Object.ToOrchidType(facade)));
Watch(Orchid.Common.Object.ToDynamoType(Orchid.Common.Object.ToRevitType(Level.ByName("Level 2"))));
Watch(Orchid.Common.Object.ToDynamoType(Document.ToRevitType(current)));
Watch(Orchid.Common.Object.ToRevitType(current));
try { Orchid.Common.Object.ToOrchidType(42); } catch (Exception e) { Watch(e.Message); }
Watch(Orchid.Common.Object.Hashing(42));
var mixed = new List<object> { 1, "a", 2.5, 3, Level.ByName("Level 1") };
Watch(Orchid.Common.Object.ClassOf(mixed, typeof(int)));
Watch(Orchid.Common.Object.TypeOf(mixed, typeof(Revit.Elements.Level)));
Watch(Orchid.Common.Object.EnumByName("RevitAPI", "ViewType", "FloorPlan"));
Watch(Orchid.Common.Directory.Current == Environment.CurrentDirectory);
var made = Orchid.Common.Directory.FromPath(System.IO.Path.Combine(tmp, "made", "deeper"));
Watch(System.IO.Directory.Exists(made));
Watch(Orchid.Common.Directory.SubPath(tmp + @"\Projects\Tower\Models", 2));
Watch(((IEnumerable<string>)Orchid.Common.Directory.Contents(tmp, "New *.json", false, false)).Select(System.IO.Path.GetFileName));
Watch(((IEnumerable<string>)Orchid.Common.Directory.Contents(tmp, "*.json", true, false)).Count());
try { Watch(Orchid.Common.Directory.CloudToLocal("https://acc.autodesk.com/Tower/Project Files/Models/Core.rvt", 1)); } catch (Exception e) { Watch(e.GetType().Name); }
