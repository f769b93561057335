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
    /// Design Option
    /// </summary>
    public class DesignOption
    {
        #region Private Constructors

        private DesignOption()
        {
        }

        #endregion
        private static IEnumerable<Autodesk.Revit.DB.Element> Collect(Autodesk.Revit.DB.Document document)
        {
            var collector = new ElementClassFilter(typeof(Autodesk.Revit.DB.DesignOption));

            return new FilteredElementCollector(document)
                .WherePasses(collector);
        }


        #region QUERY

        #region InDocument

        /// <summary>
        /// Query the DesignOption elements present in a Document
        /// </summary>
        /// <returns name="Element">DesignOption - Returns a list of DesignOption.</returns>
        [NodeCategory("Query")]
        public static List<Element> InDocument()
            => InDocument(document: null);

        /// <summary>
        /// Query the DesignOption elements present in a Document
        /// </summary>
        /// <param name="document">Current Document</param>
        /// <returns name="Element">DesignOption - Returns a list of DesignOption.</returns>
        [NodeCategory("Query")]
        public static List<Element> InDocument([DefaultArgument("null")] Revit.Application.Document document)
        {
            var doc = Document.InitProjectDocument(document);

            return Collect(doc).Select(x => x.ToDynamoType()).ToList();
        }

        #endregion


        #region ByName

        /// <summary>
        /// Query a DesignOption by Name
        /// </summary>
        /// <param name="name">Name of the DesignOption to query</param>
        /// <returns name="Element">DesignOption - Returns the querried DesignOption.</returns>
        [NodeCategory("Query")]
        public static Element ByName
            (string name)
            => ByName(document: null,
                name: name);

        /// <summary>
        /// Query a DesignOption by Name
        /// </summary>
        /// <param name="document">Current Document</param>
        /// <param name="name">Name of the DesignOption to query</param>
        /// <returns name="Element">DesignOption - Returns the querried DesignOption.</returns>
        [NodeCategory("Query")]
        public static Element ByName
            ([DefaultArgument("null")] Revit.Application.Document document, string name)
        {
            var doc = Document.InitProjectDocument(document);
            Element element = null;
            try
            {
                element = Collect(doc).Where(x => x.Name == name).FirstOrDefault().ToDynamoType();
            }
            catch (NullReferenceException)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }
            return element;
        }

        /// <summary>
        /// Is the design option primary
        /// </summary>
        /// <param name="designOption">Is Primary DesignOption to query</param>
        /// <returns>bool</returns>
        [NodeCategory("Query")]
        public static object IsPrimary(Element designOption)
        {
            try
            {
                var o = designOption.InternalElement as Autodesk.Revit.DB.DesignOption;

                return o.IsPrimary;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        [NodeCategory("Query")]
        public static List<Element> Element(Element designOption)
        {
            var elem = designOption.InternalElement;
            var doc = elem.Document;
            //Collector for any element with this design option ID
            var collector = new ElementDesignOptionFilter(elem.Id);
            //Convert to dynamo types
            var elements = new FilteredElementCollector(doc)
                .WherePasses(collector).Select(x => x.ToDynamoType()).ToList();

            return elements;
        }

        #endregion

        #endregion
    }
}
