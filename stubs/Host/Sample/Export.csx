// Export, PDF, links and imports: each line is a node wired the way a Dynamo graph wires it, each Watch a Watch node.
using Orchid.Common;
using Orchid.RevitProject.Common;
using DSView = Revit.Elements.Views.View;
using ModelDocument = Orchid.RevitProject.Common.Document;

// A node that fails shows its message as Dynamo's node warning.
object Warn(Func<object> node) { try { return node(); } catch (Exception e) { return $"Warning: {(e.InnerException ?? e).Message}"; } }

var output = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "orchid-export");
System.IO.Directory.CreateDirectory(output);
var plan1 = (DSView)Revit.Elements.ElementSelector.ByElementId(501);
var plan2 = (DSView)Revit.Elements.ElementSelector.ByElementId(502);
var sheet = (DSView)Revit.Elements.ElementSelector.ByElementId(503);
var plans = new List<DSView> { plan1, plan2 };

// 1. CAD export and export options
var acad = Watch(ExportOption.CreateAcadOption(null, "Consultant DWG", "ByLayer", null));
Watch(ExportOption.AcadOptionSettings(null, (Revit.Elements.Element)acad, "ModelSpace", null, null, DSCore.Color.ByARGB(255, 240, 240, 240), "Approximate", "TrueColor", "ACIS", "Millimeter", true));
Watch(ExportOption.AcadOptionGenerel(null, (Revit.Elements.Element)acad, false, "-NPLT", true, true, true, false, true, "R2018"));
Watch(ExportOption.AcadOptions());
Watch(ExportOption.AcadByName(null, "Office DWG"));
Watch(ExportOption.AcadByName(null, "No such setup"));
var dgn = Watch(ExportOption.CreateDGNOption(null, "Consultant DGN", true, "DGNVersion7"));
Watch(ExportOption.DGNOptions());
Watch(ExportOption.DGNByName(null, "Office DGN"));
// The older DWG and DXF option nodes.
Watch(ExportOption.CreateDWGOption(null, "Old DWG", true, "R2010"));
Watch(ExportOption.CreateDWGOption(null, "Old DWG", false, "R2013", "PaperSpace", null, null, null, true));
Watch(ExportOption.CreateDXFOption(null, "Old DXF", false, "Default"));
Watch(ExportOption.CreateDXFOption(null, "Old DXF", true, "R2018", "ModelSpace", null, null, null, false));
Watch(ExportOption.DWG());
Watch(ExportOption.DWGByName(null, "Old DXF"));
Watch(ModelDocument.ExportDWG(null, (Revit.Elements.Element)acad, plans, System.IO.Path.Combine(output, "plans")));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "plans.dwg")));
Watch(ModelDocument.ExportDWG(null, (Revit.Elements.Element)acad, plans, System.IO.Path.Combine(output, "plans"), false));
Watch(ModelDocument.ExportDXF(null, null, null, System.IO.Path.Combine(output, "active")));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "active.dxf")));
Watch(ModelDocument.ExportDGN(null, (Revit.Elements.Element)dgn, plans, System.IO.Path.Combine(output, "plans")));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "plans.dgn")));
Watch(ModelDocument.ExportDWF(null, ExportOption.CreateDWFxOption(true), new List<DSView> { sheet }, System.IO.Path.Combine(output, "sheet")));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "sheet.dwfx")));
Watch(Warn(() => ModelDocument.ExportDWF(null, "DWF", plans, System.IO.Path.Combine(output, "plans"))));

// 2. PDF export and PDF settings
Watch(PDFexport.InDocument(null));
var a1 = (PDFexport)Watch(PDFexport.CreateSetting("A1 Plans", Orchid.Internals.Enums.Revit("ExportPaperFormat.ISO_A1"), Orchid.Internals.Enums.Revit("PageOrientationType.Landscape"),
    Orchid.Internals.Enums.Revit("PaperPlacementType.Margins"), Orchid.Internals.Enums.Revit("MarginType.UserDefined"), new double[] { 10, 5 },
    Orchid.Internals.Enums.Revit("ZoomType.Zoom"), 50));
Watch(Warn(() => PDFexport.CreateSetting("A1 Plans", Orchid.Internals.Enums.Revit("ExportPaperFormat.ISO_A1"), Orchid.Internals.Enums.Revit("PageOrientationType.Landscape"),
    Orchid.Internals.Enums.Revit("PaperPlacementType.Margins"), Orchid.Internals.Enums.Revit("MarginType.NoMargin"), new double[] { 0, 0 },
    Orchid.Internals.Enums.Revit("ZoomType.Zoom"), 100)));
Watch(PDFexport.ChangeSetting(a1, Orchid.Internals.Enums.Revit("ExportPaperFormat.ISO_A0"), Orchid.Internals.Enums.Revit("PageOrientationType.Portrait"),
    Orchid.Internals.Enums.Revit("PaperPlacementType.Center"), Orchid.Internals.Enums.Revit("MarginType.NoMargin"), new double[] { 0, 0 },
    Orchid.Internals.Enums.Revit("ZoomType.FitToPage"), 100));
Watch(PDFexport.SetOptions(a1, true, true, false, true, true, true, false, false, Orchid.Internals.Enums.Revit("RasterQualityType.Presentation"), Orchid.Internals.Enums.Revit("ColorDepthType.GrayScale")));
Watch(Warn(() => PDFexport.SetOptions(a1, true, true, false, true, true, true, false, false, Orchid.Internals.Enums.Revit("ColorDepthType.GrayScale"), Orchid.Internals.Enums.Revit("ColorDepthType.GrayScale"))));
Watch(PDFexport.ByName("A3 Sheets"));
Watch(PDFexport.ById(603));
Watch(PDFexport.ByName("<in-session>"));
Watch(PDFexport.InDocument(null));
Watch(PDFexport.PaperSize());
PDFexport.ByView(new List<Revit.Elements.Element> { plan1, plan2 }, true, "plans", output, a1, Orchid.Internals.Enums.Revit("PDFExportQualityType.DPI300"));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "plans.pdf")));
PDFexport.ByView(new List<Revit.Elements.Element> { plan1, plan2 }, false, null, output, PDFexport.ByName("A3 Sheets"), Orchid.Internals.Enums.Revit("PDFExportQualityType.DPI600"));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "Level 2.pdf")));
PDFexport.ByViewSheetSet(Revit.Elements.ElementSelector.ByElementId(604), true, "issue", output, PDFexport.ByName("A3 Sheets"), Orchid.Internals.Enums.Revit("PDFExportQualityType.DPI600"));
Watch(System.IO.File.ReadAllText(System.IO.Path.Combine(output, "issue.pdf")));
PDFexport.DeleteSetting(a1);
Watch(PDFexport.InDocument(null));

// 3. Links
var link = Revit.Elements.ElementSelector.ByElementId(701);
var instance = Watch(Link.Instance(link));
Watch(Link.IsLoaded(link));
Watch(Link.Info(link));
Watch(Link.GetLocation((Revit.Elements.Element)instance));
var linked = Watch(Link.Document((Revit.Elements.Element)instance));
// The linked model's walls, as a Python Script node picks them.
var linkedDocument = ((Autodesk.Revit.DB.RevitLinkInstance)((Revit.Elements.Element)instance).InternalElement).GetLinkDocument();
var walls = new Autodesk.Revit.DB.FilteredElementCollector(linkedDocument).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Wall))).Select(x => Revit.Elements.ElementWrapper.ToDSType(x, true)).ToList();
var copies = (List<Revit.Elements.Element>)Watch(Link.CopyElement((Revit.Elements.Element)instance, null, walls));
Watch(copies.Select(x => Revit.GeometryConversion.RevitToProtoCurve.ToProtoType(((Autodesk.Revit.DB.LocationCurve)x.InternalElement.Location).Curve).StartPoint));
Link.SetLocation(null, (Revit.Elements.Element)instance, Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 6096, 0));
Watch(Link.GetLocation((Revit.Elements.Element)instance));
Watch(Link.AttachmentType(null, link, "Attachment"));
Watch(Link.PathType(null, link, "Absolute"));
Watch(Link.Unload(link));
Watch(Link.IsLoaded(link));
Watch(Link.Info(link));
Watch(Link.Reload(null, link, "Relative"));
Watch(Link.IsLoaded(link));
var survey = Revit.Elements.ElementSelector.ByElementId(703);
Watch(Link.Reload(null, survey, "Relative"));
Watch(Link.Repath(null, survey, System.IO.Path.Combine(ModelDocument.Directory(null), "ExportLinked.json"), "Absolute"));
Watch(Link.Info(survey));
var rvt = Watch(Link.SetRevitFile(null, System.IO.Path.Combine(ModelDocument.Directory(null), "ExportLinked.json"), "Origin", false, Autodesk.DesignScript.Geometry.Point.ByCoordinates(1000, 0, 0), "Overlay", "Relative"));
Watch(Link.ConvertToLink(null, (Revit.Elements.Element)((Dictionary<string, object>)rvt)["d0"]));
var drawing = System.IO.Path.Combine(output, "survey.dwg");
System.IO.File.WriteAllText(drawing, "survey drawing");
var cad = Watch(Link.SetCadFile(null, drawing, Autodesk.DesignScript.Geometry.Point.ByCoordinates(0, 0, 0), true, plan1));
var cadLink = (Revit.Elements.Element)((Dictionary<string, object>)cad)["d1"];
Watch(Link.SetCadFile(null, drawing, "Centered", "Millimeter", "BlackAndWhite", Autodesk.DesignScript.Geometry.Point.ByCoordinates(1000, 1000, 0), false, plan2, false, true));
var moved = System.IO.Path.Combine(output, "survey-2.dwg");
System.IO.File.Copy(drawing, moved, true);
Watch(Link.Repath(null, cadLink, moved, "Absolute"));
Watch(Link.Instance(cadLink));
Watch(Link.Info(cadLink));
Watch(Link.IsLoaded(cadLink));
Watch(Warn(() => Link.Unload(cadLink)));
Watch(Link.GetLink(null, true));
Watch(Link.GetRevitLink(null, false));
Watch(Link.GetCadLink(null, true));
Watch(Link.GetLinkByType(null, "CADLink", false));

// 4. Imports
Watch(Imports.InDocument(null, false));
Watch(Imports.Purge(null));
Watch(Imports.InDocument(null, false));
Watch(Imports.Purge(null));
