/*
 * Dynamo nodes that query and edit a Revit family document: resolving it, creating family files
 * from templates, importing a lookup table, reading or setting the category, purging, and listing
 * parameters and their associations. InitFamilyDocument is the shared entry point for every node;
 * it runs the credential check, picks the given document or the current one, and rejects
 * non-family documents. Editing nodes wrap their changes between TransactionEnsure and
 * TransactionEnd or TransactionClose from Services, using a "Class.Method" context string.
 * NewFamily creates documents through the application held in the static _app field.
 */
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using RevitServices.Persistence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using static Orchid.Internals.Services;

using Category = Revit.Elements.Category;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitFamily
{
    public class FamilyDocument
    {
        private FamilyDocument() { }

        internal static Autodesk.Revit.DB.Document InitFamilyDocument(Revit.Application.Document document = null)
        {
            // Runs the credential check before any document is touched.
            ViewExtension.Credential.IsValid();
            // A null input falls back to the document Dynamo currently has open.
            var doc = document != null ? // если нет input document
                (Autodesk.Revit.DB.Document)Convert.ToRevitType(document)
                : DocumentManager.Instance.CurrentDBDocument;
            if (!doc.IsFamilyDocument)
                throw new Exception(OrchidBase.NotRevitFamily);
            return doc;
        }

        [NodeCategory("Query")]
        public static Revit.Application.Document Current =>
            Convert.ToDynamoType(InitFamilyDocument(null));

        [NodeCategory("Create")]
        public static string NewFamily(List<string> file, List<string> template)
        {
            // The returned document is replaced in the loops below, so this call acts as the
            // family-document precondition.
            var doc = InitFamilyDocument();
            Services.KillTransactionManager();
            string msg;
            var opt = new SaveAsOptions { OverwriteExistingFile = true };
            // With one template, every file is created from it: files [a, b, c] and template [t]
            // give three files from t. With several templates, file[k] is created from
            // template[k]. Any other combination, such as three files and two templates or an
            // empty template list, creates nothing and returns the mismatch message.
            if (template.Count == 1)
            {
                foreach (var name in file)
                {
                    doc = _app.NewFamilyDocument(template[0]);
                    // OverwriteExistingFile replaces a file that already exists at that path; the
                    // new document is then closed without saving again.
                    doc.SaveAs(name, opt);
                    doc.Close(false);
                }
                msg = $"{file.Count} family file(s) created";
            }
            else if (template.Count > 1 && file.Count == template.Count)
            {
                int k = 0;
                foreach (var name in file)
                {
                    doc = _app.NewFamilyDocument(template[k]);
                    doc.SaveAs(name, opt);
                    doc.Close(false);
                    k++;
                }
                msg = $"{file.Count} family file(s) created";
            }
            else
                msg = "Length of new family files and templates doesnt math!";
            return msg;
        }

        public static string AddLookupTable([DefaultArgument("null")] Revit.Application.Document familyDocument, string file)
        {
            // Builds "FamilyDocument.AddLookupTable" as the transaction context label.
            var context = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var doc = InitFamilyDocument(familyDocument);
            // Expands environment variables such as %USERPROFILE% in the path before import.
            file = System.Environment.ExpandEnvironmentVariables(file);
            TransactionEnsure(doc, context);
            var familyId = doc.OwnerFamily.Id;
            // Create is called first so that the following Get finds a size table manager for the
            // owner family.
            FamilySizeTableManager.CreateFamilySizeTableManager(doc, familyId);
            var manager = FamilySizeTableManager.GetFamilySizeTableManager(doc, familyId);
            var errorInfo = new FamilySizeTableErrorInfo();
            // ImportSizeTable returns whether the import succeeded and, on failure, fills
            // errorInfo, whose error type goes into the returned message.
            var imported = manager.ImportSizeTable(doc, file, errorInfo);
            TransactionEnd(familyDocument);
            return imported ? "LookupTable added" : $"LookupTable not added: {errorInfo.FamilySizeTableErrorType}";
        }

        [NodeCategory("Query")]
        public static object GetCategory([DefaultArgument("null")] Revit.Application.Document familyDocument)
        {
            var doc = InitFamilyDocument(familyDocument);
            var cat = doc.OwnerFamily.FamilyCategory;
            return Convert.ToDynamoType(cat);
        }

        public static Category SetCategory([DefaultArgument("null")] Revit.Application.Document familyDocument, Category category)
        {
            var context = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var doc = InitFamilyDocument(familyDocument);
            TransactionEnsure(doc, context);
            // The input category is returned unchanged after the owner family's category is set.
            doc.OwnerFamily.FamilyCategory = Convert.ToRevitType(category);
            TransactionEnd(familyDocument);
            return category;
        }

        public static void Purge([DefaultArgument("null")] Revit.Application.Document familyDocument, bool completely = false)
        {
            var context = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var doc = InitFamilyDocument(familyDocument);
            TransactionEnsure(doc, context);
            ICollection<ElementId> _ids = null;
            // GetPurgeableElements fills _ids through ref; elements are deleted only when it
            // returns true and the set is non-empty.
            if (Internals.Purge.GetPurgeableElements(doc, ref _ids))
            {
                if (_ids.Count > 0)
                    doc.Delete(_ids);
            }
            // The first transaction is closed before the optional line-style and imported-category
            // cleanup, which are passed familyDocument. A second transaction is then opened for
            // materials and assets; when completely is false it closes with no changes.
            TransactionClose();
            if (completely)
            {
                Geometry.LineStyle.Purge(familyDocument);
                RevitProject.Categories.Category.DeleteImported(familyDocument);
            }
            TransactionEnsure(doc, context);
            if (completely)
            {
                doc.Delete(Internals.Purge.GetPurgeableMaterials(doc));
                doc.Delete(Internals.Purge.GetPurgeableAssets(doc));
            }
            TransactionClose();
        }

        [NodeCategory("Query")]
        public static object Parameters([DefaultArgument("null")] Revit.Application.Document familyDocument, bool condense = true)
        {
            var doc = InitFamilyDocument(familyDocument);
            // Each FamilyManager parameter is wrapped in a FamilyParameter. The query is lazy, so
            // with condense false the unevaluated sequence itself is returned.
            var parameters = from Autodesk.Revit.DB.FamilyParameter x in doc.FamilyManager.Parameters select new FamilyParameter(x);
            return condense ? SingleOrSeveral(parameters) : parameters;
        }

        [NodeCategory("Query")]
        public static object SharedParameters([DefaultArgument("null")] Revit.Application.Document familyDocument, bool condense = true)
        {
            var doc = InitFamilyDocument(familyDocument);
            // Keeps only shared parameters.
            var parameters =
                from Autodesk.Revit.DB.FamilyParameter x in doc.FamilyManager.Parameters
                where x.IsShared
                select new FamilyParameter(x);
            return condense ? SingleOrSeveral(parameters) : parameters;
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> GetAssociated([DefaultArgument("null")] Revit.Application.Document familyDocument, bool condense = true)
        {
            var doc = InitFamilyDocument(familyDocument);
            var parameters = doc.FamilyManager.Parameters; // семейство parameters
            var parameter = new List<object>();
            var element = new List<object>();
            var parameterAssociated = new List<object>();

            // Only the first associated element parameter of each family parameter is used: a
            // parameter that drives three element parameters adds one entry. Parameters with no
            // association are skipped, and the three lists stay aligned by index.
            foreach (Autodesk.Revit.DB.FamilyParameter item in parameters)
            {
                var association = item.AssociatedParameters;
                if (association.Size != 0)
                {
                    var ass = association.OfType<Autodesk.Revit.DB.Parameter>().FirstOrDefault();
                    {
                        parameter.Add(new FamilyParameter(item));
                        element.Add(Convert.ToDynamoType(ass.Element));
                        parameterAssociated.Add(Convert.ToDynamoType(ass));
                    }
                }
            }

            return new Dictionary<string, object>
            {
                { "d0", condense ? SingleOrSeveral(parameter) : parameter },
                { "d1", condense ? SingleOrSeveral(element) : element },
                { "d2", condense ? SingleOrSeveral(parameterAssociated) : parameterAssociated }
            };
        }

        /// <summary>
        /// Read from DocumentManager once, when the type is initialised, and kept for later calls.
        /// </summary>
        private static readonly Autodesk.Revit.UI.UIApplication _uiapp = DocumentManager.Instance.CurrentUIApplication;
        private static readonly Autodesk.Revit.ApplicationServices.Application _app = _uiapp.Application;
    }
}
