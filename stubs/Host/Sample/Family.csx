// Family documents (Family.json, the generic-model family "Box"): each line a node as a graph wires it.
using Orchid.RevitFamily;
using Category = Revit.Elements.Category;
var tmp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "orchid-family");
System.IO.Directory.CreateDirectory(tmp);
// A node that fails shows its warning, as Dynamo shows it on the node, and the graph goes on.
object Warn(Func<object> node) { try { return node(); } catch (Exception e) { return "Warning: " + e.Message; } }

// 1. Family document basics
Watch(FamilyDocument.Current);
Watch(FamilyDocument.GetCategory(null));
Watch(FamilyDocument.SetCategory(null, Category.ByName("Furniture")));
Watch(FamilyDocument.GetCategory(null));
Watch(FamilyDocument.Parameters(null));
Watch(FamilyDocument.SharedParameters(null));
Watch(FamilyDocument.GetAssociated(null));
System.IO.File.WriteAllText(System.IO.Path.Combine(tmp, "Sizes.csv"), "Size,Width##length##millimeters\nS,300\nL,900\n");
Watch(FamilyDocument.AddLookupTable(null, System.IO.Path.Combine(tmp, "Sizes.csv")));
Watch(FamilyDocument.NewFamily(new List<string> { System.IO.Path.Combine(tmp, "New1.json"), System.IO.Path.Combine(tmp, "New2.json") }, new List<string> { "stubs/Host/Sample/Shelf.json" }));
Watch(FamilyDocument.NewFamily(new List<string> { "a", "b" }, new List<string> { "t1", "t2", "t3" }));

// 2. Family types in a family
Watch(Orchid.RevitFamily.FamilyType.Current());
Watch(Orchid.RevitFamily.FamilyType.InDocument());
Watch(Orchid.RevitFamily.FamilyType.Create(null, "Medium"));
Watch(Orchid.RevitFamily.FamilyType.ByName("Large"));
Watch(Orchid.RevitFamily.FamilyType.Rename(null, new List<string> { "Small", "Large" }, new List<string> { "S", "L" }));
Watch(Orchid.RevitFamily.FamilyType.Delete(null, Orchid.RevitFamily.FamilyType.ByName("Medium")));
Watch(Orchid.RevitFamily.FamilyType.InDocument());
Watch(Orchid.RevitFamily.FamilyType.ToRevitType(Orchid.RevitFamily.FamilyType.ByName("S")).Name);
Watch(Orchid.RevitFamily.FamilyType.ToOrchidType(Orchid.RevitFamily.FamilyType.ToRevitType(Orchid.RevitFamily.FamilyType.ByName("L"))));
Watch(Warn(() => Orchid.RevitFamily.FamilyType.ByName("Nope")));

// 3. Nested families and loading
Watch(Orchid.RevitFamily.FamilyType.GetNested(null));
Watch(Orchid.RevitFamily.FamilyType.GetNestedByName(null, "Chair-A"));
Watch(Orchid.RevitFamily.FamilyType.GetNestedByCategory(null, Category.ByName("Doors")));
Watch(Orchid.RevitFamily.Family.GetNested(null));
Watch(Orchid.RevitFamily.Family.GetNestedByName(null, "Chair"));
Watch(Orchid.RevitFamily.Family.GetNestedByCategory(null, Category.ByName("Furniture")));
var shelf = Orchid.RevitProject.Common.Document.BackgroundOpen("stubs/Host/Sample/Shelf.json");
Watch(Orchid.RevitFamily.Family.Load(shelf));
Watch(Orchid.RevitFamily.FamilyType.GetNestedByCategory(null, Category.ByName("Furniture")));
Watch(Orchid.RevitFamily.Family.Load(Orchid.RevitFamily.Family.GetNestedByName(shelf, "Shelf") as Revit.Elements.Family));
Watch(Warn(() => Orchid.RevitFamily.Family.Load(Orchid.RevitProject.Common.Document.BackgroundOpen("stubs/Host/Sample/Model.json"))));

// 4. Family parameters
var fp = Orchid.RevitFamily.FamilyParameter.Create(null, new List<string> { "Depth", "Height" }, "Length", "PG_GEOMETRY", "a tip");
Watch(fp);
Watch(Orchid.RevitFamily.FamilyParameter.Create(null, new List<string> { "Seat" }, Category.ByName("Furniture"), "PG_DATA", null, true));
Watch(Orchid.RevitFamily.FamilyParameter.Create(null, new List<string> { "Area" }, "Area", "PG_GEOMETRY", null, false, true));
Watch(Orchid.RevitFamily.FamilyParameter.IsReporting(null, "Area"));
Watch(Orchid.RevitFamily.FamilyParameter.ByName("Depth"));
Watch(Orchid.RevitFamily.FamilyParameter.ById(21));
Watch(Orchid.RevitFamily.FamilyParameter.Rename(null, "Height", "H"));
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.Rename(null, "Nope", "N")));
Watch(Orchid.RevitFamily.FamilyParameter.Reorder(null, new List<Orchid.RevitFamily.FamilyParameter> { Orchid.RevitFamily.FamilyParameter.ByName("Width") }));
Watch(FamilyDocument.Parameters(null));
Watch(Orchid.RevitFamily.FamilyParameter.Delete(null, "H"));
Watch(Orchid.RevitFamily.FamilyParameter.Delete(null, "H"));
Watch(Orchid.RevitFamily.FamilyParameter.ToRevitType(Orchid.RevitFamily.FamilyParameter.ByName("Depth")).Id);
Watch(Orchid.RevitFamily.FamilyParameter.ToOrchidType(Orchid.RevitFamily.FamilyParameter.ToRevitType(Orchid.RevitFamily.FamilyParameter.ByName("Count"))));
Watch(Orchid.RevitFamily.Definition.ToOrchidType(Orchid.RevitFamily.FamilyParameter.ToRevitType(Orchid.RevitFamily.FamilyParameter.ByName("Count")).Definition));

// 5. Values per family type
var types = Orchid.RevitFamily.FamilyType.InDocument();
Watch(Orchid.RevitFamily.FamilyParameter.SetValue(null, types[0], new List<string> { "Width", "Count", "Note" }, new List<object> { 450.0, 3, "front" }));
Watch(Orchid.RevitFamily.FamilyParameter.GetValue(null, types, new List<string> { "Width", "Count", "Note" }));
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.GetValue(null, types, new List<string> { "Width", "Nope" })));
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.SetValue(null, types[0], new List<string> { "Width", "Count" }, new List<object> { 1.0 })));

// 6. Formulas, associations and toggles
Watch(Formula.Set(null, "Depth", "Width * 2"));
Watch(Formula.Get(null, "Depth"));
Watch(Formula.Remove(null, "Depth"));
Watch(Formula.Get(null, "Depth"));
Watch(Warn(() => Formula.Get(null, "Nope")));
var chair = Orchid.RevitFamily.FamilyType.GetNestedByName(null, "Chair-A");
var chairs = Revit.Elements.ElementSelector.ByElementId(40, true);
Watch(Orchid.RevitFamily.FamilyParameter.Associate(null, "Depth", chairs, "Depth"));
Watch(Orchid.RevitFamily.FamilyParameter.HasAssociated(null, "Depth"));
Watch(Orchid.RevitFamily.FamilyParameter.HasAssociated(null, "Width"));
Watch(Orchid.RevitFamily.FamilyParameter.GetAssociated(null, "Depth"));
Watch(FamilyDocument.GetAssociated(null));
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.Associate(null, "Depth", chairs, "Nope")));
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.ToggleInstanceType(null, Orchid.RevitFamily.FamilyParameter.ByName("Width"), true)));
// Revit's options: the shared parameter file (the shared parameters below read it)
var spf = System.IO.Path.Combine(tmp, "Shared.txt");
System.IO.File.WriteAllText(spf, "# shared\n*META\tVERSION\tMINVERSION\nMETA\t2\t1\n*GROUP\tID\tNAME\nGROUP\t1\tOrchid\nGROUP\t2\tIFC Properties\n*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\n"
  + "PARAM\t5a2b1c3d-0000-4000-8000-000000000001\tP1\tLENGTH\t\t1\t1\t\t1\nPARAM\t5a2b1c3d-0000-4000-8000-000000000002\tCode\tTEXT\t\t1\t1\t\t1\nPARAM\t5a2b1c3d-0000-4000-8000-000000000003\tNote\tTEXT\t\t1\t1\t\t1\nPARAM\t5a2b1c3d-0000-4000-8000-000000000004\tIfcName\tTEXT\t\t2\t1\t\t1\n");
RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication.Application.SharedParametersFilename = spf;
var width = Orchid.RevitFamily.FamilyParameter.ToggleInstanceType(null, Orchid.RevitFamily.FamilyParameter.ByName("Width"), true);
Watch(Orchid.RevitFamily.FamilyParameter.ToRevitType(width).IsInstance);
width = Orchid.RevitFamily.FamilyParameter.ChangeGroup(null, width, "PG_DATA");
Watch(Orchid.RevitFamily.FamilyParameter.ToRevitType(width).Definition.ParameterGroup);
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.ChangeGroup(null, width, "PG_NOPE")));

// 7. Shared parameters into families (the shared parameter file was set in Revit's options, above)
Watch(Orchid.RevitFamily.SharedParameter.Add(null, new List<string> { "P1" }, "Orchid", "PG_DATA"));
Watch(Orchid.RevitFamily.SharedParameter.Create(null, new List<string> { "P2", "P3" }, "Orchid", "Length", "PG_GEOMETRY", "new"));
Watch(Warn(() => Orchid.RevitFamily.SharedParameter.Add(null, new List<string> { "P1" }, "Nope", "PG_DATA")));
Watch(Warn(() => Orchid.RevitFamily.SharedParameter.Add(null, new List<string> { "P9" }, "Orchid", "PG_DATA")));
Watch(Orchid.RevitFamily.SharedParameter.AddByFile(null, spf, new List<string> { "IFC Properties" }, new List<object> { "PG_IFC" }, null, null));
Watch(Warn(() => Orchid.RevitFamily.SharedParameter.AddByGroup(null, new List<string> { "Orchid" }, new List<object> { "PG_DATA" }, null, null)));
Watch(FamilyDocument.SharedParameters(null));
Watch(Orchid.RevitFamily.Definition.ByName("P1"));
Watch(Orchid.RevitFamily.Definition.ByParameter(Orchid.RevitFamily.FamilyParameter.ByName("Width")));
Watch(Orchid.RevitFamily.Definition.GetExternal("Note"));
Watch(Orchid.RevitFamily.Definition.ToRevitType(Orchid.RevitFamily.Definition.GetExternal("Note")).Name);
Watch(Orchid.RevitFamily.FamilyParameter.ToggleFamilyShared(null, Orchid.RevitFamily.FamilyParameter.ByName("Note"), true));
Watch(Orchid.RevitFamily.FamilyParameter.ToggleFamilyShared(null, Orchid.RevitFamily.FamilyParameter.ByName("Code"), false));
Watch(Orchid.RevitFamily.FamilyParameter.ToggleFamilyShared(null, Orchid.RevitFamily.FamilyParameter.ByName("Depth"), false));
Watch(Orchid.RevitFamily.SharedParameter.Convert(null, "Note"));
Watch(Orchid.RevitFamily.FamilyParameter.Convert(null, Orchid.RevitFamily.Definition.GetExternal("Code")));
Watch(Orchid.RevitFamily.SharedParameter.AddIFC(null));
Watch(FamilyDocument.SharedParameters(null));

// 8. Lighting photometrics (the family made a lighting fixture first)
var lamps = Orchid.RevitFamily.FamilyType.InDocument();
Watch(Warn(() => Orchid.RevitFamily.FamilyParameter.GetLightIntensity(null, lamps)));
FamilyDocument.SetCategory(null, Category.ByName("Lighting Fixtures"));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightIntensity(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightWattageIntensity(null, lamps.Take(1).ToList(), 10, 100));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightIntensity(null, lamps.Skip(1).ToList(), "Illuminance", 50, 1000));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightIntensity(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightIntensity(null, lamps.Take(1).ToList(), "Wattage", 20, 80));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightIlluminanceIntensity(null, lamps.Skip(1).ToList(), 40, 2000));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightIntensity(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightFluxIntensity(null, lamps.Take(1).ToList(), 1500));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightLuminousIntensity(null, lamps.Skip(1).ToList(), 120));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightIntensity(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightShape(null, lamps, "Line"));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightShape(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightDistribution(null, lamps, "Spot"));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightDistribution(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightColor(null, lamps.Take(1).ToList(), "PresetColor", "Halogen"));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightCustomColor(null, lamps.Skip(1).ToList(), 4000));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightColor(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightPresetColor(null, lamps.Skip(1).ToList(), "Incandescent"));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightColor(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightColorFilter(null, lamps, DSCore.Color.ByARGB(255, 255, 200, 100)));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightColorFilter(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightDimmingColor(null, lamps, "Incandescent"));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightDimmingColor(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetBasicLossFactor(null, lamps.Take(1).ToList(), 0.8));
Watch(Orchid.RevitFamily.FamilyParameter.SetAdvancedLossFactor(null, lamps.Skip(1).ToList(), 1, 1, 0.9, 1, 1, 0.95, 1));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightLossFactor(null, lamps));
Watch(Orchid.RevitFamily.FamilyParameter.SetLightLossFactor(null, lamps.Take(1).ToList(), "Advanced", 1, 0.9));
Watch(Orchid.RevitFamily.FamilyParameter.GetLightLossFactor(null, lamps));

// 9. Dimensions in a family: between the left and right references of the nested chair
// the nested chair's Left and Right references, from Revit's API as a Python node gives them
var chairInstance = (Autodesk.Revit.DB.FamilyInstance)chairs.InternalElement;
var refs = new[] { Autodesk.Revit.DB.FamilyInstanceReferenceType.Left, Autodesk.Revit.DB.FamilyInstanceReferenceType.Right }
  .Select(t => Orchid.RevitProject.Datums.Reference.ToOrchidType(chairInstance.GetReferences(t)[0], chairInstance)).ToList();
Watch(refs);
var dim = Orchid.RevitFamily.Dimension.ByReference(null, Autodesk.DesignScript.Geometry.Line.ByStartPointEndPoint(Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0), Autodesk.DesignScript.Geometry.Point.ByCoordinates(1000, 0, 0)), refs, null);
Watch(dim);
Watch(((Autodesk.Revit.DB.Dimension)dim.InternalElement).References.Size);
Watch(Warn(() => Orchid.RevitFamily.Dimension.ByReference(null, Autodesk.DesignScript.Geometry.Line.ByStartPointEndPoint(Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0), Autodesk.DesignScript.Geometry.Point.ByCoordinates(1000, 0, 0)), refs.Take(1).ToList(), null)));

// 1. (last) Purge: nested family types that no instance uses go
FamilyDocument.Purge(null, true);
Watch(Orchid.RevitFamily.FamilyType.GetNested(null));
