/*
 * Tests the MEP system nodes on the sample model opened from Mep.json. The tests list and classify
 * systems, draw and size cable trays, ducts and pipes, build electrical circuits, and walk duct
 * and piping networks as flat lists and as trees. Small helpers turn node results into element
 * ids, so each assertion compares plain numbers against the fixed ids of the sample model. The
 * document field keeps the opened model so that the export test can move its path for a while and
 * put it back. New systems created here are added to the same open document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Orchid.RevitProject.Systems;
using Orchid.RevitProject.Systems.Networks;
using Revit.Elements;
using Xunit;
using DB = Autodesk.Revit.DB;

namespace Orchid.Tests
{
    public class MepTests
    {
        private readonly DB.Document document;

        /// <summary>
        /// xUnit runs this before every test and the returned document is kept for tests that touch
        /// it directly.
        /// </summary>
        public MepTests() => document = Start.Open("Mep.json");

        private static Revit.Elements.Element Select(long id) => ElementSelector.ByElementId(id);

        /// <summary>
        /// Accepts any enumerable node result and casts each item to a Dynamo element. A result
        /// holding anything else fails with a cast exception rather than an assertion.
        /// </summary>
        private static long[] Ids(object elements) => ((IEnumerable)elements).Cast<Revit.Elements.Element>().Select(x => (long)x.Id).ToArray();

        private static long Id(object element) => ((Revit.Elements.Element)element).Id;

        /// <summary>
        /// ThrowsAny also accepts derived exception types, so only the message text is being
        /// checked.
        /// </summary>
        private static string Message(Action node) => Assert.ThrowsAny<Exception>(node).Message;

        [Fact]
        public void SystemOverview()
        {
            // The model's systems (the other tests add theirs to the same open document).
            Assert.Equal(new long[] { 501, 502, 511, 521 }, Ids(MEPSystem.InDocument()).Take(4));
            // Discipline names must match exactly. "Piping" works, while "Plumbing" is rejected in
            // the error test.
            Assert.Equal(511, Ids(MEPSystem.ByDiscipline("Piping")).First());
            Assert.DoesNotContain(501, Ids(MEPSystem.ByDiscipline("Piping")));
            Assert.Equal("SupplyAir", MEPSystem.Class(Select(501)));
            Assert.True(MEPSystem.IsWellConnected(Select(501)));
            Assert.False(MEPSystem.IsWellConnected(Select(502)));
            // 611 is the same type that a pipe drawn on system 511 receives in the drawing test.
            Assert.Equal(611, Id(MEPSystemType.ByName("Domestic Cold Water")));

            // The connector node returns a list for element 811 but a bare Connector for 841, so
            // callers must handle both shapes.
            Assert.Equal(2, ((IEnumerable)Orchid.RevitProject.Systems.Element.Connector(Select(811))).Cast<Connector>().Count());
            Assert.IsType<Connector>(Orchid.RevitProject.Systems.Element.Connector(Select(841)));
            // A pipe on no system has none.
            Assert.Null(Orchid.RevitProject.Systems.Element.MEPSystem(Select(873))["d0"]);
            var duct = Orchid.RevitProject.Systems.Element.MEPSystem(Select(811));
            Assert.Equal(501, Id(duct["d0"]));
            Assert.Equal("SupplyAir", duct["d1"]);
            // Equipment serving several systems returns all of them as a list under d0.
            var ahu = Orchid.RevitProject.Systems.Element.MEPSystem(Select(801));
            Assert.Equal(new long[] { 501, 502 }, Ids(ahu["d0"]));
            Assert.Equal(new long[] { 601, 602 }, Ids(Orchid.RevitProject.Systems.FamilyInstance.MEPSystemType((Revit.Elements.FamilyInstance)Select(801))));
            Assert.Equal(new long[] { 821 }, Ids(Orchid.RevitProject.Systems.FamilyInstance.ByPartType("Elbow")));
        }

        [Fact]
        public void DrawAndSizeCurves()
        {
            var line = Line.ByStartPointEndPoint(Point.ByCoordinates(0, 0, 3000), Point.ByCoordinates(10000, 0, 3000));
            // The line is in millimetres while Revit stores feet, so the end at x = 10000 mm
            // becomes 10000 / 304.8 ≈ 32.808 ft and z = 3000 mm becomes 3000 / 304.8 ≈ 9.843 ft.
            var tray = CableTray.Dimension(CableTray.ByLine(Select(641), Select(311), line), 100, 300).InternalElement;
            var end = ((DB.LocationCurve)tray.Location).Curve.GetEndPoint(1);
            Assert.Equal(32.808, end.X, 3);
            Assert.Equal(9.843, end.Z, 3);
            // Height and width are passed in millimetres and stored internally in feet, for
            // example 100 / 304.8 ≈ 0.328 ft.
            Assert.Equal(100 / 304.8, tray.get_Parameter(DB.BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).AsDouble(), 9);
            Assert.Equal(300 / 304.8, tray.get_Parameter(DB.BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).AsDouble(), 9);

            // Ducts and pipes get the type of the system they are drawn for.
            var duct = Duct.Dimension(Duct.ByLine(Select(501), Select(621), Select(311), line), 250).InternalElement;
            // System 501 yields type 601, one of the two types already listed for the air handler
            // 801.
            Assert.Equal(601, duct.get_Parameter(DB.BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).AsElementId().Value);
            // The single size argument becomes the diameter: 250 / 304.8 ≈ 0.820 ft.
            Assert.Equal(250 / 304.8, duct.get_Parameter(DB.BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble(), 9);
            var pipe = Pipe.ByLine(Select(511), Select(631), Select(311), line).InternalElement;
            Assert.Equal(611, pipe.get_Parameter(DB.BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsElementId().Value);
            // The pipe is selected again by id because SetSystemType takes Dynamo elements rather
            // than the raw Revit element.
            Pipe.SetSystemType(new List<Revit.Elements.Element> { Select(pipe.Id.Value) }, Select(612));
            Assert.Equal(612, pipe.get_Parameter(DB.BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsElementId().Value);
        }

        [Fact]
        public void ElectricalCircuits()
        {
            var circuit = Electrical.Create(new List<Revit.Elements.Element> { Select(912), Select(913) }, "PowerCircuit");
            // A new circuit has no panel until AddPanel is called.
            Assert.Null(Electrical.Panel(circuit));
            Electrical.AddPanel(circuit, Select(901));
            Assert.Equal(901, Id(Electrical.Panel(circuit)));
            // The new circuit is listed after the existing circuit 521 on the same panel.
            Assert.Equal(new long[] { 521, circuit.Id }, Ids(Electrical.ByPanel(Select(901))));
            Assert.Equal(new long[] { 912, 913 }, Ids(Electrical.LightingFixture(circuit)));
            Assert.Equal(901, Id(Electrical.PanelByView((Revit.Elements.Views.View)Select(951))));
            Assert.Equal(new long[] { 902, 911, 921, 931 }, Ids(Electrical.Component(Select(521))));
            Assert.Equal(902, Id(Electrical.Equipment(Select(521))));
            Assert.Equal(931, Id(Electrical.Accessory(Select(521))));
            Assert.Equal(new long[] { 921 }, Ids(Electrical.ByPartType(Select(521), "Switch")));
        }

        [Fact]
        public void DuctSystems()
        {
            var supply = Select(501);
            Assert.Equal(new long[] { 801, 811, 812, 821, 822, 831, 841, 842 }, Ids(Mechanical.Network(supply)));
            // Passing true adds more elements to the network, with 851 ending the list.
            Assert.Equal(851, Ids(Mechanical.Network(supply, true)).Last());
            Assert.Equal(new long[] { 811, 812 }, Ids(Mechanical.Duct(supply)));
            Assert.Equal(new long[] { 821, 822 }, Ids(Mechanical.Fitting(supply)));
            Assert.Equal(831, Id(Mechanical.Accessory(supply)));
            Assert.Equal(new long[] { 841, 842 }, Ids(Mechanical.Terminal(supply)));
            Assert.Equal(801, Id(Mechanical.HandlingUnit(supply)));
            // With false, the result keeps accessory 831 and terminals 841 and 842 but not ducts,
            // fittings or the air handler.
            Assert.Equal(new long[] { 831, 841, 842 }, Ids(Mechanical.Component(supply, false)));

            var grille = ((IEnumerable)Orchid.RevitProject.Systems.FamilyInstance.Connector((Revit.Elements.FamilyInstance)Select(843), false)).Cast<Connector>().ToList();
            // A null first argument builds the system from the grille's connectors alone. The new
            // system takes the next numbered name for its class.
            var exhaust = Mechanical.Create(null, grille, "ExhaustAir");
            Assert.Equal("Exhaust Air 1", exhaust.Name);
            Assert.Equal(843, Id(Mechanical.Terminal(exhaust)));

            var tree = Mechanical.SystemTree(supply, Select(801));
            // Flattening the tree follows the connection path from 801, so 821 comes right after
            // 811 instead of in id order as in Network.
            Assert.Equal(new long[] { 801, 811, 821, 812, 822, 831, 841, 842 }, Ids(Mechanical.ToList(tree)));
            var branches = Mechanical.SystemBranch(tree, Select(841)).Cast<object>().Select(Ids).ToList();
            // The branch query for 841 splits into the run shared with the rest of the tree and
            // the run that leads to 841.
            Assert.Equal(new[] { new long[] { 801, 811, 821, 812, 822 }, new long[] { 831, 841 } }, branches);
            // Only the path from the root to 842 is returned, so accessory 831, which sits before
            // 841, is left out.
            Assert.Equal(new long[] { 801, 811, 821, 812, 822, 842 }, Ids(Mechanical.BranchElement(tree, Select(842))));
        }

        [Fact]
        public void PipingSystems()
        {
            var water = Select(511);
            Assert.Equal(new long[] { 861, 871, 872, 881, 891 }, Ids(Piping.Network(water)));
            Assert.Equal(new long[] { 871, 872 }, Ids(Piping.Pipe(water)));
            // A single matching element comes back as one element rather than a list.
            Assert.Equal(881, Id(Piping.Fitting(water)));
            Assert.Equal(891, Id(Piping.Accessory(water)));
            Assert.Equal(861, Id(Piping.HandlingUnit(water)));
            Assert.Equal(891, Id(Piping.Component(water, false)));
            Assert.Equal(new long[] { 861 }, Ids(Piping.ByPartType(water, "MultiPort")));

            var loose = ((IEnumerable)Orchid.RevitProject.Systems.Element.Connector(Select(873))).Cast<Connector>().ToList();
            // Pipe 873 is on no system, as the system overview test shows, so its connectors can
            // seed a new hot water system.
            var hot = Piping.Create(loose[0], loose, "DomesticHotWater");
            Assert.Equal("Domestic Hot Water 1", hot.Name);
            Assert.Equal(873, Id(Piping.Pipe(hot)));
        }

        [Fact]
        public void DuplicatesTakeTheNextFreeName()
        {
            // With a null name the copy gets " Copy" appended. A clash with an existing copy then
            // adds " (1)".
            Assert.Equal("Supply Air 1 Copy", Mechanical.Duplicate(Select(501), null).Name);
            Assert.Equal("Supply Air 1 Copy (1)", Mechanical.Duplicate(Select(501), null).Name);
            Assert.Equal("Cold Water", Piping.Duplicate(Select(511), "Cold Water").Name);
            // An explicit name is used as given until it clashes, then it also receives " (1)".
            Assert.Equal("Cold Water (1)", Piping.Duplicate(Select(511), "Cold Water").Name);
        }

        [Fact]
        public void SystemTreeIsExportedBesideTheModel()
        {
            var folder = Directory.CreateTempSubdirectory("mep").FullName;
            var path = document.PathName;
            // The export writes beside the model, so the path is pointed into a fresh temp folder
            // first.
            document.PathName = Path.Combine(folder, "Mep.json");
            try
            {
                Mechanical.SystemTree(Select(501), Select(801), true);
                // The file is named after the system and holds one Node element per tree element.
                Assert.Contains("<Node Id=\"841\"", File.ReadAllText(Path.Combine(folder, "Supply Air 1.xml")));
            }
            finally
            {
                // Restoring the path in finally keeps the shared document pointing at its original
                // location even if the assertion fails.
                document.PathName = path;
            }
        }

        [Fact]
        public void WrongInputsSayWhatIsWrong()
        {
            var line = Line.ByStartPointEndPoint(Point.ByCoordinates(0, 0, 0), Point.ByCoordinates(1000, 0, 0));
            Assert.Equal("The type was not found.", Message(() => MEPSystem.ByDiscipline("Plumbing")));
            Assert.Equal("The type was not found.", Message(() => Orchid.RevitProject.Systems.FamilyInstance.ByPartType("Elbo")));
            // "Lighting" is not an accepted electrical system type name.
            Assert.Equal("The type was not found.", Message(() => Electrical.ByType(Electrical.InDocument(), "Lighting")));
            // Element 311, the third argument of every ByLine call, has no connectors.
            Assert.Equal("The type is not valid.", Message(() => Orchid.RevitProject.Systems.Element.Connector(Select(311))));
            // A duct cannot be drawn on piping system 511, so the node rejects the system.
            Assert.Equal("The type is not valid.", Message(() => Duct.ByLine(Select(511), Select(621), Select(311), line)));
            Assert.Equal("The type is not valid.", Message(() => Electrical.Component(Select(501))));
            Assert.Equal("The type is not valid.", Message(() => Piping.Pipe(Select(501))));
            // Element 813 is not part of the tree grown from 801, so the branch lookup reports it
            // as missing.
            Assert.Equal("The element was not found.", Message(() => Mechanical.BranchElement(Mechanical.SystemTree(Select(501), Select(801)), Select(813))));
        }
    }
}
