/*
 * Dynamo nodes that link a named parameter on a Revit element to a global parameter, read that
 * link back, or test whether it exists. Each lookup scans the element's parameters by definition
 * name; a missing match surfaces as a NullReferenceException that is rethrown with the
 * parameter-not-found message. Associate alone changes the model, so it opens a transaction before
 * the change and closes it afterwards.
 */
using System;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Element = Revit.Elements.Element;

namespace Orchid.RevitProject.Parameters
{
    public class GlobalParameter
    {
        private GlobalParameter() { }

        /// <summary>
        /// Assigns associated global parameter to host parameter
        /// </summary>
        public static Element Associate(Element element, string parameterName, Element globalParameter)
        {
            // Evaluates to "GlobalParameter.Associate" and is handed to TransactionEnsure along
            // with the document.
            var functionName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var revitHostElement = element.InternalElement;
            var revitGlobalParameter = globalParameter.InternalElement;
            var doc = revitHostElement.Document;

            // Must run before AssociateWithGlobalParameter, since Revit only accepts model changes
            // inside an open transaction, which TransactionClose below ends.
            Orchid.Internals.Services.TransactionEnsure(doc, functionName);

            try
            {
                // Only the first parameter whose definition name matches is linked, even if
                // several share the name.
                var hostParameter = revitHostElement.Parameters.OfType<Autodesk.Revit.DB.Parameter>().Where(x => x.Definition.Name == parameterName)
                    .FirstOrDefault();
                var globalParameterId = revitGlobalParameter.Id;
                hostParameter.AssociateWithGlobalParameter(globalParameterId);
            }
            catch (NullReferenceException)
            {
                throw new System.Exception(Notifications.DynamoBase.ParameterNotFound);
            }


            Orchid.Internals.Services.TransactionClose();

            return element;
        }

        /// <summary>
        /// Gets associated global parameter to host parameter
        /// </summary>
        [NodeCategory("Query")]
        public static Element GetAssociated(Element element, string parameterName)
        {
            var revitHostElement = element.InternalElement;
            var doc = revitHostElement.Document;
            Element globalParameter = null;

            try
            {
                // Filtering on an existing association skips same-named parameters without one; if
                // none qualifies, hostParameter is null and the next line throws.
                var hostParameter = revitHostElement.Parameters.OfType<Autodesk.Revit.DB.Parameter>().Where(x => x.Definition.Name == parameterName && x.GetAssociatedGlobalParameter() != ElementId.InvalidElementId).FirstOrDefault();
                var globalParameterId = hostParameter.GetAssociatedGlobalParameter();
                globalParameter = Orchid.Internals.Convert.ToDynamoType(doc.GetElement(globalParameterId));
            }
            catch (NullReferenceException)
            {
                throw new Exception(Notifications.DynamoBase.ParameterNotFound);
            }

            return globalParameter;
        }

        /// <summary>
        /// Returns true if parameter has associated global parameter
        /// </summary>
        [NodeCategory("Query")]
        public static bool HasAssociated(Element element, string parameterName)
        {
            var revitHostElement = element.InternalElement;
            var doc = revitHostElement.Document;
            var result = false;

            try
            {
                // Any returns false rather than throwing when the element has no parameter of that
                // name or none of them is linked.
                result = revitHostElement.Parameters.OfType<Autodesk.Revit.DB.Parameter>().Any(x => x.Definition.Name == parameterName && x.GetAssociatedGlobalParameter() != ElementId.InvalidElementId);
            }
            catch (NullReferenceException)
            {
                throw new Exception(Notifications.DynamoBase.ParameterNotFound);
            }

            return result;
        }
    }
}
