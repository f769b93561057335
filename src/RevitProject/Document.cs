/*
 * Exposes Revit document operations as static Dynamo nodes: opening, closing, saving and creating
 * files; reading document and parameter information; purging; exporting to CAD formats; and
 * copying or transferring elements between two documents. Almost every node first turns its
 * optional Dynamo document into a Revit document through InitGenericDocument or
 * InitProjectDocument, which run the credential check and fall back to the current document when
 * none is given. Edits run between Services.TransactionEnsure and Services.TransactionClose or
 * TransactionDone, under a transaction name built from the class and method name, such as
 * "Document.Purge". Nodes that open, save, close or switch views call
 * Services.KillTransactionManager first, so that none of these runs while the shared transaction
 * helper still holds a transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitServices.Persistence;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Datums;
using Orchid.RevitProject.Elements;
using Orchid.RevitProject.Filters;
using Orchid.RevitProject.Parameters;
using Orchid.RevitProject.Views;
using Orchid.ViewExtension;
using DB = Autodesk.Revit.DB;
using Convert = Orchid.Internals.Convert;
using DynamoDocument = Revit.Application.Document;
using Element = Revit.Elements.Element;
using Category = Revit.Elements.Category;
using Definition = Orchid.RevitProject.Parameters.Definition;
using Level = Orchid.RevitProject.Datums.Level;
using Geometry = Orchid.Geometry;
using View = Revit.Elements.Views.View;
using Family = Autodesk.Revit.DB.Family;
using ElementType = Autodesk.Revit.DB.ElementType;
using GlobalParameter = Autodesk.Revit.DB.GlobalParameter;

// ReSharper disable once CheckNamespace
namespace Orchid.RevitProject.Common
{
    public class Document
    {
        /// <summary>
        /// Captured once, when the class is first used, from the DocumentManager singleton and
        /// never refreshed; IsActive, BackgroundOpen and the other static members all read this
        /// same instance.
        /// </summary>
        private static readonly UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;

        /// <summary>
        /// Only OpenView uses this UI document; it is the one current when the type was first
        /// initialised.
        /// </summary>
        private static readonly UIDocument _uidoc = DocumentManager.Instance.CurrentUIDocument;

        /// <summary>
        /// The Revit application behind _uiapp; used to list open documents, open family files and
        /// create new projects.
        /// </summary>
        private static readonly Application _app = _uiapp.Application;

        /// <summary>
        /// The constructor is private, so the type only serves as a holder for static nodes and is
        /// never instantiated.
        /// </summary>
        private Document()
        {
        }

        #region Utilities

        /// <summary>
        /// Resolves the document most nodes work on; both project and family documents pass, unlike
        /// InitProjectDocument.
        /// </summary>
        internal static DB.Document InitGenericDocument(DynamoDocument document = null)
        {
            // The credential check runs before any document is resolved, so every node that goes
            // through here is gated by it.
            Credential.IsValid();

            // With no Dynamo document given, the current database document of the Dynamo session
            // is used.
            return document != null ? document.ToRevitType() : DocumentManager.Instance.CurrentDBDocument;
        }

        /// <summary>
        /// Same as InitGenericDocument, but only project documents are accepted.
        /// </summary>
        internal static DB.Document InitProjectDocument(DynamoDocument document = null)
        {
            var doc = InitGenericDocument(document);
            // A family document raises an exception carrying OrchidBase.NotRevitProject instead of
            // being returned.
            return doc.IsFamilyDocument == false ? doc : throw new Exception(OrchidBase.NotRevitProject);
        }

        /// <summary>
        /// Tells whether a document is the one open in the active UI document by comparing three
        /// properties, not by reference.
        /// </summary>
        internal static bool IsActive(DB.Document document)
        {
            var doc = _uiapp.ActiveUIDocument.Document;

            var id = doc.ProjectInformation.Id;
            var title = doc.Title;
            var path = doc.PathName;

            var some_id = document.ProjectInformation.Id;
            var some_title = document.Title;
            var some_path = document.PathName;

            // The project information element id, the title and the full path must all be equal;
            // two documents that differ in any one of them count as different.
            return id == some_id && title == some_title && path == some_path;
        }

        #endregion Utilities

        #region Document Space

        #region Document Information

        /// <summary>
        /// Throws when the current document is a family document, because it goes through
        /// InitProjectDocument.
        /// </summary>
        [NodeCategory("Query")]
        public static DynamoDocument Current => InitProjectDocument().ToDynamoType();

        [Obsolete("\"Document.ToDynamoType\" is deprecated, please use \"Object.ToDynamoType\" instead.")]
        public static DynamoDocument ToDynamoType(DB.Document document) => document.ToDynamoType();

        [Obsolete("\"Document.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static DB.Document ToRevitType(DynamoDocument document) => document.ToRevitType();

        #endregion Document Information

        #region Open & Close

        /// <summary>
        /// Unlike most query nodes, this one also accepts family documents. Example: for a path
        /// "C:\p\m.rvt" it returns "m.rvt" when withExtension is true and "m" otherwise.
        /// </summary>
        [NodeCategory("Query")]
        public static string Name([DefaultArgument("null")] DynamoDocument document, bool withExtension = false)
        {
            var doc = InitGenericDocument(document);
            return withExtension ? System.IO.Path.GetFileName(doc.PathName) : System.IO.Path.GetFileNameWithoutExtension(doc.PathName);
        }

        /// <summary>
        /// Opens a file by its plain path with default options and without making it the active UI
        /// document.
        /// </summary>
        public static DynamoDocument BackgroundOpen(string file)
        {
            // Environment variables are expanded first, so a path such as "%USERPROFILE%\m.rvt"
            // resolves to the user's folder.
            file = Environment.ExpandEnvironmentVariables(file);
            var doc = _uiapp.Application.OpenDocumentFile(file);
            return doc.ToDynamoType();
        }

        /// <summary>
        /// discardWorksets only matters when detachFromCentral is true; without detaching the file
        /// opens with DoNotDetach.
        /// </summary>
        public static DynamoDocument BackgroundOpen(
            string file,
            bool detachFromCentral = false,
            bool discardWorksets = false,
            bool audit = false,
            bool unload = false)
        {
            // Audit is the only option set at construction; the detach option is chosen next from
            // the two flags.
            var opt = new OpenOptions
            {
                Audit = audit
            };

            if (detachFromCentral)
                opt.DetachFromCentralOption = discardWorksets
                    ? DetachFromCentralOption.DetachAndDiscardWorksets
                    : DetachFromCentralOption.DetachAndPreserveWorksets;
            else
                opt.DetachFromCentralOption = DetachFromCentralOption.DoNotDetach;

            file = Environment.ExpandEnvironmentVariables(file);
            // The options overload of OpenDocumentFile needs a ModelPath rather than a string,
            // hence the conversion.
            var path = ModelPathUtils.ConvertUserVisiblePathToModelPath(file);

            var doc = _uiapp.Application.OpenDocumentFile(path, opt);
            // When unload is set, every Revit link type in the opened file is unloaded right after
            // opening, before the document is handed back.
            if (unload)
            {
                var filter = new ElementClassFilter(typeof(RevitLinkType));
                new FilteredElementCollector(doc)
                    .WherePasses(filter).OfType<RevitLinkType>().ToList().ForEach(x => x.Unload(null));
            }

            return doc.ToDynamoType();
        }

        /// <summary>
        /// Closes a document, optionally saving it first, and returns a status message that
        /// reflects the save flag.
        /// </summary>
        public static string Close(DynamoDocument document, bool save = false)
        {
            var doc = document.ToRevitType();

            var ss = "Document saved and closed";
            if (!save)
            {
                save = false;
                ss = "Document closed";
            }

            // The shared transaction helper is shut down before closing, so the close does not
            // happen while that helper still holds a transaction.
            Services.KillTransactionManager();

            try
            {
                doc.Close(save);
            }
            catch (Exception)
            {
                throw;
            }

            return ss;
        }

        /// <summary>
        /// Lists every open document except those whose title equals the current project document's
        /// title; a different document that shares that title is left out too. InitProjectDocument
        /// runs once for each open document, so the check throws when the current document is a
        /// family.
        /// </summary>
        [NodeCategory("Query")]
        public static List<DynamoDocument> Opened() => _app.Documents.OfType<DB.Document>()
            .Where(x => x.Title != InitProjectDocument().Title)
            .Select(x => x.ToDynamoType()).ToList();

        #endregion Open & Close

        #region Overriden Methods

        /// <summary>
        /// compact selects the SaveOptions overload; otherwise the plain Save is used and the
        /// options object is left unused.
        /// </summary>
        public static DynamoDocument Save([DefaultArgument("null")] DynamoDocument document, bool compact = false)
        {
            var doc = InitProjectDocument(document);
            var opt = new SaveOptions
            {
                Compact = compact
            };

            // Saving is not done inside an open transaction, so the shared helper is shut down
            // first.
            Services.KillTransactionManager();

            try
            {
                if (compact)
                    doc.Save(opt);
                else
                    doc.Save();
            }
            catch (Exception)
            {
                throw;
            }

            return doc.ToDynamoType();
        }

        /// <summary>
        /// Saves to a new path given as a plain string; overwrite decides whether an existing file
        /// may be replaced.
        /// </summary>
        public static DynamoDocument SaveAs(
            [DefaultArgument("null")] DynamoDocument document, string name, bool overwrite = false)
        {
            var doc = InitProjectDocument(document);
            var opt = new SaveAsOptions { OverwriteExistingFile = overwrite };

            Services.KillTransactionManager();

            try
            {
                doc.SaveAs(name, opt);
            }
            catch (Exception)
            {
                throw;
            }

            return doc.ToDynamoType();
        }

        /// <summary>
        /// With saveAsCentral the file is saved through a ModelPath with worksharing options
        /// attached; otherwise the string overload is used, with only the overwrite flag set.
        /// </summary>
        public static DynamoDocument SaveAs(
            [DefaultArgument("null")] DynamoDocument document,
            string name,
            bool overwrite = false,
            bool saveAsCentral = false)
        {
            var doc = InitProjectDocument(document);

            var option = new WorksharingSaveAsOptions
            {
                SaveAsCentral = saveAsCentral
            };

            var opt = new SaveAsOptions();
            // Worksharing options are attached only for a central save, so an ordinary save-as
            // carries no worksharing settings.
            if (saveAsCentral)
                opt.SetWorksharingOptions(option);
            opt.OverwriteExistingFile = overwrite;

            // The ModelPath is built in every case but is only passed to SaveAs on the central
            // branch.
            var path = ModelPathUtils.ConvertUserVisiblePathToModelPath(name);

            Services.KillTransactionManager();

            try
            {
                if (saveAsCentral)
                    doc.SaveAs(path, opt);
                else
                    doc.SaveAs(name, opt);
            }
            catch (Exception)
            {
                throw;
            }

            return doc.ToDynamoType();
        }

        #endregion Overriden Methods

        #region Family File Methods

        /// <summary>
        /// Loads every given family file into every given document. Example: two documents and
        /// three family files lead to six LoadFamily calls. The input list is returned unchanged.
        /// </summary>
        public static List<DynamoDocument> LoadFamily(List<DynamoDocument> document, List<string> familyFile)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            // Targets go through InitGenericDocument, so family documents may also receive
            // families here.
            var documents = document.Select(x => InitGenericDocument(x));
            // Each path is opened in the background; only results that are family documents are
            // kept for loading.
            var familydocuments = familyFile
                .Select(x => _app.OpenDocumentFile(x)).Where(x => x.IsFamilyDocument).ToList();

            #region LoadFamily

            // Loading families runs outside the shared transaction helper, so that helper is shut
            // down before the loop.
            Services.KillTransactionManager();

            documents.ToList().ForEach(x =>
            {
                familydocuments.ToList().ForEach(y =>
                {
                    // A FamilyOption instance decides how conflicts with a family already present
                    // in the target are handled.
                    y.LoadFamily(x, new FamilyOption());
                });
            });

                #endregion LoadFamily

            // The opened family documents are closed without saving once all loads are done.
            familydocuments.ForEach(x => x.Close(false));

            return document;
        }

        /// <summary>
        /// Creates and saves new project files from templates. A single template is used for every
        /// file. Several templates are paired with the files by index, which needs equal counts.
        /// Any other combination creates nothing and only returns a message.
        /// </summary>
        [NodeCategory("Create")]
        public static string NewProject(List<string> file, List<string> template)
        {
            // Every new project is saved with overwrite on, so an existing file at the target path
            // is replaced.
            var save = new SaveAsOptions { OverwriteExistingFile = true };
            string ss;
            Services.KillTransactionManager();

            // Example: files [a, b] with templates [t] make both from t; files [a, b] with [t1,
            // t2] make a from t1 and b from t2; three files with two templates fall to the last
            // branch.
            if (template.Count == 1)
            {
                foreach (var _file in file)
                {
                    var _path = Environment.ExpandEnvironmentVariables(_file);
                    var doc = _app.NewProjectDocument(template[0]);

                    // Each new document is saved to its expanded path and closed at once, so none
                    // stays open afterwards.
                    doc.SaveAs(_path, save);
                    doc.Close(false);
                }

                ss = $"{file.Count} project file(s) created";
            }
            else if (template.Count > 1 && file.Count == template.Count)
            {
                var i = 0;
                foreach (var _file in file)
                {
                    var _path = Environment.ExpandEnvironmentVariables(_file);
                    // i walks through the templates in step with the file loop, which the
                    // equal-count check above allows.
                    var doc = _app.NewProjectDocument(template[i]);

                    doc.SaveAs(_path, save);
                    doc.Close(false);

                    i++;
                }

                ss = $"{file.Count} project file(s) created";
            }
            else
            {
                ss = "Length of new project files and templates doesnt math!";
            }

            return ss;
        }

        #endregion Family File Methods

        #region Other Methods

        /// <summary>
        /// Reads the file header through BasicFileInfo.Extract without opening the model, and
        /// describes its worksharing state in one sentence.
        /// </summary>
        internal static string GetInfo(string file)
        {
            var info = default(string);

            try
            {
                var bi = BasicFileInfo.Extract(file);
                var format = bi.Format; // Revit Format

                var isCentral = bi.IsCentral; // Is Central
                var isLocal = bi.IsLocal; // Is Local

                var locale = bi.CentralPath; // Central File Path

                // The three checks run in order and each later match overwrites info, so a local
                // file reports as local and a central file as central. Only a file that is neither
                // keeps the "not workshared" text.
                if (!isCentral || !isLocal)
                    info = $"{format} file (not workshared).";

                // For a central file the first check has already set the "not workshared" text,
                // because isLocal is false; this line replaces it.
                if (isCentral)
                    info = $"{format} CENTRAL file.";

                if (isLocal)
                    info = $"{format} LOCALE file." + $" Central file path: {locale}";
            }
            catch (Exception)
            {
                throw;
            }

            return info;
        }

        /// <summary>
        /// Loads an image file as an ImageType in the current document, reusing an existing type
        /// whose name equals the file name. Example: "C:\img\logo.png" is matched against the name
        /// "logo.png".
        /// </summary>
        public static object ImportImage(string path, bool overwrite = false)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var doc = InitGenericDocument();
            path = Environment.ExpandEnvironmentVariables(path);
            var imageName = System.IO.Path.GetFileName(path);

            var filter = new ElementClassFilter(typeof(ImageType));
            // The lookup is by exact name, so a type with the same name from another folder is
            // treated as the same image.
            var image = new FilteredElementCollector(doc).WherePasses(filter)
                .Where(x => x.Name == imageName).OfType<ImageType>().FirstOrDefault();

            Services.TransactionEnsure(doc, transaction);

            // Three cases: an existing type with overwrite set is reloaded from the file; a
            // missing type is created; an existing type without overwrite is returned as it is,
            // inside an empty transaction.
            if (overwrite && image is not null)
            {
                var opt = new ImageTypeOptions(path, true);
                image.ReloadFrom(opt);
            }
            else if (image is null)
            {
                var opt = new ImageTypeOptions(path, true);
                image = ImageType.Create(doc, opt);
            }

            Services.TransactionDone();

            return image.ToDynamoType();
        }

        #endregion Other Methods

        #endregion Document Space

        #region Document Parameters

        #region Document Info

        /// <summary>
        /// Returns the folder of the document's saved path; only project documents are accepted.
        /// </summary>
        [NodeCategory("Query")]
        public static string Directory([DefaultArgument("null")] DynamoDocument document = null)
        {
            var doc = InitProjectDocument(document);
            return System.IO.Path.GetDirectoryName(doc.PathName);
        }

        [NodeCategory("Query")]
        public static string Path([DefaultArgument("null")] DynamoDocument document, bool withExtension = true)
        {
            var doc = InitProjectDocument(document);

            // Example: "C:\p\m.rvt" is returned whole when withExtension is true, and as "C:\p\m"
            // when it is false.
            if (withExtension)
                return doc.PathName;

            var dir = System.IO.Path.GetDirectoryName(doc.PathName);
            var name = System.IO.Path.GetFileNameWithoutExtension(doc.PathName);

            return $@"{dir}\{name}";
        }

        /// <summary>
        /// Returns the enum name of the display unit system, such as "METRIC" or "IMPERIAL".
        /// </summary>
        [NodeCategory("Query")]
        public static string Unit([DefaultArgument("null")] DynamoDocument document)
        {
            var doc = InitProjectDocument(document);
            return doc.DisplayUnitSystem.ToString();
        }

        /// <summary>
        /// Describes the saved file on disk through GetInfo, so it reflects the file as last saved,
        /// not the open model.
        /// </summary>
        [NodeCategory("Query")]
        public static string Info([DefaultArgument("null")] DynamoDocument document)
        {
            var doc = InitProjectDocument(document);
            return GetInfo(doc.PathName);
        }

        #endregion Document Info

        #region Write Info

        /// <summary>
        /// Turns on worksharing. The shared levels and grids go to a workset with a fixed name, and
        /// the other elements go to the given workset name, or "Workset1" when the name is null.
        /// </summary>
        public static string EnableWorksharing(
            [DefaultArgument("null")] DynamoDocument document, [DefaultArgument("null")] string name)
        {
            var doc = InitProjectDocument(document);

            var s = name ?? "Workset1";

            doc.EnableWorksharing("Shared Levels and Grids", s);

            return "Worksharing enabled";
        }

        /// <summary>
        /// Turns volume computation in the area and volume settings on or off inside one
        /// transaction.
        /// </summary>
        public static void VolumeComputation([DefaultArgument("null")] DynamoDocument document, bool state = true)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var doc = InitProjectDocument(document);

            Services.TransactionEnsure(doc, transaction);

            var volumeSettings = AreaVolumeSettings.GetAreaVolumeSettings(doc);
            volumeSettings.ComputeVolumes = state;

            Services.TransactionClose();
        }

        #endregion Write Info

        #region Purge

        /// <summary>
        /// Deletes the elements reported as purgeable in a first transaction. When completely is
        /// set, it then purges view templates, project parameters, line styles, line patterns and
        /// parameter filters, and deletes purgeable materials and assets in a second transaction.
        /// </summary>
        public static void Purge(
            [DefaultArgument("null")] DynamoDocument document, bool completely = false)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var doc = InitProjectDocument(document);

            Services.TransactionEnsure(doc, transaction);

            ICollection<ElementId> ids = null;

            // ids is filled through the ref argument; the delete only runs when the helper returns
            // true and reports at least one id.
            if (Internals.Purge.GetPurgeableElements(doc, ref ids))
            {
                if (ids.Count > 0)
                    doc.Delete(ids);
            }

            // The first transaction is closed before the helper purges below, which receive the
            // Dynamo document rather than this open transaction.
            Services.TransactionClose();

            if (completely)
            {
                Orchid.RevitProject.Views.ViewTemplate.Purge(document);
                ProjectParameter.Purge(document);
                Geometry.LineStyle.Purge(document);
                Geometry.LinePattern.Purge(document);
                ParameterFilter.Purge(document);
            }

            // A second transaction is opened in every case; without completely it is opened and
            // closed with nothing done in it.
            Services.TransactionEnsure(doc, transaction);

            if (completely)
            {
                doc.Delete(Internals.Purge.GetPurgeableMaterials(doc));
                doc.Delete(Internals.Purge.GetPurgeableAssets(doc));
            }

            Services.TransactionClose();
        }

        #endregion Purge

        #region Project Parameters

        /// <summary>
        /// Returns the project parameters, meaning parameter elements that are neither shared nor
        /// global. d0 holds the elements as Dynamo elements and d1 holds non-shared Definition
        /// wrappers built from their definitions.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> ProjectParameters(
            [DefaultArgument("null")] DynamoDocument document)
        {
            var doc = InitProjectDocument(document);

            var filter = new ElementClassFilter(typeof(ParameterElement));

            // The checks compare exact runtime types, so only elements whose type is exactly
            // SharedParameterElement or GlobalParameter are dropped.
            var collector =
                new FilteredElementCollector(doc).WherePasses(filter).Where(x =>
                    x.GetType() != typeof(SharedParameterElement) &&
                    x.GetType() != typeof(GlobalParameter));

            // xw0 and xw1 are deferred LINQ queries over the collector; they run when the outputs
            // are read, not here.
            var xw0 = from x in collector select x.ToDynamoType();
            var xw1 =
                from x in collector.OfType<ParameterElement>()
                    select new Definition(false, x.GetDefinition());

            return new Dictionary<string, object> { { "d0", xw0 }, { "d1", xw1 } };
        }

        /// <summary>
        /// Returns the global parameters in the same two-output shape as ProjectParameters, with
        /// definitions marked as non-shared.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GlobalParameters(
            [DefaultArgument("null")] DynamoDocument document)
        {
            var doc = InitProjectDocument(document);

            var filter = new ElementClassFilter(typeof(GlobalParameter));

            var collector = new FilteredElementCollector(doc).WherePasses(filter);

            var xw0 = from x in collector select x.ToDynamoType();
            var xw1 =
                from x in collector.OfType<GlobalParameter>()
                    select new Definition(false, x.GetDefinition());

            return new Dictionary<string, object> { { "d0", xw0 }, { "d1", xw1 } };
        }

        /// <summary>
        /// Returns the shared parameters; d1 wraps their definitions as shared and d2 holds each
        /// parameter's GUID.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> SharedParameters(
            [DefaultArgument("null")] DynamoDocument document)
        {
            var doc = InitProjectDocument(document);

            var filter = new ElementClassFilter(typeof(SharedParameterElement));

            var collector = new FilteredElementCollector(doc).WherePasses(filter);

            var xw0 = from x in collector select x.ToDynamoType();
            var xw1 =
                from x in collector.OfType<SharedParameterElement>()
                    select new Definition(true, x.GetDefinition());

            var xw2 = from x in collector.OfType<SharedParameterElement>() select x.GuidValue;

            return new Dictionary<string, object> { { "d0", xw0 }, { "d1", xw1 }, {"d2", xw2 } };
        }

        #endregion Project Parameters

        #region Slow Filters Parameters

        /// <summary>
        /// Spatial elements such as rooms, areas and spaces are picked through these dedicated slow
        /// filters rather than an ElementClassFilter. The match is case-sensitive, and any other
        /// name returns null.
        /// </summary>
        internal static ElementSlowFilter SlowFilter(string name)
        {
            switch (name)
            {
                case "Area":
                    return new AreaFilter();

                case "Room":
                    return new DB.Architecture.RoomFilter();

                case "Space":
                    return new DB.Mechanical.SpaceFilter();

                default:
                    return null;
            }
        }

        #endregion Slow Filters Parameters

        #endregion Document Parameters

        #region Query Space

        #region Query Methods

        /// <summary>
        /// Reports, for each category in order, whether the current project holds at least one
        /// element of it. When condense is true the list is passed through
        /// Services.SingleOrSeveral.
        /// </summary>
        [NodeCategory("Query")]
        public static object ContainCategory(
            List<Category> category, bool condense = true)
        {
            var doc = InitProjectDocument();

            var xbic = new List<DB.BuiltInCategory>();

            foreach (object item in category)
            {
                if (item is string _category)
                {
                    var target = Category.ByName(_category);
                    // The category id is turned into BuiltInCategory by parsing its numeric text,
                    // which Enum.Parse accepts as the member with that integer value.
                    var temp = (DB.BuiltInCategory)Enum.Parse(
                        typeof(DB.BuiltInCategory), target.Id.ToString());
                    xbic.Add(temp);
                }
                else
                {
                    var _ = item as Category;
                    var temp = (DB.BuiltInCategory)Enum.Parse(
                        typeof(DB.BuiltInCategory), _.Id.ToString());
                    xbic.Add(temp);
                }
            }

            var xw = new List<bool>();

            foreach (var item in xbic)
            {
                var filter = new ElementCategoryFilter(item);

                // Each category gets its own collector, and the whole result is materialised just
                // to test whether at least one element exists.
                var query = new FilteredElementCollector(doc).WherePasses(filter).ToList();

                if (query.Count >= 1)
                    xw.Add(true);
                else
                    xw.Add(false);
            }

            return condense ? Orchid.Internals.Services.SingleOrSeveral(xw) : xw;
        }

        /// <summary>
        /// Reports, for each entry given as a class name or a Type, whether the current project
        /// holds any element of that class. The results keep the input order.
        /// </summary>
        [NodeCategory("Query")]
        public static object ContainType(
            List<object> type, bool condense = true)
        {
            var doc = InitProjectDocument();

            var xw = new List<bool>();

            foreach (var item in type)
            {
                string s;
                var _s = item as string;

                // A string is used as the class name as it is; otherwise the entry is read as a
                // Type and only its short Name is kept.
                if (_s is not null)
                    s = _s;
                else
                {
                    var _ = item as Type;
                    s = _.Name;
                }

                List<DB.Element> query;

                // These three names go through SlowFilter, because they are picked by the
                // dedicated spatial filters rather than by class.
                if (s == "Area" || s == "Room" || s == "Space")
                {
                    var filter = SlowFilter(s);

                    query = new FilteredElementCollector(doc).WherePasses(filter).ToList();
                }
                else
                {
                    // Other names are resolved as types in the RevitAPI assembly, so "Wall", for
                    // example, becomes the Revit Wall class for the class filter.
                    var assembly = Revit.Runtime.Util.AssemblyByName("RevitAPI");
                    var type_ = Revit.Runtime.Util.TypeByName(s, assembly);

                    var filter = new ElementClassFilter(type_);

                    query = new FilteredElementCollector(doc).WherePasses(filter).ToList();
                }

                if (query.Count >= 1)
                    xw.Add(true);
                else
                    xw.Add(false);
            }

            return condense ? Orchid.Internals.Services.SingleOrSeveral(xw) : xw;
        }

        #endregion Query Methods

        #endregion Query Space

        #region CAD Methods

        private static bool _File(DB.Document document, string file, string extension, out string fi, out string pa)
        {
            if (file != null)
                file = Environment.ExpandEnvironmentVariables(file);

            var path = System.IO.Path.GetDirectoryName(document.PathName);

            // With no file given, the target is the document's folder plus its title. Example: a
            // document at "C:\p\m.rvt" titled "m" gives fi "m", pa "C:\p", and checks
            // "C:\p\m.dwg".
            file ??= $@"{path}\{document.Title}";

            fi = System.IO.Path.GetFileNameWithoutExtension(file);
            pa = System.IO.Path.GetDirectoryName(file);

            var ext = $"{file}.{extension}";

            return File.Exists(ext);
        }

        /// <summary>
        /// Turns the given Dynamo views into element ids, or uses the document's active view when
        /// the list is null. A failure while reading the active view becomes an exception with
        /// DocumentNullError.
        /// </summary>
        private static List<ElementId> _ViewId(DB.Document document, List<View> view)
        {
            IEnumerable<DB.View> views;

            if (view != null)
                views = view.Select(x => x.InternalElement as DB.View);
            else
            {
                try
                {
                    views = new List<DB.View> { document.ActiveView };
                }
                catch (Exception)
                {
                    throw new Exception(OrchidBase.DocumentNullError);
                }
            }

            var ids = views.Select(x => x.Id).ToList();

            return ids;
        }

        /// <summary>
        /// Same choice as _ViewId, but builds the ViewSet that the DWF export overloads take.
        /// </summary>
        private static ViewSet _ViewSet(DB.Document document, List<View> view)
        {
            var set = new ViewSet();

            if (view != null)
                view.ForEach(x => set.Insert(x.InternalElement as DB.View));
            else
            {
                try
                {
                    set.Insert(document.ActiveView);
                }
                catch (Exception)
                {
                    throw new Exception(OrchidBase.DocumentNullError);
                }
            }

            return set;
        }

        /// <summary>
        /// Exports views to DWG. The settings come from the given ExportDWGSettings element, or
        /// from the document's active predefined settings when none is given.
        /// </summary>
        public static string ExportDWG(
            [DefaultArgument("null")] DynamoDocument document,
            [DefaultArgument("null")] Element option,
            [DefaultArgument("null")] List<View> view,
            [DefaultArgument("null")] string file,
            bool overwrite = true)
        {
            var doc = InitProjectDocument(document);

            var opt = (option != null) ?
                option.InternalElement as ExportDWGSettings : ExportDWGSettings.GetActivePredefinedSettings(doc);

            var settings = opt.GetDWGExportOptions();

            var exist = _File(doc, file, "dwg", out var fi, out var path);
            var ids = _ViewId(doc, view);

            var ss = "DWG file was NOT exported!";

            // The export runs when overwrite is set or when no file with that name exists yet;
            // otherwise the "NOT exported" message is returned.
            if (overwrite || !exist)
            {
                // pa and fi from _File supply the folder and the base name, and the export itself
                // adds the extension.
                doc.Export(path, fi, ids, settings);
                ss = "DWG file exported successfully";
            }

            return ss;
        }

        /// <summary>
        /// Works like ExportDWG and reads the same ExportDWGSettings element, but asks it for DXF
        /// export options.
        /// </summary>
        public static string ExportDXF(
            [DefaultArgument("null")] DynamoDocument document,
            [DefaultArgument("null")] Element option,
            [DefaultArgument("null")] List<View> view,
            [DefaultArgument("null")] string file,
            bool overwrite = true)
        {
            var doc = InitProjectDocument(document);

            var opt = (option != null) ?
                option.InternalElement as ExportDWGSettings : ExportDWGSettings.GetActivePredefinedSettings(doc);

            var settings = opt.GetDXFExportOptions();

            var exist = _File(doc, file, "dxf", out var fi, out var path);
            var ids = _ViewId(doc, view);

            var ss = "DXF file was NOT exported!";

            if (overwrite || !exist)
            {
                doc.Export(path, fi, ids, settings);
                ss = "DXF file exported successfully";
            }

            return ss;
        }

        /// <summary>
        /// Works like ExportDWG, but with DGN settings and DGN export options.
        /// </summary>
        public static string ExportDGN(
            [DefaultArgument("null")] DynamoDocument document,
            [DefaultArgument("null")] Element option,
            [DefaultArgument("null")] List<View> view,
            [DefaultArgument("null")] string file,
            bool overwrite = true)
        {
            var doc = InitProjectDocument(document);

            var opt = (option != null) ?
                option.InternalElement as ExportDGNSettings : ExportDGNSettings.GetActivePredefinedSettings(doc);

            var settings = opt.GetDGNExportOptions();

            var exist = _File(doc, file, "dgn", out var fi, out var path);
            var ids = _ViewId(doc, view);

            var ss = "DGN file was NOT exported!";

            if (overwrite || !exist)
            {
                doc.Export(path, fi, ids, settings);
                ss = "DGN file exported successfully";
            }

            return ss;
        }

        /// <summary>
        /// Exports views to DWF or DWFX depending on the options object. A null option becomes
        /// default DWF options, and any other type than these two is rejected.
        /// </summary>
        public static string ExportDWF(
            [DefaultArgument("null")] DynamoDocument document,
            [DefaultArgument("null")] object option,
            [DefaultArgument("null")] List<View> view,
            [DefaultArgument("null")] string file,
            bool overwrite = true)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var doc = InitProjectDocument(document);

            if (option == null)
                option = new DWFExportOptions();

            // Both tests compare exact types, so a subclass of either options type is also
            // rejected.
            if (option.GetType() != typeof(DWFExportOptions) & option.GetType() != typeof(DWFXExportOptions))
                throw new Exception("Option " + OrchidBase.InvalidType);

            // The existence check looks for ".dwfx" or ".dwf" according to the options type.
            var exist = _File(doc, file, option is DWFXExportOptions ? "dwfx" : "dwf", out var fi, out var path);
            var set = _ViewSet(doc, view);

            var ss = "DWF file was NOT exported!";

            if (overwrite || !exist)
            {
                Services.TransactionEnsure(doc, transaction);

                // dynamic dispatch picks the Document.Export overload matching the runtime options
                // type, DWF or DWFX, which a static call on object could not do.
                dynamic dyn_opt = option;

                doc.Export(path, fi, set, dyn_opt);

                Services.TransactionClose();

                ss = "DWF file exported successfully";
            }

            return ss;
        }

        #endregion CAD Methods

        #region Common Methods

        /// <summary>
        /// Finds a family by exact name or from a Dynamo element wrapping a Family, and returns its
        /// id followed by its symbol ids. The family id is always first, which TransferByFamily
        /// relies on. It returns null when no family is found, and throws when a name matches more
        /// than one family.
        /// </summary>
        internal static ICollection<ElementId> GetFamilyIds(DB.Document document, object family)
        {
            Family _family = null;

            if (family is string s)
            {
                var collector = new FilteredElementCollector(document);
                var _filter = new ElementClassFilter(typeof(Family));

                var families = collector.WherePasses(_filter).OfType<Family>()
                    .Where(x => x.Name == s);

                // With zero matches _family stays null, so the method returns null instead of
                // throwing.
                if (families.Count() == 1)
                    _family = families.FirstOrDefault();

                if (families.Count() > 1)
                    throw new Exception(OrchidBase.FamilyAmbiguity);
            }
            else
            {
                // A non-string input that is not an Element fails on the next line, because e is
                // then null.
                var e = family as Element;
                _family = e.InternalElement as Family;
            }

            List<ElementId> ids;

            if (_family is null)
                ids = null;
            else
            {
                ids = null;

                // If reading the symbol ids fails, the error is swallowed and the list keeps only
                // the family id added just before.
                try
                {
                    ids = new List<ElementId> { _family.Id };
                    ids.AddRange(_family.GetFamilySymbolIds());
                }
                catch (Exception)
                {
                }
            }

            return ids;
        }

        /// <summary>
        /// Finds an element type by exact name or from a Dynamo element, returning a one-item id
        /// list. It returns null when no name matches and throws when a name matches more than one
        /// type.
        /// </summary>
        internal static ICollection<ElementId> GetElementTypeIds(DB.Document document, object type)
        {
            var doc = document;

            List<ElementId> ids = null;

            if (type is string s)
            {
                var filter = new ElementClassFilter(typeof(ElementType));
                var ied = new FilteredElementCollector(doc).WherePasses(filter).OfType<ElementType>()
                    .Where(x => x.Name == s).Select(x => x.Id);

                if (ied.Count() == 1)
                    ids = ied.ToList();

                if (ied.Count() > 1)
                    throw new Exception(OrchidBase.ElementTypeAmbiguity);
            }
            else
            {
                // For an element input, the id of its own internal element is returned whatever
                // document is passed in.
                var n = type as Element;
                ids = new List<ElementId> { n.InternalElement.Id };
            }

            return ids;
        }

        /// <summary>
        /// Increments the counter passed by reference and appends it to the name. Example: "Desk"
        /// with counter 0 gives "Desk 1" and leaves counter at 1.
        /// </summary>
        private static string CreateName(string name, ref int counter)
        {
            counter = counter + 1;
            return $"{name} {counter}";
        }

        /// <summary>
        /// Chooses a free name for a family transferred next to an existing one that was renamed
        /// temporarily. Names containing name are gathered, the temporary existName is counted as
        /// name again, and each entry is made unique with a numeric suffix. The last name added is
        /// returned.
        /// </summary>
        private static string ChangingDuplicateNames(DB.Document document, string name, string existName)
        {
            var doc = document;

            var filter = new ElementClassFilter(typeof(Family));
            // Example: if the names arrive as "Desk", "Desk 1" and the temporary "Desk 123", the
            // last becomes "Desk"; it then collides, "Desk 1" collides as well, so "Desk 2" is
            // added and returned.
            var names = new FilteredElementCollector(doc).WherePasses(filter).ToList()
                .Select(x => x.Name).Where(x => x.Contains(name))
                .Select(x => x.Equals(existName, StringComparison.InvariantCulture) ? name : x).ToList();

            // The set ignores case, so "desk" and "Desk" count as the same name.
            var hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var ss in names)
            {
                var source = ss;
                var counter = 0;

                // The suffix is built from the original entry each time, so tries go "Desk 1",
                // "Desk 2" and on, never "Desk 1 1".
                while (!hashSet.Add(source))
                    source = CreateName(ss, ref counter);
            }

            var last = hashSet.LastOrDefault();
            return last;
        }

        #endregion Common Methods

        #region Copy/Transfer Methods

        /// <summary>
        /// Copies drafting views from the source to the target. After the views are transferred,
        /// each source view is matched with its copy and the pair is passed to
        /// DuplicateUtils.TransferDetalingElements.
        /// </summary>
        public static List<Element> CopyDraftingView(
            [DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            List<Element> draftingView)
        {
            // Both missing would resolve to the same current document, so at least one of them
            // must be given; the other falls back to the current document.
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            var ids = draftingView.Select(x => x.InternalElement.Id).ToList();

            // All changes happen in the target, so the transaction is opened there and not in the
            // source.
            Services.TransactionEnsure(_target, transaction);

            var o = DuplicateUtils.TransferElements(_source, ids, _target, null, true);

            // names maps each source id to the id of its counterpart in the target, so the loop
            // below can pair views one by one.
            var names = DuplicateUtils.MatchElements(_source, ids, _target, o);

            foreach (var id in names.Keys)
            {
                var target_id = names[id];

                var A = _source.GetElement(id) as DB.View;
                var B = _target.GetElement(target_id) as DB.View;

                DuplicateUtils.TransferDetalingElements(A, B);
            }

            Services.TransactionClose();

            // The transferred ids are converted in the context of the target, where they exist.
            var elements = o.Select(x => x.ToDynamoType(_target)).ToList();

            return elements;
        }

        /// <summary>
        /// Copies the given elements from the source to the target in one transaction and returns
        /// the new target elements.
        /// </summary>
        public static List<Element> CopyElement(
            [DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            List<Element> element)
        {
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            var ids = element.Select(x => x.InternalElement.Id).ToList();

            Services.TransactionEnsure(_target, transaction);

            var o = DuplicateUtils.TransferElements(_source, ids, _target, null, true);

            Services.TransactionClose();

            return o.Select(x => x.ToDynamoType(_target)).ToList();
        }

        /// <summary>
        /// Works like CopyElement and is meant for schedules; no extra step follows the transfer.
        /// </summary>
        public static List<Element> CopySchedule(
            [DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            List<Element> schedule)
        {
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            var ids = schedule.Select(x => x.InternalElement.Id).ToList();

            Services.TransactionEnsure(_target, transaction);

            var o = DuplicateUtils.TransferElements(_source, ids, _target, null, true);

            Services.TransactionClose();

            return o.Select(x => x.ToDynamoType(_target)).ToList();
        }

        /// <summary>
        /// Transfers all elements of the given categories from the source to the target. With
        /// append, the source ids are first checked against the target's elements of the same
        /// categories by DuplicateUtils.SeparateElements, and only its keys are transferred.
        /// Without append, every source element is transferred.
        /// </summary>
        public static List<Element> TransferByCategory
            ([DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            List<Category> category,
            bool append = true)
        {
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            // bic is a deferred query and is enumerated separately for the source and for the
            // target.
            var bic = category.Select(x => x.ToRevitType());

            var sourceIds = ElementServices.ElementsByCategory(_source, bic).Select(x => x.Id).ToList();
            var targetIds = ElementServices.ElementsByCategory(_target, bic).Select(x => x.Id).ToList();

            Services.TransactionEnsure(_target, transaction);

            ICollection<ElementId> o = null;

            if (append)
            {
                var set = DuplicateUtils.SeparateElements(_source, sourceIds, _target, targetIds);

                // An empty or null result of the separation aborts with CategoryNotFound while the
                // transaction is still open.
                if (set == null || set.Count == 0)
                    throw new Exception(OrchidBase.CategoryNotFound);

                o = DuplicateUtils.TransferElements(_source, set.Keys, _target, null, true);
            }
            else
                o = DuplicateUtils.TransferElements(_source, sourceIds, _target, null, true);

            Services.TransactionClose();

            return o.Select(x => x.ToDynamoType(_target)).ToList();
        }

        /// <summary>
        /// Transfers one element type, found by name or given as an element, from the source to the
        /// target, and returns the first transferred element.
        /// </summary>
        public static Element TransferByElementType(
            [DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            object elementType,
            bool append = false)
        {
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            var sourceIds = GetElementTypeIds(_source, elementType);
            var targetIds = GetElementTypeIds(_target, elementType);

            // A type missing in the source aborts before any transaction starts; a type missing in
            // the target only selects the plain transfer below.
            if (sourceIds == null)
                throw new Exception(OrchidBase.ElementTypeNotFound);

            var type = _source.GetElement(sourceIds.FirstOrDefault()) as ElementType;
            // The family name is read from the source before the transfer, because it is used
            // afterwards to rename the family in the target.
            var name = type.FamilyName;

            Services.TransactionEnsure(_target, transaction);

            ICollection<ElementId> o;

            // With append, or when the target lacks the type, every source id is transferred;
            // otherwise only the keys returned by SeparateElements are transferred.
            if (append || targetIds == null)
                o = DuplicateUtils.TransferElements(_source, sourceIds, _target, null, true);
            else
            {
                var set = DuplicateUtils.SeparateElements(_source, sourceIds, _target, targetIds);

                if (set == null || set.Count == 0)
                    throw new Exception(OrchidBase.ElementTypeNotFound);

                o = DuplicateUtils.TransferElements(_source, set.Keys, _target, null, true);
            }

            #region Rename Family

            // Sets the name of the target family found by that name; any failure here, such as no
            // match or an ambiguous name, is ignored and the transfer is kept.
            try
            {
                var ids = GetFamilyIds(_target, name);
                var element = _target.GetElement(ids.FirstOrDefault());
                element.Name = name;
            }
            catch (Exception)
            {
            }

            #endregion Rename Family

            Services.TransactionClose();

            var element_ = o.FirstOrDefault();

            return element_.ToDynamoType(_target);
        }

        /// <summary>
        /// Transfers a family from the source to the target, with three cases. When the target
        /// lacks it, the family and its symbols are transferred. With append, only the symbols are
        /// transferred into the existing family. Otherwise the new family is added next to the
        /// existing one and given a numbered name.
        /// </summary>
        public static Element TransferByFamily(
            [DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            object family,
            bool append = true)
        {
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            var sourceIds = GetFamilyIds(_source, family);
            var targetIds = GetFamilyIds(_target, family);

            // A family missing in the source aborts; a missing target family leads to the first
            // branch below.
            if (sourceIds == null)
                throw new Exception(OrchidBase.FamilyNotFound);

            var name = _source.GetElement(sourceIds.FirstOrDefault()).Name;
            // altName is a temporary name that frees up the original name while the new family is
            // transferred.
            var altName = $"{name} {name.GetHashCode()}";

            Services.TransactionEnsure(_target, transaction);

            DB.Element element = null;

            if (targetIds == null)
            {
                var ids = DuplicateUtils.TransferElements(_source, sourceIds, _target, null, true);
                // Among the transferred ids only the Family element is kept, since the list also
                // holds its symbols.
                element = ids.Select(x => _target.GetElement(x)).Where(x => x.GetType() == typeof(Family))
                    .FirstOrDefault();
            }
            else if (append)
            {
                // Skip(1) drops the family id, which GetFamilyIds always puts first, so only
                // symbols are added to the family already in the target.
                DuplicateUtils.TransferElements(_source, sourceIds.Skip(1).ToList(), _target, null, true);

                element = _target.GetElement(targetIds.FirstOrDefault());
                element.Name = name;
            }
            else
            {
                var names = DuplicateUtils.MatchElements(_source, sourceIds, _target, targetIds);

                DB.Element normalized = null;

                // The existing target family is renamed to altName only when MatchElements reports
                // matching elements.
                if (names is not null && names.Count > 0)
                {
                    normalized = _target.GetElement(targetIds.FirstOrDefault());
                    normalized.Name = altName;
                }

                var ids = DuplicateUtils.TransferElements(_source, sourceIds, _target, null, true);
                element = ids.Select(x => _target.GetElement(x)).Where(x => x.GetType() == typeof(Family))
                    .FirstOrDefault();

                if (names is not null && names.Count > 0)
                {
                    // Example: with "Desk" in the target, the old family is called "Desk <hash>"
                    // during the transfer. ChangingDuplicateNames then gives the new one "Desk 1",
                    // and the old one gets "Desk" back.
                    element.Name = ChangingDuplicateNames(_target, name, altName);
                    normalized.Name = name;
                }
            }

            Services.TransactionClose();

            return element.ToDynamoType();
        }

        /// <summary>
        /// Transfers user-defined subcategories from the source to the target. With overwrite, the
        /// ids kept by DuplicateUtils.SeparateElements are transferred. Without it, only
        /// subcategories whose name is not yet present under the same parents in the target are
        /// transferred. The result is the transferred categories read from the target.
        /// </summary>
        public static List<Category> TransferSubCategory(
            [DefaultArgument("null")] DynamoDocument source,
            [DefaultArgument("null")] DynamoDocument target,
            List<Category> subCategory,
            bool overwrite = true)
        {
            if (source == null && target == null)
                throw new Exception(OrchidBase.DocumentNullError);

            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var _source = InitProjectDocument(source);
            var _target = InitProjectDocument(target);

            // Built-in categories have negative ids, so the positive-id filter keeps only
            // user-created subcategories.
            var catG1 = subCategory.Select(x => x.ToRevitType())
                .Where(x => x.Id.IntegerValue > 0);

            // The parents are reduced to one per id, so the target lookup below visits each parent
            // category once.
            var parents = catG1.Select(x => x.Parent).GroupBy(x => x.Id).Select(x => x.First()).Distinct();

            var catG2 = _target.Settings.Categories.OfType<DB.Category>().Where(x =>
            parents.Any(y => x.Id == y.Id))
            .SelectMany(x => x.SubCategories.OfType<DB.Category>()).Where(x => x.Id.IntegerValue > 0);

            var ids1 = catG1.Select(x => x.Id).ToList();
            var ids2 = catG2.Select(x => x.Id).ToList();

            var category1 = catG1.Select(x => x.Name).ToList();
            var category2 = catG2.Select(x => x.Name).ToList();

            // Example: source subcategories "Frame" and "Panel" under Doors, with "Frame" already
            // in the target, leave names as ["Panel"], and ids3 holds the id of Panel.
            var names = category1.Except(category2);
            var ids3 = catG1.Where(x => names.Contains(x.Name)).Select(x => x.Id).ToList();

            if (ids3 == null) return null;

            Services.TransactionEnsure(_target, transaction);

            ICollection<ElementId> ids;

            if (overwrite)
            {
                var set = DuplicateUtils.SeparateElements(_source, ids1, _target, ids2);

                if (set == null || set.Count == 0)
                    throw new Exception(OrchidBase.CategoryNotFound);

                ids = DuplicateUtils.TransferElements(_source, set.Keys, _target, null, true);
            }
            else
            {
                ids = DuplicateUtils.TransferElements(_source, ids3, _target, null, false);
            }

            Services.TransactionClose();

            // The transferred ids are read back as categories of the target and converted in its
            // context.
            var cat = ids.Select(x => DB.Category.GetCategory(_target, x)).Select(x => x.ToDynamoType(_target)).ToList();
            return cat;
        }

        #endregion Copy/Transfer Methods

        #region View Methods

        /// <summary>
        /// Returns the active view of the given or current project document.
        /// </summary>
        [NodeCategory("Query")]
        public static Element ActiveView([DefaultArgument("null")] DynamoDocument document) =>
            InitProjectDocument(document).ActiveView.ToDynamoType();

        /// <summary>
        /// Asks the UI document captured at type load to switch to the given view, and returns the
        /// same view object.
        /// </summary>
        public static Element OpenView(View view)
        {
            Services.KillTransactionManager();

            var v = view.InternalElement as DB.View;
            _uidoc.RequestViewChange(v);

            return view;
        }

        /// <summary>
        /// Stores the given view as the starting view in the document's starting view settings,
        /// inside one transaction, and returns a message with the view name.
        /// </summary>
        public static string SetStartingView([DefaultArgument("null")] DynamoDocument document, View view)
        {
            var methodBase = System.Reflection.MethodBase.GetCurrentMethod();
            var transaction = $"{methodBase.DeclaringType.Name}.{methodBase.Name}";

            var doc = InitProjectDocument(document);

            Services.TransactionEnsure(doc, transaction);

            StartingViewSettings.GetStartingViewSettings(doc).ViewId = view.InternalElement.Id;

            Services.TransactionDone();

            return $"{view.Name} is set as strating view";
        }

        [NodeCategory("Query")]
        public static Element GetStartingView([DefaultArgument("null")] DynamoDocument document)
        {
            var doc = InitProjectDocument(document);

            // The settings hold only an element id, which is passed straight to ToDynamoType.
            var view = StartingViewSettings.GetStartingViewSettings(doc).ViewId;

            return view.ToDynamoType();
        }

        #endregion View Methods

        #region Overlapped Methods

        /// <summary>
        /// With story set, only the levels returned by Level.BuildingStory are given; otherwise
        /// every level in the document is returned.
        /// </summary>
        [Obsolete("\"Document.AllLevels\" is deprecated, please use \"Level.InDocument\" instead.")]
        public static object AllLevels(bool story = true)
        {
            if (story)
                return Level.BuildingStory();
            else
                return Level.InDocument();
        }

        #endregion Overlapped Methods
    }
}
