/*
 * Dynamo nodes that query, duplicate, delete, purge and assign Revit view templates. Collector
 * supplies the template set for the queries, sorted by view type then name; InDocument and ByName
 * also drop 3D templates. Each write node follows one order: get the DB.View from InternalElement,
 * call Internals.Services.TransactionEnsure with a node name built from the declaring type and
 * method, change the document, then call TransactionClose. Parameter queries read
 * GetTemplateParameterIds and GetNonControlledTemplateParameterIds and turn the ids into names or
 * Dynamo parameters. _Set holds the template-assignment logic that Set uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Revit.Application;
using Revit.Elements;
using DB = Autodesk.Revit.DB;

namespace Orchid.RevitProject.Views
{
    using Views = global::Revit.Elements.Views;

    public class ViewTemplate
    {
        private ViewTemplate()
        {
        }
        
        /// <summary>
        /// Keeps only non-type View instances with IsTemplate set; ViewType is ordered by its enum
        /// name string, not its numeric value.
        /// </summary>
        internal static IEnumerable<DB.View> Collector(DB.Document document)
        {
            var filter = new DB.ElementClassFilter(typeof(DB.View));
            return new DB.FilteredElementCollector(document)
                .WherePasses(filter)
                .WhereElementIsNotElementType()
                .OfType<DB.View>()
                .Where(x => x.IsTemplate)
                .OrderBy(x => x.ViewType.ToString())
                .ThenBy(x => x.Name);
        }

        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> InDocument() => InDocument(null);
        
        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> InDocument([DefaultArgument("null")]Document document)
        {
            var _document = Common.Document.InitProjectDocument(document);
            
            // 3D templates are left out of both outputs.
            var template = Collector(_document)
                .Where( x => x.ViewType != DB.ViewType.ThreeD);
            
            // Groups in d0 and types in d1 come out in the same first-appearance order, so d1[i]
            // is the view type of every template in d0[i].
            var output_01 = template
                .GroupBy(x => x.ViewType)
                .Select(x => x.Select(y => Internals.Convert.ToDynamoType(y)));
            
            var output_02 = template
                .Select(x => x.ViewType)
                .Distinct();

            return new Dictionary<string, object>
            {
                {"d0", output_01.ToList()},
                {"d1", output_02.ToList()}
            };
        }
        
        [NodeCategory("Query")]
        public static Element ByName(string name)
        {
            var _document = Common.Document.InitProjectDocument();
            // If the same name appears under different view types, the one whose ViewType name
            // sorts first alphabetically is returned.
            var result = Collector(_document)
                .Where(x => x.ViewType != DB.ViewType.ThreeD)
                .Where(x => x.Name == name)
                .FirstOrDefault();
            return Internals.Convert.ToDynamoType(result);
        }

        [NodeCategory("Create")]
        public static Element Duplicate(Views.View viewTemplate, string name)
        {
            // The method name string is passed to TransactionEnsure; each write node builds it the
            // same way.
            var node = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _viewTemplate = (viewTemplate.InternalElement as DB.View);
            var document = _viewTemplate.Document;
            
            // Init
            var itr = 0;
            var baseName = name;

            // Create
            Internals.Services.TransactionEnsure(document, node);
            
            // Copies in place with a zero offset; the first id in the returned collection is taken
            // as the new template.
            var newElementIds = DB.ElementTransformUtils.CopyElement(document, _viewTemplate.Id, DB.XYZ.Zero);
            var newViewTemplate = document.GetElement(newElementIds.FirstOrDefault());

            // Try to assign name to new View Template
            // If failed because of duplicated names
            // Increment iteration by 1 then, 
            // append with an extra naming suffix
            while (true)
            {
                // From the second try on, the suffix is added to the original name, not the last
                // attempt: for "Plan" with "Plan" and "Plan (1)" taken, the loop tries "Plan",
                // "Plan (1)", then sets "Plan (2)".
                if (itr > 0) name = $"{baseName} ({itr})";
                try
                {
                    newViewTemplate.Name = name;
                    break;
                }
                catch (Exception)
                {
                    // Only a name clash with another View is retried; any other failure to set
                    // Name is rethrown, which leaves the loop.
                    if (!new DB.FilteredElementCollector(document)
                        .OfClass(typeof(DB.View))
                        .Any(x => x.Name == name && x.Id != newViewTemplate.Id)) throw;
                    itr++;
                    continue;
                }
            }
            
            Internals.Services.TransactionClose();
            
            return Internals.Convert.ToDynamoType(newViewTemplate);
        }

        public static string Delete(Views.View viewTemplate)
        {
            // Node name
            var node = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            
            var _viewTemplate = (viewTemplate.InternalElement as DB.View);
            var document = _viewTemplate.Document;
            // The name is read before deletion because a deleted element can no longer be queried
            // for it.
            var name = _viewTemplate.Name;
            
            Internals.Services.TransactionEnsure(document, node);

            try
            {
                document.Delete(_viewTemplate.Id);
            }
            catch (Exception)
            {
                throw;
            }
            
            Internals.Services.TransactionClose();
            
            return $"{name} is deleted";
        }
        
        public static string Purge([DefaultArgument("null")]Document document)
        {
            // Node name
            var node = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            
            var _document = Common.Document.InitProjectDocument(document);

            // View templates in use 
            var collection = View.Collector(_document);
            // A template counts as used when some non-template view from View.Collector points to
            // it through ViewTemplateId.
            var inUsed_01 = collection
                .Where(x => !x.IsTemplate)
                .Where(x => x.ViewTemplateId != DB.ElementId.InvalidElementId)
                .Select(x => _document.GetElement(x.ViewTemplateId))
                .Select(x => x.Id);
            // It is also used when a view family type names it as DEFAULT_VIEW_TEMPLATE; invalid
            // ids from types without one are dropped.
            var inUsed_02 = ViewFamilyType.Collector(_document)
                .Select(x => x.get_Parameter(DB.BuiltInParameter.DEFAULT_VIEW_TEMPLATE).AsElementId())
                .Where(x => x != DB.ElementId.InvalidElementId);
            var inUsed = inUsed_01.Concat(inUsed_02).Distinct();
            
            // View templates not in usage
            var tobeDeleted = collection
                .Where(x => x.IsTemplate)
                .Select(x => x.Id)
                .Except(inUsed);
            // The count is taken before the transaction and deletion; it is the number of unused
            // template ids, not a count returned by Delete.
            var limit = tobeDeleted.Count();
            
            // Delete
            Internals.Services.TransactionEnsure(_document, node);
            
            try
            {
                // The ids are turned into a list so the lazy query is evaluated once, before any
                // element is removed.
                _document.Delete(tobeDeleted.ToList());
            }
            catch (Exception)
            {
                throw;
            }
            
            Internals.Services.TransactionClose();

            // Output
            var output = $"{limit} view template(s) is deleted!";
            return output;
        }
        
        [NodeCategory("Query")]
        public static object Get(Views.View view)
        {
            var _view = (view.InternalElement as DB.View);
            var id = _view.ViewTemplateId;
            try
            {
                // Any exception from converting the id makes the node return null instead.
                return Internals.Convert.ToDynamoType(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        [NodeCategory("Query")]
        public static object GetParameterIds(
            Views.View viewTemplate,
            bool condense = true)
        {
            var _viewTemplate = (viewTemplate.InternalElement as DB.View);
            // Returns the raw integer values of the template's parameter ids; condense hands them
            // to SingleOrSeveral instead of building a list.
            var result = _viewTemplate.GetTemplateParameterIds()
                .Select(x => x.IntegerValue);
            return condense ? Internals.Services.SingleOrSeveral(result) : result.ToList();
        }

        [NodeCategory("Query")]
        public static object GetParameterNames(
            Views.View viewTemplate,
            bool condense = true)
        {
            var _viewTemplate = (viewTemplate.InternalElement as DB.View);
            var document = _viewTemplate.Document;
            // An id that resolves to an element gives that element's name; otherwise the integer
            // is cast to BuiltInParameter and its label is used.
            var result = _viewTemplate.GetTemplateParameterIds().Select(x => document.GetElement(x)?.Name ?? DB.LabelUtils.GetLabelFor((DB.BuiltInParameter)x.IntegerValue));
            return condense ? Internals.Services.SingleOrSeveral(result) : result.ToList();
        }

        private static IEnumerable<Parameter> _Parameters(
            DB.View viewTemplate,
            IEnumerable<DB.ElementId> elementIds)
        {
            // Each id is treated as a BuiltInParameter; ids with no matching parameter on the view
            // come back null and are skipped, so the output can be shorter than the input.
            return elementIds
                .Select(x => viewTemplate.get_Parameter((DB.BuiltInParameter)x.IntegerValue))
                .Where(x => x != null)
                .Select(x => Internals.Convert.ToDynamoType(x));
        }
        
        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> GetTemplateParameter(Views.View viewTemplate)
        {
            var _viewTemplate = (viewTemplate.InternalElement as DB.View);

            var templateParameterIds = _viewTemplate.GetTemplateParameterIds();
            var excludedTemplateParameterIds = _viewTemplate.GetNonControlledTemplateParameterIds();
            // d0 holds the parameters the template controls (all template ids minus the
            // non-controlled ones) and d1 those it leaves uncontrolled; both are lazy sequences,
            // evaluated when read.
            var nonExcludedTemplateParameterIds = templateParameterIds.Except(excludedTemplateParameterIds);

            var parameters_01 = _Parameters(_viewTemplate, nonExcludedTemplateParameterIds);
            var parameters_02 = _Parameters(_viewTemplate, excludedTemplateParameterIds);

            return new Dictionary<string, object>
            {
                {"d0", parameters_01},
                {"d1", parameters_02}
            };
        }

        internal static void _Set(DB.View view, DB.View viewTemplate)
        {
            try
            {
                // A null template clears the assignment by writing InvalidElementId.
                if (viewTemplate == null)
                {
                    view.ViewTemplateId = DB.ElementId.InvalidElementId;
                }
                else
                {
                    view.ViewTemplateId = viewTemplate.Id;
                }
            }
            catch (Exception)
            {
                // Any failure to assign is rethrown as a generic exception that names the
                // template.
                var message =
                    $"The ViewTemplate ({viewTemplate.Name}) is not valid for this View";
                throw new Exception(message);
            }
        }
        
        public static Element Set(Views.View view,
            [DefaultArgument("null")]Views.View viewTemplate)
        {
            // Node name
            var node = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            
            var _view = (view.InternalElement as DB.View);
            var document = _view.Document;
            // viewTemplate may be null, which _Set turns into removing the template from the view.
            var _viewTemplate = (viewTemplate?.InternalElement as DB.View);
            
            Internals.Services.TransactionEnsure(document, node);
            _Set(_view, _viewTemplate);
            Internals.Services.TransactionClose();

            return view;
        }

        public static Element Apply(Views.View view, Views.View viewTemplate)
        {
            // Node name
            var node = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            
            var _view = (view.InternalElement as DB.View);
            var document = _view.Document;
            var _viewTemplate = (viewTemplate.InternalElement as DB.View);
            
            Internals.Services.TransactionEnsure(document, node);
            try
            {
                // Copies the template's parameter values onto the view; unlike Set, this method
                // does not change ViewTemplateId.
                _view.ApplyViewTemplateParameters(_viewTemplate);
            }
            catch (Exception)
            {
                throw new Exception(
                    $"The ViewTemplate ({_viewTemplate.Name}) is not valid for this View");
            }
            Internals.Services.TransactionClose();

            return view;
        }
        
        public static Element SetNone(Views.View view)
        {
            // Node name
            var node = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            
            var _view = (view.InternalElement as DB.View);
            var document = _view.Document;
            
            // Apply 
            try
            {
                // The transaction calls and the clearing share one try block; any exception is
                // swallowed and the view is returned as passed in.
                Internals.Services.TransactionEnsure(document, node);
                _view.ViewTemplateId = DB.ElementId.InvalidElementId;
                Internals.Services.TransactionClose();
            }
            catch (Exception)
            {
            }
			
            return view;
        }        
    }
}
