using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.AdeskApp;
using Orchid.Internals;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Color = DSCore.Color;
using Convert = Orchid.Internals.Convert;
using Document = Revit.Application.Document;
using Element = Revit.Elements.Element;

namespace Orchid.RevitProject.Common
{
    /// <summary>
    /// A node library of static methods that create, query and edit export option elements in a
    /// Revit project.
    /// </summary>
    public class ExportOption
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so only its static
        /// nodes are offered.
        /// </summary>
        private ExportOption()
        {
            
        }


        #region CreateDWGOption

        /// <summary>
        /// The line type and hatch pattern files resolve under the folder returned by
        /// ApplicationFolder. Reference planes, scope boxes and unreferenced view tags are hidden
        /// by default.
        /// </summary>
        private static DWGExportOptions DWGdefaults()
        {
            var adeskFolder = Orchid.AdeskApp.Revit.ApplicationFolder();
            return new DWGExportOptions()
            {
                // ReSharper disable once StringLiteralTypo
                LinetypesFileName = Path.Combine(adeskFolder, @"ACADInterop\acdbiso.lin"),
                HatchPatternsFileName = Path.Combine(adeskFolder, @"ACADInterop\acdbiso.pat"),
                HideReferencePlane = true,
                HideScopeBox = true,
                HideUnreferenceViewTags = true
            };
        }

        // ReSharper disable once UnusedMember.Local
        private static DWGExportOptions DXFdefaults()
        {
            // Holds the same values as DWGdefaults. The deprecated DXF nodes build their options
            // from it.
            var adeskFolder = Orchid.AdeskApp.Revit.ApplicationFolder();
            return new DWGExportOptions()
            {
                // ReSharper disable once StringLiteralTypo
                LinetypesFileName = Path.Combine(adeskFolder, @"ACADInterop\acdbiso.lin"),
                HatchPatternsFileName = Path.Combine(adeskFolder, @"ACADInterop\acdbiso.pat"),
                HideReferencePlane = true,
                HideScopeBox = true,
                HideUnreferenceViewTags = true
            };
        }

        /// <summary>
        /// Creates a DWG (Acad) ExportOption
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="name">Name of this ExportOption</param>
        /// <param name="propOverride">Override the entiry properties. Incorporate using of the "XXXLayer" node. 
        /// Available properties: UseDeviceColor(but layer mapping is ignored),
        /// ByEntity (override color, linestyle, lineweight, materail, visibility),
        /// ByLayer(override color,linestyle,lineweight,visibility),
        /// ByView (override color, linestyle, lineweight, materail)
        /// </param>
        /// <param name="layerMapping">Change the layer mapping used to map Revit Categories to DWG layer. Use a pure text 
        /// file according to the format specified by the wizard. You File Explore to find out where the wizard saved your 
        /// layer mappings.</param>
        /// <returns name="ExportOption">DWG (Acad) ExportOption</returns>
        [NodeCategory("Create")]
        // ReSharper disable once InconsistentNaming
        public static Element CreateAcadOption(
            [DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("null")]
            string propOverride,
            [DefaultArgument("null")] string layerMapping
        )
        {
            // The method name serves as the transaction name passed to TransactionEnsure.
            const string methodName = nameof(ExportOption) + "." + nameof(CreateAcadOption);
            // init revit 
            var doc = Document.InitProjectDocument(document);
            // init options
            var opt = DWGdefaults();
            // manipulate options
            if(propOverride != null)
                opt.PropOverrides = (PropOverrideMode)Services.ParseToEnum(typeof(PropOverrideMode),propOverride);
            // The layer mapping is taken as given. A null keeps the mapping set by the defaults.
            if (layerMapping != null)
                opt.LayerMapping = layerMapping;
            // Revit allows Delete and Create only inside an open transaction. That is why the
            // transaction starts after the options are parsed, so a parse failure throws before
            // the document is touched.
            Services.TransactionEnsure(doc, methodName);
            // find and delete one already exists
            var findAlready = ExportDWGSettings.FindByName(doc, name);
            // An existing settings element with the same name is deleted before creation, so each
            // name maps to one element. The returned element always holds exactly the options
            // built above, not a mix with older values.
            if(findAlready != null)
                doc.Delete(findAlready.Id);
            // create a new one
            var dwg = ExportDWGSettings.Create(doc, name, opt);
            // The transaction is closed before the return. The new element's Id stays valid
            // afterwards and is wrapped as a Dynamo element.
            Services.TransactionClose();
            // return
            return Convert.ToDynamoType(dwg.Id);
        }

        /// <summary>
        /// Set up settings for an Acad ExportOption
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="option">Acad ExportOption element</param>
        /// <param name="lineScaling">Select the line scale when output</param>
        /// <param name="linetypesFile">Override line type (*.lin) file. Load lin definition to host project. AutoCAD default when set to "null"</param>
        /// <param name="hatchPatternsFile">Override hatch pattern (*.pat) file. Load hatch definition to host project. AutoCAD default when set to "null"</param>
        /// <param name="hatchBackgroundColor">When using hatch pattern, set the hatch background color. Use Color.ByARGB node</param>
        /// <param name="textTreatment">Change how text is exported</param>
        /// <param name="colorMode">Change the color displayed and plot/print in the output/printed DWG</param>
        /// <param name="exportOfSolids">Select the way to export 3d-solids from Revit to other design apps</param>
        /// <param name="targetUnit">Select the unit to export</param>
        /// <param name="sharedCoordinate">In Revit, use real world coordinate system instead of Revit project base point coordinate</param>
        /// <returns name="ExportOption">Aocad ExportOption with settings</returns>
        // ReSharper disable once InconsistentNaming
        public static Element AcadOptionSettings(
            [DefaultArgument("null")] Revit.Application.Document document, Element option,
            [DefaultArgument("Util.Def(\"LineScaling.ViewScale\")")]
            object lineScaling,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string linetypesFile,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string hatchPatternsFile,
            [DefaultArgument("null")]
            Color hatchBackgroundColor,
            [DefaultArgument("null")]
            string textTreatment,
            [DefaultArgument("null")]
            string colorMode,
            [DefaultArgument("null")]
            string exportOfSolids,
            [DefaultArgument("null")]
            string targetUnit,
            [DefaultArgument("false")]
            bool sharedCoordinate
        )
        {
            // The method name serves as the transaction name passed to TransactionEnsure.
            const string methodName = nameof(ExportOption) + "." + nameof(AcadOptionSettings);
            // init revit 
            var doc = Document.InitProjectDocument(document);
            // init options
            var predefined = DWGExportOptions.GetPredefinedOptions(doc, option.Name);
            // ReSharper disable once InconsistentNaming
            var exportDwgSetting = option.InternalElement as ExportDWGSettings;
            // Edits to opt reach the element only through SetDWGExportOptions further down. Until
            // then, the stored settings are unchanged.
            var opt = exportDwgSetting.GetDWGExportOptions();
            // manipulate options
            opt.LineScaling = (LineScaling)Services.ParseToEnum(typeof(LineScaling),lineScaling);
            if (linetypesFile != null)
                opt.LinetypesFileName = linetypesFile;
            if (hatchPatternsFile != null)
                opt.HatchPatternsFileName = hatchPatternsFile;
            if (hatchBackgroundColor != null)
            {
                // Only red, green and blue are copied from the Dynamo color. Any alpha value it
                // carries does not reach the Revit color.
                var col = new global::Autodesk.Revit.DB.Color(hatchBackgroundColor.Red, hatchBackgroundColor.Green, hatchBackgroundColor.Blue);
                // The background flag is switched on only when a color is given. A null color
                // leaves both the flag and the stored color as they were.
                opt.UseHatchBackgroundColor = true;
                opt.HatchBackgroundColor = col;
            }
            if (textTreatment != null)
                opt.TextTreatment = (TextTreatment)Services.ParseToEnum(typeof(TextTreatment),textTreatment);
            if(colorMode!=null)
                opt.Colors = (ExportColorMode)Services.ParseToEnum(typeof(ExportColorMode),colorMode);
            if (exportOfSolids != null)
                opt.ExportOfSolids = (SolidGeometry)Services.ParseToEnum(typeof(SolidGeometry),exportOfSolids);
            if(targetUnit!=null)
                opt.TargetUnit = (ExportUnit)Services.ParseToEnum(typeof(ExportUnit),targetUnit);
            // Shared coordinates are always written. Leaving the input at its default resets an
            // earlier true back to false.
            opt.SharedCoords = sharedCoordinate;
            // All parsing happens before the transaction, so an unknown enum name fails without an
            // open transaction left behind.
            Services.TransactionEnsure(doc, methodName);
            exportDwgSetting.SetDWGExportOptions(opt);
            Services.TransactionClose();
            return option;
        }



        /// <summary>
        /// Set up general settings to an Acad ExportOption
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="option">Acad ExportOption element</param>
        /// <param name="exportingAreas">Export areas and area schemes as polyline instead of areas.</param>
        /// <param name="nonplotSuffix">Export non-plotting layers using the specified suffix. If not specified, do not set the non-plotting layers</param>
        /// <param name="hideScopeBox">Do not export Revit scope boxes</param>
        /// <param name="hideReferencePlane">Do not export Revit reference planes</param>
        /// <param name="hideUnreferenceViewTags">Do not export Revit tags thhat do not reference objects in the view</param>
        /// <param name="preserveCoincidentLines">Do not overscore coincident lines when exporting. Coincident lines may appear transparent in non-Autodesk DWG viewers</param>
        /// <param name="mergedViews">If true, export Revit views as sheets merging Revit elements on those views into layouts in the output DWG files.</param>
        /// <param name="fileVersion">Select the Autodesk file version for output.</param>
        /// <returns name="ExportOption">ExportOption</returns>
        public static Element AcadOptionGenerel(
            [DefaultArgument("null")] Revit.Application.Document document, Element option,
            [DefaultArgument("false")] bool exportingAreas,
            [DefaultArgument("null")] string nonplotSuffix,
            [DefaultArgument("true")] bool hideScopeBox,
            [DefaultArgument("true")] bool hideReferencePlane,
            [DefaultArgument("true")] bool hideUnreferenceViewTags,
            [DefaultArgument("false")] bool preserveCoincidentLines,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("\"Default\"")]
            object fileVersion
        )
        {
            // The method name serves as the transaction name passed to TransactionEnsure.
            const string methodName = nameof(ExportOption) + "." + nameof(AcadOptionGenerel);
            // init revit 
            var doc = Document.InitProjectDocument(document);
            // init options
            var predefined = DWGExportOptions.GetPredefinedOptions(doc, option.Name);
            // As in AcadOptionSettings, the option must wrap an ExportDWGSettings element, or the
            // next line throws.
            var exportDwgSetting = option.InternalElement as ExportDWGSettings;
            var opt = exportDwgSetting.GetDWGExportOptions();
            // manipulate options
            opt.ExportingAreas = exportingAreas;
            // A null suffix leaves MarkNonplotLayers and the existing suffix untouched. It does
            // not switch off non-plot marking set earlier.
            if (nonplotSuffix != null)
            {
                opt.MarkNonplotLayers = true;
                opt.NonplotSuffix = nonplotSuffix;
            }
            // These flags are always overwritten from the inputs. Their defaults mirror
            // DWGdefaults, so calling with defaults restores those values.
            opt.HideScopeBox = hideScopeBox;
            opt.HideReferencePlane = hideReferencePlane;
            opt.HideUnreferenceViewTags = hideUnreferenceViewTags;
            opt.PreserveCoincidentLines = preserveCoincidentLines;
            opt.MergedViews = mergedViews;
            // The file version is always parsed and written. The default argument is the text
            // "Default", passed to the parser as given.
            opt.FileVersion = (ACADVersion) Services.ParseToEnum(typeof(ACADVersion),fileVersion);
            // As in AcadOptionSettings, the transaction wraps only the write-back, after every
            // value has been parsed.
            Services.TransactionEnsure(doc, methodName);
            exportDwgSetting.SetDWGExportOptions(opt);
            Services.TransactionClose();
            return option;
        }

        /// <summary>
        /// Get All Acad (DWG) Export Options within the project
        /// </summary>
        /// <returns name="OptionList">List of Acad ExportOption</returns>
        [NodeCategory("Query")]
        // ReSharper disable once InconsistentNaming
        public static List<Element> AcadOptions()
        {
            // This query always reads the active project, since it takes no document input.
            var doc = Document.InitProjectDocument(null);
            // The class filter narrows the collector to DWG settings elements. OfType then gives
            // the typed sequence, each wrapped by its Id.
            var filter = new ElementClassFilter(typeof(ExportDWGSettings));
            return new FilteredElementCollector(doc)
                .WherePasses(filter)
                .OfType<ExportDWGSettings>()
                .Select(x => Convert.ToDynamoType(x.Id))
                .ToList();
        }

        /// <summary>
        /// Get Acad (DWG) Export Option by Name
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="name">Name of the ExportOption</param>
        /// <returns name="ExportOption">ExportOption, null if not found</returns>
        // ReSharper disable once InconsistentNaming
        public static Element AcadByName([DefaultArgument("null")] Revit.Application.Document document, string name)
        {
            var doc = Document.InitProjectDocument(document);
            var filter = new ElementClassFilter(typeof(ExportDWGSettings));
            // The match is by exact, case-sensitive name. If several elements share a name, the
            // first in collector order is taken. e is null when none matches.
            var e = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .FirstOrDefault(x =>  x.Name == name);
            
            // The found element is passed to the conversion directly, while the other lookups pass
            // its Id.
            return Convert.ToDynamoType(e);
        }

        #endregion

        #region Deprecated DWG Options

        /// <summary>
        /// Creates DWG settings from the defaults with only merged views and file version applied,
        /// replacing any element of the same name.
        /// </summary>
        [Obsolete("\"ExportOption.CreateDWGOption\" is deprecated, please use another Acad ExportOption node!")]
        public static Element CreateDWGOption([DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("\"Default\"")]
            object fileVersion)
        {
            const string methodName = nameof(ExportOption) + "." + nameof(CreateDWGOption);
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);

            // Options start from the defaults, not from an existing element of that name. Settings
            // not passed here are reset when the old element is replaced.
            var opt = DWGdefaults();
            opt.MergedViews = mergedViews;
            opt.FileVersion = (ACADVersion) Services.ParseToEnum(typeof(ACADVersion), fileVersion);
            Services.TransactionEnsure(doc, methodName);
            var findAlready = ExportDWGSettings.FindByName(doc, name);
            if (findAlready != null)
                doc.Delete(findAlready.Id);
            var dwg = ExportDWGSettings.Create(doc, name, opt);
            Services.TransactionClose();
            return Convert.ToDynamoType(dwg.Id);
        }

        /// <summary>
        /// Creates DWG settings with file paths, line scaling and shared coordinates applied,
        /// replacing any element of the same name.
        /// </summary>
        [Obsolete("\"ExportOption.CreateDWGOption\" is deprecated, please use another Acad ExportOption node!")]
        public static Element CreateDWGOption([DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("\"Default\"")]
            object fileVersion,
            [DefaultArgument("\"ViewScale\"")]
            object lineScaling,
            [DefaultArgument("null")] string layerMapping,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string linetypesFile,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string hatchPatternsFile,
            [DefaultArgument("false")] bool sharedCoordinate
            )
        {
            const string methodName = nameof(ExportOption) + "." + nameof(CreateDWGOption);
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);

            // Each optional file or mapping is applied only when given. Otherwise, the default
            // paths from DWGdefaults stay in place.
            var opt = DWGdefaults();

            opt.MergedViews = mergedViews;
            opt.FileVersion = (ACADVersion) Services.ParseToEnum(typeof(ACADVersion),fileVersion);
            opt.LineScaling = (LineScaling)Services.ParseToEnum(typeof(LineScaling),lineScaling);
            if (layerMapping != null)
                opt.LayerMapping = layerMapping;
            if (linetypesFile != null)
                opt.LinetypesFileName = linetypesFile;
            if (hatchPatternsFile != null)
                opt.HatchPatternsFileName = hatchPatternsFile;
            opt.SharedCoords = sharedCoordinate;

            Services.TransactionEnsure(doc, methodName);
            var findAlready = ExportDWGSettings.FindByName(doc, name);
            if (findAlready != null)
                doc.Delete(findAlready.Id);
            var dwg = ExportDWGSettings.Create(doc, name, opt);
            Services.TransactionClose();
            return Convert.ToDynamoType(dwg.Id);

        }

        /// <summary>
        /// Creates DXF settings from the defaults with only merged views and file version applied,
        /// replacing any element of the same name.
        /// </summary>
        [Obsolete("\"ExportOption.CreateDXFOption\" is deprecated, please use another Acad ExportOption node!")]
        public static Element CreateDXFOption([DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("\"Default\"")]
            object fileVersion)
        {
            const string methodName = nameof(ExportOption) + "." + nameof(CreateDXFOption);
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);

            // DXF options use the same DWGExportOptions type and are stored as ExportDWGSettings.
            // They are therefore listed by AcadOptions and found by AcadByName as well.
            var opt = DXFdefaults();
            opt.MergedViews = mergedViews;
            opt.FileVersion = (ACADVersion) Services.ParseToEnum(typeof(ACADVersion),fileVersion);

            Services.TransactionEnsure(doc, methodName);
            var findAlready = ExportDWGSettings.FindByName(doc, name);
            if (findAlready != null)
                doc.Delete(findAlready.Id);
            var dwg = ExportDWGSettings.Create(doc, name, opt);
            Services.TransactionClose();
            return Convert.ToDynamoType(dwg.Id);
        }

        /// <summary>
        /// Creates DXF settings with file paths, line scaling and shared coordinates applied,
        /// replacing any element of the same name.
        /// </summary>
        [Obsolete("\"ExportOption.CreateDXFOption\" is deprecated, please use another Acad ExportOption node!")]
        public static Element CreateDXFOption([DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("\"Default\"")]
            object fileVersion,
            [DefaultArgument("\"ViewScale\"")]
            object lineScaling,
            [DefaultArgument("null")] string layerMapping,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string linetypesFile,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string hatchPatternsFile,
            [DefaultArgument("false")] bool sharedCoordinate
        )
        {
            const string methodName = nameof(ExportOption) + "." + nameof(CreateDXFOption);
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);

            // Same flow as the DWG overload: defaults, then optional overrides, then replace by
            // name inside one transaction.
            var opt = DXFdefaults();

            opt.MergedViews = mergedViews;
            opt.FileVersion = (ACADVersion) Services.ParseToEnum(typeof(ACADVersion),fileVersion);
            opt.LineScaling = (LineScaling)Services.ParseToEnum(typeof(LineScaling),lineScaling);
            if (layerMapping != null)
                opt.LayerMapping = layerMapping;
            if (linetypesFile != null)
                opt.LinetypesFileName = linetypesFile;
            if (hatchPatternsFile != null)
                opt.HatchPatternsFileName = hatchPatternsFile;
            opt.SharedCoords = sharedCoordinate;

            Services.TransactionEnsure(doc, methodName);
            var findAlready = ExportDWGSettings.FindByName(doc, name);
            if (findAlready != null)
                doc.Delete(findAlready.Id);
            var dwg = ExportDWGSettings.Create(doc, name, opt);
            Services.TransactionClose();
            return Convert.ToDynamoType(dwg.Id);
        }

        [Obsolete("\"ExportOption.DWG\" is deprecated, please use another Acad ExportOption node!")]
        public static List<Element> DWG()
        {
            // Same query as AcadOptions, kept for graphs that still use the old node.
            var doc = Document.InitProjectDocument(null);
            var filter = new ElementClassFilter(typeof(ExportDWGSettings));
            return new FilteredElementCollector(doc)
                .WherePasses(filter)
                .OfType<ExportDWGSettings>()
                .Select(x => Convert.ToDynamoType(x.Id))
                .ToList();
        }

        /// <summary>
        /// Looks up DWG settings by exact name in the given or active document.
        /// </summary>
        [Obsolete("\"ExportOption.DWGByName\" is deprecated, please use another Acad ExportOption node!")]
        public static Element DWGByName([DefaultArgument("null")] Revit.Application.Document document, string name)
        {
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);
            var filter = new ElementClassFilter(typeof(ExportDWGSettings));
            var collector = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .OfType<ExportDWGSettings>()
                .Where(x => x.Name == name)
                .FirstOrDefault();
            // Returns null rather than a wrapped element when no settings element has the name.
            return collector == null ? null : Convert.ToDynamoType(collector.Id);
        }

        #endregion

        #region CreateDGNOption

        /// <summary>
        /// The DGN defaults take the seed file and hatch patterns from the ACADInterop folder under
        /// the application folder. MasterUnits and the hide flags are switched on.
        /// </summary>
        private static DGNExportOptions DGNdefaults()
        {
            var adeskFolder = Orchid.AdeskApp.Revit.ApplicationFolder();
            return new DGNExportOptions()
            {
                // ReSharper disable once StringLiteralTypo
                HatchPatternsFileName = Path.Combine(adeskFolder, @"ACADInterop\acdbiso.pat"),
                SeedName = Path.Combine(adeskFolder, @"ACADInterop\V8-Metric-Seed3D.dgn"),
                MasterUnits = true,
                HideReferencePlane = true,
                HideScopeBox = true,
                HideUnreferenceViewTags = true
            };
        }

        /// <summary>
        /// Creates a DGN ExportOption
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="name">Name of this ExportOption</param>
        /// <param name="mergedViews">If true, export Revit views as sheets merging Revit elements on those views into layouts in the output DGN files.</param>
        /// <param name="fileVersion">Select DGN file format version</param>
        /// <returns name="ExportOption">DGN ExportOption</returns>
        [NodeCategory("Create")]
        // ReSharper disable once InconsistentNaming
        public static Element CreateDGNOption(
            [DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("null")]
            object fileVersion
        )
        {
            const string methodName = nameof(ExportOption) + "." + nameof(CreateDGNOption);
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);

            // Building from defaults means a re-created option of the same name loses any settings
            // not passed here.
            var opt = DGNdefaults();
            opt.MergedViews = mergedViews;
            // The file version is always parsed. Its default argument is null, which is handed to
            // the parser as is.
            opt.FileVersion = (DGNFileFormat)Services.ParseToEnum(typeof(DGNFileFormat),fileVersion);
            Services.TransactionEnsure(doc, methodName);
            var findAlready = ExportDGNSettings.FindByName(doc, name);
            if (findAlready != null)
                doc.Delete(findAlready.Id);
            // The old DGN settings of that name are deleted first, so the new element takes the
            // name alone.
            var dgn = ExportDGNSettings.Create(doc, name, opt);
            Services.TransactionClose();
            return Convert.ToDynamoType(dgn.Id);
        }


        /// <summary>
        /// Creates a DGN ExportOption
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="name">Name of this ExportOption</param>
        /// <param name="mergedViews">If true, export Revit views as sheets merging Revit elements on those views into layouts in the output DGN files.</param>
        /// <param name="fileVersion">Select DGN file format version</param>
        /// <param name="layerMapping">Change the layer mapping used to map Revit Categories to DGN file. Use a pure text 
        /// file according to the format specified by the wizard. You File Explore to find out where the wizard saved your 
        /// layer mappings.</param>
        /// <param name="seedName">Name of the seed (template) file used when new DGN files are created</param>
        /// <param name="hatchPatternsFile">Override hatch pattern (*.pat) file. Load hatch definition to host project. AutoCAD default when set to "null"</param>
        /// <returns name="ExportOption">DGN ExportOption</returns>
        [NodeCategory("Create")]
        // ReSharper disable once InconsistentNaming
        public static Element CreateDGNOption(
            [DefaultArgument("null")] Revit.Application.Document document, string name,
            [DefaultArgument("false")] bool mergedViews,
            [DefaultArgument("null")]
            object fileVersion,
            [DefaultArgument("null")] string layerMapping,
            [DefaultArgument("null")] string seedName,
            [DefaultArgument("null")]
            // ReSharper disable once StringLiteralTypo
            string hatchPatternsFile
        )
        {
            const string methodName = nameof(ExportOption) + "." + nameof(CreateDGNOption);
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);

            // Layer mapping, seed file and hatch file override the defaults only when given.
            // Otherwise, the ACADInterop paths remain.
            var opt = DGNdefaults();
            opt.MergedViews = mergedViews;
            opt.FileVersion = (DGNFileFormat)Services.ParseToEnum(typeof(DGNFileFormat),fileVersion);
            if (layerMapping != null)
                opt.LayerMapping = layerMapping;
            if (seedName != null)
                opt.SeedName = seedName;
            if (hatchPatternsFile != null)
                opt.HatchPatternsFileName = hatchPatternsFile;

            Services.TransactionEnsure(doc, methodName);
            var findAlready = ExportDGNSettings.FindByName(doc, name);
            if (findAlready != null)
                doc.Delete(findAlready.Id);
            var dgn = ExportDGNSettings.Create(doc, name, opt);
            Services.TransactionClose();
            return Convert.ToDynamoType(dgn.Id);
        }



        /// <summary>
        /// Get All DGN Export Options within the project
        /// </summary>
        /// <returns name="OptionList">List of DGN ExportOption</returns>
        [NodeCategory("Query")]
        // ReSharper disable once InconsistentNaming
        public static List<Element> DGNOptions()
        {
            var doc = Document.InitProjectDocument(null);
            // Same pattern as AcadOptions, for DGN settings in the active project.
            var filter = new ElementClassFilter(typeof(ExportDGNSettings));
            return new FilteredElementCollector(doc)
                .WherePasses(filter)
                .OfType<ExportDGNSettings>()
                .Select(x => Convert.ToDynamoType(x.Id))
                .ToList();
        }

        /// <summary>
        /// Get DGN Export Option by Name
        /// </summary>
        /// <param name="document">Pass Revit document, using null, will operate on active document; using elements within project, will operate on active document; Otherwise, open a new app</param>
        /// <param name="name">Name of the ExportOption</param>
        /// <returns name="ExportOption">ExportOption, null if not found</returns>
        public static Element DGNByName([DefaultArgument("null")] Revit.Application.Document document, string name)
        {
            // ReSharper disable once InconsistentNaming
            var doc = Document.InitProjectDocument(document);
            var filter = new ElementClassFilter(typeof(ExportDGNSettings));
            var collector = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .OfType<ExportDGNSettings>()
                .Where(x => x.Name == name)
                .FirstOrDefault();
            // Returns null rather than a wrapped element when no DGN settings element has the
            // name.
            return collector == null ? null : Convert.ToDynamoType(collector.Id);
        }


        #endregion

        #region DWFOptions

        /// <summary>
        /// DWF options are plain option objects, not document elements. Nothing is stored in the
        /// project, and no transaction is needed.
        /// </summary>
        [NodeCategory("Create")]
        public static global::Autodesk.Revit.DB.DWFExportOptions CreateDWFOption(bool mergedViews=false)
        {
            var export = new global::Autodesk.Revit.DB.DWFExportOptions();
            // High image quality, a hidden crop box and exported object data are fixed here. Only
            // merged views comes from the input.
            export.ImageQuality = DWFImageQuality.High;
            export.CropBoxVisible = false;
            export.ExportObjectData = true;
            export.MergedViews = mergedViews;
            return export;
        }


        /// <summary>
        /// Same fixed settings as CreateDWFOption, for the DWFX format. The result is again a plain
        /// option object, not an element.
        /// </summary>
        [NodeCategory("Create")]
        public static global::Autodesk.Revit.DB.DWFXExportOptions CreateDWFxOption(bool mergedViews=false)
        {
            var export = new global::Autodesk.Revit.DB.DWFXExportOptions();
            export.ImageQuality = DWFImageQuality.High;
            export.CropBoxVisible = false;
            export.ExportObjectData = true;
            export.MergedViews = mergedViews;
            return export;
        }

        #endregion


    }
}
