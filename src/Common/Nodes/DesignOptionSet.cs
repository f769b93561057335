namespace Orchid.RevitProject.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Autodesk.DesignScript.Runtime;
    using Autodesk.Revit.DB;
    using Dynamo.Graph.Nodes;
    using Orchid.Resources;
    using Revit.Application;
    using Revit.Elements;
    using Internals;
    using Notifications;
    using Element = Revit.Elements.Element;

    /// <summary>
    /// Design Option Set
    /// </summary>
    public class DesignOptionSet
    {
        #region Private Constructors

        /// <summary>
        /// Only the static query members are used, so instances are never created.
        /// </summary>
        private DesignOptionSet()
        {
        }

        #endregion


        #region QUERY

        #region InDocument

        /// <summary>
        /// Query the DesignOptionSet elements present in a Document
        /// </summary>
        /// <returns name="Element">DesignOptionSet - Returns a list of DesignOptionSet.</returns>
        [NodeCategory("Query")]
        public static List<Element> InDocument()
            => InDocument(document: null);

        /// <summary>
        /// Query the DesignOptionSet elements present in a Document
        /// </summary>
        /// <param name="document">Current Document</param>
        /// <returns name="Element">DesignOptionSet - Returns a list of DesignOptionSet.</returns>
        [NodeCategory("Query")]
        public static List<Element> InDocument([DefaultArgument("null")] Revit.Application.Document document)
        {
            var doc = Document.InitProjectDocument(document);

            var collector = new ElementClassFilter(typeof(Autodesk.Revit.DB.DesignOption));

            // Sets are not collected directly. Each option's OPTION_SET_ID points to its set, and
            // Distinct collapses options that share one set into a single id.
            var designOptions = new FilteredElementCollector(doc)
                .WherePasses(collector)
                .Select(x => x.get_Parameter(BuiltInParameter.OPTION_SET_ID).AsElementId()).Distinct()
                .Select(x => x.ToDynamoType());


            return designOptions.ToList();
        }

        #endregion


        #region ByName

        /// <summary>
        /// Query a DesignOptionSet by Name
        /// </summary>
        /// <param name="name">Name of the DesignOptionSet to query</param>
        /// <returns name="Element">DesignOptionSet - Returns the querried DesignOptionSet.</returns>
        [NodeCategory("Query")]
        public static Element ByName
            (string name)
            => ByName(document: null,
                name: name);

        /// <summary>
        /// Query a DesignOptionSet by Name
        /// </summary>
        /// <param name="document">Current Document</param>
        /// <param name="name">Name of the DesignOptionSet to query</param>
        /// <returns name="Element">DesignOptionSet - Returns the querried DesignOptionSet.</returns>
        [NodeCategory("Query")]
        public static Element ByName([DefaultArgument("null")] Revit.Application.Document document, string name)
        {
            var doc = Document.InitProjectDocument(document);
            Element element = null;
            try
            {
                var collector = new ElementClassFilter(typeof(Autodesk.Revit.DB.DesignOption));

                // Here Distinct runs on the converted elements rather than on the ids, and the
                // name match uses exact, case-sensitive string equality. If nothing matches, the
                // result is null.
                element = new FilteredElementCollector(doc)
                    .WherePasses(collector)
                    .Select(x => x.get_Parameter(BuiltInParameter.OPTION_SET_ID).AsElementId()
                    .ToDynamoType()).Distinct()
                    .Where(x => x.Name == name)
                    .FirstOrDefault();
            }
            catch (NullReferenceException)
            {
                // Only a NullReferenceException raised inside the query is turned into the
                // TypeNotFound message. Other exceptions propagate unchanged.
                throw new Exception(DynamoBase.TypeNotFound);
            }
            return element;
        }


        /// <summary>
        /// Gets the design option set of a design option
        /// </summary>
        /// <param name="designOption">Design Option for which to get the DesignOptionSet</param>
        /// <returns>DesignOptionSet</returns>
        [NodeCategory("Query")]
        public static Element Get(Element designOption)
        {
            // The input must wrap a DesignOption. Otherwise o is null and the next line throws a
            // NullReferenceException.
            var o = designOption.InternalElement as Autodesk.Revit.DB.DesignOption;

            return o.get_Parameter(BuiltInParameter.OPTION_SET_ID).AsElementId().ToDynamoType();
        }

        /// <summary>
        /// Gets the elements that belong to the given design option.
        /// </summary>
        /// <returns name="elements">Elements of the design option</returns>
        [NodeCategory("Query")]
        public static object AcceptPrimary(Element designOptionSet)
        {
            // This always uses the current project document, since no document argument is taken.
            var document = Document.InitProjectDocument();
            var element = designOptionSet.InternalElement;
            var designOption = element.DesignOption;
            // A DesignOption input is used as is. Any other input is treated as a set, and its
            // primary option is looked up. First throws if that set has no primary option.
            var id = element is Autodesk.Revit.DB.DesignOption ? element.Id : new FilteredElementCollector(document)
                .OfClass(typeof(Autodesk.Revit.DB.DesignOption))
                .Cast<Autodesk.Revit.DB.DesignOption>()
                .First(x => x.IsPrimary && x.get_Parameter(BuiltInParameter.OPTION_SET_ID).AsElementId() == element.Id)
                .Id;

            //Collector for any element with this design option ID
            var collector = new ElementDesignOptionFilter(id);
            //Convert to dynamo types
            var elements = new FilteredElementCollector(document)
                .WherePasses(collector).Select(x => x.ToDynamoType());

            // The sequence is lazy, so the collector runs only when the caller enumerates it.
            return elements;
        }

        #endregion

        #endregion
    }
}
