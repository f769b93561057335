// Stand-in for Revit's links and imports: Revit links (a linked model is another model file, opened when asked for),
// CAD links and imports (ImportInstance; the drawing file itself is not read), and their external resource references.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum PathType { Relative, Absolute, Server }

    public enum AttachmentType { Attachment, Overlay }

    public enum LinkedFileStatus { Invalid, NotFound, Loaded, Unloaded, InClosedWorkset, LocallyUnloaded, Imported }

    public enum LinkLoadResultType { LinkLoaded, LinkNotFound, LinkNotOpenable, LinkUnloaded }

    public enum ImportPlacement { Origin, Centered, Shared, Site }

    public enum ImportUnit { Default, Foot, Inch, Meter, Decimeter, Centimeter, Millimeter }

    public enum ImportColorMode { Inverted, Preserved, BlackAndWhite }

    /// <summary>A kind of external resource (Revit link, CAD link, ...).</summary>
    public partial class ExternalResourceType
    {
        internal ExternalResourceType(string name) { Name = name; }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public partial class ExternalResourceTypes
    {
        public static class BuiltInExternalResourceTypes
        {
            public static ExternalResourceType RevitLink { get; } = new ExternalResourceType(nameof(RevitLink));

            public static ExternalResourceType CADLink { get; } = new ExternalResourceType(nameof(CADLink));

            public static ExternalResourceType PointCloud { get; } = new ExternalResourceType(nameof(PointCloud));

            public static ExternalResourceType TopographyLink { get; } = new ExternalResourceType(nameof(TopographyLink));
        }
    }

    /// <summary>Where an external resource is: a local file.</summary>
    public partial class ExternalResourceReference
    {
        internal ExternalResourceReference(ExternalResourceType type, string path, PathType pathType)
        {
            Type = type;
            InSessionPath = path;
            PathType = pathType;
        }

        internal ExternalResourceType Type { get; }

        internal PathType PathType { get; }

        public string InSessionPath { get; }

        public static ExternalResourceReference CreateLocalResource(Document document, ExternalResourceType resourceType, ModelPath path, PathType pathType) =>
            new ExternalResourceReference(resourceType, path.Path, pathType);
    }

    public static partial class ExternalResourceUtils
    {
        /// <summary>The link types of the document (Revit and CAD links), in id order.</summary>
        public static ISet<ElementId> GetAllExternalResourceReferences(Document document) =>
            new SortedSet<ElementId>(document.Elements.Values.OfType<ILinkedFile>().Select(x => ((Element)x).Id), Comparer<ElementId>.Create((a, b) => a.Value.CompareTo(b.Value)));

        public static ISet<ElementId> GetAllExternalResourceReferences(Document document, ExternalResourceType resourceType) =>
            new SortedSet<ElementId>(document.Elements.Values.OfType<ILinkedFile>().Where(x => x.ResourceType == resourceType).Select(x => ((Element)x).Id), Comparer<ElementId>.Create((a, b) => a.Value.CompareTo(b.Value)));
    }

    /// <summary>What loading a link gave.</summary>
    public partial class LinkLoadResult
    {
        internal LinkLoadResult(LinkLoadResultType result, ElementId id, string path)
        {
            LoadResult = result;
            ElementId = id;
            this.path = path;
        }

        private readonly string path;

        public LinkLoadResultType LoadResult { get; }

        public ElementId ElementId { get; }

        public ModelPath GetModelName() => new ModelPath(path);
    }

    public partial class RevitLinkOptions
    {
        public RevitLinkOptions(bool relative) { Relative = relative; }

        internal bool Relative { get; }
    }

    public partial class WorksetConfiguration
    {
    }

    public static partial class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }

    /// <summary>A link type: the file it links, found from the host model's folder when relative.</summary>
    internal interface ILinkedFile
    {
        ExternalResourceType ResourceType { get; }
    }

    public partial class RevitLinkType : Element, ILinkedFile
    {
        /// <summary>The linked model file.</summary>
        public string Path { get; set; }

        public PathType PathType { get; set; }

        public AttachmentType AttachmentType { get; set; } = AttachmentType.Overlay;

        ExternalResourceType ILinkedFile.ResourceType => ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink;

        internal string FullPath => Links.FullPath(Document, Path);

        public static LinkLoadResult Create(Document document, ModelPath path, RevitLinkOptions options)
        {
            var link = new RevitLinkType { Name = System.IO.Path.GetFileName(path.Path), Path = path.Path };
            document.Add(link);
            return link.Reload();
        }

        public static bool IsLoaded(Document document, ElementId typeId) => document.GetElement(typeId) is RevitLinkType link && link.Loaded;

        /// <summary>Loads the linked model again: it must be there.</summary>
        public LinkLoadResult Reload()
        {
            Loaded = File.Exists(FullPath);
            return new LinkLoadResult(Loaded ? LinkLoadResultType.LinkLoaded : LinkLoadResultType.LinkNotFound, Id, FullPath);
        }

        public LinkLoadResult LoadFrom(ExternalResourceReference reference, WorksetConfiguration config)
        {
            Path = reference.InSessionPath;
            PathType = reference.PathType;
            return Reload();
        }

        public LinkedFileStatus GetLinkedFileStatus() => !File.Exists(FullPath) ? LinkedFileStatus.NotFound : Loaded ? LinkedFileStatus.Loaded : LinkedFileStatus.Unloaded;

        public ExternalResourceReference GetExternalResourceReference(ExternalResourceType type) => new ExternalResourceReference(type, FullPath, PathType);
    }

    public partial class RevitLinkInstance : Element
    {
        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId) => Create(document, revitLinkTypeId, ImportPlacement.Origin);

        /// <summary>A new instance of the link, at the host's origin, named "type : n".</summary>
        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId, ImportPlacement placement)
        {
            var type = document.GetElement(revitLinkTypeId) as RevitLinkType ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a Revit link type.");
            var count = document.Elements.Values.OfType<RevitLinkInstance>().Count(x => x.GetTypeId() == revitLinkTypeId);
            var instance = new RevitLinkInstance { Name = $"{type.Name} : {count + 1}", TypeId = revitLinkTypeId, Category = type.Category, Location = new LocationPoint(new XYZ(0, 0, 0)) };
            document.Add(instance);
            return instance;
        }

        /// <summary>The host's base point is the origin here: the instance goes there.</summary>
        public void MoveBasePointToHostBasePoint(bool resetToOriginalRotation)
        {
            if (Location is LocationPoint point) Location.Map(p => p - point.Point);
        }

        /// <summary>The instance's transform, its origin at the instance's location point when it has one.</summary>
        public Transform GetTotalTransform()
        {
            var transform = GetTransform();
            if (Location is not LocationPoint point) return transform;
            return new Transform(point.Point, transform.BasisX, transform.BasisY, transform.BasisZ);
        }

        /// <summary>The linked model, opened from its file; null when the link is unloaded or the file is not there.</summary>
        public Document GetLinkDocument()
        {
            var type = Document.GetElement(GetTypeId()) as RevitLinkType;
            if (type == null || !type.Loaded || !File.Exists(type.FullPath)) return null;
            var linked = Document.Application.OpenDocumentFile(type.FullPath);
            linked.IsLinked = true;
            return linked;
        }
    }

    public partial class XYZ
    {
        public XYZ Subtract(XYZ source) => this - source;
    }

    public partial class Location
    {
        public bool Move(XYZ translation)
        {
            Map(p => p + translation);
            return true;
        }
    }

    /// <summary>A CAD link type: the linked drawing file.</summary>
    public partial class CADLinkType : Element, ILinkedFile
    {
        public string Path { get; set; }

        public bool Loaded { get; set; } = true;

        public PathType PathType { get; set; } = PathType.Absolute;

        public AttachmentType AttachmentType { get; set; } = AttachmentType.Overlay;

        ExternalResourceType ILinkedFile.ResourceType => ExternalResourceTypes.BuiltInExternalResourceTypes.CADLink;

        /// <summary>The category of its drawing: the subcategory of Imports in Families named after the file, when the document has one.</summary>
        public override Category Category { get => Links.FileCategory(Document, Path, Id) ?? base.Category; set => base.Category = value; }

        internal string FullPath => Links.FullPath(Document, Path);

        public LinkLoadResult Reload()
        {
            Loaded = File.Exists(FullPath);
            return new LinkLoadResult(Loaded ? LinkLoadResultType.LinkLoaded : LinkLoadResultType.LinkNotFound, Id, FullPath);
        }

        public LinkLoadResult LoadFrom(ExternalResourceReference reference, WorksetConfiguration config)
        {
            Path = reference.InSessionPath;
            return Reload();
        }

        public LinkedFileStatus GetLinkedFileStatus() => !Loaded ? LinkedFileStatus.Unloaded : File.Exists(FullPath) ? LinkedFileStatus.Loaded : LinkedFileStatus.NotFound;

        public ExternalResourceReference GetExternalResourceReference(ExternalResourceType type) => new ExternalResourceReference(type, FullPath, PathType);
    }

    /// <summary>An imported or linked CAD drawing placed in the model; its category is the one of its drawing.</summary>
    public partial class ImportInstance : Element
    {
        public bool IsLinked { get; set; }

        /// <summary>Its link type's category, else the subcategory of Imports in Families named after its drawing, when the document has one.</summary>
        public override Category Category { get => (Document?.GetElement(TypeId) as CADLinkType)?.Category ?? Links.FileCategory(Document, Name, Id) ?? base.Category; set => base.Category = value; }
    }

    public partial class DWGImportOptions
    {
        public ImportPlacement Placement { get; set; }

        public ImportUnit Unit { get; set; }

        public XYZ ReferencePoint { get; set; }

        public ImportColorMode ColorMode { get; set; }

        public bool AutoCorrectAlmostVHLines { get; set; }

        public bool OrientToView { get; set; }

        public bool VisibleLayersOnly { get; set; }

        public bool ThisViewOnly { get; set; }
    }

    public partial class Document
    {
        /// <summary>
        /// Links a drawing: a CAD link type named after the file, with a category of its own under Imports in Families
        /// (the one already there for that file), and a linked import of it at the reference point (owned by the view
        /// when only in that view).
        /// </summary>
        public bool Link(string file, DWGImportOptions options, View pDBView, out ElementId elementId)
        {
            if (!File.Exists(file)) throw new Autodesk.Revit.Exceptions.ArgumentException($"The file {file} is not there.");
            var name = System.IO.Path.GetFileName(file);
            var type = Elements.Values.OfType<CADLinkType>().FirstOrDefault(x => x.FullPath == System.IO.Path.GetFullPath(file));
            if (type == null)
            {
                var imports = Settings.Categories.get_Item(BuiltInCategory.OST_ImportObjectStyles);
                var style = new GraphicsStyle { Name = name, Category = imports, GraphicsStyleType = GraphicsStyleType.Projection };
                Add(style);
                var category = new Category(style.Id, name, imports);
                imports?.SubCategories.Categories.Add(category);
                type = new CADLinkType { Name = name, Path = System.IO.Path.GetFullPath(file), Category = category };
                Add(type);
            }
            var instance = new ImportInstance { Name = name, IsLinked = true, TypeId = type.Id, Category = type.Category, Location = new LocationPoint(options.ReferencePoint ?? new XYZ(0, 0, 0)) };
            if (options.ThisViewOnly && pDBView != null) instance.OwnerViewId = pDBView.Id;
            Add(instance);
            elementId = instance.Id;
            return true;
        }
    }

    internal static class Links
    {
        /// <summary>
        /// The subcategory of Imports in Families named after a drawing file: the one Document.Link made or a graphics style of the
        /// model file stands for, else one made for the drawing under the id of the element read with it.
        /// </summary>
        internal static Category FileCategory(Document document, string path, ElementId id)
        {
            var imports = string.IsNullOrEmpty(path) ? null : document?.Settings.Categories.get_Item(BuiltInCategory.OST_ImportObjectStyles);
            if (imports == null) return null;
            var name = System.IO.Path.GetFileName(path);
            var category = imports.SubCategories.FirstOrDefault(x => x.Name == name);
            if (category == null) imports.SubCategories.Categories.Add(category = new Category(id, name, imports));
            return category;
        }

        /// <summary>A link's file: relative paths are found from the host model's folder.</summary>
        internal static string FullPath(Document host, string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            if (System.IO.Path.IsPathRooted(path) || string.IsNullOrEmpty(host?.PathName)) return System.IO.Path.GetFullPath(path);
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(host.PathName), path));
        }
    }
}
