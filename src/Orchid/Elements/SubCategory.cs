using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.RevitProject.Common;
using System.Collections;
using System.Collections.Generic;
using RVT = Autodesk.Revit.DB;
using RevitServices.Transactions;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Elements
{
    public class SubCategory
    {
        private static RVT.Document _document { get; set; }
        private SubCategory() { }

        /// <summary>
        /// Creates a sub category
        /// </summary>
        /// <param name="category">Category of type Dynamo Category or String value of Category</param>
        /// <param name="name">Name of sub category</param>
        /// <returns name = "SubCategory">Sub Category of type Category</returns>
        /// <search>SubCategory, Create, OrchidRB, Category</search>
        [NodeCategory("Create")]
        public static object Create(object category, string name)
        {
            _document = Document.Current.WrappedType;

            Revit.Elements.Category _category = null;
            if (category is string s)
                _category = Revit.Elements.Category.ByName(s);
            else
                _category = category as Revit.Elements.Category;

            TransactionManager.Instance.EnsureInTransaction(_document);
            var subcategory = _document.Settings.Categories.NewSubcategory(Convert.ToRevitType(_category), name);
            TransactionManager.Instance.ForceCloseTransaction();
            return Convert.ToDynamoType(subcategory);
        }


        /// <summary>
        /// Removes a sub category
        /// </summary>
        /// <param name="category">Category of type Dynamo Category or String value of Category</param>
        /// <param name="subCategory">SubCategory of type Dynamo Category</param>
        /// <returns name = "SubCategory">Confirmation message</returns>
        /// <search>SubCategory, Remove, OrchidRB, Category</search>
        [NodeCategory("Actions")]
        public static string Remove(object category, object subCategory)
        {
            _document = Document.Current.WrappedType;

            Revit.Elements.Category _category = null;
            if (category is string s)
                _category = Revit.Elements.Category.ByName(s);
            else
                _category = category as Revit.Elements.Category;
            var subcategories = Convert.ToRevitType(_category).SubCategories;

            Revit.Elements.Category _subCategory = null;
            if (subCategory is string nw)
                _subCategory = Revit.Elements.Category.ByName(nw);
            else
                _subCategory = subCategory as Revit.Elements.Category;

            TransactionManager.Instance.EnsureInTransaction(_document);
            var output = new List<object>();
            foreach (RVT.Category cat in subcategories)
                if (cat.Name == _subCategory.Name)
                {
                    _document.Delete(cat.Id);
                    break;
                }
            TransactionManager.Instance.ForceCloseTransaction();

            return "SubCategory deleted";
        }
                

        /// <summary>
        /// Gets the SubCategories in a Category 
        /// </summary>
        /// <param name="category">Category</param>
        /// <returns name="subCategory">SubCategories</returns>
        /// <search>SubCategory, Category, Get</search>
        [NodeCategory("Query")]
        public static IList ByCategory(object category)
        {
            Revit.Elements.Category _category = null;
            if (category is string s)
                _category = Revit.Elements.Category.ByName(s);
            else
                _category = category as Revit.Elements.Category;

            var subcategories = Convert.ToRevitType(_category).SubCategories;

            var output = new List<object>();
            foreach (RVT.Category cat in subcategories)
                output.Add(Convert.ToDynamoType(cat));

            return output;
        }


        /// <summary>
        /// Gets Category by Name
        /// </summary>
        /// <param name="category">Category</param>
        /// <param name="name">Name of the sub category</param>
        /// <returns name="subCategory">SubCategory</returns>
        /// <search>SubCategory, Category, Name, Get</search>
        [NodeCategory("Query")]
        public static object ByName(object category, string name)
        {
            Revit.Elements.Category _category = null;
            if (category is string s)
                _category = Revit.Elements.Category.ByName(s);
            else
                _category = category as Revit.Elements.Category;

            var subcategories = Convert.ToRevitType(_category).SubCategories;

            string _n = null;
            if (name.Contains(" - "))
            {
                var n = name.Split(new string[] { " - " }, System.StringSplitOptions.None);
                _n = n[n.Length - 1];
            }
            else
                _n = name;

            Revit.Elements.Category Category = null;
            foreach (RVT.Category cat in subcategories)
                if (cat.Name == _n)
                {
                    Category = Convert.ToDynamoType(cat);
                    break;
                }

            return Category;
        }


        /// <summary>
        /// Gets Category by Name (Searches through entire categories to check if it exists)
        /// </summary>
        /// <param name="name">Name of the sub category</param>
        /// <returns name="subCategory">SubCategory</returns>
        /// <search>SubCategory, Name, Get</search>
        [NodeCategory("Query")]
        public static object ByName(string name)
        {
            _document = Document.Current.WrappedType;

            string _n = null;
            if (name.Contains(" - "))
            {
                var n = name.Split(new string[] { " - "}, System.StringSplitOptions.None);
                _n = n[n.Length - 1];
            }
            else
                _n = name;

            Revit.Elements.Category Category = null;
            foreach (RVT.Category cat in _document.Settings.Categories)
            {
                var subcategories = cat.SubCategories;
                foreach (RVT.Category _cat in subcategories)
                    if (_cat.Name == _n)
                    {
                        Category = Convert.ToDynamoType(_cat);
                        break;
                    }
            }

            return Category;
        }
    }
}
