/*
 * Exposes a Revit document's categories to Dynamo through three kinds of nodes: converters between
 * Revit and Dynamo category objects, queries that list the categories of the current or a given
 * document, and discipline nodes that resolve fixed lists of category names. Most public queries
 * first store a document in the shared static _document. GetCategory reads that field without
 * setting it, so it only works after such a call. Name lists reach Dynamo through
 * GetDynamoCategory, which drops any name whose lookup fails. AllCategories and ToCategorySet
 * build Revit CategorySets that hold only categories allowing bound parameters.
 */
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RevitServices.Transactions;
using RVT = Autodesk.Revit.DB;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Elements
{
    /// <summary>
    /// A static-only node library for categories. Every public static method below becomes a query
    /// or action node.
    /// </summary>
    public class Category
    {
        /// <summary>
        /// Shared by every call in the process. Each method that assigns it overwrites the previous
        /// document, so a helper that reads it sees whichever document was stored last. It is null
        /// until one of the assigning methods has run.
        /// </summary>
        private static RVT.Document _document { get; set; }

        /// <summary>
        /// Private so no instance can be created. All behaviour lives in static members.
        /// </summary>
        private Category() { }

        /// <summary>
        /// Treats a category as imported when it supports none of bound parameters, subcategories,
        /// material quantities or cutting. Example: a category with AllowsBoundParameters true and
        /// the other three flags false is not imported, because one true flag is enough to keep it.
        /// ByCategoryType and InDocument use this test to leave such categories out of their
        /// listings.
        /// </summary>
        internal static bool IsImported(RVT.Category category)
        {
            var output = false;
            // All four flags must be false together. Any single capability makes the result false.
            if (!category.AllowsBoundParameters && !category.CanAddSubcategory && !category.HasMaterialQuantities && !category.IsCuttable)
                output = true;

            // Defaults to false, so only the all-false case above changes the answer.
            return output;
        }


        /// <summary>
        /// Finds a top-level category of _document by exact, case-sensitive name. It returns the
        /// first match, or null when nothing matches. It does not set _document itself, so an
        /// earlier call must have stored a document there; otherwise reading Settings fails with a
        /// null reference.
        /// </summary>
        internal static RVT.Category GetCategory(string name)
        {
            return _document.Settings.Categories.Cast<RVT.Category>().Where(x => x.Name == name).FirstOrDefault();
        }


        /// <summary>
        /// Refreshes _document from the current document. It then resolves BuiltInCategory values
        /// in enum order and returns the first resolved category whose name equals the argument
        /// exactly. Because FirstOrDefault stops at the first match, later enum values are never
        /// resolved. With no match, every value is tried and null is returned.
        /// </summary>
        internal static RVT.Category GetBuiltInCategory(string name)
        {
            _document = Document.Current.WrappedType;
            return Enum.GetValues(typeof(RVT.BuiltInCategory))
                .Cast<RVT.BuiltInCategory>()
                .Select(x => {
                    // Resolving a value can throw when the document cannot map it. Catching here
                    // turns that failure into null, so one bad value does not end the scan.
                    try
                    {
                        // Resolution uses _document, which was assigned just above. A concurrent
                        // caller replacing the field would change which document the remaining
                        // values resolve against.
                        return RVT.Category.GetCategory(_document, x);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                })
                .Where(x => x != null && x.Name == name)
                .FirstOrDefault();
        }


        /// <summary>
        /// Maps each name through Revit.Elements.Category.ByName. Names whose lookup throws become
        /// null and are filtered out. The result is a deferred sequence: no lookup runs until it is
        /// enumerated, and each enumeration repeats all lookups. Order follows the input, duplicate
        /// names yield duplicate entries, and an empty input yields an empty sequence.
        /// </summary>
        internal static IEnumerable GetDynamoCategory(IEnumerable<string> name)
        {
            return name.Select(x => {
                // A failed lookup drops only this name. Without the catch, the first unknown name
                // would abort the whole enumeration.
                try
                {
                    return Revit.Elements.Category.ByName(x);
                }
                catch (Exception)
                {
                    return null;
                }
            })
            .Where(x => x != null);
        }


        /// <summary>
        /// Builds a new CategorySet from every top-level category of the given document whose
        /// AllowsBoundParameters is true. It works on the document passed in and leaves _document
        /// unchanged.
        /// </summary>
        internal static RVT.CategorySet AllCategories(RVT.Document document)
        {
            var categories = document.Application.Create.NewCategorySet();
            // ToList is needed because ForEach is defined on List, not on IEnumerable. Insert then
            // adds each qualifying category to the set.
            document.Settings.Categories.Cast<RVT.Category>().Where(x => x.AllowsBoundParameters).ToList().ForEach(x => categories.Insert(x));
            
            return categories;
        }


        /// <summary>
        /// Converts each Dynamo category to its Revit category and inserts those that allow bound
        /// parameters into a new set. A conversion that yields null throws an exception carrying
        /// OrchidBase.CategoryNotFound, so one unresolvable entry fails the whole call and no set
        /// is returned. Categories that resolve but do not allow bound parameters are left out
        /// silently. Example: a list holding one valid category and one that converts to null
        /// throws instead of returning a one-item set.
        /// </summary>
        internal static RVT.CategorySet ToCategorySet(RVT.Document document, IEnumerable<Revit.Elements.Category> categoryList)
        {
            var categories = document.Application.Create.NewCategorySet();
            // The chain runs only when ToList pulls items. Conversion, the null check and the
            // bound-parameter filter therefore happen one item at a time, in list order.
            categoryList.Cast<Revit.Elements.Category>().Select(x => Convert.ToRevitType(x))
                .Where(x => {
                    // This Where never filters anything out. It throws on the first null so that
                    // AllowsBoundParameters is never read on a missing category.
                    if (x == null)
                        throw new Exception(OrchidBase.CategoryNotFound);
                    return true;
                })
                .Where(x => x.AllowsBoundParameters).ToList().ForEach(x => categories.Insert(x));

            return categories;
        }


        /// <summary>
        /// Converts Dynamo Category to Revit Category 
        /// </summary>
        /// <param name="category">Dynamo Category</param>
        /// <returns name="category">Revit Category</returns>
        /// <search>Category, ToRevitType</search>
        [NodeCategory("Actions")]
        public static RVT.Category ToRevitType(Revit.Elements.Category category)
        {
            // Thin node wrapper over Convert.ToRevitType, the same conversion that ToCategorySet
            // and CategoryType use internally.
            return Convert.ToRevitType(category);
        }


        /// <summary>
        /// Converts Revit Category to Dynamo Category
        /// </summary>
        /// <param name="category">Revit Category</param>
        /// <returns name="category">Dynamo Category</returns>
        /// <search>Category, ToDynamoType</search>
        [NodeCategory("Actions")]
        public static Revit.Elements.Category ToDynamoType(RVT.Category category)
        {
            // Thin node wrapper over Convert.ToDynamoType, the conversion every listing query
            // applies before returning.
            return Convert.ToDynamoType(category);
        }


        /// <summary>
        /// Gets all BuiltInCategories
        /// </summary>
        /// <returns name="category">Category</returns>
        /// <search>BuiltInCategory, Category</search>
        [NodeCategory("Query")]
        public static object BuiltInCategory()
        {
            // Stores the current document in _document before resolving. The lambda below and any
            // later GetCategory call then use this document.
            _document = Document.Current.WrappedType;
            // Resolves every BuiltInCategory value against the document and skips values that come
            // back null or throw. It converts the rest to Dynamo categories and sorts them by Name
            // using the default culture-aware string comparison.
            var category = Enum.GetValues(typeof(RVT.BuiltInCategory))
                .Cast<RVT.BuiltInCategory>()
                .Select(x => {
                    try
                    {
                        return RVT.Category.GetCategory(_document, x);
                    }
                    catch (Exception)
                    {
                        // A value that cannot be resolved becomes null and is removed by the
                        // following Where, so the listing continues past it.
                        return null;
                    }
                })
                .Where(x => x != null)
                .Select(x => Convert.ToDynamoType(x))
                .OrderBy(x => x.Name);

            // The sorted sequence is passed to SingleOrSeveral, which produces the node's return
            // value.
            return category.SingleOrSeveral();
        }


        /// <summary>
        /// Gets Category by CategoryType eg: DataTable, Invalid, Model, AnalyticalModel, Annotation
        /// </summary>
        /// <param name="categoryType">
        /// StringValue of CategoryType</param>
        /// <returns name="category">Category</returns>
        /// <search>Category, CategoryType, Get</search>
        [NodeCategory("Query")]
        public static object ByCategoryType(string categoryType)
        {
            // Refreshes _document from the current document before filtering. Imported categories
            // are excluded first. The filter then compares the CategoryType enum name with the
            // argument as an exact, case-sensitive string: "Model" matches, while "model" or an
            // unknown name yields no categories.
            _document = Document.Current.WrappedType;
            var category = _document.Settings.Categories.Cast<RVT.Category>()
                .Where(x => !IsImported(x) && x.CategoryType.ToString() == categoryType)
                .Select(x => Convert.ToDynamoType(x))
                .OrderBy(x => x.Name);
                
            // The ordering by Name gives a stable alphabetical listing for the node output.
            return category.SingleOrSeveral();
        }

        
        /// <summary>
        /// Gets CategoryType by Category
        /// </summary>
        /// <param name="category">
        /// Name of the Category or Category in dynamo
        /// </param>
        /// <returns name="categoryType">StringValue of CategoryType</returns>
        /// <search>Category, CategoryType, Get</search>
        [NodeCategory("Query")]
        public static string CategoryType(object category)
        {
            // Accepts either a category name or a Dynamo category. A string is looked up with
            // Revit.Elements.Category.ByName. Any other object type becomes null through the as
            // cast.
            Revit.Elements.Category _category = null;
            if (category is string s)
                _category = Revit.Elements.Category.ByName(s);
            else
                _category = category as Revit.Elements.Category;

            // The result is the CategoryType enum name, such as "Model" or "Annotation", which is
            // the same form ByCategoryType expects as its input.
            return Convert.ToRevitType(_category).CategoryType.ToString();
        }


        /// <summary>
        /// Gets Category in Active(Current) Document
        /// </summary>
        /// <param name="document">OrchidRB.Document</param>
        /// <returns name="category">Category</returns>
        /// <search>Category, Current, Document, OrchidRB</search>
        [NodeCategory("Query")]
        public static object InDocument([DefaultArgument("null")]Document document)
        {
            // A null argument, the node's default, falls back to the current document. Either way,
            // the chosen document replaces _document, so later GetCategory calls search this
            // document too.
            var _d = document ?? Document.Current;
            _document = _d.WrappedType;

            // Lists every top-level category except imported ones, converted to Dynamo categories
            // and sorted by name. Subcategories are not listed, because Settings.Categories
            // enumerates top-level categories.
            var category = _document.Settings.Categories.Cast<RVT.Category>()
                .Where(x => !IsImported(x))
                .Select(x => Convert.ToDynamoType(x))
                .OrderBy(x => x.Name);

            // Same output shaping as the other listing queries.
            return category.SingleOrSeveral();
        }

        
        /// <summary>
        /// Gets all Architectural Categories in the Document 
        /// </summary>
        /// <param name="instance">
        /// True = returns Instance Categories only, False = returns both Type and Instance Categories
        /// </param>
        /// <returns name="category">Category</returns>
        /// <search>Category, Architectural, Get</search>
        [NodeCategory("Query")]
        public static IEnumerable Architectural(bool instance = false)
        {
            // Picks one of two fixed lists of category display names by the instance flag and
            // resolves them in list order through GetDynamoCategory. Names the lookup cannot
            // resolve are dropped without error, so the result can be shorter than the list. The
            // returned sequence is lazy, and the lookups happen when Dynamo enumerates it.
            List<string> categories = null;

            if (instance)
            {
                // Used when instance is true.
                categories = new List<string>
                {
                    "Assemblies",
                    "Casework",
                    "Ceilings",
                    "Columns",
                    "Curtain Panels",
                    "Curtain Systems",
                    "Curtain Wall Mullions",
                    "Detail Items",
                    "Doors",
                    "Electrical Equipment",
                    "Electrical Fixtures",
                    "Entourage",
                    "Floors",
                    "Furniture",
                    "Furniture Systems",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Lighting Fixtures",
                    "Mass",
                    "Mechanical Equipment",
                    "Model Groups",
                    "Parking",
                    "Planting",
                    "Plumbing Fixtures",
                    "RVT Links",
                    "Railings",
                    "Ramps",
                    "Roofs",
                    "Site",
                    "Specialty Equipment",
                    "Stairs",
                    "Structural Beam Systems",
                    "Structural Columns",
                    "Structural Connections",
                    "Structural Foundations",
                    "Structural Framing",
                    "Structural Rebar",
                    "Structural Rebar Couplers",
                    "Structural Stiffeners",
                    "Topography",
                    "Walls",
                    "Windows",
                };
            }
            else
            {
                // Used when instance is false. Every name in the instance list appears here too,
                // along with names such as Materials, Rooms, Schedules, Sheets and Views.
                categories = new List<string>
                {
                    "Analytical Spaces",
                    "Analytical Surfaces",
                    "Areas",
                    "Assemblies",
                    "Casework",
                    "Ceilings",
                    "Columns",
                    "Curtain Panels",
                    "Curtain Systems",
                    "Curtain Wall Mullions",
                    "Detail Items",
                    "Doors",
                    "Electrical Equipment",
                    "Electrical Fixtures",
                    "Entourage",
                    "Floors",
                    "Furniture",
                    "Furniture Systems",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Lighting Fixtures",
                    "Mass",
                    "Materials",
                    "Mechanical Equipment",
                    "Model Groups",
                    "Parking",
                    "Parts",
                    "Planting",
                    "Plumbing Fixtures",
                    "Project Information",
                    "RVT Links",
                    "Railings",
                    "Ramps",
                    "Roads",
                    "Roofs",
                    "Rooms",
                    "Schedules",
                    "Shaft Openings",
                    "Sheets",
                    "Site",
                    "Specialty Equipment",
                    "Stairs",
                    "Structural Beam Systems",
                    "Structural Columns",
                    "Structural Connections",
                    "Structural Foundations",
                    "Structural Framing",
                    "Structural Rebar",
                    "Structural Rebar Couplers",
                    "Structural Stiffeners",
                    "Topography",
                    "Views",
                    "Walls",
                    "Windows"
                };
            }
            // The output order follows the chosen list, because nothing sorts it.
            return GetDynamoCategory(categories);
        }


        /// <summary>
        /// Gets all Structural Categories in the Document 
        /// </summary>
        /// <param name="instance">
        /// True = returns Instance Categories only, False = returns both Type and Instance Categories
        /// </param>
        /// <returns name="category">Category</returns>
        /// <search>Category, Structural, Get</search>
        [NodeCategory("Query")]
        public static IEnumerable Structural(bool instance = false)
        {
            // Follows the same pattern as Architectural, using structural name lists. The instance
            // flag picks the list, and unresolved names are dropped.
            List<string> categories = null;
            if (instance)
            {
                // Used when instance is true.
                categories = new List<string>
                {
                    "Analytical Links",
                    "Assemblies",
                    "Columns",
                    "Detail Items",
                    "Floors",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Mass",
                    "Model Groups",
                    "RVT Links",
                    "Ramps",
                    "Rebar Shape",
                    "Roofs",
                    "Stairs",
                    "Structural Area Reinforcement",
                    "Structural Beam Systems",
                    "Structural Columns",
                    "Structural Connections",
                    "Structural Fabric Areas",
                    "Structural Fabric Reinforcement",
                    "Structural Foundations",
                    "Structural Framing",
                    "Structural Path Reinforcement",
                    "Structural Rebar",
                    "Structural Rebar Couplers",
                    "Structural Stiffeners",
                    "Structural Trusses",
                    "Walls"
                };
            }
            else
            {
                // Used when instance is false. Unlike most of the lists, this one is not fully
                // alphabetical: the load names sit between Structural Framing and Structural Path
                // Reinforcement, and the output keeps that order because nothing sorts it.
                categories = new List<string>
                {
                    "Analytical Beams",
                    "Analytical Braces",
                    "Analytical Columns",
                    "Analytical Floors",
                    "Analytical Foundation Slabs",
                    "Analytical Isolated Foundations",
                    "Analytical Links",
                    "Analytical Nodes",
                    "Analytical Wall Foundations",
                    "Analytical Walls",
                    "Assemblies",
                    "Columns",
                    "Detail Items",
                    "Floors",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Mass",
                    "Materials",
                    "Model Groups",
                    "Parts",
                    "Project Information",
                    "RVT Links",
                    "Ramps",
                    "Rebar Shape",
                    "Roofs",
                    "Schedules",
                    "Shaft Openings",
                    "Sheets",
                    "Stairs",
                    "Structural Area Reinforcement",
                    "Structural Beam Systems",
                    "Structural Columns",
                    "Structural Connections",
                    "Structural Fabric Areas",
                    "Structural Fabric Reinforcement",
                    "Structural Foundations",
                    "Structural Framing",
                    "Internal Area Loads",
                    "Internal Line Loads",
                    "Internal Point Loads",
                    "Area Loads",
                    "Line Loads",
                    "Point Loads",
                    "Structural Path Reinforcement",
                    "Structural Rebar",
                    "Structural Rebar Couplers",
                    "Structural Stiffeners",
                    "Structural Trusses",
                    "Views",
                    "Walls"
                };
            }
            // Returns the lazy sequence, so the lookups run only when the node output is
            // enumerated.
            return GetDynamoCategory(categories);
        }


        /// <summary>
        /// Gets all Mechanical Categories in the Document 
        /// </summary>
        /// <param name="instance">
        /// True = returns Instance Categories only, False = returns both Type and Instance Categories
        /// </param>
        /// <returns name="category">Category</returns>
        /// <search>Category, Mechanical, Get</search>
        [NodeCategory("Query")]
        public static IEnumerable Mechanical(bool instance = false)
        {
            // Follows the same pattern as the other discipline nodes, using mechanical name lists
            // resolved through GetDynamoCategory.
            List<string> categories = null;

            if (instance)
            {
                // Used when instance is true.
                categories = new List<string>
                {
                    "Air Terminals",
                    "Assemblies",
                    "Detail Items",
                    "Duct Accessories",
                    "Duct Fittings",
                    "Duct Insulations",
                    "Duct Linings",
                    "Duct Placeholders",
                    "Duct Systems",
                    "Ducts",
                    "Flex Ducts",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Mass",
                    "Mechanical Equipment",
                    "Mechanical Equipment Sets",
                    "MEP Fabrication Ductwork",
                    "MEP Fabrication Hangers",
                    "Model Groups",
                    "RVT Links"
                };
            }
            else 
            {
                // Used when instance is false. It includes names absent from the instance list,
                // such as HVAC Zones, Spaces, Electrical Circuits and Views. Mass and the MEP
                // Fabrication names appear in a different relative order here than in the instance
                // list, and the output keeps each list's own order.
                categories = new List<string>
                {
                    "Air Terminals",
                    "Analytical Spaces",
                    "Analytical Surfaces",
                    "Areas",
                    "Assemblies",
                    "Detail Items",
                    "Duct Accessories",
                    "Duct Fittings",
                    "Duct Insulations",
                    "Duct Linings",
                    "Duct Placeholders",
                    "Duct Systems",
                    "Ducts",
                    "Electrical Circuits",
                    "Flex Ducts",
                    "Generic Models",
                    "Grids",
                    "HVAC Zones",
                    "Levels",
                    "MEP Fabrication Ductwork",
                    "MEP Fabrication Hangers",
                    "Mass",
                    "Materials",
                    "Mechanical Equipment",
                    "Mechanical Equipment Sets",
                    "Model Groups",
                    "Parts",
                    "Project Information",
                    "RVT Links",
                    "Rooms",
                    "Schedules",
                    "Sheets",
                    "Spaces",
                    "Views"
                };
            }

            // Returns the lazy sequence. Unresolved names simply do not appear.
            return GetDynamoCategory(categories);
        }


        /// <summary>
        /// Gets all Electrical Categories in the Document 
        /// </summary>
        /// <param name="instance">
        /// True = returns Instance Categories only, False = returns both Type and Instance Categories
        /// </param>
        /// <returns name="category">Category</returns>
        /// <search>Category, Electrical, Get</search>
        [NodeCategory("Query")]
        public static IEnumerable Electrical(bool instance = false)
        {
            // Follows the same pattern as the other discipline nodes, using electrical name lists.
            List<string> categories = null;
            if (instance)
            {
                // Used when instance is true.
                categories = new List<string>
                {
                    "Assemblies",
                    "Cable Tray Fittings",
                    "Cable Tray Runs",
                    "Cable Trays",
                    "Communication Devices",
                    "Conduit Fittings",
                    "Conduit Runs",
                    "Conduits",
                    "Data Devices",
                    "Detail Items",
                    "Electrical Equipment",
                    "Electrical Fixtures",
                    "Fire Alarm Devices",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Lighting Devices",
                    "Lighting Fixtures",
                    "Mass",
                    "MEP Fabrication Containment",
                    "MEP Fabrication Hangers",
                    "Model Groups",
                    "Nurse Call Devices",
                    "RVT Links",
                    "Security Devices",
                    "Telephone Devices",
                    "Wires"
                };
            }
            else
            {
                // Used when instance is false. It includes names absent from the instance list,
                // such as Electrical Circuits, Switch System, Spaces and Views.
                categories = new List<string>
                {
                    "Areas",
                    "Assemblies",
                    "Cable Tray Fittings",
                    "Cable Tray Runs",
                    "Cable Trays",
                    "Communication Devices",
                    "Conduit Fittings",
                    "Conduit Runs",
                    "Conduits",
                    "Data Devices",
                    "Detail Items",
                    "Electrical Circuits",
                    "Electrical Equipment",
                    "Electrical Fixtures",
                    "Fire Alarm Devices",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Lighting Devices",
                    "Lighting Fixtures",
                    "MEP Fabrication Containment",
                    "MEP Fabrication Hangers",
                    "Mass",
                    "Materials",
                    "Model Groups",
                    "Nurse Call Devices",
                    "Parts",
                    "Project Information",
                    "RVT Links",
                    "Rooms",
                    "Schedules",
                    "Security Devices",
                    "Sheets",
                    "Spaces",
                    "Switch System",
                    "Telephone Devices",
                    "Views",
                    "Wires"
                };
            }

            // Returns the lazy sequence. Unresolved names simply do not appear.
            return GetDynamoCategory(categories);
        }


        /// <summary>
        /// Gets all Piping Categories in the Document 
        /// </summary>
        /// <param name="instance">
        /// True = returns Instance Categories only, False = returns both Type and Instance Categories
        /// </param>
        /// <returns name="category">Category</returns>
        /// <search>Category, Piping, Get</search>
        [NodeCategory("Query")]
        public static IEnumerable Piping(bool instance = false)
        {
            // Follows the same pattern as the other discipline nodes, using piping name lists.
            List<string> categories = null;
            if (instance)
            {
                // Used when instance is true.
                categories = new List<string>
                {
                    "Analytical Pipe Connections",
                    "Assemblies",
                    "Detail Items",
                    "Flex Pipes",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "Mass",
                    "Mechanical Equipment",
                    "Mechanical Equipment Sets",
                    "MEP Fabrication Ductwork",
                    "MEP Fabrication Hangers",
                    "MEP Fabrication Pipework",
                    "Model Groups",
                    "Pipe Accessories",
                    "Pipe Fittings",
                    "Pipe Insulations",
                    "Pipe Placeholders",
                    "Pipes",
                    "Piping Systems",
                    "Plumbing Fixtures",
                    "RVT Links",
                    "Sprinklers"
                };
            }
            else
            {
                // Used when instance is false. It includes names absent from the instance list,
                // such as Areas, Rooms, Spaces, Schedules and Views.
                categories = new List<string>
                {
                    "Analytical Pipe Connections",
                    "Areas",
                    "Assemblies",
                    "Detail Items",
                    "Flex Pipes",
                    "Generic Models",
                    "Grids",
                    "Levels",
                    "MEP Fabrication Ductwork",
                    "MEP Fabrication Hangers",
                    "MEP Fabrication Pipework",
                    "Mass",
                    "Materials",
                    "Mechanical Equipment",
                    "Mechanical Equipment Sets",
                    "Model Groups",
                    "Parts",
                    "Pipe Accessories",
                    "Pipe Fittings",
                    "Pipe Insulations",
                    "Pipe Placeholders",
                    "Pipes",
                    "Piping Systems",
                    "Plumbing Fixtures",
                    "Project Information",
                    "RVT Links",
                    "Rooms",
                    "Schedules",
                    "Sheets",
                    "Spaces",
                    "Sprinklers",
                    "Views"
                };
            }
            // Returns the lazy sequence. The output order follows the chosen list.
            return GetDynamoCategory(categories);
        }
    }
}
