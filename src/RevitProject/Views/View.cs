using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Interfaces;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Categories;
using Orchid.Resources;
using Orchid.RevitProject.Common;
using Revit.Elements;
using Revit.GeometryConversion;
using Revit.GeometryObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using static Orchid.Internals.Services;
using ProtoGeomtry = Autodesk.DesignScript.Geometry;

using Doc = Revit.Application.Document;

namespace Orchid.RevitProject.Views
{
    /// <summary>
    /// Dynamo node library for Revit views. The private constructor keeps it from being
    /// instantiated, and every member is static.
    /// </summary>
    public class View
    {
        private View()
        {

        }

        /// <summary>
        /// This collects every view instance in the document. WhereElementIsNotElementType drops
        /// element types, and OfType hands back typed View objects.
        /// </summary>
        internal static IEnumerable<Autodesk.Revit.DB.View> Collector(Autodesk.Revit.DB.Document document)
        {
            var col = new ElementClassFilter(typeof(Autodesk.Revit.DB.View));
            return new FilteredElementCollector(document)
                .WherePasses(col)
                .WhereElementIsNotElementType()
                .OfType<Autodesk.Revit.DB.View>();
        }

        /// <summary>
        /// This returns true only for the ten view types listed below. Every other type, for
        /// example ThreeD, Schedule or Walkthrough, returns false.
        /// </summary>
        internal static bool IsAnnotationView(Autodesk.Revit.DB.View view)
        {
            switch (view.ViewType)
            {
                case Autodesk.Revit.DB.ViewType.FloorPlan:
                case Autodesk.Revit.DB.ViewType.CeilingPlan:
                case Autodesk.Revit.DB.ViewType.Elevation:
                case Autodesk.Revit.DB.ViewType.DrawingSheet:
                case Autodesk.Revit.DB.ViewType.DraftingView:
                case Autodesk.Revit.DB.ViewType.Legend:
                case Autodesk.Revit.DB.ViewType.EngineeringPlan:
                case Autodesk.Revit.DB.ViewType.AreaPlan:
                case Autodesk.Revit.DB.ViewType.Section:
                case Autodesk.Revit.DB.ViewType.Detail:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Duplicate View
        /// </summary>
        /// <param name="view">View to be duplicated</param>
        /// <param name="name">Name of new View</param>
        /// <param name="option">Option used when duplicating the View</param>
        /// <returns name="View">Duplicated View</returns>
        [NodeCategory("Create")]
        public static Revit.Elements.Element Duplicate(Revit.Elements.Views.View view, string name,
            [DefaultArgument(@"Util.Def(""ViewDuplicateOption.Duplicate"")")] object option)
        {
            // This names the transaction after the declaring type and method, which here gives
            // "View.Duplicate". Every editing method below builds its name the same way.
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var count = 0;
            // The option arrives as an untyped node input and is parsed into ViewDuplicateOption.
            // The node default resolves to ViewDuplicateOption.Duplicate.
            var _option = (ViewDuplicateOption)ParseToEnum(typeof(ViewDuplicateOption), option);

            TransactionEnsure(document, TransactionString);
            // Duplicate returns the id of the new view, which Revit gives a default name. The loop
            // below renames it inside the same transaction.
            var _viewId = _view.Duplicate(_option);
            var _dupView = document.GetElement(_viewId) as Autodesk.Revit.DB.View;

            var baseName = name;
            while (true)
            {
                if (count > 0)
                {
                    // The first attempt uses the name as given. Later attempts append a counter to
                    // the base name, so if "Level 1" is taken the loop tries "Level 1 (1)", then
                    // "Level 1 (2)", and so on.
                    name = $"{baseName} ({count})";
                }
                try
                {
                    _dupView.Name = name;
                }
                catch (Exception)
                {
                    // Suffixing cannot repair an empty or invalid base name, so in that case the
                    // original exception propagates. Any other failure to set the name, such as
                    // the name already being taken, retries with the next counter.
                    if (string.IsNullOrEmpty(baseName) || !NamingUtils.IsValidName(baseName)) throw;
                    count++;
                    continue;
                }
                break;
            }

            TransactionClose();

            return Internals.Convert.ToDynamoType(_dupView);
        }

        /// <summary>
        /// Create View Template
        /// </summary>
        /// <param name="view">View to be used when creating the view Template</param>
        /// <param name="name">Name of the view Template</param>
        /// <returns name="ViewTemplate">Created view Template</returns>
        [NodeCategory("Create")]
        public static Revit.Elements.Element CreateViewTemplate(Revit.Elements.Views.View view, string name)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;
            Autodesk.Revit.DB.View _viewTemplate = null;

            TransactionEnsure(document, TransactionString);
            try
            {
                _viewTemplate = _view.CreateViewTemplate();
                _viewTemplate.Name = name;
            }
            catch (Exception)
            {

            }
            TransactionClose();

            return Internals.Convert.ToDynamoType(_viewTemplate);
        }

        /// <summary>
        /// Get All Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all View from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object InDocument(bool condense = true) => InDocument(null, condense);

        /// <summary>
        /// Get All Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all View from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object InDocument([DefaultArgument("null")]Doc document, bool condense = true)
        {
            var _document = Common.Document.InitProjectDocument(document);

            var result = Collector(_document)
                         .Where(x => x.Category != null)
                         .Where(x => !x.IsTemplate)
                         .OrderBy(x => x.GetType().Name)
                         .ThenBy(x => x.Name)
                         .Select(x => Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Get model Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all View from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object Model(bool condense = true) => Model(null, condense);

        /// <summary>
        /// Get model Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all View from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object Model([DefaultArgument("null")]Doc document, bool condense = true)
        {
            var _document = Common.Document.InitProjectDocument(document);

            var result = Collector(_document)
                         .Where(x => x.ViewType != Autodesk.Revit.DB.ViewType.DraftingView)
                         .Where(x => x.ViewType != Autodesk.Revit.DB.ViewType.DrawingSheet)
                         .Where(x => x.ViewType != Autodesk.Revit.DB.ViewType.Legend)
                         .Where(x => x.ViewType != Autodesk.Revit.DB.ViewType.Rendering)
                         .Where(x => x.Category != null)
                         .Where(x => !x.IsTemplate)
                         .Where(x => x.AreGraphicsOverridesAllowed())
                         .OrderBy(x => x.GetType().Name)
                         .ThenBy(x => x.Name)
                         .Select(x => Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Get plan Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all plan Views from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object Plan(bool condense = true) => Plan(null, condense);

        /// <summary>
        /// Get plan Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all plan Views from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object Plan([DefaultArgument("null")]Doc document, bool condense = true)
        {
            var _document = Common.Document.InitProjectDocument(document);

            var result = Collector(_document)
                         .Where(x => x.ViewType.ToString().Contains("Plan"))
                         .Where(x => !x.IsTemplate)
                         .OrderBy(x => _viewPlanOrder.IndexOf(x.ViewType))
                         .ThenBy(x => x.Name)
                         .Select(x => Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Get 3D Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all 3D Views from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object ThreeD(bool condense = true) => ThreeD(null, condense);

        /// <summary>
        /// Get 3D Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document to get all 3D Views from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object ThreeD([DefaultArgument("null")]Doc document, bool condense = true)
        {
            var _document = Common.Document.InitProjectDocument(document);

            var result = Collector(_document)
                         .Where(x => x.ViewType == Autodesk.Revit.DB.ViewType.ThreeD)
                         .Where(x => !x.IsTemplate)
                         .OrderBy(x => x.GetType().Name)
                         .ThenBy(x => x.Name)
                         .Select(x => Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Get Views of a given View Type in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="viewType">View Type</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object ByViewType(object viewType, bool condense = true)
        {
            // This overload forwards with a null document, which InitProjectDocument resolves.
            return ByViewType(null, viewType, condense);
        }

        /// <summary>
        /// Get Views of a given View Type in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="viewType">View Type</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object ByViewType([DefaultArgument("null")]Doc document, object viewType, bool condense = true)
        {
            var _document = Common.Document.InitProjectDocument(document);
            // The view type arrives as an untyped node input and is parsed into
            // Autodesk.Revit.DB.ViewType.
            var _viewType = (Autodesk.Revit.DB.ViewType)ParseToEnum(typeof(Autodesk.Revit.DB.ViewType), viewType);

            // No ordering is applied, so results come in collector order.
            var result = Collector(_document)
                         .Where(x => !x.IsTemplate)
                         .Where(x => x.ViewType == _viewType)
                         .Select(x => Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Get View by View Family Type with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="viewFamilyType">View Family Type to View from</param>
        /// <param name="condense">Automatically Select All (false) or First Index (true) of Result</param>
        /// <returns>View in DesignScript.Builtin.List type</returns>
        [NodeCategory("Query")]
        public static object ByViewFamilyType(Revit.Elements.Element viewFamilyType, bool condense = true)
        {
            var _viewFamilyType = viewFamilyType.InternalElement as Autodesk.Revit.DB.ViewFamilyType;
            var document = _viewFamilyType.Document;

            var result = Collector(document)
                         .Where(x => !x.IsTemplate)
                         .Where(x => x.GetTypeId() == _viewFamilyType.Id)
                         .OrderBy(x => x.Name)
                         .Select(x => Internals.Convert.ToDynamoType(x));

            if (condense)
            {
                return SingleOrSeveral(result);
            }
            else
            {
                return result.ToList();
            }
        }

        /// <summary>
        /// Get Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="name">Name of Views to filter by</param>
        /// <param name="isSheet">Show Sheet</param>
        /// <returns name="Views">Found Views</returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> ByName(string name, bool isSheet = false) => ByName(null, name, isSheet);

        /// <summary>
        /// Get Views in Document with DesignScript.Builtin.List output
        /// </summary>
        /// <param name="document">Document where the Views are located</param>
        /// <param name="name">Name of Views to filter by</param>
        /// <param name="isSheet">Show Sheet</param>
        /// <returns name="Views">Found Views</returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> ByName([DefaultArgument("null")]Doc document, string name, bool isSheet = false)
        {
            var _document = Common.Document.InitProjectDocument(document);

            return Collector(_document)
                .Where(x => !x.IsTemplate && x.Name == name)
                .Where(x => isSheet || x.ViewType != Autodesk.Revit.DB.ViewType.DrawingSheet)
                .OrderBy(x => _viewPlanOrder.IndexOf(x.ViewType))
                .Select(x => Internals.Convert.ToDynamoType(x))
                .ToList();
        }

        /// <summary>
        /// Check if View on Sheet
        /// </summary>
        /// <param name="view">View to be checked</param>
        /// <returns name="View On Sheet">True if View on Sheet, false otherwise</returns>>
        [NodeCategory("Query")]
        public static bool OnSheet(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            try
            {
                // Any failure reading the sheet number parameter, including a view without it,
                // counts as not on a sheet. An empty or null value also means not on a sheet.
                var _sheetNoPara = _view.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER).AsValueString();

                if (_sheetNoPara == null || _sheetNoPara == "")
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if View is Sheet
        /// </summary>
        /// <param name="view">View to be checked</param>
        /// <returns name="Is Sheet">True if the View is a sheet, false otherwise</returns>
        [NodeCategory("Query")]
        public static bool IsSheet(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            return _view.ViewType == Autodesk.Revit.DB.ViewType.DrawingSheet;
        }

        /// <summary>
        /// Check if View is Schedule
        /// </summary>
        /// <param name="view">View to be checked</param>
        /// <returns name="Is Schedule">True if the View is a schedule, false otherwise</returns>
        [NodeCategory("Query")]
        public static bool IsShedule(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            return _view.ViewType == Autodesk.Revit.DB.ViewType.Schedule;
        }

        /// <summary>
        /// Add filter to a View
        /// </summary>
        /// <param name="view">View to have a filter added to</param>
        /// <param name="parameterFilter">Parameter Filter to Add</param>
        /// <param name="visibility">Visibility of the Filter</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Views.View AddFilter(Revit.Elements.Views.View view, Revit.Filter.ParameterFilterElement parameterFilter,
            bool visibility = true)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var _parameterFilterId = parameterFilter.InternalElement.Id;
            var document = _view.Document;

            // A view governed by a template refuses direct edits to its filters, so this fails
            // before any transaction is opened.
            if (_view.ViewTemplateId != ElementId.InvalidElementId)
            {
                throw new Exception(OrchidBase.ViewTemplateIsApplied);
            }

            TransactionEnsure(document, TransactionString);

            // A filter that is already applied is left untouched, including its current
            // visibility. The visibility argument only affects newly added filters.
            if (!_view.IsFilterApplied(_parameterFilterId))
            {
                _view.AddFilter(_parameterFilterId);
                _view.SetFilterVisibility(_parameterFilterId, visibility);
            }

            TransactionClose();

            return view;
        }

        /// <summary>
        /// Get Associated Level of the delected View
        /// </summary>
        /// <param name="view">View to get associate Level from</param>
        /// <returns name="Level">Associated Level of the View</returns>
        [NodeCategory("Query")]
        public static Revit.Elements.Element AssociatedLevel(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.Element;

            // Only plan views carry an associated level through GenLevel. Every other view type
            // throws InvalidType.
            if (_view is ViewPlan _viewPlan)
            {
                return Internals.Convert.ToDynamoType(_viewPlan.GenLevel);
            }
            else
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        /// <summary>
        /// Get Associated View placed on Sheet of the delected View
        /// </summary>
        /// <param name="view">View to get associate View placed on Sheet from</param>
        /// <returns name="d0">Viewport of the View</returns>
        /// <returns name="d1">Sheet the View is placed on</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> Associated(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var allExistingViewPorts = Viewport.Collector(document);

            // Only the first viewport showing this view is returned. A view with no viewport
            // throws NoViewFound.
            var viewPort = allExistingViewPorts.Where(x => x.ViewId == _view.Id).FirstOrDefault();
            if (viewPort == null)
            {
                throw new Exception(OrchidBase.NoViewFound);
            }
            var sheetId = viewPort.SheetId;

            return new Dictionary<string, object>
                    {
                        { "d0", Internals.Convert.ToDynamoType(viewPort) },
                        { "d1", Internals.Convert.ToDynamoType(sheetId) }
                    };
        }

        /// <summary>
        /// This scans every non-type element in the document and keeps those hidden in the given
        /// view. The cost grows with document size, not view size.
        /// </summary>
        private static IEnumerable<Autodesk.Revit.DB.Element> _HiddenElements(Autodesk.Revit.DB.View view)
        {
            return new FilteredElementCollector(view.Document)
                    .WhereElementIsNotElementType()
                    .Where(x => x.IsHidden(view));
        }

        /// <summary>
        /// This returns every editable category, followed by the editable subcategories of
        /// categories that allow subcategories. Read-only entries are excluded at both levels.
        /// </summary>
        private static IEnumerable<Autodesk.Revit.DB.Category> _Categories(Autodesk.Revit.DB.Document document)
        {
            var collector = Orchid.RevitProject.Categories.Category.Collector(document).Where(x => !x.IsReadOnly);
            var subCategories = collector
                                .Where(x => x.CanAddSubcategory)
                                .Select(x => x.SubCategories)
                                .SelectMany(x => x.OfType<Autodesk.Revit.DB.Category>())
                                .Where(x => !x.IsReadOnly);

            var final = collector
                        .Concat(subCategories);

            return final;
        }

        /// <summary>
        /// Remove Category Overrides from all View(s)
        /// </summary>
        /// <param name="document">Document where the View(s) is located</param>
        public static void RemoveCategoryOverrides([DefaultArgument("null")]Doc document)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _document = Common.Document.InitGenericDocument(document);

            // A freshly constructed OverrideGraphicSettings carries no overrides. Writing it onto
            // a category or element clears whatever overrides were set there.
            var nonOverride = new OverrideGraphicSettings();
            var categories = _Categories(_document);
            // Templates and views that disallow overrides are skipped. The list is materialised
            // before the transaction opens.
            var views = Collector(_document)
                        .Where(x => !x.IsTemplate && x.AreGraphicsOverridesAllowed())
                        .ToList();
            TransactionEnsure(_document, TransactionString);
            views.ForEach(x => categories
                              .Where(y => y.get_AllowsVisibilityControl(x))
                              .ToList()
                              .ForEach(y => x.SetCategoryOverrides(y.Id, nonOverride)
                              ));
            TransactionClose();
        }

        /// <summary>
        /// Remove Category Overrides from the current View
        /// </summary>
        /// <param name="view">View to remove Category Overrides from</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element RemoveCategoryOverrides(Revit.Elements.Views.View view)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            // Views that cannot take graphic overrides are returned unchanged without opening a
            // transaction.
            if (!_view.AreGraphicsOverridesAllowed()) return view;

            var nonOverride = new OverrideGraphicSettings();
            var categories = _Categories(document).ToList(); ;
            TransactionEnsure(document, TransactionString);
            categories.Where(x => x.get_AllowsVisibilityControl(_view)).ToList().ForEach(x => _view.SetCategoryOverrides(x.Id, nonOverride));
            TransactionClose();

            return view;
        }

        /// <summary>
        /// Remove Category Overrides from a given Category only
        /// </summary>
        /// <param name="view">View to remove Category from</param>
        /// <param name="category">Category to remove from the given View</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element RemoveCategoryOverrides(Revit.Elements.Views.View view, Revit.Elements.Category category)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            if (!_view.AreGraphicsOverridesAllowed()) return view;

            var nonOverride = new OverrideGraphicSettings();
            var _category = Internals.Convert.ToRevitType(category);

            TransactionEnsure(document, TransactionString);
            _view.SetCategoryOverrides(_category.Id, nonOverride);
            TransactionClose();

            return view;
        }

        /// <summary>
        /// Remove Element Overrides from all View(s)
        /// </summary>
        /// <param name="document">Document where the View(s) is located</param>
        public static void RemoveElementOverrides([DefaultArgument("null")]Doc document)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _document = Common.Document.InitGenericDocument(document);

            var nonOverride = new OverrideGraphicSettings();

            TransactionEnsure(_document, TransactionString);
            Collector(_document)
                .Where(x => !x.IsTemplate && x.AreGraphicsOverridesAllowed())
                .ToList()
                .ForEach(x => new FilteredElementCollector(_document, x.Id)
                              .ToList()
                              .ForEach(y => x.SetElementOverrides(y.Id, nonOverride))
                );
            TransactionClose();
        }

        /// <summary>
        /// Remove Element Overrides from a given View
        /// </summary>
        /// <param name="view">View to remove Element Overrides from</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element RemoveElementOverrides(Revit.Elements.Views.View view)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            if (!_view.AreGraphicsOverridesAllowed()) return view;

            var nonOverride = new OverrideGraphicSettings();

            TransactionEnsure(document, TransactionString);
            // This clears overrides only on elements visible in the view. It uses the same
            // view-scoped collector as the document-wide overload.
            new FilteredElementCollector(document, _view.Id)
                .ToList()
                .ForEach(x => _view.SetElementOverrides(x.Id, nonOverride));
            TransactionClose();

            return view;
        }

        /// <summary>
        /// Remove Element Overrides from a given View
        /// </summary>
        /// <param name="view">View to remove Element Overrides from</param>
        /// <param name="element">Element List</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element RemoveElementOverrides(Revit.Elements.Views.View view, List<Revit.Elements.Element> element)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            if (!_view.AreGraphicsOverridesAllowed()) return view;

            var nonOverride = new OverrideGraphicSettings();
            var elementId = element.Select(x => x.InternalElement.Id).ToList();

            TransactionEnsure(document, TransactionString);
            elementId.ForEach(x => _view.SetElementOverrides(x, nonOverride));
            TransactionClose();

            return view;
        }

        /// <summary>
        /// Hide the given Elements in the View
        /// </summary>
        /// <param name="view">View to hide Element(s) in</param>
        /// <param name="element">Element list to hide</param>
        /// <returns name="Elements">Updated Elements as a list</returns>
        public static List<Revit.Elements.Element> HideElement(Revit.Elements.Views.View view, List<Revit.Elements.Element> element)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var elementId = element.Select(x => x.InternalElement.Id).ToList();

            TransactionEnsure(document, TransactionString);
            // The input list is returned rather than the view, so the node output is the same
            // elements that were hidden.
            _view.HideElements(elementId);
            TransactionClose();

            return element;
        }

        /// <summary>
        /// Unhide all hidden Element(s) in the View
        /// </summary>
        /// <param name="view">View to unhide Element(s) in</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Views.View UnhideElement(Revit.Elements.Views.View view)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var elementId = _HiddenElements(_view).Select(x => x.Id).ToList();

            // When nothing is hidden, the view is returned without opening a transaction.
            if (elementId.Count == 0) return view;

            TransactionEnsure(document, TransactionString);
            // Only ids found hidden in this view are passed to UnhideElements.
            _view.UnhideElements(elementId);
            TransactionClose();

            return view;
        }

        /// <summary>
        /// Unhide given Element(s) in the View
        /// </summary>
        /// <param name="view">View to unhide Element(s) in</param>
        /// <param name="element">Element list to unhide</param>
        /// <returns name="Elements">Updated Elements in a list</returns>
        public static List<Revit.Elements.Element> UnhideElement(Revit.Elements.Views.View view, List<Revit.Elements.Element> element)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var elementId = element.Select(x => x.InternalElement.Id).ToList();

            TransactionEnsure(document, TransactionString);
            _view.UnhideElements(elementId);
            TransactionClose();

            return element;
        }

        /// <summary>
        /// Get the list of hidden Elements in the View
        /// </summary>
        /// <param name="view">View to get the list of hidden Elements from</param>
        /// <returns name="Elements">Elements in the View that has been hidden</returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> HiddenElement(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            // The results follow the document-wide scan order of _HiddenElements.
            return _HiddenElements(_view).Select(x => Internals.Convert.ToDynamoType(x)).ToList();
        }

        [Obsolete("\"View.RevealHiddenMode\" is deprecated, please contact the author of Orchid if you want to keep this function", false)]
        public static Revit.Elements.Element RevealHiddenMode(Revit.Elements.Views.View view)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            TransactionEnsure(document, TransactionString);
            _view.EnableRevealHiddenMode();
            TransactionClose();

            return view;
        }

        /// <summary>
        /// Get bounding box and profile of crop boundaries
        /// </summary>
        /// <param name="view">View where crop boundaries are located</param>
        /// <returns name="BoundingBox">Bounding box of crop boundaries</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetCropBox(Revit.Elements.Views.View view)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;
            
            var initCropBoxState = _view.CropBoxActive;
            var initCropBoxVisible = _view.CropBoxVisible;

            // Crop is forced active and visible inside the transaction so the crop box and crop
            // shape can be read. The original flags are written back before closing, so the view's
            // crop settings end where they started.
            TransactionEnsure(document, TransactionString);
            
            _view.CropBoxActive = true;
            _view.CropBoxVisible = true;

            BoundingBox protoCropBoxProfile;
            var cropBoxRevitProfile = _view.CropBox;
            protoCropBoxProfile = cropBoxRevitProfile.ToProtoType(true);

            var _viewCropRegionShapeManager = _view.GetCropRegionShapeManager();

            var cropBoxRevitCurveLoop = _viewCropRegionShapeManager.GetCropShape();
            List<ProtoGeomtry.Curve> protoCropBoxCurveLoop = new List<ProtoGeomtry.Curve>();

            // Only the first loop of the crop shape is converted; any further loops are not
            // returned. If the crop shape list is empty, this index throws.
            foreach (var loop in cropBoxRevitCurveLoop[0])
            {
                protoCropBoxCurveLoop.Add(loop.ToProtoType(true));
            }
            
            _view.CropBoxActive = initCropBoxState;
            _view.CropBoxVisible = initCropBoxVisible;

            TransactionClose();

            return new Dictionary<string, object>
            {
                { "d0", protoCropBoxProfile },
                { "d1", protoCropBoxCurveLoop }
            };
        }

        /// <summary>
        /// Set bounding box and profile of crop boundaries
        /// </summary>
        /// <param name="view">View where boundaries are located</param>
        /// <param name="boundingBox">BoundingBox to set</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element SetCropBox(Revit.Elements.Views.View view, BoundingBox boundingBox)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;
            
            var initCropBoxState = _view.CropBoxActive;
            var initCropBoxVisible = _view.CropBoxVisible;

            // Each bounding box coordinate is scaled by the factor returned for "Length" before
            // being written. With a factor of 2, a MaxPoint of (1, 2, 3) becomes (2, 4, 6).
            var internalUnit = Specimens.ToInternalUnits("Length", ConvertBy.SpecType);

            var valueX1 = boundingBox.MaxPoint.X * internalUnit;
            var valueY1 = boundingBox.MaxPoint.Y * internalUnit;
            var valueZ1 = boundingBox.MaxPoint.Z * internalUnit;
            var valueX2 = boundingBox.MinPoint.X * internalUnit;
            var valueY2 = boundingBox.MinPoint.Y * internalUnit;
            var valueZ2 = boundingBox.MinPoint.Z * internalUnit;

            TransactionEnsure(document, TransactionString);

            _view.CropBoxActive = true;
            _view.CropBoxVisible = true;

            // Max is built from MaxPoint and Min from MinPoint. The corners therefore follow the
            // orientation of the incoming bounding box, and the new box carries the default
            // identity transform.
            BoundingBoxXYZ _boundingbox = new BoundingBoxXYZ();
            _boundingbox.Max = new XYZ(valueX1, valueY1, valueZ1);
            _boundingbox.Min = new XYZ(valueX2, valueY2, valueZ2);

            _view.CropBox = _boundingbox;

            // The crop flags are put back to their values from before the call. The net change to
            // the view is only the new crop region.
            _view.CropBoxActive = initCropBoxState;
            _view.CropBoxVisible = initCropBoxVisible;

            TransactionClose();
            return view;
        }

        /// <summary>
        /// Set bounding box and profile of crop boundaries
        /// </summary>
        /// <param name="view">View where boundaries are located</param>
        /// <param name="curve">Curve profile to set</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element SetCropBox(Revit.Elements.Views.View view, List<ProtoGeomtry.Curve> curve)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var initCropBoxState = _view.CropBoxActive;
            var initCropBoxVisible = _view.CropBoxVisible;

            TransactionEnsure(document, TransactionString);

            _view.CropBoxActive = true;
            _view.CropBoxVisible = true;

            var _viewCropRegionShapeManager = _view.GetCropRegionShapeManager();
            // The curves are appended in the order given. CurveLoop expects each curve to start
            // where the previous one ends.
            CurveLoop _curveloop = new CurveLoop();
            foreach (var loop in curve)
            {
                _curveloop.Append(loop.ToRevitType(true));
            }

            try
            {
                _viewCropRegionShapeManager.SetCropShape(_curveloop);
            }
            catch (Exception)
            {

            }

            _view.CropBoxActive = initCropBoxState;
            _view.CropBoxVisible = initCropBoxVisible;

            TransactionClose();

            return view;
        }

        internal static void MoveViewCropBox(Autodesk.Revit.DB.View view, XYZ translation)
        {
            var _manager = view.GetCropRegionShapeManager();
            var _curve = _manager.GetCropShape().FirstOrDefault();

            // CurveLoop.Transform changes the loop in place, so the translated loop is the one
            // handed back to SetCropShape. Only the first loop of the crop shape is moved.
            _curve.Transform(Transform.CreateTranslation(translation));

            try
            {
                _manager.SetCropShape(_curve);
            }
            catch (Exception)
            {

            }
        }

        internal static void Move3DViewCropBox(Autodesk.Revit.DB.View view, XYZ translation)
        {
            var _boundingbox = view.CropBox;

            // A BoundingBoxXYZ's Min and Max are expressed in the box's own coordinate system,
            // given by its Transform. Adding the same vector to both keeps the box size and shifts
            // it within that frame.
            _boundingbox.Max = _boundingbox.Max.Add(translation);
            _boundingbox.Min = _boundingbox.Min.Add(translation);

            view.CropBox = _boundingbox;
        }

        internal static void RotateViewCropBox(Autodesk.Revit.DB.View view, XYZ translation, double angle)
        {
            var _angle = angle.ToRadians();
            var _matchTheZAxis = XYZ.BasisZ;

            var _manager = view.GetCropRegionShapeManager();
            var _curve = _manager.GetCropShape().FirstOrDefault();

            // Rotation is about the Z axis through the given point. The angle goes through
            // ToRadians first because Transform expects radians.
            _curve.Transform(Transform.CreateRotationAtPoint(_matchTheZAxis, _angle, translation));

            try
            {
                _manager.SetCropShape(_curve);
            }
            catch (Exception)
            {

            }
        }

        internal static void Rotate3DViewCropBox(Autodesk.Revit.DB.View view, XYZ translation, double angle)
        {
            var _angle = angle.ToRadians();
            var _matchTheZAxis = XYZ.BasisZ;

            var _boundingbox = view.CropBox;
            var _transform = Transform.CreateRotationAtPoint(_matchTheZAxis, _angle, translation);

            // The rotation is composed on top of the box's existing transform. Multiply applies
            // the current transform first and then the rotation, so a box already turned 30° and
            // rotated by 15° ends at 45° about the vertical axis through the point.
            _boundingbox.Transform = _transform.Multiply(_boundingbox.Transform);

            view.CropBox = _boundingbox;
        }

        /// <summary>
        /// This builds the list of elements that Move and Rotate transform in place of the view
        /// itself. It holds one element from the view's dependents, plus any elevation markers
        /// hosting the view when it is an elevation.
        /// </summary>
        private static List<ElementId> ViewMarkers(Autodesk.Revit.DB.View _view, IList<ElementId> depended)
        {
            var document = _view.Document;

            var depends = new List<ElementId>();
            // This picks the first dependent element with the same name as the view and a
            // different id. When nothing matches, FirstOrDefault yields the default ElementId
            // value, and that value is still added to the list.
            var viewports = new FilteredElementCollector(document, depended)
                .WhereElementIsNotElementType()
                .Where(x => x.Name == _view.Name)
                .Where(x => x.Id != _view.Id)
                .Select(x => x.Id)
                .FirstOrDefault();

            depends.Add(viewports);

            if(_view.ViewType == Autodesk.Revit.DB.ViewType.Elevation)
            {
                var col = new ElementClassFilter(typeof(ElevationMarker));
                var elevations = new FilteredElementCollector(document)
                                .WherePasses(col)
                                .OfType<ElevationMarker>();
                foreach (var e in elevations)
                {
                    // An elevation marker can host up to four views at indices 0 to 3. Every slot
                    // is checked, so the marker is collected when any of its slots holds this
                    // view.
                    for(var i = 0; i < 4; i++)
                    {
                        var viewId = e.GetViewId(i);
                        if(viewId == _view.Id)
                        {
                            depends.Add(e.Id);
                        }
                    }
                }
            }

            return depends;
        }
        
        /// <summary>
        /// Moved View to a given Position
        /// </summary>
        /// <param name="view">View to be moved</param>
        /// <param name="point">Point to move View to</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element Move(Revit.Elements.Views.View view, ProtoGeomtry.Point point)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _view = (view.InternalElement as Autodesk.Revit.DB.View);
            var document = _view.Document;

            // A null filter returns all dependents of the view, and ViewMarkers narrows these to
            // the elements to transform.
            var dependend = _view.GetDependentElements(null);
            var viewMarkers = ViewMarkers(_view, dependend);
            var _point = point.ToXyz(true);

            TransactionEnsure(document, TransactionString);

            foreach(var v in viewMarkers)
            {
                // The view and the current marker are both unpinned for the move, and each pin
                // state is saved first. That way a pinned view comes back pinned and an unpinned
                // one stays unpinned after every iteration.
                var initViewState = _view.Pinned;
                _view.Pinned = false;

                var m = document.GetElement(v);
                var initViewMarkerState = m.Pinned;
                m.Pinned = false;

                ElementTransformUtils.MoveElement(document, v, _point);

                _view.Pinned = initViewState;
                m.Pinned = initViewMarkerState;
            }

            TransactionClose();

            return view;
        }

        /// <summary>
        /// Moved crop box of a given View to a given Position
        /// </summary>
        /// <param name="view">View with crop box to be moved</param>
        /// <param name="point">Point to move View to</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element MoveCropBox(Revit.Elements.Views.View view, ProtoGeomtry.Point point)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var _point = point.ToXyz(true);

            var initCropBoxState = _view.CropBoxActive;
            var initCropBoxVisible = _view.CropBoxVisible;

            TransactionEnsure(document, TransactionString);

            _view.CropBoxActive = true;
            _view.CropBoxVisible = true;

            // 3D and walkthrough views are moved through their crop BoundingBoxXYZ. All other view
            // types are moved through the crop region shape manager.
            if(_view.ViewType == Autodesk.Revit.DB.ViewType.ThreeD || _view.ViewType == Autodesk.Revit.DB.ViewType.Walkthrough)
            {
                Move3DViewCropBox(_view, _point);
            }
            else
            {
                MoveViewCropBox(_view, _point);
            }
            
            _view.CropBoxActive = initCropBoxState;
            _view.CropBoxVisible = initCropBoxVisible;

            TransactionClose();

            return view;
        }

        /// <summary>
        /// Moved crop box of a given View Three-Dimensional to a given Position
        /// </summary>
        /// <param name="view3D">View Three-Dimensional with crop box to be moved</param>
        /// <param name="point">Point to move View to</param>
        /// <returns name="View">Updated View Three-Dimensional</returns>
        public static Revit.Elements.Element MoveSectionBox(Revit.Elements.Element view3D, ProtoGeomtry.Point point)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view3D = view3D.InternalElement as Autodesk.Revit.DB.View3D;
            var document = _view3D.Document;

            var _point = point.ToXyz(true);

            // The section box is switched on so GetSectionBox and SetSectionBox act on it. Its
            // original on/off state is restored before the transaction closes.
            var initSectionBoxState = _view3D.IsSectionBoxActive;

            TransactionEnsure(document, TransactionString);

            _view3D.IsSectionBoxActive = true;

            var _boundingbox = _view3D.GetSectionBox();

            // Both corners get the same offset, so the section box keeps its size and moves by the
            // point treated as a vector. For example, (1, 2, 0) shifts it one unit in X and two in
            // Y within the box's own frame.
            _boundingbox.Max = _boundingbox.Max.Add(_point);
            _boundingbox.Min = _boundingbox.Min.Add(_point);

            _view3D.SetSectionBox(_boundingbox);

            _view3D.IsSectionBoxActive = initSectionBoxState;

            TransactionClose();

            return view3D;
        }

        /// <summary>
        /// Rotate view to a given angle
        /// </summary>
        /// <param name="view">View to rotate</param>
        /// <param name="point">Point to rotate view to</param>
        /// <param name="angle">Angle to rotate view body</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element Rotate(Revit.Elements.Views.View view, ProtoGeomtry.Point point, double angle)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            // The same marker lookup as in Move supplies the elements to rotate.
            var dependend = _view.GetDependentElements(null);
            var viewMarkers = ViewMarkers(_view, dependend);

            var _point = point.ToXyz(true);
            var _angle = angle.ToRadians();
            // This end point lies ten units straight above the picked point. It only needs to be
            // distinct from the start so the line has a direction, which makes the rotation axis
            // vertical through the picked point.
            var _matchTheZAxis = new XYZ(_point.X, _point.Y, (_point.Z + 10));
            var axis = Autodesk.Revit.DB.Line.CreateBound(_point, _matchTheZAxis);

            TransactionEnsure(document, TransactionString);

            foreach(var v in viewMarkers)
            {
                var initViewState = _view.Pinned;
                _view.Pinned = false;

                var m = document.GetElement(v);
                var initViewMarkerState = m.Pinned;
                m.Pinned = false;

                ElementTransformUtils.RotateElement(document, v, axis, _angle);

                _view.Pinned = initViewState;
                m.Pinned = initViewMarkerState;
            }

            TransactionClose();

            return view;
        }

        /// <summary>
        /// Rotate crop box of a given View to a given angle
        /// </summary>
        /// <param name="view">View with crop box to rotate</param>
        /// <param name="point">Point to rotate View to</param>
        /// <param name="angle">Angle to rotate View body</param>
        /// <returns name="View">Updated View</returns>
        public static Revit.Elements.Element RotateCropBox(Revit.Elements.Views.View view, ProtoGeomtry.Point point, double angle)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            var initCropBoxState = _view.CropBoxActive;
            var initCropBoxVisible = _view.CropBoxVisible;

            TransactionEnsure(document, TransactionString);

            _view.CropBoxActive = true;
            _view.CropBoxVisible = true;

            // 3D and walkthrough views rotate their crop box transform. All other views rotate the
            // first crop shape loop.
            if(_view.ViewType == Autodesk.Revit.DB.ViewType.ThreeD || _view.ViewType == Autodesk.Revit.DB.ViewType.Walkthrough)
            {
                Rotate3DViewCropBox(_view, point.ToXyz(true), angle);
            }
            else
            {
                RotateViewCropBox(_view, point.ToXyz(true), angle);
            }

            _view.CropBoxActive = initCropBoxState;
            _view.CropBoxVisible = initCropBoxVisible;

            TransactionClose();

            return view;
        }

        /// <summary>
        /// Rotate crop box of a given View Three-Dimensional to a given angle
        /// </summary>
        /// <param name="view3D">View Three-Dimensional with crop box to rotate</param>
        /// <param name="point">Point to rotate View to</param>
        /// <param name="angle">Angle to rotate View body</param>
        /// <returns name="View">Updated View Three-Dimensional</returns>
        public static Revit.Elements.Element RotateSectionBox(Revit.Elements.Element view3D, ProtoGeomtry.Point point, double angle)
        {
            var TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view3D = view3D.InternalElement as Autodesk.Revit.DB.View3D;
            var document = _view3D.Document;

            var _point = point.ToXyz(true);
            var _angle = angle.ToRadians();
            var _matchTheZAxis = XYZ.BasisZ;

            var initSectionBoxState = _view3D.IsSectionBoxActive;

            TransactionEnsure(document, TransactionString);

            _view3D.IsSectionBoxActive = true;

            var _boundingbox = _view3D.GetSectionBox();
            var _transform = Transform.CreateRotationAtPoint(_matchTheZAxis, _angle, _point);

            // The rotation is composed with the section box's current transform, so repeated calls
            // accumulate. Two calls of 45° leave the box turned 90° about the vertical axis
            // through the point.
            _boundingbox.Transform = _transform.Multiply(_boundingbox.Transform);
            _view3D.SetSectionBox(_boundingbox);

            _view3D.IsSectionBoxActive = initSectionBoxState;

            TransactionClose();

            return view3D;
        }

        /// <summary>
        /// This combines the ids from GetDependentViewIds with the view-class elements that depend
        /// on this view, excluding the view's own id. Distinct removes ids present in both sources.
        /// </summary>
        private static IEnumerable<ElementId> GetDependentIds(Autodesk.Revit.DB.View view)
        {
            var relateds = view.GetDependentViewIds();
            var col = new ElementClassFilter(typeof(Autodesk.Revit.DB.View));
            // The class filter keeps only dependents that are themselves views.
            var doENV = view.GetDependentElements(col)
                            .Where(x => x != view.Id).ToList();
            var result = relateds.Concat(doENV).Distinct();

            return result;
        }

        /// <summary>
        /// Check if the View is Primary
        /// </summary>
        /// <param name="view">View to be queried</param>
        /// <returns name="Is Primary">True or False</returns>>
        [NodeCategory("Query")]
        public static bool IsPrimary(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            var _primaryViewId = _view.GetPrimaryViewId();

            // An invalid primary id means the view is not a dependent view. A standalone view with
            // no dependents therefore also reports true.
            if (_primaryViewId == ElementId.InvalidElementId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get primary View from the View
        /// </summary>
        /// <param name="view">View to get primary View from</param>
        /// <returns name="Primary">Primary View</returns>>
        [NodeCategory("Query")]
        public static Revit.Elements.Element Primary(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            var _primaryViewId = _view.GetPrimaryViewId();

            // Only dependent views have a primary view. Calling this on any other view throws
            // NoViewFound.
            if (_primaryViewId != ElementId.InvalidElementId)
            {
                var result = Internals.Convert.ToDynamoType(_primaryViewId);
                return result;
            }
            else
            {
                throw new Exception(OrchidBase.NoViewFound);
            }
        }

        /// <summary>
        /// Check if the View has dependent View(s)
        /// </summary>
        /// <param name="view">View to be queried</param>
        /// <returns name="Has Dependent">True or False</returns>>
        [NodeCategory("Query")]
        public static bool HasDependent(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            var _dependentViewId = GetDependentIds(_view);

            // Count enumerates the combined id sequence once just to test whether it is empty.
            if (_dependentViewId.Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Retrieve list of dependent View(s) placed on View
        /// </summary>
        /// <param name="view">View to be queried</param>
        /// <returns name="Views">Dependent View(s)</returns>>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> Dependent(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            List<Revit.Elements.Element> result = GetDependentIds(_view)
                                                        .Select(x => Internals.Convert.ToDynamoType(x))
                                                        .ToList();
            return result;
        }

        /// <summary>
        /// Retrieve phase of View
        /// </summary>
        /// <param name="view">View to be queried</param>
        /// <returns name="Phase">Retrieved Phase of View</returns>>
        [NodeCategory("Query")]
        public static Revit.Elements.Element GetPhase(Revit.Elements.Views.View view)
        {
            var _view = view.InternalElement as Autodesk.Revit.DB.View;

            var phase = _view.get_Parameter(BuiltInParameter.VIEW_PHASE);

            // Views without a phase parameter return null instead of throwing.
            if (phase != null)
            {
                var phaseId = phase.AsElementId();
                return Internals.Convert.ToDynamoType(phaseId);
            }

            return null;
        }

        /// <summary>
        /// Set phase of View
        /// </summary>
        /// <param name="view">View to have phase set</param>
        /// <param name="phase">Phase to be set</param>
        /// <returns name="View">Updated View</returns>>
        public static Revit.Elements.Element SetPhase(Revit.Elements.Views.View view, Revit.Elements.Element phase)
        {
            string TransactionString = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _view = view.InternalElement as Autodesk.Revit.DB.View;
            var document = _view.Document;

            try
            {
                TransactionEnsure(document, TransactionString);

                var _viewphase = _view.get_Parameter(BuiltInParameter.VIEW_PHASE);
                // The phase parameter is set to the id of the given element.
                _viewphase.Set(phase.InternalElement.Id);

                TransactionClose();
            }
            catch (Exception)
            {

            }

            return view;
        }

        /// <summary>
        /// Sort key for plan view types, used by Plan and ByName. Position in this list is the sort
        /// rank, and types missing from it rank -1, before FloorPlan.
        /// </summary>
        private static List<Autodesk.Revit.DB.ViewType> _viewPlanOrder = new List<Autodesk.Revit.DB.ViewType>
        {
            Autodesk.Revit.DB.ViewType.FloorPlan,
            Autodesk.Revit.DB.ViewType.CeilingPlan,
            Autodesk.Revit.DB.ViewType.EngineeringPlan,
            Autodesk.Revit.DB.ViewType.AreaPlan
        };
    }
}
