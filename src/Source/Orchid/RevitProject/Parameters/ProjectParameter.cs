/*
 * Static Dynamo nodes that create, look up, re-bind, query and delete project parameters in a
 * Revit document. Lookups go either through Collector, which enumerates ParameterElement objects,
 * or through GetDefinition, which walks the document's ParameterBindings map for a definition with
 * a matching name. Each method that edits the document places its edits between
 * Services.TransactionEnsure and Services.TransactionClose. Name-based overloads resolve the
 * project document themselves, while Element-based overloads take the document from the wrapped
 * ParameterElement. Results come back as Dynamo wrapper elements, category lists, booleans or a
 * message string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;
using Orchid.RevitProject.Categories;
using Orchid.Internals;
using Category = Revit.Elements.Category;
using Element = Revit.Elements.Element;
using Parameter = Autodesk.Revit.DB.Parameter;
using Convert = Orchid.Internals.Convert;
using Orchid.Notifications;

namespace Orchid.RevitProject.Parameters
{
    public class ProjectParameter
    {
        /// <summary>
        /// The private constructor stops instances being created, so the class is used only through
        /// its static members.
        /// </summary>
        private ProjectParameter()
        { }

        /// <summary>
        /// Lazy enumeration over every ParameterElement in the document; each call builds a new
        /// collector, so it reflects the document when it is enumerated.
        /// </summary>
        internal static IEnumerable<ParameterElement> Collector(Document document) =>
            new FilteredElementCollector(document)
                .WherePasses(new ElementClassFilter(typeof(ParameterElement))).OfType<ParameterElement>();

        private static Autodesk.Revit.DB.Definition GetDefinition(Document document, string parameterName)
        {
            try
            {
                // Stays null when no binding key matches, and null is returned as is; callers test
                // for it themselves.
                Autodesk.Revit.DB.Definition defenition = null;
                var bindings = document.ParameterBindings;

                var forwardIterator = bindings.ForwardIterator();
                // Reset puts the iterator before the first entry, so MoveNext visits every binding
                // from the start.
                forwardIterator.Reset();
                while (forwardIterator.MoveNext())
                {
                    var key = forwardIterator.Key;
                    // The name match is exact and case-sensitive, and null keys are skipped; the
                    // first matching key ends the walk.
                    if (key == null || key.Name != parameterName) continue;
                    defenition = key;
                    break;
                }
                return defenition;
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException during the walk becomes the library's not-found message
                // instead of a bare null error.
                throw new Exception(DynamoBase.ParameterNotFound);
            }
        }

        [NodeCategory("Create")]
        public static object Create(
            List<string> parameterName,
            object type,
            object group,
            [DefaultArgument("null")] string tooltip,
            [DefaultArgument("false")] bool instance,
            [DefaultArgument("false")] bool vary,
            [DefaultArgument("null")] List<Category> category,
            bool condense = true)
        {
            var nodeName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = Common.Document.InitProjectDocument();

            // A ParameterType is used as given; any other value must be a string for the specimen
            // lookup, otherwise the cast throws, and a null type throws at GetType.
            var ptr = type.GetType() == typeof(ParameterType)
                ? type
                : Specimens.PTtoSpecType((string)type);
            // Same rule as the type: a BuiltInParameterGroup is kept, anything else is cast to
            // string and mapped.
            var pgr = group.GetType() == typeof(BuiltInParameterGroup)
                ? group
                : Specimens.PGtoGroupType((string)group);

            var parameter = ParameterServices.ExternalParameter(document, parameterName, ptr, pgr, tooltip,
                instance, vary, category, true, nodeName);

            // With condense false, the result from ExternalParameter is returned unchanged;
            // otherwise it passes through Services.SingleOrSeveral.
            return !condense ? parameter : Services.SingleOrSeveral(parameter);
        }

        [NodeCategory("Query")]
        public static Element ByName(string parameterName)
        {
            var document = Common.Document.InitProjectDocument();
            Element element;
            try
            {
                // FirstOrDefault yields null when no name matches, and when several parameters
                // share the name the collector's first one is used; a NullReferenceException
                // raised while converting becomes the not-found message.
                element = Convert.ToDynamoType(Collector(document)
                    .FirstOrDefault(x => x.Name == parameterName));
            }
            catch (NullReferenceException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            return element;
        }

        [NodeCategory("Query")]
        public static Element ById(int id)
        {
            var document = Common.Document.InitProjectDocument();
            Element element;
            try
            {
                // The id is compared with the element id's integer value, so the id must be an
                // exact ParameterElement id.
                element = Convert.ToDynamoType(Collector(document)
                    .FirstOrDefault(x => x.Id.IntegerValue == id));
            }
            catch (NullReferenceException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            return element;
        }

        [NodeCategory("Query")]
        public static bool Exists(string parameterName)
        {
            var document = Common.Document.InitProjectDocument();
            // Any stops at the first exact, case-sensitive name match.
            return Collector(document).Any(x => x.Name == parameterName);
        }

        public static bool Delete(string parameterName)
        {
            var name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = Common.Document.InitProjectDocument();
            var definition = GetDefinition(document, parameterName);
            // A missing name throws before any transaction is opened, so the document is left
            // untouched.
            if (definition == null) throw new Exception(DynamoBase.ParameterNotFound);
            var result = false;
            Services.TransactionEnsure(document, name);
            // The result reports only whether the binding was removed; it is false when the
            // definition was not bound.
            if (document.ParameterBindings.Remove(definition))
            {
                result = true;
            }

            // The exact type check means only an InternalDefinition, not a subclass, has its
            // element deleted as well.
            if (definition.GetType() == typeof(InternalDefinition))
            {
                var internalDefinition = definition as InternalDefinition;
                document.Delete(internalDefinition.Id);
            }

            Services.TransactionClose();
            return result;
        }

        public static bool Delete(Element parameter)
        {
            var name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            // The wrapped element must be a ParameterElement: with any other element the as-cast
            // yields null and the next line throws.
            var internalParameter = parameter.InternalElement as ParameterElement;
            var document = internalParameter.Document;
            var definition = internalParameter.GetDefinition();
            Services.TransactionEnsure(document, name);
            bool result = false;
            if (document.ParameterBindings.Remove(definition))
            {
                result = true;
            }
            if (definition.GetType() == typeof(InternalDefinition))
            {
                document.Delete(definition.Id);
            }
            Services.TransactionClose();
            return result;
        }

        public static string Purge([DefaultArgument("null")] Revit.Application.Document document)
        {
            var name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var doc = Common.Document.InitGenericDocument(document);
            // Gathers the parameters of every element the collector returns; the positive-id
            // filter drops Revit's built-in parameters, whose ids are negative.
            var parameters = Elements.ElementServices
                .Collector(doc)
                .Select(x => x.Parameters)
                .Flatten()
                .OfType<Autodesk.Revit.DB.Parameter>()
                .Where(x => x.Id.IntegerValue > 0);
            var definedParams = parameters
                .Where(x => x.HasValue)
                .Select(x => x.Id)
                .Distinct();
            var undefinedParams = parameters
                .Where(x => !x.HasValue)
                .Select(x => x.Id)
                .Distinct();
            // An id is deleted only when some element holds it without a value and no element
            // holds it with one. For example, id 5001 empty on walls but filled on one door is
            // kept, while id 5002 empty everywhere is deleted.
            var deletedParams = undefinedParams.Except(definedParams);
            // The queries are lazy, so Count and the later ToList each enumerate all document
            // elements again.
            var count = deletedParams.Count();
            Services.TransactionEnsure(doc, name);
            try
            {
                doc.Delete(deletedParams.ToList());
            }
            catch (Exception)
            {
                throw;
            }

            Services.TransactionClose();

            // The count was taken before the delete call, so the message reports how many ids were
            // passed to Delete.
            var output = $"{count} parameter(s) is deleted!";
            return output;
        }

        /// <summary>
        /// The return type is dynamic because the method returns either the Element it was given or
        /// a failure message string.
        /// </summary>
        private static dynamic _ChangeCategory(
            Element parameter,
            bool instance,
            List<Category> category,
            Autodesk.Revit.DB.Definition definition)
        {
            var name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = parameter.InternalElement.Document;
            // A null or empty category list binds the parameter to every category from
            // AllCategories.
            var categorySet = category != null && category.Any()
                ? Categories.Category.ToCategorySet(document, category)
                : Categories.Category.AllCategories(document);
            Services.TransactionEnsure(document, name);
            // instance false gives a type binding, true an instance binding, over the same
            // category set.
            var binding = !instance
                ? document.Application.Create.NewTypeBinding(categorySet)
                : document.Application.Create.NewInstanceBinding(categorySet);
            // ReInsert replaces the definition's existing binding; a false result makes the method
            // return the message string instead of the element.
            var result = document.ParameterBindings.ReInsert(definition, binding);
            Services.TransactionClose();

            if (!result)
            {
                return "Parameter was not changed! (internal error)";
            }

            return parameter;
        }

        public static dynamic ChangeCategory(
            string parameterName,
            [DefaultArgument("false")] bool instance,
            List<Category> category)
        {
            // ByName matches ParameterElement names while GetDefinition matches binding keys, so
            // both lookups must find the name.
            var parameter = ByName(parameterName);
            var document = parameter.InternalElement.Document;
            var definition = GetDefinition(document, parameterName);
            var source = _ChangeCategory(parameter, instance, category, definition);

            return source;
        }

        public static dynamic ChangeCategory(
            Element parameter,
            [DefaultArgument("false")] bool instance,
            List<Category> category)
        {
            var internalParameter = parameter.InternalElement as ParameterElement;
            var definition = internalParameter.GetDefinition();
            var source = _ChangeCategory(parameter, instance, category, definition);
            return source;
        }

        private static dynamic _GetCategory(Binding binding, bool condense)
        {
            // A definition that has no binding reaches here as null and is reported as not found.
            if (binding == null) throw new Exception(DynamoBase.ParameterNotFound);
            // The exact type check means any binding that is not exactly a TypeBinding is read as
            // an InstanceBinding.
            var categorySet = binding.GetType() == typeof(TypeBinding) 
                ? (binding as TypeBinding).Categories
                : (binding as InstanceBinding).Categories;
            var result = categorySet.OfType<Autodesk.Revit.DB.Category>()
                .Select(x => Convert.ToDynamoType(x));
            // With condense true the categories pass through Services.SingleOrSeveral; otherwise
            // they are returned as a list.
            return condense ? Services.SingleOrSeveral(result) : result.ToList();
        }

        [NodeCategory("Query")]
        public static dynamic GetCategory(string parameterName, bool condense = true)
        {
            var document = Common.Document.InitProjectDocument();
            var definition = GetDefinition(document, parameterName);
            if (definition == null) throw new Exception(DynamoBase.ParameterNotFound);
            // The indexer gives the definition's current binding, or null when it is not bound,
            // which _GetCategory then rejects.
            var binding = document.ParameterBindings[definition];
            return _GetCategory(binding, condense);

        }

        [NodeCategory("Query")]
        public static dynamic GetCategory(Element parameter, bool condense = true)
        {
            var internalParameter = parameter.InternalElement as ParameterElement;
            var document = internalParameter.Document;
            var definition = internalParameter.GetDefinition();
            // Unlike the name-based overload, a null definition is not tested here before the
            // binding lookup.
            var binding = document.ParameterBindings[definition];
            return _GetCategory(binding, condense);
        }

    }
}
