/*
 * Runs xUnit checks of the Orchid export, PDF, link and import helpers against a fixture model
 * loaded from Export.json. The constructor reloads that fixture before every test, and each test
 * then picks elements by numeric id. Each test drives the Orchid calls and checks either their
 * returned strings or the text the exports write into a per-instance temp folder. Expected values
 * such as view names, setup names and coordinates come from the fixture, so changing Export.json
 * changes these assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Orchid.Common;
using Orchid.Internals;
using Orchid.RevitProject.Common;
using Xunit;
using DSElement = Revit.Elements.Element;
using DSView = Revit.Elements.Views.View;
using ModelDocument = Orchid.RevitProject.Common.Document;

namespace Orchid.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test writes into its own fresh temp
        /// subdirectory; nothing here deletes it afterwards.
        /// </summary>
        private readonly string output = System.IO.Directory.CreateTempSubdirectory("orchid-export").FullName;

        /// <summary>
        /// Because this runs before every test, each test starts from the fixture as Start.Open
        /// loads it, not from setups, links or imports changed by an earlier test.
        /// </summary>
        public ExportTests() => Start.Open("Export.json");

        private static DSElement Pick(long id) => Revit.Elements.ElementSelector.ByElementId(id);

        /// <summary>
        /// Builds a new list on every read; the casts throw if id 501 or 502 is not a view, and the
        /// expected "Level 1 [501], Level 2 [502]" text relies on this order.
        /// </summary>
        private static List<DSView> Plans => new List<DSView> { (DSView)Pick(501), (DSView)Pick(502) };

        [Fact]
        public void CadExportWritesTheViewsWithTheSetupsOptions()
        {
            var acad = ExportOption.CreateAcadOption(null, "Consultant DWG", "ByLayer", null);
            // Arguments are positional: "-NPLT" is checked later as NonplotSuffix and "R2018" as
            // FileVersion in the written file.
            ExportOption.AcadOptionGenerel(null, acad, false, "-NPLT", true, true, true, false, true, "R2018");
            // The fixture's "Office DWG" comes before the setup just created, and an unknown name
            // gives null rather than throwing.
            Assert.Equal(new[] { "Office DWG", "Consultant DWG" }, ExportOption.AcadOptions().Select(x => x.Name));
            Assert.Null(ExportOption.AcadByName(null, "No such setup"));

            var file = Path.Combine(output, "plans");
            // The path is passed without an extension; the export adds ".dwg", which is why the
            // next read appends it.
            Assert.Equal("DWG file exported successfully", ModelDocument.ExportDWG(null, acad, Plans, file));
            var text = File.ReadAllText(file + ".dwg");
            Assert.Contains("Level 1 [501], Level 2 [502]", text);
            Assert.Contains("FileVersion=R2018", text);
            Assert.Contains("NonplotSuffix=-NPLT", text);
            // Passing false as the last argument returns the NOT exported message for the same
            // inputs.
            Assert.Equal("DWG file was NOT exported!", ModelDocument.ExportDWG(null, acad, Plans, file, false));

            var dgn = ExportOption.CreateDGNOption(null, "Consultant DGN", true, "DGNVersion7");
            ModelDocument.ExportDGN(null, dgn, Plans, file);
            Assert.Contains("FileVersion=DGNVersion7", File.ReadAllText(file + ".dgn"));
            ModelDocument.ExportDXF(null, null, Plans, Path.Combine(output, "dxf"));
            Assert.Equal("DXF file was NOT exported!", ModelDocument.ExportDXF(null, null, Plans, Path.Combine(output, "dxf"), false));
            // A plain string in the option slot fails with a base Exception, and the whole message
            // is matched exactly.
            var error = Assert.Throws<Exception>(() => ModelDocument.ExportDWF(null, "DWF", Plans, file));
            Assert.Equal("Option The type is not valid.", error.Message);
        }

        [Fact]
        public void PdfSettingsAreKeptAndExportCombinesOrSplitsTheViews()
        {
            var setting = PDFexport.CreateSetting("A1 Plans", Enums.Revit("ExportPaperFormat.ISO_A1"), Enums.Revit("PageOrientationType.Landscape"),
                Enums.Revit("PaperPlacementType.Margins"), Enums.Revit("MarginType.NoMargin"), new double[] { 0, 0 }, Enums.Revit("ZoomType.Zoom"), 50);
            // Creating a second setting with the same name "A1 Plans" throws ArgumentException.
            Assert.Throws<ArgumentException>(() => PDFexport.CreateSetting("A1 Plans", Enums.Revit("ExportPaperFormat.ISO_A1"), Enums.Revit("PageOrientationType.Landscape"),
                Enums.Revit("PaperPlacementType.Margins"), Enums.Revit("MarginType.NoMargin"), new double[] { 0, 0 }, Enums.Revit("ZoomType.Zoom"), 50));
            // This flag combination is rejected with ArgumentException, and the test checks only
            // the exception type.
            Assert.Throws<ArgumentException>(() => PDFexport.SetOptions(setting, true, true, false, true, true, true, false, false,
                Enums.Revit("ColorDepthType.GrayScale"), Enums.Revit("ColorDepthType.GrayScale")));

            // Passing true combines both views into one file named "plans.pdf" in the output
            // folder.
            PDFexport.ByView(Plans.Cast<DSElement>().ToList(), true, "plans", output, setting, Enums.Revit("PDFExportQualityType.DPI300"));
            var text = File.ReadAllText(Path.Combine(output, "plans.pdf"));
            Assert.Contains("Level 1 [501], Level 2 [502]", text);
            Assert.Contains("PaperFormat=ISO_A1", text);
            Assert.Contains("ZoomPercentage=50", text);
            // ChangeSetting edits the same setting object in place, so the next export shows
            // ZoomType=FitToPage.
            PDFexport.ChangeSetting(setting, Enums.Revit("ExportPaperFormat.ISO_A1"), Enums.Revit("PageOrientationType.Landscape"),
                Enums.Revit("PaperPlacementType.Margins"), Enums.Revit("MarginType.NoMargin"), new double[] { 0, 0 }, Enums.Revit("ZoomType.FitToPage"), 100);
            PDFexport.ByView(Plans.Cast<DSElement>().ToList(), true, "fit", output, setting, Enums.Revit("PDFExportQualityType.DPI300"));
            Assert.Contains("ZoomType=FitToPage", File.ReadAllText(Path.Combine(output, "fit.pdf")));

            var sheetSize = PDFexport.CreateSetting("Sheet size", Enums.Revit("ExportPaperFormat.Default"), Enums.Revit("PageOrientationType.Portrait"),
                Enums.Revit("PaperPlacementType.Center"), Enums.Revit("MarginType.NoMargin"), new double[] { 0, 0 }, Enums.Revit("ZoomType.FitToPage"), 100);
            PDFexport.ByView(Plans.Cast<DSElement>().ToList(), true, "sheet", output, sheetSize, Enums.Revit("PDFExportQualityType.DPI300"));
            // The whole option string is matched, so the order of keys and the "; " separators in
            // the written file must stay as shown.
            Assert.Contains("PaperFormat=Default; PaperOrientation=Portrait; PaperPlacement=Center; MarginType=NoMargin; OriginOffsetX=0; OriginOffsetY=0; ZoomType=FitToPage",
                File.ReadAllText(Path.Combine(output, "sheet.pdf")));

            // Passing false writes one file per item, named after it, here "A101 - Plans.pdf" and
            // "Level 1.pdf"; "A3 Sheets" is a setting already in the fixture.
            PDFexport.ByViewSheetSet(Pick(604), false, null, output, PDFexport.ByName("A3 Sheets"), Enums.Revit("PDFExportQualityType.DPI600"));
            Assert.Contains("PaperFormat=ISO_A3", File.ReadAllText(Path.Combine(output, "A101 - Plans.pdf")));
            Assert.True(File.Exists(Path.Combine(output, "Level 1.pdf")));

            PDFexport.DeleteSetting(setting);
            // After deletion the name no longer appears among the document's settings.
            Assert.DoesNotContain("A1 Plans", PDFexport.InDocument(null).Select(x => x.Name));
        }

        [Fact]
        public void LinksLoadCopyMoveAndSayWhenTheirFileIsMissing()
        {
            var link = Pick(701);
            var instance = Link.Instance(link);
            Assert.Equal("ExportLinked.json : 1", instance.Name);
            // Checked to 6 decimal places so that floating-point noise does not fail the test.
            Assert.Equal(3048, Link.GetLocation(instance).X, 6);

            var linked = ((Autodesk.Revit.DB.RevitLinkInstance)instance.InternalElement).GetLinkDocument();
            var walls = new Autodesk.Revit.DB.FilteredElementCollector(linked).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Wall)))
                .Select(x => Revit.Elements.ElementWrapper.ToDSType(x, true)).ToList();
            // Copies the walls of the linked document into the host through the link instance; the
            // copied start X values, rounded, are 3048 and 9144.
            var copies = Link.CopyElement(instance, null, walls);
            var starts = copies.Select(x => Revit.GeometryConversion.RevitToProtoCurve.ToProtoType(((Autodesk.Revit.DB.LocationCurve)x.InternalElement.Location).Curve).StartPoint.X);
            Assert.Equal(new[] { 3048.0, 9144.0 }, starts.Select(x => System.Math.Round(x, 6)));

            Link.Unload(link);
            Assert.False(Link.IsLoaded(link));
            // The "d1" key of Info reports load state, which reads "Unloaded" after Unload.
            Assert.Equal("Unloaded", Link.Info(link)["d1"]);
            Link.Reload(null, link, "Relative");
            Assert.True(Link.IsLoaded(link));
            Assert.False(Link.IsLoaded(Pick(703)));
            // Link 703 is not loaded, and reloading it returns an error string instead of
            // throwing.
            Assert.Equal("Link error: LinkNotFound", Link.Reload(null, Pick(703), "Relative"));

            var cad = Pick(801);
            // For a CAD link, "d0" holds the file name and "d2" holds "Overlay".
            Assert.Equal(new object[] { "site.dwg", "Overlay" }, new[] { Link.Info(cad)["d0"], Link.Info(cad)["d2"] });
            Assert.Equal("site.dwg", Link.Instance(cad).Name);
            // A CAD link unloaded in Revit stays unloaded when asked for its path.
            var drawing = Path.Combine(output, "site.dwg");
            File.WriteAllText(drawing, "site");
            Link.Repath(null, cad, drawing, "Absolute");
            ((Autodesk.Revit.DB.CADLinkType)cad.InternalElement).Loaded = false;
            Assert.Equal(new object[] { "Unloaded", drawing }, new[] { Link.Info(cad)["d1"], Link.Info(cad)["d3"] });
            // CAD links cannot be unloaded through Link.Unload; it throws with this exact message.
            Assert.Equal("This file type does not support unloading!", Assert.Throws<Exception>(() => Link.Unload(cad)).Message);
        }

        [Fact]
        public void ImportsArePurgedAndLinkedDrawingsStay()
        {
            Assert.Equal(new[] { "logo.dwg", "detail.dwg" }, ((IEnumerable<DSElement>)Imports.InDocument(null, false)).Select(x => x.Name));
            // Purge reports the number removed, 2 here, and afterwards the import list is empty
            // while the CAD link "site.dwg" is still found.
            Assert.Equal("2 import(s) is deleted!", Imports.Purge(null));
            Assert.Empty((IEnumerable<DSElement>)Imports.InDocument(null, false));
            Assert.Equal("site.dwg", ((DSElement)Link.GetCadLink(null, true)).Name);
        }
    }
}
