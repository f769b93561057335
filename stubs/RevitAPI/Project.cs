// Stand-in for Revit's document-level API: opening, saving and closing model files, worksharing, project settings and exports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public bool IsWorkshared { get; set; }

        /// <summary>The model file of the central model, for a workshared model saved as central (or a local copy of it).</summary>
        public string CentralPath { get; set; }

        /// <summary>The Revit release that last saved the model.</summary>
        public string Format { get; set; }

        public View ActiveView { get; set; }

        public ProjectInfo ProjectInformation => Singleton<ProjectInfo>();

        public Settings Settings => settings ??= new Settings { Document = this };

        private Settings settings;

        /// <summary>The one element of a kind every project has, added when the model file names none.</summary>
        internal T Singleton<T>() where T : Element, new()
        {
            var element = Elements.Values.OfType<T>().FirstOrDefault();
            if (element == null) Add(element = new T());
            return element;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            if (elementIds.Select(GetElement).OfType<RevisionCloud>().Any(x => (GetElement(x.RevisionId) as Revision)?.Issued == true))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A revision cloud of an issued revision cannot be deleted.");
            var removed = elementIds.Select(GetElement).Where(x => x != null && Elements.Remove(x.Id.Value)).ToList();
            // What depends on them goes too: a stacked wall's members, a type's instances, a group's members, a parameter's values.
            for (var i = 0; i < removed.Count; i++)
            {
                var id = removed[i].Id;
                removed.AddRange(Elements.Values.Where(x => x.GetTypeId() == id || x.GroupId == id || (x as Wall)?.StackedWallOwnerId == id).ToList().Where(x => Elements.Remove(x.Id.Value)));
                if (removed[i] is ParameterElement parameter && !(parameter is GlobalParameter)) foreach (var element in Elements.Values) element.ParameterTable.Remove(parameter.Name);
            }
            var deleted = removed.Select(x => x.Id).ToList();
            foreach (var category in Settings.Categories) category.SubCategories.Categories.RemoveAll(x => deleted.Contains(x.Id));
            return deleted;
        }

        public void Save() => SaveAs(PathName, new SaveAsOptions { OverwriteExistingFile = true });

        /// <summary>
        /// The options, Compact included, are ignored in this stub; in Revit, Compact makes the
        /// save compact the file.
        /// </summary>
        public void Save(SaveOptions options) => Save();

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (string.IsNullOrEmpty(filepath)) throw new InvalidOperationException("The document has no file to save to.");
            filepath = Path.GetFullPath(filepath);
            if (File.Exists(filepath) && filepath != PathName && !options.OverwriteExistingFile) throw new InvalidOperationException($"{filepath} exists.");
            if (options.WorksharingOptions?.SaveAsCentral == true) CentralPath = filepath;
            Format = Application?.VersionNumber;
            PathName = filepath;
            Title = Path.GetFileNameWithoutExtension(filepath);
            ModelFile.Write(this, filepath);
        }

        public void SaveAs(ModelPath path, SaveAsOptions options) => SaveAs(path.Path, options);

        public bool Close(bool saveModified)
        {
            if (saveModified) Save();
            Application?.Documents.Documents.Remove(this);
            return true;
        }

        /// <summary>Makes the model workshared with two user worksets; the second becomes the active one.</summary>
        public void EnableWorksharing(string worksetNameGridLevel, string worksetName)
        {
            if (IsWorkshared) throw new InvalidOperationException("The document is already workshared.");
            IsWorkshared = true;
            Workset.Create(this, worksetNameGridLevel);
            ActiveWorksetId = Workset.Create(this, worksetName).Id;
        }

        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options) => ExportFile(folder, name, "dwg", views, options);

        public bool Export(string folder, string name, ICollection<ElementId> views, DXFExportOptions options) => ExportFile(folder, name, "dxf", views, options);

        public bool Export(string folder, string name, ICollection<ElementId> views, DGNExportOptions options) => ExportFile(folder, name, "dgn", views, options);

        public bool Export(string folder, string name, ViewSet views, DWFExportOptions options) => ExportFile(folder, name, "dwf", views.OfType<View>().Select(x => x.Id), options);

        public bool Export(string folder, string name, ViewSet views, DWFXExportOptions options) => ExportFile(folder, name, "dwfx", views.OfType<View>().Select(x => x.Id), options);

        /// <summary>Exporting needs Revit: writes a small text file naming the model, the views asked for and the options given.</summary>
        private bool ExportFile(string folder, string name, string extension, IEnumerable<ElementId> views, object options)
        {
            var names = views.Select(id => $"{GetElement(id)?.Name} [{id}]");
            var settings = options?.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => $"{p.Name}={p.GetValue(options)}");
            File.WriteAllText(Path.Combine(folder, $"{name}.{extension}"), $"{extension.ToUpperInvariant()} export of {Title}: {string.Join(", ", names)}{Environment.NewLine}"
                + (settings == null ? string.Empty : $"Options: {string.Join("; ", settings)}{Environment.NewLine}"));
            return true;
        }
    }

    /// <summary>The documents open in the session.</summary>
    public partial class DocumentSet : IEnumerable
    {
        internal readonly List<Document> Documents = new List<Document>();

        public IEnumerator GetEnumerator() => Documents.GetEnumerator();
    }

    public partial class ProjectInfo : Element
    {
    }

    public partial class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public enum DetachFromCentralOption
    {
        DoNotDetach = 0,
        DetachAndPreserveWorksets = 1,
        DetachAndDiscardWorksets = 3
    }

    public partial class OpenOptions
    {
        public bool Audit { get; set; }

        public DetachFromCentralOption DetachFromCentralOption { get; set; }
    }

    public partial class ModelPath
    {
        internal ModelPath(string path) { Path = System.IO.Path.GetFullPath(path); }

        internal string Path { get; }
    }

    public static partial class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string strPath) => new ModelPath(strPath);
    }

    public partial class SaveOptions
    {
        public bool Compact { get; set; }
    }

    public partial class SaveAsOptions
    {
        internal WorksharingSaveAsOptions WorksharingOptions { get; private set; }

        public bool OverwriteExistingFile { get; set; }

        public void SetWorksharingOptions(WorksharingSaveAsOptions worksharingOptions) => WorksharingOptions = worksharingOptions;
    }

    public partial class WorksharingSaveAsOptions
    {
        public bool SaveAsCentral { get; set; }
    }

    /// <summary>What a model file says about itself, read without opening it in the session.</summary>
    public partial class BasicFileInfo
    {
        private BasicFileInfo(Document document, string file)
        {
            Format = document.Format;
            CentralPath = document.IsWorkshared ? document.CentralPath ?? file : string.Empty;
            IsCentral = CentralPath.Length > 0 && Path.GetFullPath(CentralPath) == Path.GetFullPath(file);
            IsLocal = CentralPath.Length > 0 && !IsCentral;
        }

        public static BasicFileInfo Extract(string file) => new BasicFileInfo(ModelFile.Read(file, null), file);

        public string Format { get; }

        public bool IsCentral { get; }

        public bool IsLocal { get; }

        public string CentralPath { get; }
    }

    public interface ISaveSharedCoordinatesCallback
    {
    }

    public partial class RevitLinkType : Element
    {
        private bool? loaded;

        /// <summary>Whether the linked model is loaded: until it is loaded or unloaded, whether its file is there.</summary>
        public bool Loaded { get => loaded ?? File.Exists(FullPath); set => loaded = value; }

        /// <summary>
        /// The callback is ignored here; Revit calls it to ask what to do with changed shared
        /// coordinates of the link.
        /// </summary>
        public void Unload(ISaveSharedCoordinatesCallback callback) => Loaded = false;
    }

    public partial class ImageTypeOptions
    {
        /// <summary>
        /// useRelativePath is ignored and the path is kept as given; in Revit it chooses whether
        /// the image type keeps its path relative to the model.
        /// </summary>
        public ImageTypeOptions(string path, bool useRelativePath)
        {
            Path = path;
        }

        internal string Path { get; }
    }

    public partial class ImageType : Element
    {
        /// <summary>The image file the type was made from.</summary>
        public string Path { get; set; }

        public static ImageType Create(Document document, ImageTypeOptions options)
        {
            var image = new ImageType { Name = System.IO.Path.GetFileName(options.Path), Path = options.Path };
            document.Add(image);
            return image;
        }

        public void ReloadFrom(ImageTypeOptions options) => Path = options.Path;
    }

    public partial class AreaVolumeSettings : Element
    {
        public bool ComputeVolumes { get; set; }

        public static AreaVolumeSettings GetAreaVolumeSettings(Document document) => document.Singleton<AreaVolumeSettings>();
    }

    public partial class StartingViewSettings : Element
    {
        public ElementId ViewId { get; set; } = ElementId.InvalidElementId;

        public static StartingViewSettings GetStartingViewSettings(Document document) => document.Singleton<StartingViewSettings>();
    }

    /// <summary>A named DWG/DXF export setup kept in the document; the active one is the first.</summary>
    public partial class ExportDWGSettings : Element
    {
        public static ExportDWGSettings GetActivePredefinedSettings(Document document) => document.Elements.Values.OfType<ExportDWGSettings>().FirstOrDefault();

        public DWGExportOptions GetDWGExportOptions() => Options.CopyTo(new DWGExportOptions());

        public DXFExportOptions GetDXFExportOptions() => Options.CopyTo(new DXFExportOptions());
    }

    /// <summary>A named DGN export setup kept in the document; the active one is the first.</summary>
    public partial class ExportDGNSettings : Element
    {
        public static ExportDGNSettings GetActivePredefinedSettings(Document document) => document.Elements.Values.OfType<ExportDGNSettings>().FirstOrDefault();

        public DGNExportOptions GetDGNExportOptions() => Options.CopyTo(new DGNExportOptions());
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public DocumentSet Documents { get; } = new DocumentSet();

        /// <summary>
        /// Audit is ignored in this stub; in Revit it makes the open audit the model file.
        /// </summary>
        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            var document = OpenDocumentFile(modelPath.Path);
            if (openOptions.DetachFromCentralOption != DetachFromCentralOption.DoNotDetach)
            {
                // A detached model is a new, unsaved model.
                document.CentralPath = null;
                document.PathName = string.Empty;
                document.Title += "_detached";
            }
            if (openOptions.DetachFromCentralOption == DetachFromCentralOption.DetachAndDiscardWorksets)
            {
                document.IsWorkshared = false;
                document.Worksets.Clear();
            }
            return document;
        }

        /// <summary>A new, unsaved project made from a template model file.</summary>
        public Document NewProjectDocument(string templateFileName)
        {
            var document = ModelFile.Read(templateFileName, this);
            document.PathName = string.Empty;
            document.Title = $"Project{Documents.Documents.Count(x => string.IsNullOrEmpty(x.PathName)) + 1}";
            Documents.Documents.Add(document);
            return document;
        }
    }
}
