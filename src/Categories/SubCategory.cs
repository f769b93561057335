/*
 * Exposes Revit subcategories as Dynamo nodes: it creates one under a parent category, deletes
 * one, and looks them up by parent or by name. Inputs given as object are resolved to Revit
 * categories through Category.ToCategory. Results are wrapped back into Dynamo categories with
 * Convert.ToDynamoType. Each edit places its single model change between
 * Services.TransactionEnsure and Services.TransactionClose. Lookups read the SubCategories
 * collection of one parent or, through Collector, of every category in the document.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using Orchid.Internals;
using Orchid.RevitProject.Common;
using Autodesk.DesignScript.Runtime;
using Revit.Elements;
using DB = Autodesk.Revit.DB;
using RevitServices.Persistence;
using RevitServices.Transactions;
using Document = Orchid.RevitProject.Common.Document;
using Convert = Orchid.Internals.Convert;
using Dynamo.Graph.Nodes;
using Orchid.Notifications;

namespace Orchid.RevitProject.Categories
{
    public class SubCategory
    {
        private SubCategory() { }

        /// <summary>
        /// Yields one inner sequence per category in the document's category settings, holding that
        /// category's subcategories; a category with none contributes an empty sequence.
        /// </summary>
        internal static IEnumerable<IEnumerable<DB.Category>> Collector(DB.Document document)
        {
            return document.Settings.Categories.OfType<DB.Category>().Select(x => x.SubCategories.OfType<DB.Category>());
        }

        internal static IEnumerable<DB.Category> CollectSubcategories(DB.Category category)
        {
            return category.SubCategories.OfType<DB.Category>();
        }

        [NodeCategory("Create")]
        public static Revit.Elements.Category Create(object category, string name)
        {
            // Builds a label such as "SubCategory.Create" by reflection, used as the transaction
            // name.
            string methodName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            DB.Document _document = Document.InitProjectDocument(null);
            DB.Category _category = Category.ToCategory(category);

            // Revit rejects model changes outside an open transaction, so NewSubcategory must sit
            // between the ensure and close calls.
            Services.TransactionEnsure(_document, methodName);
            DB.Category _subCategory = _document.Settings.Categories.NewSubcategory(_category, name);
            Services.TransactionClose();
            return Convert.ToDynamoType(_subCategory);
        }

        public static string Delete(object category, object subCategory)
        {
            string methodName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            DB.Document _document = Document.InitGenericDocument(null);
            DB.Category _category = Category.ToCategory(category);
            DB.Category _subCategory = Category.ToCategory(subCategory);
            // Only the name of the given subcategory is kept. The element deleted is the child of
            // the given parent that carries that name, so the parent argument decides which
            // subcategory is removed.
            string _name = _subCategory.Name;

            DB.ElementId _id = CollectSubcategories(_category).Where(x => x.Name == _name).FirstOrDefault().Id;

            Services.TransactionEnsure(_document, methodName);
            _document.Delete(_id);
            Services.TransactionClose();
            return $"SubCategory {_name} deleted";
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> ByCategory(
            [DefaultArgument("null")] Revit.Application.Document document,
            object category)
        {
            DB.Category _category = Category.ToCategory(category);
            DB.Document _document = Document.InitGenericDocument(document);

            var categories = CollectSubcategories(_category);

            IEnumerable<Revit.Elements.Category> elements;
            // Categories of the active document convert without extra context; for any other
            // document, the document is passed along so the conversion resolves against it.
            if (Document.IsActive(_document))
            {
                elements = categories.Select(x => Convert.ToDynamoType(x));
            }
            else
            {
                elements = categories.Select(x => Convert.ToDynamoType(x, _document));
            }
            
            // Results are sorted by Dynamo name, not by the order of Revit's collection.
            return elements.OrderBy(x => x.Name).ToList();
        }

        [NodeCategory("Query")]
        public static Revit.Elements.Category ByName(object category, string name)
        {
            var subCategories = CollectSubcategories(Category.ToCategory(category));
            var _category = subCategories.Where(x => x.Name == name).FirstOrDefault();
            // When no Revit name matches, a second pass compares the names of the converted Dynamo
            // categories instead; an exception is thrown only when both passes find nothing.
            if (_category == null)
            {
                Revit.Elements.Category _element = subCategories.Select(x => Convert.ToDynamoType(x)).Where(x => x.Name == name).FirstOrDefault();

                if (_element == null)
                    throw new Exception(OrchidBase.CategoryNotFound);

                return _element;
            }
            return Convert.ToDynamoType(_category);
        }

        [NodeCategory("Query")]
        public static Revit.Elements.Category ByName(string name)
        {
            DB.Document _document = Document.InitProjectDocument(null);
            var collectedCategories = Collector(_document);
            // Flattens the subcategories of all categories, so the first name match wins whatever
            // its parent; the same two-pass name check as the overload above follows.
            var _category = collectedCategories.SelectMany(x => x.Select(y => y)).Where(x => x.Name == name).FirstOrDefault();
            if (_category == null)
            {
                Revit.Elements.Category _element = collectedCategories.SelectMany(x => x.Select(y => Convert.ToDynamoType(y))).Where(x => x.Name == name).FirstOrDefault();

                if (_element == null)
                    throw new Exception(OrchidBase.CategoryNotFound);

                return _element;
            }
            return Convert.ToDynamoType(_category);
        }
    }
}
