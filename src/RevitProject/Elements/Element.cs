/*
 * Wraps Revit database queries and edits as static Dynamo nodes. Each method takes Dynamo wrapper
 * elements, or a document that Common.Document resolves from an optional input, and unwraps them
 * to Autodesk.Revit.DB objects through InternalElement or Internals.Convert. It then runs a
 * FilteredElementCollector, a filter or an API call, and converts the results back with
 * Internals.Convert.ToDynamoType. Methods that change the model wrap the change in
 * Internals.Services.TransactionEnsure and TransactionClose, always in that order. Most
 * list-returning nodes take a condense flag that picks between SingleOrSeveral and a plain list,
 * and grouped queries return "d0", "d1" (and "d2") keys that match their MultiReturn attributes.
 */
using Orchid.RevitProject.Common;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace Orchid.RevitProject.Elements
{
    /// <summary>
    /// Holds only static node methods. Several group by Revit category or category type, and the
    /// mutating ones take the document from the first input element.
    /// </summary>
    public class Element
    {
        /// <summary>
        /// The private constructor means Dynamo exposes only the static members as nodes, and the
        /// class cannot be instantiated.
        /// </summary>
        private Element() { }

        [Obsolete("\"Element.ToDynamoType\" is deprecated, please use \"Object.ToDynamoType\" instead.")]
        public static global::Revit.Elements.Element ToDynamoType(Autodesk.Revit.DB.Element element)
        {
            return Internals.Convert.ToDynamoType(element);
        }

        [Obsolete("\"Element.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static Autodesk.Revit.DB.Element ToRevitType(global::Revit.Elements.Element element)
        {
            return Internals.Convert.ToRevitType(element);
        }

        /// <summary>
        /// TypeOf forwards every argument to ClassOf, so both nodes share the exact-type rule
        /// described there.
        /// </summary>
        public static object TypeOf(IEnumerable element,
            Type type, bool condense = true) => ClassOf(element, type, condense);

        /// <summary>
        /// OfType passes the same document and type to OfClass, so a null document is resolved
        /// there as well.
        /// </summary>
        [NodeCategory("Query")]
        public static object OfType([DefaultArgument("null")]global::Revit.Application.Document document, Type type) => OfClass(document, type);

        [NodeCategory("Query")]
        public static object ClassOf(IEnumerable element,
            Type @class, bool condense = true)
        {
            // OfType drops any entries that are not Dynamo elements. The comparison uses GetType()
            // ==, so only the exact runtime class matches: asking for Autodesk.Revit.DB.Element
            // returns nothing, because every instance is a subclass.
            var elements = element.OfType<global::Revit.Elements.Element>()
                .Where(x =>x.InternalElement.GetType() == @class);

            // With condense false the matches come back as a List; otherwise the filtered sequence
            // is handed to SingleOrSeveral.
            return condense ? elements.SingleOrSeveral() : elements.ToList();
        }

        [NodeCategory("Query")]
        public static object OfClass([DefaultArgument("null")] global::Revit.Application.Document document, Type @class)
        {
            // A null document is passed through to InitGenericDocument, which chooses the document
            // to search.
            Autodesk.Revit.DB.Document _document = Common.Document.InitGenericDocument(document);
            // ElementClassFilter matches Revit classes, so @class must be a Revit API type such as
            // Wall, and not a Dynamo wrapper type.
            ElementClassFilter filter = new ElementClassFilter(@class);
            // The Select is deferred, so the collector runs and the conversion happens only when
            // the caller enumerates the returned sequence, not inside this method.
            IEnumerable<global::Revit.Elements.Element> _element
                = new FilteredElementCollector(_document)
                .WherePasses(filter)
                .Select(x => Internals.Convert.ToDynamoType(x));

            return _element;
        }

        [NodeCategory("Query")]
        public static global::Revit.Elements.Element ById(int id)=>ById(null, id);
        
        [NodeCategory("Query")]
        public static global::Revit.Elements.Element ById([DefaultArgument("null")] global::Revit.Application.Document document, int id)
        {
            Autodesk.Revit.DB.Document _document = Common.Document.InitGenericDocument(document);

            Autodesk.Revit.DB.Element _element;
            try
            {
                // The int becomes an ElementId, and GetElement looks it up in the resolved
                // document.
                ElementId _id = new ElementId(id);
                _element = _document.GetElement(_id);
            }
            catch (NullReferenceException nre)
            {
                // Only a NullReferenceException from this block is turned into the ElementNotFound
                // message. Other exception types propagate unchanged.
                throw new Exception(Notifications.OrchidBase.ElementNotFound);
            }

            return Internals.Convert.ToDynamoType(_element);
        }

        [NodeCategory("Query")]
        public static global::Revit.Elements.Element ByName(string name)=>ByName(null, name);
        
        [NodeCategory("Query")]
        public static global::Revit.Elements.Element ByName([DefaultArgument("null")] global::Revit.Application.Document document, string name)
        {
            Autodesk.Revit.DB.Document _document = Common.Document.InitGenericDocument(document);

            // The name comparison is exact and case-sensitive, and it runs over everything that
            // ElementServices.Collector yields for the document.
            var _element = ElementServices.Collector(_document)
                .Where(x => x.Name == name);

            // Any() runs the query once before FirstOrDefault runs it again. When several elements
            // share the name, the first one in collector order is returned.
            if (!_element.Any()) { throw new Exception(Notifications.OrchidBase.ElementNotFound); }

            return Internals.Convert.ToDynamoType(_element.FirstOrDefault());
        }

        [NodeCategory("Query")]
        public static string NameById(int id)
        {
            // NameById has no document input and always uses the document that InitGenericDocument
            // picks for null.
            Autodesk.Revit.DB.Document _document = Common.Document.InitGenericDocument(null);

            string _element;
            try
            {
                ElementId _id = new ElementId(id);
                // When the id names no element, GetElement gives null and reading .Name throws the
                // NullReferenceException that the catch below turns into ElementNotFound.
                _element = _document.GetElement(_id).Name;
            }
            catch (NullReferenceException nre)
            {
                throw new Exception(Notifications.OrchidBase.ElementNotFound);
            }

            return _element;
        }


        /// <summary>
        /// Gets the family name of the element by it's type
        /// Not supported for system families in version older than Revit 2024
        /// </summary>

        [NodeCategory("Query")]
        public static string FamilyName(global::Revit.Elements.Element element)
        {
            // Reads the family name from the element's type (element.ElementType) rather than from
            // the instance. The type's InternalElement is cast to Revit's ElementType, which
            // exposes FamilyName.
            var elementType = element.ElementType;
            var _elementType = elementType.InternalElement as Autodesk.Revit.DB.ElementType;
            return _elementType.FamilyName;
        }



        /// <summary>
        /// Collects model geometry elements to be further filtered per category
        /// Excluded are annotation categories and cameras
        /// </summary>

        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1" })]
        public static Dictionary<string, object> ModelElement([DefaultArgument("null")] global::Revit.Application.Document document, bool condense = true)
        {
            // InitProjectDocument is used here, and in the other grouped queries, in place of
            // InitGenericDocument.
            Autodesk.Revit.DB.Document _document
                = Common.Document.InitProjectDocument(document);

            // The filters keep instances, not types, that are view-independent, have a Location,
            // have a Category and produce geometry with default Options. Each candidate's geometry
            // is built once for that test.
            var _elements = new FilteredElementCollector(_document)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .Where(x => x.Location != null && x.Category != null && x.get_Geometry(new Autodesk.Revit.DB.Options()) != null)
                .Where(x => x.Category.CategoryType == CategoryType.Model
                    && (!x.Name.Contains("Line") && !x.Category.Name.Contains("Legend") && !x.Category.Name.Contains("Camera")));

            // ElementGrouping returns a tuple whose Item1 and Item2 become the "d0" and "d1"
            // outputs. Every grouped query in this class reuses that mapping.
            var g = _elements.ElementGrouping();

            return new Dictionary<string, object>
            {
                { "d0" , condense? g.Item1.SingleOrSeveral() : g.Item1},
                { "d1" , condense? g.Item2.SingleOrSeveral() : g.Item2},
            };
        }

        /// <summary>
        /// Collects geometry elements that have a modifyable Structural Material
        /// and seperates it into lists per Material, while also returning those
        /// elements in a seperate list.
        /// </summary>

        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1" })]
        public static Dictionary<string, object> HasMaterial([DefaultArgument("null")] global::Revit.Application.Document document, bool condense = true)
        {
            Autodesk.Revit.DB.Document _document
                = Common.Document.InitProjectDocument(document);

            // MaterialCategories picks the categories to search, and ElementsByCategory gathers
            // their elements. Both are extension methods on the document.
            var _categories = _document.MaterialCategories();
            var _elements = _document.ElementsByCategory(_categories);
            var g = _elements.ElementGrouping();

            return new Dictionary<string, object>
            {
                { "d0" , condense? g.Item1.SingleOrSeveral() : g.Item1},
                { "d1" , condense? g.Item2.SingleOrSeveral() : g.Item2},
            };
        }

        /// <summary>
        /// Collects geometry elements in the document and seperates them into
        /// lists based on their category and returns also the result as a whole.
        /// </summary>

        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1" })]
        public static Dictionary<string, object> ByCategory([DefaultArgument("null")] global::Revit.Application.Document document, [DefaultArgument("null")] List<global::Revit.Elements.Category> category, bool condense = true)
        {
            Autodesk.Revit.DB.Document _document
                = Common.Document.InitProjectDocument(document);

            IEnumerable<Autodesk.Revit.DB.Category> _categories;
            // When categories are given, each Dynamo category is converted to a Revit one. A null
            // input means every category in the document settings.
            if (category != null)
            {
                _categories = category.Select(x => Internals.Convert.ToRevitType(x));
            }
            else
            {
                // Settings.Categories is a non-generic collection, so OfType casts its items to
                // Category for the LINQ calls below.
                _categories = _document.Settings.Categories.OfType<Autodesk.Revit.DB.Category>();
            }
            
            var _elements = _document.ElementsByCategory(_categories);
            var g = _elements.ElementGrouping();

            return new Dictionary<string, object>
            {
                { "d0" , condense? g.Item1.SingleOrSeveral() : g.Item1},
                { "d1" , condense? g.Item2.SingleOrSeveral() : g.Item2},
            };
        }

        [NodeCategory("Query")]
        public static object ByCategory(global::Revit.Elements.Category category, bool condense = true)
        {
            // This single-category overload ignores the document input and uses
            // InitGenericDocument(null). It returns a flat result with no grouping.
            Autodesk.Revit.DB.Document _document
                = Common.Document.InitGenericDocument(null);

            var _category = Internals.Convert.ToRevitType(category);
            var _id = _category.Id;
            // The category filter works on the category id. WhereElementIsNotElementType then
            // leaves only instances, so family and system types of that category are excluded.
            var elementFilter = new ElementCategoryFilter(_id);
            var _elements = new FilteredElementCollector(_document)
                .WherePasses(elementFilter)
                .WhereElementIsNotElementType()
                .Select(x => Internals.Convert.ToDynamoType(x));

            return condense ? _elements.SingleOrSeveral() : _elements.ToList();
        }



        /// <summary>
        /// Collects geometry elements in the document and seperates them into
        /// lists based on their category type and returns also the result as a whole.
        /// </summary>

        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> ByCategoryType([DefaultArgument("null")]global::Revit.Application.Document document, [DefaultArgument("null")] string categoryType, bool condense = true)
        {
            Autodesk.Revit.DB.Document _document
                = Common.Document.InitProjectDocument(document);

            object _type;
            object _grp;
            object _ungrp;
            // With no categoryType, every category is used and ElementTypeGrouping fills all three
            // outputs. With a value, only ElementGrouping runs, and d2 simply echoes the
            // categoryType string back.
            if (categoryType == null)
            {
                var _categories = _document.Settings.Categories.OfType<Autodesk.Revit.DB.Category>();
                var _elements1 = _document.ElementsByCategory(_categories);
                var g = _elements1.ElementTypeGrouping();
                _type = condense ? g.Item1.SingleOrSeveral() : g.Item1;
                _grp = condense ? g.Item2.SingleOrSeveral() : g.Item2;
                _ungrp = condense ? g.Item3.SingleOrSeveral() : g.Item3;
            }
            else
            {
                // The match is against CategoryType.ToString(), so the input must spell an enum
                // name exactly, e.g. "Model" or "Annotation". Any other string selects no
                // categories.
                var _categories = _document.Settings.Categories.OfType<Autodesk.Revit.DB.Category>()
                .Where(x => categoryType == x.CategoryType.ToString());
                var _elements1 = _document.ElementsByCategory(_categories);
                var g = _elements1.ElementGrouping();
                _type = condense ? g.Item1.SingleOrSeveral() : g.Item1;
                _grp = condense ? g.Item2.SingleOrSeveral() : g.Item2;
                _ungrp = categoryType;
            }
            return new Dictionary<string, object>
            {
                { "d0" , _type },
                { "d1" , _grp },
                { "d2" , _ungrp}
            };
        }



        /// <summary>
        /// Collects elements in the document on specific level based filter
        /// and seperates them into lists based on their category and
        /// returns also the result as a whole.
        /// A spatial boolean can be used to decide on wether to include spatial element types.
        /// </summary>

        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1" })]
        public static Dictionary<string, object> ByLevel(global::Revit.Elements.Element level,
            [DefaultArgument("null")] List<string> categoryType, bool spatial = false, bool condense = true)
        {
            // The level input must wrap a Revit Level, because its Document and Id drive every
            // filter below.
            var _level = level.InternalElement as Autodesk.Revit.DB.Level;
            var document = _level.Document;
            // LevelBIPs supplies built-in parameter ids. Each one becomes a ParameterValueProvider
            // whose value is compared with the level's id.
            var _builtInParameters = ElementServices.LevelBIPs();
            var _paramValueProviders = _builtInParameters
                .Select(x => new ParameterValueProvider(new ElementId(x)));

            // FilterNumericEquals with FilterElementIdRule matches elements whose parameter holds
            // exactly this level's ElementId.
            var numValueEvaluator = new FilterNumericEquals();

            var _filterElementRules = _paramValueProviders
                .Select(x => new FilterElementIdRule(x, numValueEvaluator, _level.Id));

            var _paramFilters = _filterElementRules
                .Select(x => new ElementParameterFilter(x));

            // One collector runs per parameter filter, and SelectMany concatenates them, so an
            // element that matches two level parameters appears twice until Distinct. GetElement
            // then fetches each result again by id.
            var _elements = _paramFilters
                .SelectMany(x => new FilteredElementCollector(document).WherePasses(x))
                .OfType<Autodesk.Revit.DB.Element>()
                .Distinct()
                .Select(x => document.GetElement(x.Id));

            if(categoryType != null)
            {
                // categoryType is a list of CategoryType names, and an element is kept when its
                // category type's name is in that list.
                _elements = _elements.Where(x => categoryType.Contains(x.Category.CategoryType.ToString()));
            }

            if (!spatial)
            {
                // When spatial is false, elements whose immediate base class is SpatialElement are
                // removed. This checks only the direct base type, not deeper inheritance.
                _elements = _elements.Where(x => x.GetType().BaseType != typeof(Autodesk.Revit.DB.SpatialElement));
            }

            var g = _elements.ElementGrouping();

            return new Dictionary<string, object>
            {
                { "d0" , condense? g.Item1.SingleOrSeveral() : g.Item1},
                { "d1" , condense? g.Item2.SingleOrSeveral() : g.Item2},
            };
        }



        /// <summary>
        /// Collects elements in the document of a specific family
        /// slower than other more specific methods so far.
        /// </summary>

        [NodeCategory("Query")]
        public static object ByFamily(global::Revit.Elements.Family family)
        {
            // A null document is passed to InitProjectDocument. The family argument is compared
            // only by its Revit Id.
            Autodesk.Revit.DB.Document _document
                = Common.Document.InitProjectDocument(null);

            ElementClassFilter classFilter
                = new ElementClassFilter(typeof(Autodesk.Revit.DB.FamilyInstance));
            // Collects every FamilyInstance in the document and keeps those whose symbol belongs
            // to the given family. Because every instance is scanned, the cost grows with the
            // model size. The result is a deferred sequence.
            var _elements = new FilteredElementCollector(_document)
                .WherePasses(classFilter)
                .WhereElementIsNotElementType()
                .OfType<Autodesk.Revit.DB.FamilyInstance>()
                .Where(x => x.Symbol.Family.Id == family.InternalElement.Id)
                .Select(x => Internals.Convert.ToDynamoType(x));

            return _elements;
        }



        /// <summary>
        /// Rename element
        /// </summary>

        public static global::Revit.Elements.Element SetName(global::Revit.Elements.Element element, string name)
        {
            // The transaction name is built from reflection as DeclaringType.Name plus method
            // name, e.g. "Element.SetName". The other writing methods build their names the same
            // way.
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            var _element = element.InternalElement;
            var _document = _element.Document;

            // Setting Name changes the model, so it sits between TransactionEnsure and
            // TransactionClose. The input wrapper is returned so that later nodes can chain on it.
            Internals.Services.TransactionEnsure(_document, _name);
            _element.Name = name;
            Internals.Services.TransactionClose();

            return element;
        }

        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1", "d2", "d3" })]
        public static Dictionary<string, object> Info(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;
            var _document = _element.Document;

            // Each line calls GetWorksharingTooltipInfo again for the same element and reads one
            // field from it. The four results map to d0 owner, d1 creator, d2 last changed by and
            // d3 requesters.
            var owner = WorksharingUtils.GetWorksharingTooltipInfo(_document, _element.Id).Owner;
            var creator = WorksharingUtils.GetWorksharingTooltipInfo(_document, _element.Id).Creator;
            var last = WorksharingUtils.GetWorksharingTooltipInfo(_document, _element.Id).LastChangedBy;
            var requests = WorksharingUtils.GetWorksharingTooltipInfo(_document, _element.Id).GetRequesters();
            object requested;
            // When nobody has requested the element, d3 holds the text "Is not requested" rather
            // than an empty collection, so its output type differs between the two cases.
            if (requests.Count == 0)
            {
                requested = "Is not requested";
            }
            else
            {
                requested = requests;
            }

            return new Dictionary<string, object>
            {
                { "d0" , owner},
                { "d1" , creator},
                { "d2" , last},
                { "d3" , requested}
            };
        }



        /// <summary>
        /// Returns the type of the element if it exists, otherwise null.
        /// </summary>

        [NodeCategory("Query")]
        public static object ElementType(global::Revit.Elements.Element element)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;
            Autodesk.Revit.DB.Document _document = _element.Document;
            // GetTypeId returns InvalidElementId for elements without a type, and that case gives
            // null rather than a converted element.
            ElementId _id = _element.GetTypeId();
            if (_id == ElementId.InvalidElementId)
            {
                return null;
            }
            else
            {
                return Orchid.Internals.Convert.ToDynamoType(_document.GetElement(_id));
            }
        }




        /// <summary>
        /// Deletes an element
        /// </summary>

        public static string Delete(List<global::Revit.Elements.Element> element)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            // Wrappers whose Revit object is no longer valid are filtered out. At least one valid
            // element is required, because the document comes from the first survivor.
            var _element = element.Select(x => x.InternalElement)
                .Where(x => x.IsValidObject);
            Autodesk.Revit.DB.Document _document = _element.FirstOrDefault().Document;

            // _element is a deferred query, so Count re-runs the validity filter. For example, 5
            // inputs with 1 invalid give _ok = 4 and _ng = 1.
            int _ok = _element.Count();
            int _ng = element.Count - _element.Count();

            // For a stacked wall member, the id of its owning stacked wall is deleted instead of
            // the member. Plain walls contribute their own id.
            var _wallOwnerIds = _element.OfType<Autodesk.Revit.DB.Wall>()
                .Select(x => x.IsStackedWallMember ? x.StackedWallOwnerId : x.Id);

            // The type test is exact, so only plain Wall objects go through the wall path. Every
            // other element, including subclasses, is deleted by its own id, and Distinct removes
            // repeated ids.
            var _elementIds = _element.Where(x => x.GetType() != typeof(Autodesk.Revit.DB.Wall))
                .Select(x => x.Id)
                .Distinct();

            var _ids = _elementIds.Concat(_wallOwnerIds).ToList();

            Internals.Services.TransactionEnsure(_document, _name);
            _document.Delete(_ids);
            Internals.Services.TransactionClose();

            // The message reports the counts taken before deletion. Elements that Revit removes
            // along with them as dependents are not counted.
            return string.Format($"{_ok} Element(s) deleted, {_ng} Element(s) failed");
        }



        [Obsolete("\"Element.GetLinePattern\" is deprecated, please use \"LinePattern.All\" instead.")]
        public static object GetLinePattern() => Orchid.Geometry.LinePattern.InDocument(null);

        public static global::Revit.Elements.Element RoomBounding(global::Revit.Elements.Element element, bool boolean)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            Autodesk.Revit.DB.Element _element = element.InternalElement;
            Autodesk.Revit.DB.Document _document = _element.Document;
            // The parameter is looked up by its display name "Room Bounding". When the element has
            // no such parameter it is returned unchanged and no transaction is opened.
            var _parameter = _element.LookupParameter("Room Bounding");

            if (_parameter == null)
            {
                return element;
            }

            Internals.Services.TransactionEnsure(_document, _name);
            // The boolean is stored as 1 or 0 because the parameter takes integer values through
            // Set.
            int _boolean = boolean ? 1 : 0;
            _parameter.Set(_boolean);
            Internals.Services.TransactionClose();

            return element;
        }



        /// <summary>
        /// For elements with the Location parameter not empty
        /// </summary>

        [NodeCategory("Query")]
        public static bool HasLocation(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;

            // Returns true whenever Location is non-null. That includes location types other than
            // a point or curve.
            return (_element.Location != null);
        }


        /// <summary>
        /// It sorts a list of elements based upon another list of points
        /// In alternative you can use element.GetLocation() and pass element to Key
        /// </summary>
        public static IList OrderByPoints(IList element, IList points)
        {
            // Null for either list gives null instead of an exception. Differing counts and nested
            // lists among the points throw ArgumentException with the messages from OrchidBase.
            if (element == null || points == null)
            {
                return null;
            }

            if (element.Count != points.Count)
            {
                throw new ArgumentException(Orchid.Notifications.OrchidBase.InvalidKeysLenghtErrorMessage);
            }

            var keysContainList = points.Cast<object>()
                .Any(key => key is IList || key is ICollection);
            if (keysContainList)
            {
                throw new ArgumentException(Orchid.Notifications.OrchidBase.InvalidKeysErrorMessage);
            }

            // Entries that are not Dynamo elements are dropped. Each remaining element sorts by
            // IndexOf of its GetLocation() in points, which uses Equals, so an element whose
            // location is not found gets -1 and sorts first. OrderBy is stable for equal keys.
            return element.OfType<global::Revit.Elements.Element>()
                .OrderBy(x => points.IndexOf(x.GetLocation())).ToList();
        }



        /// <summary>
        /// Gets the solid of any element
        /// </summary>
        public static object Solid(global::Revit.Elements.Element element, bool condense = true)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;
            // ToRevitGeometry reads the element's geometry, and ToRevitSolid turns it into Revit
            // solids. Each solid is then converted to a Dynamo solid with ToProtoType, passing
            // true.
            var _geo = Orchid.Geometry.OcSolid.ToRevitGeometry(_element);
            var _solid = Orchid.Geometry.OcSolid.ToRevitSolid(_geo).Select(x=>Revit.GeometryConversion.RevitToProtoSolid.ToProtoType(x, true)).ToList();

            return condense ? _solid.SingleOrSeveral() : _solid;
        }


        public static object OcSolid(global::Revit.Elements.Element element, bool condense = true)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;
            var _geo = Orchid.Geometry.OcSolid.ToRevitGeometry(_element);
            // Uses the same extraction as Solid, but wraps each Revit solid in an OcSolid instead
            // of converting it to a Dynamo solid.
            var _solid = Orchid.Geometry.OcSolid.ToRevitSolid(_geo).Select(x => new Orchid.Geometry.OcSolid(x)).ToList();

            return condense ? _solid.SingleOrSeveral() : _solid;
        }



        /// <summary>
        /// A Reference instance which attached to the element
        /// </summary>

        [NodeCategory("Query")]
        public static Orchid.RevitProject.Datums.Reference Reference(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;
            // Builds a Revit Reference straight from the element and wraps it in the
            // Datums.Reference type, passing null as the second argument.
            var _Reference = new Autodesk.Revit.DB.Reference(_element);

            return new Orchid.RevitProject.Datums.Reference(_Reference, null);
        }




        /// <summary>
        /// Reference Types of an element
        /// </summary>

        [NodeCategory("Query")]
        public static List<ElementReferenceType> ReferenceType()
        {
            // Lists every value of Revit's ElementReferenceType enum. It needs no element or
            // document.
            return
                Enum.GetValues(typeof(Autodesk.Revit.DB.ElementReferenceType))
                .Cast<Autodesk.Revit.DB.ElementReferenceType>().ToList();
        }




        /// <summary>
        /// Reference Type of an element
        /// </summary>

        [NodeCategory("Query")]
        public static ElementReferenceType ReferenceTypeByName(string name)
        {
            // The name must match an enum value's ToString exactly, including case. An unknown
            // name makes FirstOrDefault return the enum's zero value, not null.
            return Enum.GetValues(typeof(Autodesk.Revit.DB.ElementReferenceType))
                .Cast<Autodesk.Revit.DB.ElementReferenceType>().FirstOrDefault(x => x.ToString()==name);
        }




        /// <summary>
        /// Find any Element that intersects with the selected element.
        /// </summary>

        private static IEnumerable<Autodesk.Revit.DB.Element> _Intersect(global::Revit.Elements.Element element, List<global::Revit.Elements.Element> elements = null)
        {
            // Shared by Intersect, DoesIntersect and DoesIntersectOther. The input element feeds
            // ElementIntersectsElementFilter, and the optional list narrows the candidates.
            var _element = element.InternalElement;
            var _document = _element.Document;
            FilteredElementCollector _collector;

            ElementIntersectsElementFilter _filter
                = new ElementIntersectsElementFilter(_element);

            if (elements == null)
            {
                _collector = new FilteredElementCollector(_document)
                    .WherePasses(_filter);
            }
            else
            {
                var e = elements.Select(x => x.InternalElement);
                var _ids = e.Select(x => x.Id).ToList();
                // With a list, the collector is built over only those element ids, so
                // intersections are tested against that set rather than the whole document.
                _collector = new FilteredElementCollector(_document, _ids)
                    .WherePasses(_filter);
            }

            // The source element and any invalid ids are removed from the matches. The filter is
            // evaluated lazily when the caller enumerates the result.
            return _collector.Where(x => x.Id != element.InternalElement.Id &&
                x.Id != ElementId.InvalidElementId);
        }


        public static object Intersect(global::Revit.Elements.Element element, bool condense = true)
        {
            // Searches the whole document for elements that intersect the input. The conversion
            // runs when condense or ToList enumerates the sequence.
            var _elements = _Intersect(element)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            return condense ? _elements.SingleOrSeveral() : _elements.ToList();
        }

        public static object Intersect(global::Revit.Elements.Element element,
            List<global::Revit.Elements.Element> elements, bool condense = true)
        {
            // Tests intersections only against the supplied elements.
            var _elements = _Intersect(element, elements)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            return condense ? _elements.SingleOrSeveral() : _elements.ToList();
        }

        public static object IntersectCategory(global::Revit.Elements.Element element,
            [DefaultArgument("null")] List<global::Revit.Elements.Category> category, bool condense = true)
        {
            var _element = element.InternalElement;
            var _document = _element.Document;

            IEnumerable<Autodesk.Revit.DB.Category> _categories = null;
            if (category == null)
            {
                // With no category input, every category in the document settings is used to build
                // the multi-category filter.
                _categories = _document.Settings.Categories.OfType<Autodesk.Revit.DB.Category>();
            }
            else
            {
                _categories = category.Select(x => Internals.Convert.ToRevitType(x));
            }

            // Each category id is parsed into BuiltInCategory from its integer string, e.g.
            // "-2000011" becomes the enum member with that value, because Enum.Parse accepts
            // numeric text.
            var c = _categories
                .Select(x => (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), x.Id.ToString()))
                .ToList();

            var filter = new ElementMulticategoryFilter(c);

            var _filter = new ElementIntersectsElementFilter(_element);

            // LogicalAndFilter keeps only elements that are in one of the categories and that also
            // intersect the input element.
            var _andFilter = new LogicalAndFilter(filter, _filter);

            var collector = new FilteredElementCollector(_document)
                .WherePasses(_andFilter);

            // This path does not remove the source element, unlike _Intersect. With condense false
            // it returns the deferred sequence, not a list.
            var _elements = collector.Where(x => x.Id != ElementId.InvalidElementId)
            .Select(x => Internals.Convert.ToDynamoType(x));

            return condense ? _elements.SingleOrSeveral() : _elements;
        }



        /// <summary>
        /// Find if any Element intersects with the selected element.
        /// </summary>

        [NodeCategory("Query")]
        public static object DoesIntersectOther(global::Revit.Elements.Element element)
        {
            // Returns object, so the boolean from Any() is boxed. Any() stops at the first
            // intersecting element.
            return _Intersect(element).Any();
        }

        [NodeCategory("Query")]
        public static bool DoesIntersect(global::Revit.Elements.Element element, List<global::Revit.Elements.Element> elements)
        {
            // Any() stops after the first intersecting element found among the supplied list.
            return _Intersect(element, elements).Any();
        }



        /// <summary>
        /// Copy element(s)
        /// </summary>

        public static object CopyToLocation(List<global::Revit.Elements.Element> element, Autodesk.DesignScript.Geometry.Vector vector, bool condense = true)
        {
            string _transactionName = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            // The document comes from the first element, and every id is copied together in a
            // single CopyElements call.
            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;
            var _elements = _element.Select(x => x.Id).ToList();
            Internals.Services.TransactionEnsure(_document, _transactionName);
            // The DesignScript vector becomes an XYZ offset that is applied to every copied
            // element.
            var _copyElement = ElementTransformUtils.CopyElements(_document, _elements, Revit.GeometryConversion.GeometryPrimitiveConverter.ToXyz(vector));

            // The Select is deferred, so the conversion of the new ids runs when condense or
            // ToList enumerates it, which happens after TransactionClose.
            var _result = _copyElement
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));
            Internals.Services.TransactionClose();

            return condense ? _result.SingleOrSeveral() : _result.ToList();
        }

        public static object CopyToLocation(List<global::Revit.Elements.Element> element, Autodesk.DesignScript.Geometry.Point point, bool condense = true)
        {
            string _transactionName = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;
            var _elements = _element.Select(x => x.Id).ToList();
            Internals.Services.TransactionEnsure(_document, _transactionName);
            // The point is converted with ToXyz and passed as the translation, so it acts as an
            // offset from the current position and not as an absolute target.
            var _copyElement = ElementTransformUtils.CopyElements(_document, _elements, Revit.GeometryConversion.GeometryPrimitiveConverter.ToXyz(point));

            // As in the vector overload, the conversion of the copied ids runs at enumeration,
            // after the transaction closes.
            var _result = _copyElement
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));
            Internals.Services.TransactionClose();

            return condense ? _result.SingleOrSeveral() : _result.ToList();
        }

        public static object CopyToLevel(List<global::Revit.Elements.Element> element, global::Revit.Elements.Level level, bool condense = true)
        {
            string _transactionName = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;

            // Gathers every plan view that has an associated level (GenLevel). Views without a
            // level cannot be a copy source or target.
            var _classFilter = new ElementClassFilter(typeof(ViewPlan));
            var _views = new FilteredElementCollector(_document)
                .WherePasses(_classFilter)
                .OfType<Autodesk.Revit.DB.ViewPlan>()
                .Where(x => x.GenLevel != null);

            // The source view is the first plan view on the first element's level, and the target
            // is the first plan view on the given level. Elements on other levels are still copied
            // from that one source view.
            var viewOrigin = _views.Where(x => x.GenLevel.Id == _element.FirstOrDefault().LevelId).FirstOrDefault();
            var viewTarget = _views.Where(x => x.GenLevel.Id == level.InternalElement.Id).FirstOrDefault();

            var _option = new CopyPasteOptions();
            // AcceptDuplicate is set as the handler for duplicate type names raised during the
            // view-to-view copy.
            _option.SetDuplicateTypeNamesHandler(new Internals.AcceptDuplicate());

            Internals.Services.TransactionEnsure(_document, _transactionName);

            IEnumerable<ElementId> result = null;
            try
            {
                var elementIds = element.Select(x => x.InternalElement.Id).ToList();

                // Copying between the two plan views with an identity transform keeps the
                // elements' plan positions and moves them to the target view's level.
                result = ElementTransformUtils.CopyElements(
                viewOrigin, elementIds,
                viewTarget,
                new Autodesk.Revit.DB.Transform(Autodesk.Revit.DB.Transform.Identity),
                _option);
            }
            catch (System.Exception e)
            {
                // Any failure in the copy, such as a missing source or target view, is rethrown as
                // the InvalidElementLocation notification.
                throw new Exception(Orchid.Notifications.DynamoBase.InvalidElementLocation);
            }

            // The Select over the copied ids is deferred, so it is evaluated by condense or ToList
            // after TransactionClose.
            var _result = result
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            Internals.Services.TransactionClose();

            var copy = condense ? _result.SingleOrSeveral() : _result.ToList();
            return copy;
        }


        /// <summary>
        /// Move element(s)
        /// </summary>

        public static List<global::Revit.Elements.Element> Move(List<global::Revit.Elements.Element> element,
            Autodesk.DesignScript.Geometry.Point point)
        {
            string _transactionName = string.Format("{0}.{1}",
               MethodBase.GetCurrentMethod().DeclaringType.Name,
               MethodBase.GetCurrentMethod().Name);

            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;

            // The point is converted with ToXyz and used as the translation vector for
            // MoveElements, so it is an offset, not a destination.
            XYZ _targetPoint = Revit.GeometryConversion.GeometryPrimitiveConverter.ToXyz(point);

            // Ceilings and floors are taken out of the move list. Their dependent ModelLine
            // elements, found through a CurveElement filter, are moved instead, so the shape
            // follows its sketch lines.
            var _cielings = _element.OfType<CeilingAndFloor>();
            var _elements = _element
                .Where(x => !_cielings.Select(y => y.Id).Contains(x.Id))
                .Select(x => x.Id)
                .ToList();

            if (_cielings.Count() != 0)
            {
                ElementClassFilter classFilter = new ElementClassFilter(typeof(CurveElement));
                var _lines = _cielings.SelectMany(x => x.GetDependentElements(classFilter))
                    .Select(x => _document.GetElement(x))
                    .OfType<ModelLine>()
                    .Select(x => x.Id).ToList();

                _elements.AddRange(_lines);
            }

            
            Internals.Services.TransactionEnsure(_document, _transactionName);
            // MoveElements is skipped when the final id list is empty. The transaction is still
            // opened and closed in that case.
            if (_elements.Count != 0) ElementTransformUtils.MoveElements(_document, _elements, _targetPoint);
            Internals.Services.TransactionClose();

            return element;
        }



        /// <summary>
        /// Rotate element(s)
        /// </summary>

        public static List<global::Revit.Elements.Element> Rotate(List<global::Revit.Elements.Element> element,
    Autodesk.DesignScript.Geometry.Point point, double angle)
        {
            string _transactionName = string.Format("{0}.{1}",
               MethodBase.GetCurrentMethod().DeclaringType.Name,
               MethodBase.GetCurrentMethod().Name);

            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;

            // The rotation axis is a vertical line from the input point to a point 10 units above
            // it. For example, a point at (1,2,3) gives an axis ending at (1,2,13).
            XYZ originPoint = Revit.GeometryConversion.GeometryPrimitiveConverter.ToXyz(point);

            // The angle is converted with ToRadians before it reaches RotateElements.
            double _angle = Revit.GeometryConversion.GeometryPrimitiveConverter.ToRadians(angle);

            XYZ normalPoint = new XYZ(originPoint.X, originPoint.Y, originPoint.Z + 10);
            Line normal = Line.CreateBound(originPoint, normalPoint);

            // As in Move, ceilings and floors are replaced in the id list by their dependent
            // ModelLine elements.
            var _cielings = _element.OfType<CeilingAndFloor>();
            var _elements = _element
                .Where(x => !_cielings.Select(y => y.Id).Contains(x.Id))
                .Select(x => x.Id)
                .ToList();
            if (_cielings.Count() != 0)
            {
                ElementClassFilter classFilter = new ElementClassFilter(typeof(CurveElement));
                var _lines = _cielings.SelectMany(x => x.GetDependentElements(classFilter))
                    .Select(x => _document.GetElement(x))
                    .OfType<ModelLine>()
                    .Select(x => x.Id).ToList();

                _elements.AddRange(_lines);
            }

            Internals.Services.TransactionEnsure(_document, _transactionName);
            // The rotation runs only when at least one id remains.
            if (_elements.Count != 0) ElementTransformUtils.RotateElements(_document, _elements, normal, _angle);
            Internals.Services.TransactionClose();

            return element;
        }



        /// <summary>
        /// Filter visible elements in the document based on the view input
        /// </summary>

        [NodeCategory("Query")]
        public static List<global::Revit.Elements.Element> ByView(global::Revit.Elements.Views.View view, bool hidden = false)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var _document = _view.Document;
            // A collector scoped to the view id returns the non-type elements that the view shows.
            IEnumerable<Autodesk.Revit.DB.Element> _collector
                 = new FilteredElementCollector(_document, _view.Id)
                .WhereElementIsNotElementType();

            if (hidden)
            {
                // With hidden true, every non-type element in the document is also tested with
                // IsHidden(view) and appended. Elements outside the view's scope can therefore
                // appear.
                var _hidden = new FilteredElementCollector(_document)
                    .WhereElementIsNotElementType()
                    .Where(x => x.IsHidden(_view));
                _collector = _collector.Concat(_hidden);
            }

            // Results sort by runtime class name, then by element name. The conversion goes
            // through the element Id.
            var _orderElement = _collector.OrderBy(x => x.GetType().Name ?? "unknown").ThenBy(x => x.Name);

            return _orderElement.Select(x => Orchid.Internals.Convert.ToDynamoType(x.Id)).ToList();
        }

        [NodeCategory("Query")]
        public static bool IsVisibleInView(global::Revit.Elements.Element element, global::Revit.Elements.Views.View view)
        {
            var _element = element.InternalElement;
            var _view = view.InternalElement;
            var _document = _view.Document;

            // The element counts as visible when the view-scoped collector of non-type elements
            // contains its id, so hidden or out-of-view elements give false.
            var isVisible = new FilteredElementCollector(_document, _view.Id)
                .WhereElementIsNotElementType()
                .Where(x => x.Id == _element.Id)
                .Any();

            return (isVisible);
        }



        /// <summary>
        /// Owner View
        /// </summary>

        public static global::Revit.Elements.Element OwnerView(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;
            var _document = _element.Document;
            // OwnerViewId is InvalidElementId for model elements, so this is meaningful for
            // view-specific elements such as tags or detail items.
            var _ownerView = _document.GetElement(_element.OwnerViewId);

            return Orchid.Internals.Convert.ToDynamoType(_ownerView);
        }


        /// <summary>
        /// Owner View Type
        /// </summary>

        public static string OwnerViewType(global::Revit.Elements.Element element)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;
            var _document = _element.Document;
            // The owner is cast to View so that ViewType can be read. The result is the enum's
            // name, e.g. "FloorPlan".
            var _ownerView = _document.GetElement(_element.OwnerViewId) as Autodesk.Revit.DB.View;

            return _ownerView.ViewType.ToString();
        }




        /// <summary>
        /// Determines if an element has been pinned
        /// </summary>

        [NodeCategory("Query")]
        public static bool IsPinned(global::Revit.Elements.Element element)
        {
            // Group members and copy-monitored elements report false without reading Pinned.
            if (IsGroupMember(element) || IsCopyMonitored(element)) { return false; }
            return element.InternalElement.Pinned;
        }


        /// <summary>
        /// Pin new elements
        /// </summary>

        public static List<global::Revit.Elements.Element> Pin(List<global::Revit.Elements.Element> element)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            // The document from the first element is used for the transaction, and every element
            // gets Pinned = true inside it.
            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;

            Internals.Services.TransactionEnsure(_document, _name);
            _element.ToList().ForEach(x => x.Pinned = true);
            Internals.Services.TransactionClose();

            return element;
        }


        /// <summary>
        /// UnPin new elements
        /// </summary>

        public static List<global::Revit.Elements.Element> UnPin(List<global::Revit.Elements.Element> element)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            // Sets Pinned to false on every input inside one transaction, and returns the input
            // list.
            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;

            Internals.Services.TransactionEnsure(_document, _name);
            _element.ToList().ForEach(x => x.Pinned = false);
            Internals.Services.TransactionClose();

            return element;
        }



        /// <summary>
        /// Return true if the document object is a member of a group, and false otherwise.
        /// Use Group node to determine it's group type, name, etc.
        /// </summary>

        [NodeCategory("Query")]
        public static bool IsGroupMember(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;

            // An element outside any group has GroupId equal to InvalidElementId.
            if (_element.GroupId == ElementId.InvalidElementId)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the group of the element
        /// </summary>

        public static global::Revit.Elements.Element GetGroup(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;

            if (_element.GroupId == ElementId.InvalidElementId)
            {
                return null;
            }

            // The group is converted from its ElementId. Elements outside a group return null.
            return Orchid.Internals.Convert.ToDynamoType(_element.GroupId);
        }



        /// <summary>
        /// Determines if an element is still valid
        /// </summary>

        [NodeCategory("Query")]
        public static bool IsValid(global::Revit.Elements.Element element)
        {
            // An exception while reading the wrapped element or IsValidObject is reported as
            // invalid rather than rethrown.
            try
            {
                var _element = element.InternalElement;
                var _result = _element.IsValidObject;
                if (_result)
                {
                    return true;
                }
                return false;
            }
            catch (System.Exception)
            {

                return false;
            }
        }

        public static object Valid(List<global::Revit.Elements.Element> element, bool condense = true)
        {
            var result = new List<global::Revit.Elements.Element>();
            // Keeps the wrappers whose Revit object is still valid, in input order. Unlike
            // IsValid, an exception here propagates.
            foreach (var item in element)
            {             
                var _element = item.InternalElement;
                if (!_element.IsValidObject)
                {
                    continue;
                }
                else result.Add(item);
            }

            return condense ? result.SingleOrSeveral() : result;
        }


        /// <summary>
        /// Finds host elements in Element[]
        /// </summary>

        [NodeCategory("Query")]
        public static bool CanBeHost(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;

            // An element counts as a possible host when it derives from HostObject, as walls,
            // floors and roofs do.
            if (_element as HostObject != null) return true;
            return false;
        }




        #region Tags and dimensions filter

        /// <summary>
        /// Find Tags associated to the given element based on the view in input or on the active view
        /// </summary>

        internal static IEnumerable<Autodesk.Revit.DB.Element> GetTags(Autodesk.Revit.DB.Element element, global::Revit.Elements.Views.View view)
        {
            var _document = element.Document;
            // The active view is the default, and a supplied view replaces it. Only tags whose
            // owner view is that view are kept.
            ElementId _viewId = _document.ActiveView.Id;
            if(view != null)
            {
                _viewId = view.InternalElement.Id;
            }

            // Only IndependentTag and SpatialElementTag dependents are matched, so room, space and
            // area tags count alongside ordinary element tags.
            Type[] _filterTags = { typeof(IndependentTag), typeof(SpatialElementTag) };
            var _filter = new ElementMulticlassFilter(_filterTags);

            var _elements = element.GetDependentElements(_filter).Select(x => _document.GetElement(x))
                .Where(x => x.OwnerViewId == _viewId);
            return _elements;
        }



        /// <summary>
        /// Check if an element has been associated with tags and if the has leader moves the tag position to the element.
        /// </summary>

        public static global::Revit.Elements.Element MoveTagToLocation(global::Revit.Elements.Element element,
            [DefaultArgument("null")] global::Revit.Elements.Views.View view, bool leader = false)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            var _element = element.InternalElement;
            var _document = _element.Document;
            var _tags = GetTags(_element, view);

            // The target point is the element's LocationPoint, or else the midpoint of its
            // LocationCurve at normalized parameter 0.5. Elements with neither are returned
            // untouched, with no transaction.
            var _location = _element.Location as LocationPoint;
            XYZ _point = _location != null ? _location.Point
                : (_element.Location as LocationCurve)?.Curve.Evaluate(0.5, true);
            if (_point == null) { return element; }

            Internals.Services.TransactionEnsure(_document, _name);
            // dynamic lets the loop read HasLeader and set TagHeadPosition on both tag classes
            // without a shared static type. The members are resolved at run time.
            foreach (dynamic i in _tags)
            {
                if (i.HasLeader && !leader)
                {
                    // When leader is false, any leader is switched off through LEADER_LINE set to
                    // 0 before the head is moved onto the point.
                    i.get_Parameter(BuiltInParameter.LEADER_LINE).Set(0);
                }
                i.TagHeadPosition = _point;
            }
            Internals.Services.TransactionClose();

            return element;
        }

        [NodeCategory("Query")]
        public static object GetTag(global::Revit.Elements.Element element, [DefaultArgument("null")] global::Revit.Elements.Views.View view, bool condense = true)
        {
            var _element = element.InternalElement;
            // Uses the same view rule as GetTags: the given view, or the active view when view is
            // null.
            var _elements = GetTags(_element, view).Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            return condense ? _elements.SingleOrSeveral() : _elements.ToList();
        }
        #endregion

        #region Phase
        [NodeCategory("Query")]
        [MultiReturn(new string[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> GetPhase(global::Revit.Elements.Element element)
        {
            var _element = element.InternalElement;
            Autodesk.Revit.DB.Element createdPhase = null;
            Autodesk.Revit.DB.Element demolishedPhase = null;

            // Exceptions while fetching the phase elements are swallowed, which leaves the
            // corresponding phase null.
            try
            {
                createdPhase = _element.Document.GetElement(_element.CreatedPhaseId);
                demolishedPhase = _element.Document.GetElement(_element.DemolishedPhaseId);

            }
            catch (Exception)
            {
            }

            // Each phase parameter is looked up by display name and confirmed by its built-in
            // parameter id, so a user parameter with the same name is ignored.
            Autodesk.Revit.DB.Parameter created = _element.GetParameters("Phase Created")
                .Where(x => x.Id.IntegerValue == (int)BuiltInParameter.PHASE_CREATED).FirstOrDefault();

            Autodesk.Revit.DB.Parameter demolished = _element.GetParameters("Phase Demolished")
                .Where(x => x.Id.IntegerValue == (int)BuiltInParameter.PHASE_DEMOLISHED).FirstOrDefault();

            object _creationPhaseDyn = null;
            // A phase is output only when both the phase element and its parameter exist.
            // Otherwise d0 or d1 stays null.
            if (createdPhase != null && created != null)
            {
                _creationPhaseDyn = Internals.Convert.ToDynamoType(createdPhase);
            }

            object _demolishedPhaseDyn = null;
            if (demolishedPhase != null && demolished != null)
            {
                _demolishedPhaseDyn = Internals.Convert.ToDynamoType(demolishedPhase);
            }
            bool isReadonly = false;
            // d2 is true only when the element has neither the created nor the demolished phase
            // parameter. For example, created present and demolished absent gives false.
            if(created == null && demolished == null)
            {
                isReadonly = true;
            }
            var result = new Dictionary<string, object>
            {
                { "d0" , _creationPhaseDyn},
                { "d1" , _demolishedPhaseDyn},
                { "d2" , isReadonly}
            };

            return result;
        }



        /// <summary>
        /// Sets the Created Phase and Demolished Phase of the element
        /// </summary>

        public static List<global::Revit.Elements.Element> SetPhase(List<global::Revit.Elements.Element> element, global::Revit.Elements.Element created,
            [DefaultArgument("null")] global::Revit.Elements.Element demolished)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);

            var _element = element.Select(x => x.InternalElement);
            var _document = _element.FirstOrDefault().Document;
            Internals.Services.TransactionEnsure(_document, _name);
            // Each element gets the created phase id. A null demolished input stores
            // InvalidElementId, which clears the demolished phase.
            _element.ToList().ForEach(x =>
            {
                ElementId created_phase = created.InternalElement.Id;
                ElementId demolished_phase = ElementId.InvalidElementId;

                if (demolished != null)
                {
                    demolished_phase = demolished.InternalElement.Id;
                }

                // An element that rejects either assignment is skipped silently, and the rest of
                // the list is still processed.
                try
                {
                    x.CreatedPhaseId = created_phase;
                    x.DemolishedPhaseId = demolished_phase;
                }
                catch (System.Exception)
                {
                }
            });
            Internals.Services.TransactionClose();

            return element;
        }





        /// <summary>
        /// Relinquish
        /// </summary>

        public static List<global::Revit.Elements.Element> Relinquish(IList waitFor)
        {
            // waitFor is read only for its Count. It is not used to choose which elements are
            // relinquished.
            var _name = waitFor.Count;
            Autodesk.Revit.DB.Document _document = Common.Document.InitProjectDocument(null);

            var transOption = new TransactWithCentralOptions();

            // RelinquishOptions(true) starts with every category selected, and the four workset
            // flags are then cleared, so only element ownership is released.
            var option = new RelinquishOptions(true);

            option.UserWorksets = false;
            option.StandardWorksets = false;
            option.FamilyWorksets = false;
            option.ViewWorksets = false;

            // Relinquishing synchronises with the central model using default
            // TransactWithCentralOptions. The released element ids are converted back to Dynamo
            // elements.
            RelinquishedItems relinquished = WorksharingUtils.RelinquishOwnership(_document, option, transOption);

            return relinquished.GetRelinquishedElements()
                .Select(x => Internals.Convert.ToDynamoType(x)).ToList();
        }



        /// <summary>
        /// Set the given workset as element workset.
        /// </summary>
        public static global::Revit.Elements.Element SetWorkset(global::Revit.Elements.Element element, Common.Workset workset)
        {
            string _name = string.Format("{0}.{1}",
                MethodBase.GetCurrentMethod().DeclaringType.Name,
                MethodBase.GetCurrentMethod().Name);


            var _element = element.InternalElement;
            var _document = _element.Document;

            // A non-workshared document throws NoWorksetFound before any transaction is opened.
            if (!_element.Document.IsWorkshared) { throw new Exception(Notifications.OrchidBase.NoWorksetFound); }

            Internals.Services.TransactionEnsure(_document, _name);
            // The element's workset is the ELEM_PARTITION_PARAM parameter, and it is set to the
            // workset's Id.
            var _set = _element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
            _set.Set(workset.Id);
            Internals.Services.TransactionClose();

            return element;
        }



        /// <summary>
        /// Get the element workset
        /// </summary>

        [NodeCategory("Query")]
        public static object GetWorkset(global::Revit.Elements.Element element, bool UserWorkset = false)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;
            Autodesk.Revit.DB.Document _document = _element.Document;

            if (!_document.IsWorkshared) { throw new Exception(Notifications.OrchidBase.NoWorksetFound); }

            // The workset is looked up in the document's workset table by the element's WorksetId.
            Autodesk.Revit.DB.Workset _workset = _document.GetWorksetTable().GetWorkset(_element.WorksetId);

            // With UserWorkset true, worksets of other kinds, such as family or view worksets,
            // give null instead of a wrapper.
            if (UserWorkset)
            {
                if (_workset.Kind == Autodesk.Revit.DB.WorksetKind.UserWorkset)
                {
                    return new Common.Workset(_workset);
                }
                else
                {
                    return null;
                }
            }
            else return new Common.Workset(_workset);
        }




        /// <summary>
        /// Returns the Design Option which the element belongs. It works only for 
        /// Revit files that contains one.
        /// </summary>
        [NodeCategory("Query")]
        public static object GetDesignOption(global::Revit.Elements.Element element)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;

            // DesignOption is null for elements in the main model, so that case returns null
            // instead of a converted option.
            Autodesk.Revit.DB.DesignOption _designOption = _element.DesignOption;

            if (_designOption == null)
            {
                return null;
            }
            else
            {
                return Internals.Convert.ToDynamoType(_designOption);
            }
        }




        /// <summary>
        /// Checks if the Element has a design option
        /// </summary>
        [NodeCategory("Query")]
        public static bool HasDesignOption(global::Revit.Elements.Element element)
        {
            Autodesk.Revit.DB.Element _element = element.InternalElement;

            // Mirrors GetDesignOption: a null DesignOption means the element belongs to no option.
            Autodesk.Revit.DB.DesignOption _designOption = _element.DesignOption;

            if (_designOption == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static global::Revit.Elements.Element CopyMonitorInstance(global::Revit.Elements.Element element)
        {
            // Only the first monitored link element id is converted. An element that monitors
            // nothing returns null through FirstOrDefault.
            var _mieIds = element.InternalElement.GetMonitoredLinkElementIds();
            var _elements = _mieIds.Select(x => Orchid.Internals.Convert.ToDynamoType(x))
                .FirstOrDefault();

            return _elements;
        }

        [NodeCategory("Query")]
        public static bool IsCopyMonitored(global::Revit.Elements.Element element)
        {
            // IsMonitoringLinkElement reports whether copy/monitor ties this element to an element
            // in a linked model.
            var isMonitored = element.InternalElement.IsMonitoringLinkElement();
            return (isMonitored);
        }





        [Obsolete("\"Element.PhaseByName\" is deprecated, please use \"Phase.ByName\" instead.")]
        public static global::Revit.Elements.Element PhaseByName(string name)
        {
            return Common.Phase.ByName(name);
        }

        #endregion
    }
}
