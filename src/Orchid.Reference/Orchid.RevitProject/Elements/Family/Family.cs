/*
 * Static Dynamo node methods for Revit families. They list the project's families grouped by
 * category, find families by name or by category, and open families in the family editor. They
 * also load families into the project, save them as .rfa files, and read two family properties.
 * Methods that open or load family documents (Edit, both Load overloads, Save and HasAssociated)
 * call Services.KillTransactionManager before they do. Save depends on PathBuilder to expand
 * environment variables and, optionally, to create a subfolder per category.
 */
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Services = Orchid.Internals.Services;
using Convert = Orchid.Internals.Convert;
using Document = Orchid.RevitProject.Common.Document;

namespace Orchid.RevitProject.Elements
{
    /// <summary>
    /// Has only static members, and the private constructor means it is never instantiated.
    /// </summary>
    public class Family
    {
        private Family() { }  // Prevent instantiation

        /// <summary>
        /// Expands %NAME% environment variables in the path. With subfolder true it appends the
        /// category as a child folder and creates it; Directory.CreateDirectory does nothing if the
        /// folder already exists. For example, "%TEMP%" with "Doors" becomes the expanded temp
        /// folder plus "\Doors". With subfolder false the expanded path is returned and no
        /// directory is created.
        /// </summary>
        internal static string PathBuilder(string path, string category, bool subfolder)
        {
            path = Environment.ExpandEnvironmentVariables(path);

            if (subfolder)
            {
                var newPath = $"{path}\\{category}";
                Directory.CreateDirectory(newPath);

                return newPath;
            }

            return path;
        }

        /// <summary>
        /// Select all families in project document and return a list of elements and a corresponding list of categories
        /// </summary>
        /// <returns></returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> InDocument()
        {
            // Takes no document argument, so it always reads the project document that
            // InitProjectDocument gives with no argument.
            var doc = Document.InitProjectDocument();

            var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Family));
            var colEle = new FilteredElementCollector(doc).WherePasses(filter);

            var tempEle = new List<Revit.Elements.Element>();
            var tempCatg = new List<Revit.Elements.Category>();

            foreach (Autodesk.Revit.DB.Family family in colEle)
            {
                var ele = family.ToDynamoType();

                // The category is converted before either list is added to, so a family whose
                // category conversion throws is left out of both lists. The two lists therefore
                // stay aligned by index.
                try
                {
                    var catg = family.FamilyCategory.ToDynamoType();
                    tempCatg.Add(catg);
                    tempEle.Add(ele);
                }
                catch (Exception)
                {
                }
            }

            // Pairs each category name with its family and groups by name. GroupBy keeps the order
            // of first appearance, so families A(Doors), B(Walls), C(Doors) give [[A, C], [B]].
            var eles = tempCatg
                .Select(x => x.Name)
                .Cast<object>()
                .Zip(
                    tempEle.Cast<object>(),
                    (key, item) => new { key, item }
                )
                .GroupBy(x => x.key)
                .Select(x => x.Select(y => y.item).ToList())
                .ToList();

            // Keeps one category per name in the same first-appearance order, so d1[i] labels the
            // group d0[i]; the example above gives [Doors, Walls].
            var catgs = tempCatg
                .GroupBy(x => x.Name)
                .Select(x => x.First())
                .ToList();

            var results = new Dictionary<string, object>
            {
                {"d0", eles},
                {"d1", catgs}
            };

            return results;
        }

        /// <summary>
        /// Select family by name
        /// </summary>
        /// <param name="document"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static Revit.Elements.Element ByName(
            [DefaultArgument("null")]
            Revit.Application.Document document,
            string name
        )
        {
            var doc = Document.InitProjectDocument(document);

            Revit.Elements.Element result = null;

            try
            {
                var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Family));

                // Exact, case-sensitive name match; the first match wins, and no match returns
                // null.
                result = new FilteredElementCollector(doc)
                    .WherePasses(filter)
                    .OfType<Autodesk.Revit.DB.Family>()
                    .Where(x => x.Name == name)
                    .Select(x => x.ToDynamoType())
                    .FirstOrDefault();
            }
            catch(NullReferenceException)
            {
                throw new Exception(OrchidBase.FamilyNotFound);
            }

            return result;
        }

        /// <summary>
        /// Select by category and return a list of elements
        /// </summary>
        /// <param name="category"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object ByCategory(
            object category,
            bool condense = true
        )
        {
            var doc = Document.InitProjectDocument();

            string categoryValue = null;
            // Accepts either a category name or a Revit.Elements.Category. For any other object
            // the "as" cast gives null, and reading Name throws.
            if (category is string)
            {
                categoryValue = (string)category;
            }
            else
            {
                var catg = category as Revit.Elements.Category;
                categoryValue = catg.Name;
            }

            var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Family));

            var elements = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .OfType<Autodesk.Revit.DB.Family>()
                .Where(x => x.FamilyCategory != null && x.FamilyCategory.Name == categoryValue)
                .Select(x => x.ToDynamoType());

            return condense ? Services.SingleOrSeveral(elements) : elements.ToList();
        }

        /// <summary>
        /// Edit 
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static object Edit(List<Revit.Elements.Family> family, bool condense = true)
        {
            // The query is lazy and is enumerated again on each later use.
            var families = family.Select(x => x.InternalElement as Autodesk.Revit.DB.Family);

            // Every family is opened through the first family's document, and an empty list makes
            // FirstOrDefault null, so this line throws.
            var doc = families.FirstOrDefault().Document;
            Services.KillTransactionManager();

            // Non-editable families are dropped silently. EditFamily runs only when
            // SingleOrSeveral or ToList enumerates the query, and each family document it opens is
            // returned still open.
            var result = families
                .Where(x => x.IsEditable)               // Editable
                .Select(x => doc.EditFamily(x))         // Document
                .Select(x => x.ToDynamoType());         // ToDynamoType()

            return condense ? Services.SingleOrSeveral(result) : result.ToList();
        }

        /// <summary>
        /// Load Family From Document
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static Revit.Elements.Family Load(Revit.Elements.Family family)
        {
            var doc = Document.InitProjectDocument();
            var elem = family.InternalElement as Autodesk.Revit.DB.Family;

            Services.KillTransactionManager();
            // If the family's own document is already this family's family document, it is loaded
            // directly. Otherwise EditFamily opens an editable copy.
            var famDoc = elem.Document.IsFamilyDocument && elem.Document.OwnerFamily.Id == elem.Id ? elem.Document : elem.Document.EditFamily(elem);
            // The FamilyOption instance is passed as the load options that answer conflicts with a
            // family already in the project.
            famDoc.LoadFamily(doc, new FamilyOption());
            // Only a copy opened by EditFamily is closed, and false closes it without saving.
            if (famDoc != elem.Document) famDoc.Close(false);

            // Returns the input wrapper, not the family element created in the project.
            return family;
        }

        /// <summary>
        /// Load Family From Document
        /// </summary>
        public static Revit.Elements.Family Load(
            Revit.Application.Document familyDocument
        )
        {
            var doc = Document.InitProjectDocument();
            var famDoc = familyDocument.ToRevitType();

            // Rejects project documents before anything is loaded.
            if (!famDoc.IsFamilyDocument)
            {
                throw new Exception(OrchidBase.NotRevitFamily);
            }

            Services.KillTransactionManager();
            // LoadFamily returns the Family element created in the project document, and that
            // element is what this overload returns.
            Autodesk.Revit.DB.Family newFamily = famDoc.LoadFamily(doc, new FamilyOption());

            return newFamily.ToDynamoType() as Revit.Elements.Family;
        }

        /// <summary>
        /// Save Family
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        public static string Save(
            List<Revit.Elements.Family> family,
            string path,
            bool subfolder = false,
            bool overwrite = true
        )
        {
            var families = family.Select(x => x.InternalElement as Autodesk.Revit.DB.Family);
            var doc = families.FirstOrDefault().Document;

            // Builds a comma-separated summary of distinct category names, for example Doors,
            // Walls, Doors becomes "Doors, Walls". If the first name is empty the result stays
            // empty, and an empty family list makes Aggregate throw. In-place families are
            // included here even though they are not saved.
            var cats = families
                .Select(x => x.FamilyCategory.Name)
                .Distinct()
                .Aggregate((x, y) => x.Length < 1 ? x : x + ", " + y);

            // Save As Options
            var opt = new SaveAsOptions
            {
                OverwriteExistingFile = overwrite
            };

            Services.KillTransactionManager();
            foreach (var fam in families)
            {
                // In-place families cannot be saved as separate files.
                if (fam.IsInPlace)
                {
                    continue;
                }

                // Path builder
                var category = fam.FamilyCategory.Name;
                // With subfolder true each family goes into a folder named after its own category.
                var newPath = PathBuilder(path, category, subfolder);

                // Opens an editable copy, writes it as "<folder>\<family name>.rfa" under the
                // overwrite setting, then closes the copy without saving it again.
                var editDoc = doc.EditFamily(fam);
                editDoc.SaveAs($"{newPath}\\{fam.Name}.rfa", opt);
                editDoc.Close(false);
            }

            // The count excludes in-place families, so two saved families give "2 File(s) Saved:
            // Doors, Walls".
            var results = $"{families.Count(x => !x.IsInPlace)} File(s) Saved: {cats}";

            return results;
        }

        /// <summary>
        /// Are there more than one associated parameters
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object HasAssociated(Revit.Elements.Family family)
        {
            var fam = family.InternalElement as Autodesk.Revit.DB.Family;
            var doc = fam.Document;

            // Family Editor
            Services.KillTransactionManager();

            // Becomes true as soon as any family parameter has at least one associated parameter;
            // zero associations leave it false.
            var result = false;

            // Any exception, for example from EditFamily on a family that cannot be edited, is
            // swallowed, and result keeps whatever value it had at that point.
            try
            {
                var editDoc = doc.EditFamily(fam);
                var manager = editDoc.FamilyManager.Parameters;

                foreach (FamilyParameter parameter in manager)
                {
                    var associated = parameter.AssociatedParameters;

                    if (associated.Size > 0)
                    {
                        result = true;
                    }
                }

                // Close Family Editor
                editDoc.Dispose();
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Spatial Calculation Point Property
        /// </summary>
        /// <param name="family"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static bool HasSpatialCalculationPoint(Revit.Elements.Family family)
        {
            // Reads the built-in parameter from the family element, and a stored value of 1 means
            // true. get_Parameter returns null when the element lacks the parameter, so AsInteger
            // then throws.
            var assert = family.InternalElement
                .get_Parameter(BuiltInParameter.SPATIAL_ELEMENT_HAS_CALCULATION_POINT)
                .AsInteger();

            return assert == 1;
        }
    }
}
