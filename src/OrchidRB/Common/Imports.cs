/*
 * Finds CAD imports in a Revit document that are not links and exposes them as Dynamo nodes. One
 * node returns them as Dynamo elements, and the other deletes them inside a transaction and
 * reports how many there were. Both resolve the input through Document.InitGenericDocument and
 * then use Collector, so they work on the same set of instances.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Revit.Elements;
using ImportInstance = Autodesk.Revit.DB.ImportInstance;
using Services = Orchid.Internals.Services;
using Convert = Orchid.Internals.Convert;
#endregion

namespace Orchid.RevitProject.Common
{
    public class Imports
    {
        #region CONSTRUCTORS

        /// <summary>
        ///     The private constructor.
        /// </summary>
        private Imports()
        {
        }

        #endregion


        #region INTERNALS

        /// <summary>
        /// Filters elements by the ImportInstance class and keeps only those whose IsLinked is
        /// false, so linked CAD is left out. The query is lazy, so each enumeration runs the
        /// collector again.
        /// </summary>
        internal static IEnumerable<ImportInstance> Collector(Autodesk.Revit.DB.Document document)
        {
            ElementClassFilter filter = new ElementClassFilter(typeof(ImportInstance));
            IEnumerable<ImportInstance> imports = new FilteredElementCollector(document)
                .WherePasses(filter).OfType<ImportInstance>().Where(x => x.IsLinked == false);
            return imports;
        }

        #endregion


        #region NODES

        [NodeCategory("Query")]
        public static object InDocument([DefaultArgument("null")] Revit.Application.Document document,
            bool condense = true)
        {
            string nodeName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document doc = Document.InitGenericDocument(document);
            IEnumerable<Revit.Elements.Element> imports = Collector(doc).Select(x => Convert.ToDynamoType(x.Id));
            // When condense is true, the sequence goes through Services.SingleOrSeveral; when it
            // is false, the full sequence is returned as it is.
            return condense ? Services.SingleOrSeveral(imports) : imports;
        }


        public static string Purge([DefaultArgument("null")] Revit.Application.Document document)
        {
            // This name, for example "Imports.Purge", is passed as the transaction name.
            string nodeName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document doc = Document.InitGenericDocument(document);
            IEnumerable<ElementId> collector = Collector(doc).Select(x => x.Id);
            // The count is taken before deleting, because counting afterwards would run the lazy
            // query again and find none of the deleted instances.
            int deleted = collector.Count();
            // The transaction is opened here and closed by TransactionClose. If Delete throws, the
            // exception is rethrown before TransactionClose runs.
            Services.TransactionEnsure(doc, nodeName);
            try
            {
                doc.Delete(collector.ToList());
            }
            catch (Exception)
            {
                throw;
            }

            Services.TransactionClose();
            // The number reported is how many instances were found, for example "3 import(s) is
            // deleted!".
            string deletedMessage = $"{deleted} import(s) is deleted!";
            return deletedMessage;
        }

        #endregion
    }
}
