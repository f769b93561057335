/*
 * Wraps Revit PDF export settings elements as Dynamo elements and provides nodes to look them up,
 * create, change and delete them, and to export views or a view sheet set to PDF. Lookup and
 * creation resolve a Revit document through ModelDocument, get or build a DB.ExportPDFSettings,
 * and wrap it in a new PDFexport whose constructor records the element with its id and unique id.
 * CreateSetting and ChangeSetting pass their paper, margin and zoom arguments through
 * DefaultOption before storing the options, while SetOptions writes the display and raster flags
 * directly. Creation and deletion run between Services.TransactionEnsure and
 * Services.TransactionClose. The export nodes take the options from the given setting, overlay
 * combine, quality and file name, and hand a list of view ids to Document.Export.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using Autodesk.DesignScript.Runtime;
using Revit.Elements;
using Revit.GeometryConversion;
using Dynamo.Graph.Nodes;
using DSPoint = Autodesk.DesignScript.Geometry.Point;
using Revit.GeometryReferences;
using DB = Autodesk.Revit.DB;
using Reference = Autodesk.Revit.DB.Reference;
using ModelDocument = Orchid.RevitProject.Common.Document;
using Orchid.RevitProject.Elements;
using Orchid.Internals;
using Orchid.Resources;
using DynamoServices;
using Element = Revit.Elements.Element;

namespace Orchid.Common
{
    /// <summary>
    /// PDF Export Setting Settings.
    /// </summary>
    [RegisterForTrace]
    public class PDFexport : Element
    {
        /// <summary>
        /// Internal Export
        /// </summary>
        internal DB.ExportPDFSettings WrappedType { get; private set; }
        /// <summary>
        /// Returns the wrapped settings element, so members inherited from Element act on the PDF
        /// export setting.
        /// </summary>
        public override DB.Element InternalElement => WrappedType;

        /// <summary>
        /// Every wrapper this class returns is built here. The argument is dereferenced in
        /// InternalSetWrappedType, so it is expected to be a non-null settings element.
        /// </summary>
        internal PDFexport(DB.ExportPDFSettings autodeskType)
            => SafeInit(() => InitWrappedType(autodeskType));

        private void InitWrappedType(DB.ExportPDFSettings autodeskType)
            => InternalSetWrappedType(autodeskType);

        /// <summary>
        /// Sets the element, its id and its unique id together, so the three always describe the
        /// same settings element.
        /// </summary>
        private void InternalSetWrappedType(DB.ExportPDFSettings autodeskType)
        {
            WrappedType = autodeskType;
            InternalElementId = autodeskType.Id;
            InternalUniqueId = autodeskType.UniqueId;
        }

        /// <summary>
        /// Get PDF export setting by element id.
        /// </summary>
        /// <param name="elementId">ElementId</param>
        /// <returns>PDFexport</returns>
        [IsVisibleInDynamoLibrary(false)]
        public static PDFexport ById(long elementId)
        {
            // Builds the id from the 64-bit value. The lookup below happens in the document that
            // InitProjectDocument returns when given null.
            var id = new DB.ElementId(elementId);
            var document = ModelDocument.InitProjectDocument(null);
            // The explicit cast throws InvalidCastException when the id belongs to another kind of
            // element. An id with no element gives null, which the cast passes on to the
            // constructor.
            var item = (DB.ExportPDFSettings)document.GetElement(id);
            return new(item);
        }

        /// <summary>
        /// Used by CreateSetting to refuse a name that is already taken. FindByName yields null
        /// when no setting has that name.
        /// </summary>
        private static bool Exists(string name, DB.Document document)
        {
            var existingsetting = DB.ExportPDFSettings.FindByName(document, name);
            return existingsetting is not null;
        }

        /// <summary>
        /// Resolves a setting name for ByName. "&lt;in-session&gt;" and "Default" both map to the
        /// setting named "Default", and any other name is looked up as given and can come back
        /// null.
        /// </summary>
        private static DB.ExportPDFSettings FindSetting(string name, DB.Document document)
        {
            DB.ExportPDFSettings current;
            if (name == "<in-session>" || name == "Default")
            {
                current = DB.ExportPDFSettings.FindByName(document, "Default");
                // If no "Default" setting exists yet, one is created from fresh PDFExportOptions
                // inside its own transaction. For example, the first ByName("<in-session>") in
                // such a model creates "Default" and returns it, and later calls find it.
                if (current is null)
                {
                    var Option = new DB.PDFExportOptions();
                    Services.TransactionEnsure(document, "Created default ExportOption");
                    current = DB.ExportPDFSettings.Create(document, "Default", Option);
                    Services.TransactionClose();
                }
            }
            else
            {
                current = DB.ExportPDFSettings.FindByName(document, name);
            }
            return current;
        }

        /// <summary>
        /// Changes the passed option object in place and returns it. Each Enum argument is cast
        /// directly to its Revit enum type, so a value of another enum type fails at the cast.
        /// </summary>
        internal static DB.PDFExportOptions DefaultOption(
            DB.PDFExportOptions option,
            string unitSystem,
            Enum paperZize,
            Enum pageOrientation,
            Enum paperPlacement,
            Enum marginType,
            double[] margin,
            Enum zoomType,
            Int32 zoom)
        {
            // The paper format is assigned only when the underlying value is nonzero. A zero value
            // keeps the format the option already has: the defaults of new options in
            // CreateSetting, or the setting's current format in ChangeSetting.
            if ((DB.ExportPaperFormat)paperZize != 0)
            {
                option.PaperFormat = (DB.ExportPaperFormat)paperZize;
            }
            option.PaperOrientation = (DB.PageOrientationType)pageOrientation;
            option.PaperPlacement = (DB.PaperPlacementType)paperPlacement;

            // The margin type is always stored, but the offsets are written only for a nonzero
            // margin type. Otherwise the existing OriginOffsetX and OriginOffsetY stay as they
            // are.
            option.MarginType = (DB.MarginType)marginType;
            if ((DB.MarginType)marginType != 0)
            {
                // unitSystem is the DisplayUnitSystem enum name, so this compares exactly against
                // "METRIC". Every other value takes the branch that stores the margins
                // unconverted.
                if (unitSystem == "METRIC")
                {
                    // Reads margin[0] and margin[1], so the array needs at least two entries; the
                    // public callers demand exactly two. For a metric model, margin [1, 2] becomes
                    // OriginOffsetX = 1 * 12 * factor and OriginOffsetY = 2 * 12 * factor, where
                    // factor is what Specimens.ToInternalUnits returns for Length.
                    option.OriginOffsetX = margin[0] * 12 * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                    option.OriginOffsetY = margin[1] * 12 * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                }
                else
                {
                    // For an imperial model the numbers are copied as given. For example, [0.5,
                    // 0.25] stores offsets of 0.5 and 0.25.
                    option.OriginOffsetX = margin[0];
                    option.OriginOffsetY = margin[1];
                }
            }
            // The type pattern means the zoom settings change only when a ZoomType value is
            // passed. ZoomPercentage is written only for ZoomType.Zoom, so the zoom argument is
            // ignored for any other zoom type.
            if (zoomType is DB.ZoomType)
            {
                option.ZoomType = (DB.ZoomType)zoomType;
                if ((DB.ZoomType)zoomType == DB.ZoomType.Zoom)
                    option.ZoomPercentage = zoom;
            }
            return option;
        }

        /// <summary>
        /// Returns a deferred query; nothing is collected until the caller enumerates it, as
        /// InDocument does with ToList. OfType turns the collector into a typed sequence of
        /// settings elements.
        /// </summary>
        internal static IEnumerable<DB.ExportPDFSettings> Collector(DB.Document document)
        {
            var filter = new DB.ElementClassFilter(typeof(DB.ExportPDFSettings));
            var collector = new DB.FilteredElementCollector(document);
            return collector
                .WherePasses(filter)
                .OfType<DB.ExportPDFSettings>();
        }

        /// <summary>
        /// Get PDF export setting by name.
        /// </summary>
        /// <param name="name"> PDF export setting name </param>
        /// <returns> PDFexport </returns>
        [NodeCategory("Create")]
        public static PDFexport ByName(string name)
        {
            // Uses InitGenericDocument, whereas the other nodes use InitProjectDocument. A name
            // that matches nothing, other than "<in-session>" or "Default", passes a null element
            // to the constructor.
            var document = ModelDocument.InitGenericDocument(null);
            var item = FindSetting(name, document);
            return new(item);
        }

        /// <summary>
        /// Gets all PDF export setting in the document.
        /// </summary>
        /// <param name="document">Revit Document</param>
        /// <returns>PDFexport</returns>
        [NodeCategory("Query")]
        public static List<PDFexport> InDocument([DefaultArgument("null")] Revit.Application.Document document)
            => Collector(ModelDocument.InitProjectDocument(document)).
            Select(x => new PDFexport(x)).
            ToList();

        /// <summary>
        /// Create PDF export setting with unspecified arguments using default value.
        /// </summary>
        /// <param name="name">Export Setting name</param>
        /// <param name="paperZize">Paper Size</param>
        /// <param name="pageOrientation">Page Orientation</param>
        /// <param name="paperPlacement">Paper Placement</param>
        /// <param name="marginType">Margin Type</param>
        /// <param name="margin">Paper Margin array : [ X , Y ]</param>
        /// <param name="zoomType">Zoom Type</param>
        /// <param name="zoom">Zoom Percentage</param>
        /// <returns>PDFexport</returns>
        [NodeCategory("Create")]
        public static PDFexport CreateSetting(
            string name,
            [DefaultArgument("Enums.Revit(\"ExportPaperFormat.Default\")")] Enum paperZize,
            [DefaultArgument("Enums.Revit(\"PageOrientationType.Landscape\")")] Enum pageOrientation,
            [DefaultArgument("Enums.Revit(\"PaperPlacementType.Margins\")")] Enum paperPlacement,
            [DefaultArgument("Enums.Revit(\"MarginType.NoMargin\")")] Enum marginType,
            [DefaultArgument("[0, 0]")] double[] margin,
            [DefaultArgument("Enums.Revit(\"ZoomType.Zoom\")")] Enum zoomType,
            [DefaultArgument("100")] Int32 zoom)
        {
            // All checks below run before any transaction is opened, so a rejected call leaves the
            // model untouched.
            var document = ModelDocument.InitProjectDocument(null);

            if (Exists(name, document))
                throw new ArgumentException(Notification.PrintSettingExist);
            // The margin array must hold exactly an X and a Y value, because DefaultOption indexes
            // positions 0 and 1.
            if (margin.Length != 2)
                throw new ArgumentException(Notification.PrintMarginMismatch);

            // These enum arguments are checked with Enums.Verify against the Revit enum types they
            // are cast to in DefaultOption.
            Enums.Verify(pageOrientation, typeof(DB.PageOrientationType));
            Enums.Verify(paperPlacement, typeof(DB.PaperPlacementType));
            Enums.Verify(marginType, typeof(DB.MarginType));
            Enums.Verify(zoomType, typeof(DB.ZoomType));

            // Builds the transaction name from reflection; here it evaluates to
            // "PDFexport.CreateSetting". The null-conditional operators keep a missing declaring
            // type from throwing.
            var method = $"{MethodBase.GetCurrentMethod()?.DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";

            //Get UnitSystem
            var unitSystem = document.DisplayUnitSystem.ToString(); // METRIC or IMPERIAL

            //Create PDF Export Option
            var option = new DB.PDFExportOptions();
            // Starts from new PDFExportOptions, so any property that DefaultOption does not set
            // keeps the library default.
            option = DefaultOption(
                option,
                unitSystem,
                paperZize,
                pageOrientation,
                paperPlacement,
                marginType,
                margin,
                zoomType,
                zoom);

            //Create Setting
            DB.ExportPDFSettings exportPDFSetting;

            // The Create call is the only change made inside this transaction, which is opened and
            // closed around it.
            Services.TransactionEnsure(document, method);
            exportPDFSetting = DB.ExportPDFSettings.Create(document, name, option);
            Services.TransactionClose();

            return new(exportPDFSetting);
        }

        /// <summary>
        /// Change PDF export setting apperance setting.
        /// </summary>
        /// <param name="exportSetting">PDF Export Setting</param>
        /// <param name="paperZize">Paper Size</param>
        /// <param name="pageOrientation">Page Orientation</param>
        /// <param name="paperPlacement">Paper Placement</param>
        /// <param name="marginType">Margin Type</param>
        /// <param name="margin">Paper Margin array : [ X , Y ]</param>
        /// <param name="zoomType">Zoom Type</param>
        /// <param name="zoom">Zoom Percentage</param>
        /// <returns>PDFexport</returns>
        public static PDFexport ChangeSetting(
            PDFexport exportSetting,
            [DefaultArgument("Enums.Revit(\"ExportPaperFormat.Default\")")] Enum paperZize,
            [DefaultArgument("Enums.Revit(\"PageOrientationType.Landscape\")")] Enum pageOrientation,
            [DefaultArgument("Enums.Revit(\"PaperPlacementType.Margins\")")] Enum paperPlacement,
            [DefaultArgument("Enums.Revit(\"MarginType.NoMargin\")")] Enum marginType,
            [DefaultArgument("[0, 0]")] double[] margin,
            [DefaultArgument("Enums.Revit(\"ZoomType.Zoom\")")] Enum zoomType,
            [DefaultArgument("100")] Int32 zoom)
        {
            // Unlike CreateSetting, there is no name check, because this changes a setting that
            // already exists.
            if (margin.Length != 2)
                throw new ArgumentException(Notification.PrintMarginMismatch);

            Enums.Verify(pageOrientation, typeof(DB.PageOrientationType));
            Enums.Verify(paperPlacement, typeof(DB.PaperPlacementType));
            Enums.Verify(marginType, typeof(DB.MarginType));
            Enums.Verify(zoomType, typeof(DB.ZoomType));

            // The current options are read from the setting, so properties outside DefaultOption's
            // reach, such as the raster and visibility flags, keep their present values.
            var setting = exportSetting.WrappedType;

            //Get PDF Export Option
            var option = setting.GetOptions();

            //Get UnitSystem
            var document = ModelDocument.InitProjectDocument(null);
            // The unit system comes from the document that InitProjectDocument returns for null,
            // not from the setting's own Document.
            var unitSystem = document.DisplayUnitSystem.ToString(); // METRIC or IMPERIAL

            //Create PDF Export Option
            option = DefaultOption(
                option,
                unitSystem,
                paperZize,
                pageOrientation,
                paperPlacement,
                marginType,
                margin,
                zoomType,
                zoom);

            // The changes made to option reach the stored setting through this call, and the
            // returned wrapper refers to the same element.
            setting.SetOptions(option);

            return new(setting);
        }

        /// <summary>
        /// Change PDF export setting options.
        /// </summary>
        /// <param name="exportSetting">PDF Export Setting</param>
        /// <param name="viewLinksinBlue">ViewLinksinBlue</param>
        /// <param name="hideReforWorkPlanes">HideReferencePlane</param>
        /// <param name="hideUnreferencedViewTags">HideUnreferencedViewTags</param>
        /// <param name="maskCoincidentLines">MaskCoincidentLines</param>
        /// <param name="hideScopeBoxes">HideScopeBoxes</param>
        /// <param name="hideCropBoundaries">HideCropBoundaries</param>
        /// <param name="replaceHalftoneWithThinLines">ReplaceHalftoneWithThinLines</param>
        /// <param name="createOutputUsing">AlwaysUseRaster</param>
        /// <param name="rasterQuality">RasterQuality</param>
        /// <param name="colorDepth">ColorDepth</param>
        /// <returns></returns>
        public static PDFexport SetOptions(
            PDFexport exportSetting,
            [DefaultArgument("false")] Boolean viewLinksinBlue,
            [DefaultArgument("true")] Boolean hideReforWorkPlanes,
            [DefaultArgument("false")] Boolean hideUnreferencedViewTags,
            [DefaultArgument("false")] Boolean maskCoincidentLines,
            [DefaultArgument("true")] Boolean hideScopeBoxes,
            [DefaultArgument("true")] Boolean hideCropBoundaries,
            [DefaultArgument("false")] Boolean replaceHalftoneWithThinLines,
            [DefaultArgument("false")] Boolean createOutputUsing,
            [DefaultArgument("Enums.Revit(\"RasterQualityType.High\")")] Enum rasterQuality,
            [DefaultArgument("Enums.Revit(\"ColorDepthType.Color\")")] Enum colorDepth
            )
        {
            // Both enums are checked before the casts further down.
            Enums.Verify(rasterQuality, typeof(DB.RasterQualityType)); //DPI
            Enums.Verify(colorDepth, typeof(DB.ColorDepthType)); //BlackLine

            var setting = exportSetting.WrappedType;
            // Starts from the setting's current options, so the paper, margin and zoom values set
            // by ChangeSetting are kept.
            var option = setting.GetOptions();

            option.ViewLinksInBlue = viewLinksinBlue;
            option.HideReferencePlane = hideReforWorkPlanes;
            option.HideUnreferencedViewTags = hideUnreferencedViewTags;
            option.MaskCoincidentLines = maskCoincidentLines;
            option.HideScopeBoxes = hideScopeBoxes;
            option.HideCropBoundaries = hideCropBoundaries;
            option.ReplaceHalftoneWithThinLines = replaceHalftoneWithThinLines;
            // The createOutputUsing flag is stored as AlwaysUseRaster; true selects raster output.
            option.AlwaysUseRaster = createOutputUsing;
            option.RasterQuality = (DB.RasterQualityType)rasterQuality;
            option.ColorDepth = (DB.ColorDepthType)colorDepth;

            // Writes all ten values back in one call, and the returned wrapper refers to the same
            // element.
            setting.SetOptions(option);

            return new(setting);
        }

        /// <summary>
        /// Delete PDF export setting.
        /// </summary>
        /// <param name="exportSetting">PDF Export Setting</param>
        public static void DeleteSetting(PDFexport exportSetting)
        {
            // Evaluates to "PDFexport.DeleteSetting" and names the transaction below.
            var method = $"{MethodBase.GetCurrentMethod()?.DeclaringType?.Name}.{MethodBase.GetCurrentMethod()?.Name}";

            //Delete PDF Export Setting
            var document = ModelDocument.InitProjectDocument(null);
            Services.TransactionEnsure(document, method);
            // The element is deleted by id in the document from InitProjectDocument(null). After
            // this, the passed wrapper still holds a reference to an element that is no longer in
            // the model.
            document.Delete(exportSetting.WrappedType.Id);
            Services.TransactionClose();
        }

        /// <summary>
        /// Get PDF paper sizes.
        /// </summary>
        /// <returns>PDF PaperSize</returns>
        [NodeCategory("Query")]
        public static string[] PaperSize()
            => Enum.GetNames(typeof(DB.ExportPaperFormat));

        /// <summary>
        /// Export current active view to PDF file.
        /// </summary>
        /// <param name="view">Export view list</param>
        /// <param name="combine">Output to a single file</param>
        /// <param name="fileName">Export file name without extension (only applies if combine output is true)</param>
        /// <param name="pathName">Export file path without filename. Default current model path directory</param>
        /// <param name="exportSetting">PDF export setting</param>
        /// <param name="exportQuality">PDF Export Quality</param>
        public static void ByView(
            [DefaultArgument("null")] List<Element> view,
            [DefaultArgument("false")] Boolean combine,
            [DefaultArgument("null")] string fileName,
            [DefaultArgument("null")] string pathName,
            [DefaultArgument("PDFexport.ByName(\"<in-session>\")")] PDFexport exportSetting,
            [DefaultArgument("Enums.Revit(\"PDFExportQualityType.DPI600\")")] Enum exportQuality)
        {
            Enums.Verify(exportQuality, typeof(DB.PDFExportQualityType));

            // The export runs in the setting's own document, and the view ids below are resolved
            // there.
            var document = exportSetting.WrappedType.Document;

            // A null list is replaced by the active view alone, converted to a Dynamo element. An
            // empty list is kept as it is.
            view ??= [Internals.Convert.ToDynamoType(document.ActiveView)];

            var exportViews = view.
                Select(x => x.InternalElement.Id).
                ToList();

            // Combine and quality are set on the options passed to Export. They are not written
            // back with SetOptions here.
            var option = exportSetting.WrappedType.GetOptions();
            option.Combine = combine;
            option.ExportQuality = (DB.PDFExportQualityType)exportQuality;

            // The file name is set only when views are combined into one file. A null fileName
            // falls back to the document title, so a model titled Tower gives Tower.
            if (combine)
            {
                if (fileName is null) option.FileName = document.Title;
                else option.FileName = fileName;
            }

            // A null path defaults to the folder of the model file; for example, folder\Tower.rvt
            // exports into folder.
            pathName ??= System.IO.Path.GetDirectoryName(document.PathName);

            document.Export(pathName, exportViews, option);
        }

        /// <summary>
        /// Export View Sheet Set to PDF file.
        /// </summary>
        /// <param name="viewSheetSet">View Sheet Set</param>
        /// <param name="combine">Output to a single file</param>
        /// <param name="fileName">Export file name without extension (only applies if combine output is true)</param>
        /// <param name="pathName">Export file path without filename. Default current model path directory</param>
        /// <param name="exportSetting">PDF export setting</param>
        /// <param name="exportQuality">PDF Export Quality</param>
        public static void ByViewSheetSet(
            Element viewSheetSet,
            [DefaultArgument("false")] Boolean combine,
            [DefaultArgument("null")] string fileName,
            [DefaultArgument("null")] string pathName,
            [DefaultArgument("PDFexport.ByName(\"<in-session>\")")] PDFexport exportSetting,
            [DefaultArgument("Enums.Revit(\"PDFExportQualityType.DPI600\")")] Enum exportQuality)
        {
            Enums.Verify(exportQuality, typeof(DB.PDFExportQualityType));

            var document = exportSetting.WrappedType.Document;
            // The cast throws InvalidCastException when the element is not a ViewSheetSet.
            var sheetSet = (DB.ViewSheetSet)viewSheetSet.InternalElement;

            // Views is a non-generic view set, so OfType both types and filters its items. The ids
            // follow the set's enumeration order.
            var exportViews = sheetSet.Views.
                OfType<DB.View>().
                Select(x => x.Id).
                ToList();

            // Options are built as in ByView: the setting's options with combine and quality
            // overlaid for this export only.
            var option = exportSetting.WrappedType.GetOptions();
            option.Combine = combine;
            option.ExportQuality = (DB.PDFExportQualityType)exportQuality;

            // As in ByView, the file name applies only to combined output and falls back to the
            // document title.
            if (combine)
            {
                if (fileName is null) option.FileName = document.Title;
                else option.FileName = fileName;
            }

            // A null path again defaults to the folder that holds the model file.
            pathName ??= System.IO.Path.GetDirectoryName(document.PathName);

            document.Export(pathName, exportViews, option);
        }
    }
}
