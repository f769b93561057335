// Stand-in for Revit's export setups: DWG/DXF, DGN, DWF/DWFx and PDF export options, the settings elements that keep
// them in the model (their options are the model file field "Options"), PDF export and the print sheet sets it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum PropOverrideMode { ByEntity, ByLayer, ByView, UseDeviceColor }

    public enum LineScaling { ViewScale, ModelSpace, PaperSpace }

    public enum TextTreatment { Exact, Approximate }

    public enum ExportColorMode { IndexColors, TrueColor, TrueColorPerView }

    public enum SolidGeometry { Polymesh, ACIS }

    public enum ExportUnit { Default, Inch, Foot, Millimeter, Centimeter, Meter }

    public enum ACADVersion { Default, R2000, R2004, R2007, R2010, R2013, R2018 }

    public enum DGNFileFormat { Default, DGNVersion7, DGNVersion8 }

    public enum DWFImageQuality { Default, Low, Medium, High }

    /// <summary>What DWG and DXF exports share.</summary>
    public partial class ACADExportOptions
    {
        public string LinetypesFileName { get; set; }

        public string HatchPatternsFileName { get; set; }

        public string LayerMapping { get; set; }

        public bool HideReferencePlane { get; set; }

        public bool HideScopeBox { get; set; }

        public bool HideUnreferenceViewTags { get; set; }

        public PropOverrideMode PropOverrides { get; set; }

        public LineScaling LineScaling { get; set; }

        public bool UseHatchBackgroundColor { get; set; }

        public Color HatchBackgroundColor { get; set; }

        public TextTreatment TextTreatment { get; set; }

        public ExportColorMode Colors { get; set; }

        public SolidGeometry ExportOfSolids { get; set; }

        public ExportUnit TargetUnit { get; set; }

        public bool SharedCoords { get; set; }

        public bool ExportingAreas { get; set; }

        public bool MarkNonplotLayers { get; set; }

        public string NonplotSuffix { get; set; }

        public bool PreserveCoincidentLines { get; set; }

        public bool MergedViews { get; set; }

        public ACADVersion FileVersion { get; set; }
    }

    public partial class DWGExportOptions : ACADExportOptions
    {
        /// <summary>The options of the document's DWG export setup of that name; null when there is none.</summary>
        public static DWGExportOptions GetPredefinedOptions(Document document, string name) =>
            ExportDWGSettings.FindByName(document, name)?.GetDWGExportOptions();
    }

    public partial class DXFExportOptions : ACADExportOptions
    {
    }

    public partial class DGNExportOptions
    {
        public string HatchPatternsFileName { get; set; }

        public string SeedName { get; set; }

        public string LayerMapping { get; set; }

        public bool MasterUnits { get; set; }

        public bool HideReferencePlane { get; set; }

        public bool HideScopeBox { get; set; }

        public bool HideUnreferenceViewTags { get; set; }

        public bool MergedViews { get; set; }

        public DGNFileFormat FileVersion { get; set; }
    }

    public partial class DWFExportOptions
    {
        public DWFImageQuality ImageQuality { get; set; }

        public bool CropBoxVisible { get; set; }

        public bool ExportObjectData { get; set; }

        public bool MergedViews { get; set; }
    }

    public partial class DWFXExportOptions
    {
        public DWFImageQuality ImageQuality { get; set; }

        public bool CropBoxVisible { get; set; }

        public bool ExportObjectData { get; set; }

        public bool MergedViews { get; set; }
    }

    internal static class ExportOptionsCopy
    {
        /// <summary>Copies the same-named settable properties, so that a settings element hands out and takes in copies.</summary>
        internal static T CopyTo<T>(this object source, T target)
        {
            if (source == null) return target;
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var from = source.GetType().GetProperty(property.Name);
                if (from != null && property.PropertyType.IsAssignableFrom(from.PropertyType)) property.SetValue(target, from.GetValue(source));
            }
            return target;
        }
    }

    public partial class ExportDWGSettings : Element
    {
        /// <summary>
        /// Revit's ExportDWGSettings has no Options property, only GetDWGExportOptions and
        /// SetDWGExportOptions. Assigning this property keeps the given object itself, while
        /// SetDWGExportOptions and Create store a copy.
        /// </summary>
        public DWGExportOptions Options { get; set; } = new DWGExportOptions();

        public static ExportDWGSettings Create(Document document, string name, DWGExportOptions options)
        {
            if (FindByName(document, name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"An export setup named \"{name}\" exists.");
            var settings = new ExportDWGSettings { Name = name, Options = options.CopyTo(new DWGExportOptions()) };
            document.Add(settings);
            return settings;
        }

        public static ExportDWGSettings FindByName(Document document, string name) =>
            document.Elements.Values.OfType<ExportDWGSettings>().FirstOrDefault(x => x.Name == name);

        public void SetDWGExportOptions(DWGExportOptions options) => Options = options.CopyTo(new DWGExportOptions());
    }

    public partial class ExportDGNSettings : Element
    {
        /// <summary>
        /// Revit has no Options property here either: a DGN setup is read and written through
        /// GetDGNExportOptions and SetDGNExportOptions. This stub lacks those methods, so only
        /// Create or this property set the options.
        /// </summary>
        public DGNExportOptions Options { get; set; } = new DGNExportOptions();

        public static ExportDGNSettings Create(Document document, string name, DGNExportOptions options)
        {
            if (FindByName(document, name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"An export setup named \"{name}\" exists.");
            var settings = new ExportDGNSettings { Name = name, Options = options.CopyTo(new DGNExportOptions()) };
            document.Add(settings);
            return settings;
        }

        public static ExportDGNSettings FindByName(Document document, string name) =>
            document.Elements.Values.OfType<ExportDGNSettings>().FirstOrDefault(x => x.Name == name);
    }

    public enum ExportPaperFormat { Default, ISO_A0, ISO_A1, ISO_A2, ISO_A3, ISO_A4, ANSI_A, ANSI_B, ANSI_C, ANSI_D, ANSI_E }

    public enum PageOrientationType { Portrait, Landscape }

    public enum PaperPlacementType { Center, Margins }

    public enum MarginType { NoMargin, PrinterLimit, UserDefined }

    public enum ZoomType { FitToPage, Zoom }

    public enum RasterQualityType { Low, Medium, High, Presentation }

    public enum ColorDepthType { BlackLine, GrayScale, Color }

    public enum PDFExportQualityType { DPI72, DPI144, DPI300, DPI600, DPI1200, DPI2400 }

    public partial class PDFExportOptions
    {
        public ExportPaperFormat PaperFormat { get; set; }

        public PageOrientationType PaperOrientation { get; set; } = PageOrientationType.Landscape;

        public PaperPlacementType PaperPlacement { get; set; }

        public MarginType MarginType { get; set; }

        public double OriginOffsetX { get; set; }

        public double OriginOffsetY { get; set; }

        public ZoomType ZoomType { get; set; } = ZoomType.Zoom;

        public int ZoomPercentage { get; set; } = 100;

        public bool ViewLinksInBlue { get; set; }

        public bool HideReferencePlane { get; set; }

        public bool HideUnreferencedViewTags { get; set; }

        public bool MaskCoincidentLines { get; set; }

        public bool HideScopeBoxes { get; set; }

        public bool HideCropBoundaries { get; set; }

        public bool ReplaceHalftoneWithThinLines { get; set; }

        public bool AlwaysUseRaster { get; set; }

        public RasterQualityType RasterQuality { get; set; } = RasterQualityType.High;

        public ColorDepthType ColorDepth { get; set; } = ColorDepthType.Color;

        public PDFExportQualityType ExportQuality { get; set; } = PDFExportQualityType.DPI300;

        public bool Combine { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>A named PDF export setup kept in the document.</summary>
    public partial class ExportPDFSettings : Element
    {
        /// <summary>
        /// Revit gives these options only through GetOptions and SetOptions, which hand out and
        /// take in copies. This extra property hands out the stored object itself.
        /// </summary>
        public PDFExportOptions Options { get; set; } = new PDFExportOptions();

        public static ExportPDFSettings Create(Document document, string name, PDFExportOptions options)
        {
            if (FindByName(document, name) != null) throw new Autodesk.Revit.Exceptions.ArgumentException($"A PDF export setup named \"{name}\" exists.");
            var settings = new ExportPDFSettings { Name = name, Options = options.CopyTo(new PDFExportOptions()) };
            document.Add(settings);
            return settings;
        }

        public static ExportPDFSettings FindByName(Document document, string name) =>
            document.Elements.Values.OfType<ExportPDFSettings>().FirstOrDefault(x => x.Name == name);

        public PDFExportOptions GetOptions() => Options.CopyTo(new PDFExportOptions());

        public void SetOptions(PDFExportOptions options) => Options = options.CopyTo(new PDFExportOptions());
    }

    /// <summary>A named set of views and sheets to print or export; the model file gives its views as a list of ids.</summary>
    public partial class ViewSheetSet : Element
    {
        public ViewSet Views { get; set; } = new ViewSet();
    }

    public partial class ViewSet
    {
        public ViewSet() { }

        internal ViewSet(List<View> views) { this.views.AddRange(views); }
    }

    public partial class Document
    {
        /// <summary>
        /// PDF export needs Revit: writes a small text file for each view (named after it), or one for all of them
        /// (options.FileName) when the options combine them, naming the views and the options.
        /// </summary>
        public bool Export(string folder, IList<ElementId> viewIds, PDFExportOptions options)
        {
            if (options.Combine) return ExportFile(folder, options.FileName, "pdf", viewIds, options);
            foreach (var id in viewIds) ExportFile(folder, GetElement(id)?.Name ?? id.ToString(), "pdf", new[] { id }, options);
            // When each view gets its own file, this stub gives true whatever ExportFile returns,
            // while Revit's Export reports whether the export succeeded.
            return true;
        }
    }
}
