// Elements: queries, edits, clashes, filters, walls, curtain panels and layered types, on Elements.json.
using Orchid.RevitProject.Elements;
using RN = Revit.Elements;

// A node that fails shows its message as Dynamo shows a node's warning.
object Warn(Func<object> node) { try { return node(); } catch (Exception e) { return "Warning: " + (e.InnerException ?? e).Message; } }

var wall = Element.ById(401);
var wallWest = Element.ById(402);
var wallCross = Element.ById(403);
var door = Element.ById(411);
var level1 = Element.ById(311);

// 1. Element queries
Watch(Element.ClassOf(new List<object> { wall, door, level1 }, typeof(Autodesk.Revit.DB.Wall), true));
Watch(Element.TypeOf(new List<object> { wall, door }, typeof(Autodesk.Revit.DB.FamilyInstance), true));
Watch(Element.OfClass(null, typeof(Autodesk.Revit.DB.FloorType)));
Watch(Element.OfType(null, typeof(Autodesk.Revit.DB.Phase)));
Watch(Element.ByName("Footing 600"));
Watch(Warn(() => Element.ByName("No such thing")));
Watch(Element.NameById(212));
Watch(Warn(() => Element.NameById(99999)));
Watch(Element.FamilyName(wall));
Watch(Element.ModelElement(null, true));
Watch(Element.HasMaterial(null, true));
Watch(Element.ByCategory(null, new List<RN.Category> { RN.Category.ByName("Doors") }, true));
Watch(Element.ByCategory(RN.Category.ByName("Walls"), false));
Watch(Element.ByCategoryType(null, "Model", true));
Watch(Element.ByLevel(level1, null, false, true));
Watch(Element.ByFamily((RN.Family)Element.ById(232)));
Watch(Element.Info(wall));
Watch(Element.ElementType(door));
Watch(Element.HasLocation(wall));
Watch(Element.HasLocation(level1));
Watch(Element.OwnerView(Element.ById(801)));
Watch(Element.OwnerViewType(Element.ById(801)));
Watch(Element.IsPinned(wallWest));
Watch(Element.IsPinned(wallCross));
Watch(Element.IsGroupMember(wallCross));
Watch(Element.GetGroup(wallCross));
Watch(Element.GetGroup(wall));
Watch(Element.IsValid(wall));
Watch(Element.Valid(new List<RN.Element> { wall, door }, true));
Watch(Element.CanBeHost(wall));
Watch(Element.CanBeHost(door));
Watch(Element.GetPhase(wall));
Watch(Element.GetPhase(level1));
Watch(Element.GetWorkset(wall, false));
Watch(Element.GetDesignOption(wallCross));
Watch(Element.HasDesignOption(wall));
Watch(Element.IsCopyMonitored(wallCross));
Watch(Element.PhaseByName("Existing"));
Watch(Element.GetLinePattern());
Watch(Element.Reference(wall));
Watch(Element.ReferenceType());
Watch(Element.ReferenceTypeByName("REFERENCE_TYPE_SURFACE"));
Watch(Element.GetTag(door, (RN.Views.View)Element.ById(351), true));
Watch(Element.ToRevitType(wall));
Watch(Element.ToDynamoType(Element.ToRevitType(door)));
Watch(Element.OrderByPoints(new List<object> { door, Element.ById(601) }, new List<object> { Element.ById(601).GetLocation(), door.GetLocation() }));

// 3. Element solids and clashes
Watch(((Autodesk.DesignScript.Geometry.Solid)Element.Solid(wall, true)).Faces.Length);
Watch(Orchid.Geometry.OcSolid.Volumne((Orchid.Geometry.OcSolid)Element.OcSolid(wall, true)));
Watch(Element.Intersect(wall, true));
Watch(Element.Intersect(wall, new List<RN.Element> { door, Element.ById(404) }, true));
Watch(Element.IntersectCategory(wall, new List<RN.Category> { RN.Category.ByName("Doors") }, true));
Watch(Element.IntersectCategory(wall, null, false));
Watch(Element.DoesIntersectOther(Element.ById(404)));
Watch(Element.DoesIntersect(wall, new List<RN.Element> { door }));
Watch(Warn(() => Element.Intersect(wall, new List<RN.Element>(), true)));

// 4. Assemblies, floor types and element filters
Watch(Assembly.Members(Element.ById(901), true));
Watch(FloorType.IsFoundationSlab(Element.ById(212)));
Watch(FloorType.IsFoundationSlab(Element.ById(211)));
Watch(FloorType.StructuralMaterial(Element.ById(211)));
var some = new List<RN.Element> { wall, door, Element.ById(404), Element.ById(601) };
Watch(Filter.ByName(some, "BeginsWith", "ext"));
Watch(Filter.ByName(some, "!=", "Exterior 300"));
Watch(Warn(() => Filter.ByName(some, "Between", "a")));
Watch(Filter.ByCategory(some, "Equals", "Doors"));
Watch(Filter.ByCategory(some, "NotEquals", RN.Category.ByName("Walls")));
Watch(Filter.ByParameter(some, "Contains", "Comments", "nor"));
Watch(Filter.ByParameter(new List<RN.Element> { wall, wallCross, Element.ById(404) }, ">=", "Room Bounding", 1));
Watch(Filter.ByParameter(new List<RN.Element> { wall, wallCross, Element.ById(404) }, "Equals", "Room Bounding", 0));

// 5. Selection and class lookup
Watch(Selection.ElementHasMaterial(null, true)["d1"]);
Watch(Selection.ElementTypeHasMaterial(null, true)["d1"]);
Watch(Selection.ElementByCategory(null, new List<RN.Category> { RN.Category.ByName("Doors") }, true));
Watch(Selection.ElementTypeByCategory(null, new List<RN.Category> { RN.Category.ByName("Floors") }, true));
Watch(Selection.ElementByCategoryType(null, "Model", true)["d1"]);
Watch(Selection.ElementTypeByCategoryType(null, "Model", true)["d1"]);
Watch(Selection.ElementByLevel(Element.ById(312), new List<string> { "Model" }, false, true));
Watch(Selection.ModelElement(null, true)["d1"]);
Watch(Selection.ElementByFamily((RN.Family)Element.ById(242)));
Watch(Class.ByName("WallType"));
Watch(Class.Name(Class.ByName("FloorType")));
Watch(Warn(() => Class.ByName("NoSuchClass")));
Watch(Types.ByName("AssemblyInstance"));
Watch(Types.Name(typeof(string)));

// 6. Walls and wall types
Watch(Orchid.RevitProject.Elements.Wall.StackedWalls(true));
Watch(Orchid.RevitProject.Elements.Wall.IsFlipped((RN.Wall)wallWest));
Watch(Orchid.RevitProject.Elements.Wall.Flipped(new List<RN.Wall> { (RN.Wall)wall, (RN.Wall)wallWest, (RN.Wall)wallCross }));
Watch(Orchid.RevitProject.Elements.Wall.Orientation((RN.Wall)wall));
Watch(Orchid.RevitProject.Elements.Wall.Orientation((RN.Wall)wallWest));
Watch(Orchid.RevitProject.Elements.WallType.Function(Element.ById(201)));
Watch(Orchid.RevitProject.Elements.WallType.Kind(Element.ById(202)));
Watch(Orchid.RevitProject.Elements.WallType.Width(Element.ById(201)));
Watch(Orchid.RevitProject.Elements.WallType.Width(Element.ById(203)));

// 7. Curtain panels
Watch(CurtainPanel.InDocument(true));
Watch(CurtainPanel.FamilyInstances(true));
Watch(CurtainPanel.Doors(true));
Watch(CurtainPanel.Windows(true));
Watch(CurtainPanel.Walls(true));

// 8. Compound layers of system family types
var wallType = Element.ById(201);
var concrete = Element.ById(701);
var plaster = Element.ById(702);
Watch(SystemFamilyType.ThermalProperties(wallType));
Watch(SystemFamilyType.GetCompoundLayerMaterial(wallType));
Watch(SystemFamilyType.GetCompoundLayerWidth(wallType));
Watch(Warn(() => SystemFamilyType.GetCompoundLayerWidth(Element.ById(231))));
SystemFamilyType.CreateCompoundLayer(wallType, new List<string> { "Insulation", "Finish1" }, new List<RN.Element> { Element.ById(703), plaster },
    new List<double> { 100, 10 }, new List<bool> { true, true }, new List<bool> { false, false }, new List<bool> { false, false },
    new List<string> { "Exterior", "Exterior" }, new List<int> { 1, 0 });
Watch(SystemFamilyType.GetCompoundLayerMaterial(wallType));
Watch(SystemFamilyType.GetCompoundLayerWidth(wallType));
SystemFamilyType.SetCompoundLayerMaterial(wallType, new List<RN.Element> { concrete }, new List<int> { 0 });
SystemFamilyType.SetCompoundLayerWidth(wallType, new List<double> { 250 }, new List<int> { 3 });
Watch(SystemFamilyType.GetCompoundLayerMaterial(wallType));
Watch(SystemFamilyType.GetCompoundLayerWidth(wallType));
SystemFamilyType.SetCompoundLayerWrapping(wallType, new List<bool> { false, true }, new List<int> { 0, 4 });
SystemFamilyType.SetCompoundLayerVariable(wallType, new List<bool> { true }, new List<int> { 3 });
SystemFamilyType.SetCompoundLayerStructural(wallType, new List<bool> { true }, new List<int> { 3 });
var structure = ((Autodesk.Revit.DB.WallType)wallType.InternalElement).GetCompoundStructure();
Watch(new List<object> { structure.Wrapping, structure.VariableLayerIndex, structure.StructuralMaterialIndex, structure.GetFirstCoreLayerIndex(), structure.GetLastCoreLayerIndex() });
SystemFamilyType.DeleteCompoundLayer(wallType, new List<int> { 0, 1 });
Watch(SystemFamilyType.GetCompoundLayerMaterial(wallType));
Watch(SystemFamilyType.GetCompoundLayerWidth(wallType));
Watch(Orchid.RevitProject.Elements.WallType.Width(wallType));
Watch(SystemFamilyType.GetCompoundLayerWidth(Element.ById(211)));

// 2. Element edits
var plan1 = (RN.Views.View)Element.ById(351);
Watch(Element.SetName(Element.ById(212), "Footing 800"));
Watch(Element.RoomBounding(wall, false).GetParameterValueByName("Room Bounding"));
Watch(Element.RoomBounding(level1, true));
Watch((((RN.Element)Element.CopyToLocation(new List<RN.Element> { wallCross }, Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 3048, 0), true)).GetLocation() as Autodesk.DesignScript.Geometry.Line).StartPoint);
Watch(Element.CopyToLocation(new List<RN.Element> { wallCross, door }, Autodesk.DesignScript.Geometry.Vector.ByCoordinates(0, 0, 1), true));
Watch((((RN.Element)Element.CopyToLevel(new List<RN.Element> { wall }, (RN.Level)Element.ById(312), true)).GetLocation() as Autodesk.DesignScript.Geometry.Line).StartPoint);
Watch((Element.Move(new List<RN.Element> { wallCross }, Autodesk.DesignScript.Geometry.Point.ByCoordinates(1000, 0, 0))[0].GetLocation() as Autodesk.DesignScript.Geometry.Line).StartPoint);
Watch(Element.Rotate(new List<RN.Element> { door }, Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0), 90)[0].GetLocation());
Watch(Element.MoveTagToLocation(door, plan1, false));
Watch(((Autodesk.Revit.DB.IndependentTag)Element.ById(801).InternalElement).TagHeadPosition);
Watch(((Autodesk.Revit.DB.IndependentTag)Element.ById(801).InternalElement).HasLeader);
Watch(Element.Pin(new List<RN.Element> { wall, door }).Select(x => x.InternalElement.Pinned));
Watch(Element.UnPin(new List<RN.Element> { wall }).Select(x => x.InternalElement.Pinned));
Watch(Element.SetPhase(new List<RN.Element> { wall, door }, Element.PhaseByName("Existing"), Element.PhaseByName("New Construction")).Select(x => Element.GetPhase(x)));
Watch(Element.SetWorkset(door, Orchid.RevitProject.Common.Workset.ByName("Interior")));
Watch(Element.GetWorkset(door, true));
Watch(Element.CopyMonitorInstance(wallCross));
Watch(Element.CopyMonitorInstance(wall));
RevitServices.Persistence.DocumentManager.Instance.CurrentUIApplication.Application.Username = "anna";
Watch(Element.Relinquish(new List<object> { 1 }));
Watch(Element.Info(wall));
Watch(Element.Delete(new List<RN.Element> { Element.ById(406), wallWest }));
Watch(Element.ById(405));
Watch(Element.IsValid(wallWest));
Watch(Element.Valid(new List<RN.Element> { wallWest, wall }, true));
Watch(Element.Delete(new List<RN.Element> { wallWest, (RN.Element)Element.CopyToLocation(new List<RN.Element> { door }, Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0), true) }));
