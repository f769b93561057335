/*
 * Lets Dynamo nodes find, read and write Revit element parameters by name, and check that a name
 * exists. Lookups enumerate the element's parameter set and take the first parameter whose
 * definition name equals the given string exactly, so with duplicate names the first in
 * enumeration order wins. Reads go through ParameterServices and also pass the document when it is
 * linked. Writes check read-only status, call Services.TransactionEnsure, set the value, then call
 * TransactionClose, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Dynamo.Graph.Nodes;
using Autodesk.Revit.DB;

using Orchid.Internals;
using Services = Orchid.Internals.Services;

using Element = Revit.Elements.Element;
using Category = Revit.Elements.Category;
using DynParameter = Revit.Elements.Parameter;
using RevitParameter = Autodesk.Revit.DB.Parameter;

namespace Orchid.RevitProject.Parameters
{
    public class Parameter
    {
        /// <summary>
        /// Private so no instances can be made; every member is static.
        /// </summary>
        private Parameter() { }

        /// <summary>
        /// Keeps only the Autodesk.Revit.DB.Parameter items of the element's parameter set; the
        /// name lookups and Exists all build on this.
        /// </summary>
        internal static IEnumerable<RevitParameter> Collector(Autodesk.Revit.DB.Element element) => element.Parameters.OfType<Autodesk.Revit.DB.Parameter>();

        [Obsolete("\"Parameter.ToDynamoType\" is deprecated, please use \"Object.ToDynamoType\" instead.")]
        public static DynParameter ToDynamoType(RevitParameter parameter)
        {
            return Orchid.Internals.Convert.ToDynamoType(parameter);
        }

        [Obsolete("\"Parameter.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static RevitParameter ToRevitType(DynParameter parameter)
        {
            return Orchid.Internals.Convert.ToRevitType(parameter);
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static RevitParameter _ByName(Autodesk.Revit.DB.Element element, string name) => Collector(element).FirstOrDefault(x => x.Definition.Name == name);

        [NodeCategory("Query")]
        public static DynParameter ByName(Element element, string name) => _ByName(element.InternalElement, name).ToDynamoType();

        [NodeCategory("Query")]
        public static object GetValue(Element element, string name)
        {
            var revitHostElement = element.InternalElement;
            var doc = revitHostElement.Document;
            // Same first-exact-match lookup as _ByName, done inline.
            var revitParameter = revitHostElement.Parameters.OfType<Autodesk.Revit.DB.Parameter>().FirstOrDefault(x => x.Definition.Name == name);

            // Linked documents take the overload that also receives the document.
            return doc.IsLinked ? ParameterServices.GetParameterValue(revitParameter, doc) : ParameterServices.GetParameterValue(revitParameter);
        }

        [NodeCategory("Query")]
        public static object GetValue(DynParameter parameter)
        {
            if (parameter is null) return null;
            
            var revitParameter = parameter.ToRevitType();
            
            var doc = revitParameter.Element.Document;
            // Besides linked documents, a document whose path ends in the Revit template extension
            // .rte also gets the document-aware read; the null check guards the property access.
            if (doc is not null && (doc.IsLinked || Path.GetExtension(doc.PathName) == ".rte"))
                return ParameterServices.GetParameterValue(revitParameter, doc);

            return ParameterServices.GetParameterValue(revitParameter);
        }

        public static Element SetValue(Element element, string name, object value)
        {
            // Builds a name such as "Parameter.SetValue", passed with the document to
            // TransactionEnsure.
            var functionName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var revitHostElement = element.InternalElement;
            var doc = revitHostElement.Document;
            var revitParameter = _ByName(revitHostElement, name);

            // Tested before the transaction is opened, so a read-only parameter throws without
            // starting one.
            if (revitParameter.IsReadOnly) 
                throw new Exception();

            Orchid.Internals.Services.TransactionEnsure(doc, functionName);

            ParameterServices.SetParameterValue(revitParameter, value);
            Orchid.Internals.Services.TransactionClose();

            // Returns the same element so Dynamo graphs can chain further nodes.
            return element;
        }

        public static DynParameter SetValue(DynParameter parameter, object value)
        {
            // A null parameter returns null before any transaction is touched.
            if (parameter is null) return null;
            var functionName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            
            var revitParameter = parameter.ToRevitType();
            var doc = revitParameter.Element.Document;;

            if (revitParameter.IsReadOnly) 
                throw new Exception();

            // Same ensure, set, close order as the element overload.
            Orchid.Internals.Services.TransactionEnsure(doc, functionName);

            ParameterServices.SetParameterValue(revitParameter, value);
            Orchid.Internals.Services.TransactionClose();

            return parameter;
        }

        [NodeCategory("Query")]
        public static bool Exists(Element element, string name) => Collector(element.InternalElement).Any(x => x.Definition.Name == name);
    }
}
