// The MEP graph: systems, curves, circuits, duct and piping systems on the Mep model; each line a node, each Watch a Watch node.
using Orchid.RevitProject.Systems;
using Orchid.RevitProject.Systems.Networks;
using Autodesk.DesignScript.Geometry;
using Revit.Elements;
using DB = Autodesk.Revit.DB;

// A node that fails shows Dynamo's warning instead of a value.
object Warn(Func<object> node) { try { return node(); } catch (Exception e) { return "Warning: " + (e.InnerException ?? e).Message; } }
Revit.Elements.Element Select(long id) => ElementSelector.ByElementId(id);
double Value(Revit.Elements.Element e, DB.BuiltInParameter p) => e.InternalElement.get_Parameter(p)?.AsDouble() ?? double.NaN;

// 1. MEP system overview
var systems = MEPSystem.InDocument();
Watch(systems);
Watch(MEPSystem.ByName("Supply Air 1"));
Watch(MEPSystem.ByName("Supply Air 9"));
Watch(MEPSystem.ByDiscipline("Piping"));
Watch(Warn(() => MEPSystem.ByDiscipline("Plumbing")));
Watch(MEPSystem.Class(Select(501)));
Watch(new[] { MEPSystem.IsWellConnected(Select(501)), MEPSystem.IsWellConnected(Select(502)) });
Watch(new[] { MEPSystem.Mechanical(systems), MEPSystem.Piping(systems), MEPSystem.Electrical(systems) });
Watch(MEPSystemType.InDocument());
Watch(MEPSystemType.ByName("Domestic Cold Water"));
Watch(Orchid.RevitProject.Systems.Element.Connector(Select(811), false));
Watch(Orchid.RevitProject.Systems.Element.Connector(Select(841)));
Watch(Orchid.RevitProject.Systems.Element.MEPSystem(Select(811)));
Watch(Orchid.RevitProject.Systems.Element.MEPSystemType(Select(811)));
Watch(Orchid.RevitProject.Systems.Element.MEPSystem(Select(801)));
Watch(Warn(() => Orchid.RevitProject.Systems.Element.Connector(Select(311))));
Watch(Orchid.RevitProject.Systems.FamilyInstance.Connector((Revit.Elements.FamilyInstance)Select(801), false));
Watch(Orchid.RevitProject.Systems.FamilyInstance.MEPSystem((Revit.Elements.FamilyInstance)Select(841)));
Watch(Orchid.RevitProject.Systems.FamilyInstance.MEPSystemType((Revit.Elements.FamilyInstance)Select(801)));
Watch(Orchid.RevitProject.Systems.FamilyInstance.ByPartType("Elbow"));
Watch(Warn(() => Orchid.RevitProject.Systems.FamilyInstance.ByPartType("Elbo")));

// 2. Drawing and sizing MEP curves (sizes in the document's millimetres; Value reads feet)
var line = Line.ByStartPointEndPoint(Point.ByCoordinates(0, 0, 3000), Point.ByCoordinates(10000, 0, 3000));
var tray = CableTray.ByLine(Select(641), Select(311), line);
Watch(((DB.LocationCurve)tray.InternalElement.Location).Curve.GetEndPoint(1));
CableTray.Dimension(tray, 100, 300);
Watch(new[] { Value(tray, DB.BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM), Value(tray, DB.BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM) });
var conduit = Conduit.ByLine(Select(651), Select(311), line);
Watch(Value(Conduit.Dimension(conduit, 25), DB.BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM));
var duct = Watch(Warn(() => Duct.ByLine(Select(501), Select(621), Select(311), line))) as Revit.Elements.Element;
Watch(Warn(() => Duct.ByLine(Select(511), Select(621), Select(311), line)));
Watch(Duct.SetSystemType(new List<Revit.Elements.Element> { duct, Select(812) }, Select(602)).Select(x => x.InternalElement.get_Parameter(DB.BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM)?.AsElementId()));
Watch(Duct.DuctType(duct));
Watch(Value(Duct.Dimension(duct, 250), DB.BuiltInParameter.RBS_CURVE_DIAMETER_PARAM));
Watch(Value(Duct.Dimension(Select(812), 400, 600), DB.BuiltInParameter.RBS_CURVE_WIDTH_PARAM));
var pipe = Watch(Warn(() => Pipe.ByLine(Select(511), Select(631), Select(311), line))) as Revit.Elements.Element;
Watch(Pipe.SetSystemType(new List<Revit.Elements.Element> { pipe }, Select(612)).Select(x => x.InternalElement.get_Parameter(DB.BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)?.AsElementId()));
Watch(Value(Pipe.Dimension(pipe, 50), DB.BuiltInParameter.RBS_PIPE_DIAMETER_PARAM));
Watch(Warn(() => Pipe.Dimension(pipe, 50, 50)));

// 3. Electrical circuits
var circuits = Electrical.InDocument();
Watch(circuits);
Watch(Electrical.ByPanel(Select(901)));
Watch(Electrical.PanelByView((Revit.Elements.Views.View)Select(951)));
Watch(Electrical.ByType(circuits, "PowerCircuit"));
Watch(Warn(() => Electrical.ByType(circuits, "Lighting")));
var circuit = Electrical.Create(new List<Revit.Elements.Element> { Select(912), Select(913) }, "PowerCircuit");
Watch(circuit);
Watch(Electrical.Panel(circuit));
Watch(Electrical.Panel(Electrical.AddPanel(circuit, Select(901))));
Watch(Electrical.ByPanel(Select(901)));
Watch(Electrical.Component(Select(521)));
Watch(Electrical.Accessory(Select(521)));
Watch(Electrical.Equipment(Select(521)));
Watch(Electrical.LightingDevice(Select(521)));
Watch(Electrical.LightingFixture(circuit));
Watch(Electrical.ByPartType(Select(521), "Switch"));
Watch(Warn(() => Electrical.Component(Select(501))));

// 4. Duct systems
Watch(Mechanical.InDocument());
Watch(Mechanical.ByType(Mechanical.InDocument(), "SupplyAir"));
Watch(Warn(() => Mechanical.ByType(Mechanical.InDocument(), "Supply")));
var supply = Select(501);
Watch(Mechanical.Network(supply));
Watch(Mechanical.Network(supply, true));
Watch(Mechanical.Duct(supply));
Watch(Mechanical.Fitting(supply));
Watch(Mechanical.Accessory(supply));
Watch(Mechanical.Terminal(supply));
Watch(Mechanical.Equipment(supply));
Watch(Mechanical.HandlingUnit(supply));
Watch(Mechanical.Component(supply));
Watch(Mechanical.Component(supply, false));
Watch(Mechanical.ByPartType(supply, "Damper"));
var grille = ((IEnumerable<Connector>)Orchid.RevitProject.Systems.FamilyInstance.Connector((Revit.Elements.FamilyInstance)Select(843), false)).ToList();
var exhaust = Mechanical.Create(null, grille, "ExhaustAir");
Watch(exhaust);
Watch(Mechanical.Terminal(exhaust));
Watch(Mechanical.Duplicate(supply, null));
Watch(Mechanical.Duplicate(supply, null));
Watch(Warn(() => Mechanical.Duplicate(Select(511), null)));
var tree = Mechanical.SystemTree(supply, Select(801));
Watch(tree);
Watch(Mechanical.ToList(tree));
Watch(Mechanical.SystemBranch(tree, Select(841)));
Watch(Mechanical.BranchElement(tree, Select(842)));
Watch(Warn(() => Mechanical.BranchElement(tree, Select(813))));

// 5. Piping systems
Watch(Piping.InDocument());
Watch(Piping.ByType(Piping.InDocument(), "DomesticColdWater"));
Watch(Warn(() => Piping.ByType(Piping.InDocument(), "ColdWater")));
var water = Select(511);
Watch(Piping.Network(water));
Watch(Piping.Pipe(water));
Watch(Piping.Fitting(water));
Watch(Piping.Accessory(water));
Watch(Piping.Equipment(water));
Watch(Piping.HandlingUnit(water));
Watch(Piping.Component(water));
Watch(Piping.Component(water, false));
Watch(Piping.ByPartType(water, "MultiPort"));
var loose = ((System.Collections.IEnumerable)Orchid.RevitProject.Systems.Element.Connector(Select(873))).Cast<Connector>().ToList();
var hot = Piping.Create(loose[0], loose, "DomesticHotWater");
Watch(hot);
Watch(Piping.Pipe(hot));
Watch(Piping.Duplicate(water, "Cold Water"));
Watch(Piping.Duplicate(water, "Cold Water"));
Watch(Warn(() => Piping.Pipe(supply)));
