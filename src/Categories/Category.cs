/*
 * Reads and converts Revit categories for Dynamo nodes. Collector and CollectorImported supply raw
 * categories from a document's settings. The internal helpers turn names, Dynamo categories or
 * whole lists into Revit categories and category sets. The public nodes resolve a document, call a
 * collector, convert each result back to a Dynamo category and sort or condense it. DeleteImported
 * is the one member that edits the document, and it does so inside a named transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;

using Orchid.RevitProject.Common;
using Orchid.Internals;
using Orchid.Notifications;

using CTG=Autodesk.Revit.DB;

namespace Orchid.RevitProject.Categories
{
	public class Category
	{
	    private Category(){}

	    /// <summary>
	    /// Collects all modelcategories.
	    /// </summary>
	    internal static IEnumerable<CTG.Category> Collector(Autodesk.Revit.DB.Document document)
	    {
			return document.Settings.Categories.OfType<CTG.Category>();
	    }

	    /// <summary>
	    /// Collects all the Imported Categories.
	    /// </summary>
	    internal static IEnumerable<CTG.Category> CollectorImported(Autodesk.Revit.DB.Document document)
	    {
			// Imported layers are held as subcategories of the import object styles category, so
			// their list is that category's SubCategories.
			CTG.Category category = document.Settings.Categories[BuiltInCategory.OST_ImportObjectStyles];
			return category.SubCategories.OfType<CTG.Category>();
	    }

	    ///<summary>
	    /// Tries to convert the specified object to Revit Category type.
	    ///</summary>
	    internal static Autodesk.Revit.DB.Category ToCategory(object category)
	    {
	        // A string is matched against category names exactly and case-sensitively, taking the
	        // first hit, so "Walls" finds a category named Walls but "walls" does not. Any other
	        // input is cast with as, so an object that is not a Dynamo category reaches the
	        // converter as null. Both paths end in the null check below, which turns a miss into a
	        // CategoryNotFound exception.
	        Autodesk.Revit.DB.Category cat;
	        if (category is string)
	        {
	            Autodesk.Revit.DB.Document document = Orchid.RevitProject.Common.Document.InitGenericDocument(null);
	            cat = Collector(document).Where(x => x.Name == (string)category).FirstOrDefault();
	        }
	        else
	        {
	            cat = Orchid.Internals.Convert.ToRevitType(category as Revit.Elements.Category);
	        }

	        if (cat == null)
	        {
	            throw new Exception(OrchidBase.CategoryNotFound);
	        }

	        return cat;
	    }

	    internal static IEnumerable<OverrideGraphicSettings> GetOverrides(Autodesk.Revit.DB.Document document)
	    {
	        // The ids query is lazy and runs again for every view. The result holds one override
	        // entry per category for each view that allows graphics overrides, so 3 such views and
	        // 100 categories give 300 entries.
	        var ids = Collector(document).Select(x => x.Id);

	        var categoryOGSs = Views.View.Collector(document).Where(x => x.AreGraphicsOverridesAllowed())
	        .SelectMany(x => ids.Select(y => x.GetCategoryOverrides(y)));
	        return categoryOGSs;
	    }

	    /// <summary>
	    /// Get all Revit Categories.
	    /// </summary>
        internal static Autodesk.Revit.DB.CategorySet AllCategories(Autodesk.Revit.DB.Document document)
	    {
	        // Only categories whose AllowsBoundParameters is true are inserted, so if 2 of 5
	        // categories allow them, the set holds 2.
	        Autodesk.Revit.DB.CategorySet categories = document.Application.Create.NewCategorySet();
	        Collector(document).Where(x => x.AllowsBoundParameters).ToList().ForEach(x => categories.Insert(x));
	        return categories;
	    }

	    /// <summary>
	    /// Tries to convert a collection
	    /// of the specified objects to
	    /// Revit Category Set type.
	    /// </summary>
	    internal static Autodesk.Revit.DB.CategorySet ToCategorySet(Autodesk.Revit.DB.Document document, IEnumerable<Revit.Elements.Category> categoryList)
	    {
	        Autodesk.Revit.DB.CategorySet categories = document.Application.Create.NewCategorySet();
	        // OfType drops items that are not categories before conversion. A null conversion
	        // makes the first Where throw CategoryNotFound, but only when ToList forces the query,
	        // so one unresolvable entry aborts the whole set. Categories that resolve but disallow
	        // bound parameters are left out without an error.
	        categoryList.OfType<Revit.Elements.Category>().Select(x => Orchid.Internals.Convert.ToRevitType(x))
	            .Where(x => { if (x == null) throw new Exception(OrchidBase.CategoryNotFound);
	                return true; }).Where(x => x.AllowsBoundParameters)
	            .ToList().ForEach(x => categories.Insert(x));
	        return categories;
	    }

		[Obsolete("\"Category.ToDynamoType\" is deprecated, please use \"Object.ToDynamoType\" instead.")]
		public static Revit.Elements.Category ToDynamoType(CTG.Category category)
		{
			return Orchid.Internals.Convert.ToDynamoType(category);
		}

		[Obsolete("\"Category.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
		public static CTG.Category ToRevitType(Revit.Elements.Category category)
		{
			return Orchid.Internals.Convert.ToRevitType(category);
		}


	    [NodeCategory("Query")]
	    public static object InDocument(
	        [DefaultArgument("null")] Revit.Application.Document document, bool condense = true)
	    {
	        var doc = Orchid.RevitProject.Common.Document.InitProjectDocument(document);
	        var categories = Collector(doc).Select(x => Orchid.Internals.Convert.ToDynamoType(x)).OrderBy(x => x.Name);
	        return condense ? Orchid.Internals.Services.SingleOrSeveral(categories) : categories.ToList();
	    }

	    [NodeCategory("Query")]
	    public static object ByCategoryType(string categoryType, bool condense = true)
	    {
	        var doc = Orchid.RevitProject.Common.Document.InitProjectDocument(null);
	        // The CategoryType enum is compared by its string form, so categoryType must match a
	        // member name exactly, such as "Model". Other text yields no categories rather than an
	        // error.
	        var categories = Collector(doc).Where(x => x.CategoryType.ToString() == categoryType)
	        	.Select(x => Orchid.Internals.Convert.ToDynamoType(x)).OrderBy(x => x.Name);
	        return condense ? Orchid.Internals.Services.SingleOrSeveral(categories) : categories.ToList();
	    }

	    /// <summary>
	    /// Provides the CategoryType of category.
	    /// </summary>
	    [NodeCategory("Query")]
	    public static string CategoryType(object category)
	    {
	        Revit.Elements.Category revitCategory = null;
	        if (category is string)
	        {
	            revitCategory = Revit.Elements.Category.ByName((string)category);
	        }
	        else
	        {
	            revitCategory = (category as Revit.Elements.Category);
	        }
	        return Orchid.Internals.Convert.ToRevitType(revitCategory).CategoryType.ToString();
	    }

	    /// <summary>
	    /// Collects all the Imported Categories in project document.
	    /// </summary>
	    [NodeCategory("Query")]
	    public static List<Revit.Elements.Category> Imported(
	        [DefaultArgument("null")] Revit.Application.Document document)
	    {
	        var doc = Orchid.RevitProject.Common.Document.InitGenericDocument(document);
	        return CollectorImported(doc).Select(x => Orchid.Internals.Convert.ToDynamoType(x)).ToList();
	    }

	    /// <summary>
	    /// * Deletes all the imported categories from Revit document.
	    /// </summary>
	    public static string DeleteImported(
	        [DefaultArgument("null")] Revit.Application.Document document)
	    {
	        var fullName = $"{System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
	        var doc = Orchid.RevitProject.Common.Document.InitGenericDocument(document);
	        // ids is lazy: Count enumerates it once for the message and ToList enumerates it again
	        // for deletion, so the reported count is taken before anything is removed.
	        var ids = CollectorImported(doc).Select(x => x.Id);
	        int count = ids.Count();
	        // doc.Delete changes the document, so it must stay between TransactionEnsure and
	        // TransactionClose, which are named "Category.DeleteImported" through reflection.
	        Orchid.Internals.Services.TransactionEnsure(doc, fullName);

	        try
	        {
	            doc.Delete(ids.ToList());
	        }
	        catch(System.Exception)
	        {
	            throw;
	        }

	        Orchid.Internals.Services.TransactionClose();

	        string output = $"{count} imported category(ies) is deleted!";
	        return output;
	    }
	}
}
