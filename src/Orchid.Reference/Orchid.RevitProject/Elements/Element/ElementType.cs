/*
 * Static Dynamo node methods that find, list, group and duplicate Revit element types. Query
 * methods resolve a Revit document through Document.InitProjectDocument or
 * Document.InitGenericDocument and collect element types, either with a FilteredElementCollector
 * or through the ElementServices helpers. The multi-output nodes return dictionaries whose keys
 * "d0", "d1" and "d2" match their MultiReturn attributes. When condense is true, each output
 * passes through Services.SingleOrSeveral before it is returned. Duplicate is the only method that
 * changes the model: it runs Revit's ElementType.Duplicate between Services.TransactionEnsure and
 * Services.TransactionClose, retrying with numbered names when the requested name is already
 * taken.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Services = Orchid.Internals.Services;
using Convert = Orchid.Internals.Convert;
using Document = Orchid.RevitProject.Common.Document;

namespace Orchid.RevitProject.Elements
{
    /// <summary>
    /// Has only static members, and the private constructor below means it is never instantiated.
    /// </summary>
    public class ElementType
    {
        private ElementType() { }  // Prevent instantiation

        /// <summary>
        /// Element Type Name
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string Name(Revit.Elements.Element elementType)
        {
            // The "as" cast gives null when the wrapped element is not an element type, such as a
            // wall instance, so the next line then throws NullReferenceException.
            var type = elementType.InternalElement as Autodesk.Revit.DB.ElementType;
            return type.Name;
        }

        /// <summary>
        /// Element Type by element name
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
                var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.ElementType));

                // The comparison is exact and case-sensitive. When several types share a name, for
                // example in different families, only the first in collector order is returned. No
                // match returns null rather than throwing.
                result = new FilteredElementCollector(doc)
                    .WherePasses(filter)
                    .OfType<Autodesk.Revit.DB.ElementType>()
                    .Where(x => x.Name == name)
                    .Select(x => x.ToDynamoType())
                    .FirstOrDefault();
            }
            catch(System.NullReferenceException)
            {
                // Only NullReferenceException is mapped to the ElementTypeNotFound message; other
                // exceptions pass through unchanged.
                throw new System.Exception(OrchidBase.ElementTypeNotFound);
            }

            return result;
        }

        /// <summary>
        /// Family name of element
        /// </summary>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static string FamilyName(Revit.Elements.Element elementType)
        {
            // As in Name, a non-type element makes the cast null and the property access throw.
            var type = elementType.InternalElement as Autodesk.Revit.DB.ElementType;

            return type.FamilyName;
        }
        
        /// <summary>
        ///  Select Element Types by category for Material Application
        /// </summary>
        /// <param name="document"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> HasMaterial(
            [DefaultArgument("null")]
            Revit.Application.Document document, bool condense = true
        )
        {
            var doc = Document.InitProjectDocument(document);

            // ElementServices decides which categories count as material categories; only types in
            // those categories reach the grouping.
            IEnumerable<Category> materialCategories = ElementServices.MaterialCategories(doc);
            IEnumerable<Autodesk.Revit.DB.Element> elementTypes = ElementServices.ElementTypesByCategory(doc, materialCategories);

            // d0 and d1 come straight from ElementServices.ElementGrouping, and condense is
            // applied to each of them separately.
            var (d0, d1) = ElementServices.ElementGrouping(elementTypes);

            return new Dictionary<string, object>
            {
                { "d0", condense ? Services.SingleOrSeveral(d0) : d0 },
                { "d1", condense ? Services.SingleOrSeveral(d1) : d1 }
            };
        }

        /// <summary>
        /// Select Element Types by category and return a sorted dictionary of Element's and Element Types
        /// </summary>
        /// <param name="document"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> ByCategory(
            [DefaultArgument("null")]
            Revit.Application.Document document,
            [DefaultArgument("null")]
            List<Revit.Elements.Category> category,
            bool condense = true
        )
        {
            var doc = Document.InitProjectDocument(document);

            IEnumerable<Category> categories;

            // A null list means every category in doc.Settings.Categories is searched.
            if (category != null)
            {
                // Select is lazy, so the conversion to Revit categories happens only when the
                // sequence is enumerated.
                categories = category.Select(x => x.ToRevitType());
            }
            else
            {
                categories = doc.Settings.Categories.OfType<Category>();
            }

            IEnumerable<Autodesk.Revit.DB.Element> elementTypes = ElementServices.ElementTypesByCategory(doc, categories);

            var (d0, d1) = ElementServices.ElementGrouping(elementTypes);

            return new Dictionary<string, object>
            {
                { "d0", condense ? Services.SingleOrSeveral(d0) : d0 },
                { "d1", condense ? Services.SingleOrSeveral(d1) : d1 }
            };
        }

        /// <summary>
        /// Select Element Types by category withing project document
        /// </summary>
        /// <param name="category"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        public static object ByCategory(
            Revit.Elements.Category category,
            bool condense = true
        )
        {
            // Unlike the list overload, this one takes no document argument and always reads the
            // document returned by InitGenericDocument.
            var doc = Document.InitGenericDocument();
            var revitCategory = category.ToRevitType();
            var filter = new ElementCategoryFilter(revitCategory.Id);

            // The category filter matches both instances and types; WhereElementIsElementType
            // keeps only the types.
            var elements = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .WhereElementIsElementType()
                .Select(x => x.ToDynamoType());

            // With condense false the lazy query is materialised with ToList; otherwise
            // SingleOrSeveral receives the unevaluated sequence.
            return condense ? Services.SingleOrSeveral(elements) : elements.ToList();
        }

        /// <summary>
        /// Select by category and return Revit Category Type
        /// </summary>
        /// <param name="document"></param>
        /// <param name="categoryType"></param>
        /// <param name="condense"></param>
        /// <returns></returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> ByCategoryType(
            [DefaultArgument("null")]
            Revit.Application.Document document,
            [DefaultArgument("null")]
            string categoryType,
            bool condense = true
        )
        {
            var doc = Document.InitProjectDocument(document);

            object d0;
            object d1;
            object d2;

            // The two branches give outputs of different shapes. With no categoryType, d2 holds
            // the third grouping from ElementTypeGrouping. With a categoryType, d2 echoes the
            // input string and is never condensed.
            if (categoryType == null)
            {
                IEnumerable<Category> categories = doc.Settings.Categories.OfType<Category>();
                IEnumerable<Autodesk.Revit.DB.Element> elementTypes = ElementServices.ElementTypesByCategory(doc, categories);

                var (elementNames, categoryTypeNames, keepValues) = ElementServices.ElementTypeGrouping(elementTypes);

                d0 = condense ? Services.SingleOrSeveral(elementNames) : elementNames;
                d1 = condense ? Services.SingleOrSeveral(categoryTypeNames) : categoryTypeNames;
                d2 = condense ? Services.SingleOrSeveral(keepValues) : keepValues;
            }
            else
            {
                // Matches on the enum's name, so "Model" selects categories whose CategoryType is
                // Model. The comparison is case-sensitive, so "model" selects nothing and leaves
                // d0 and d1 built from no types.
                IEnumerable<Category> categories = doc.Settings.Categories.OfType<Category>()
                    .Where(x => categoryType == x.CategoryType.ToString());

                IEnumerable<Autodesk.Revit.DB.Element> elementTypes = ElementServices.ElementTypesByCategory(doc, categories);

                var (elementNames, categoryTypeNames) = ElementServices.ElementGrouping(elementTypes);

                d0 = condense ? Services.SingleOrSeveral(elementNames) : elementNames;
                d1 = condense ? Services.SingleOrSeveral(categoryTypeNames) : categoryTypeNames;
                d2 = categoryType;
            }

            return new Dictionary<string, object>
            {
                { "d0", d0 },
                { "d1", d1 },
                { "d2", d2 }
            };
        }

        /// <summary>
        /// Duplicate a system element type
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="name"></param>
        [NodeCategory("Create")]
        public static object Duplicate(
            Revit.Elements.Element elementType,
            string name
        )
        {
            // Names the transaction after the declaring type and the method, which here gives
            // "ElementType.Duplicate".
            var transMessage = string.Format(
               "{0}.{1}",
               System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name,
               System.Reflection.MethodBase.GetCurrentMethod().Name
            );

            var type = elementType.InternalElement as Autodesk.Revit.DB.ElementType;

            // Uses the type's own document rather than an InitProjectDocument result, so the copy
            // is created wherever the source type lives.
            var doc = type.Document;

            Autodesk.Revit.DB.ElementType duplicateType;

            // Every suffix is applied to the original name rather than stacked. If "Wall A" and
            // "Wall A (1)" already exist, the attempts are "Wall A", "Wall A (1)" and then "Wall A
            // (2)", which succeeds.
            var baseName = name;
            int count = 0;
            // The transaction is opened once, before the loop, so every retry runs inside it.
            Services.TransactionEnsure(doc, transMessage);
            while (true)
            {
                if (count > 0)
                {
                    name = $"{baseName} ({count})";
                }

                try
                {
                    duplicateType = type.Duplicate(name);
                    break;
                }
                catch (System.Exception)
                {
                    // The loop ends only on a successful duplicate, or on a failure that a name
                    // clash does not explain.
                    count += 1;
                    //Checking if there is already a ElementType with the name since the exception thrown in Duplicate
                    //isn't informative enough of the cause to filter out with logic
                    if (!new FilteredElementCollector(doc)
                        .WherePasses(new ElementClassFilter(typeof(Autodesk.Revit.DB.ElementType)))
                        .Any(x => x.Name == name))
                    {
                        // A failure for any reason other than a name clash closes the transaction
                        // and rethrows the original exception. The name check looks at all element
                        // types in the document, not only types of the same class.
                        Services.TransactionClose();
                        throw;
                    }
                    continue;
                }
            }
            // Reached only after a successful Duplicate, so the transaction is closed on both exit
            // paths.
            Services.TransactionClose();
            return duplicateType.ToDynamoType();
        }
    }
}
