/*
 * Lists line-and-text attribute types of a Revit project document as Dynamo elements and looks
 * them up by name or family name. Collect is the shared query: it takes LineAndTextAttrSymbol
 * elements, drops filled region, text note and text element types and any family whose name
 * contains "Contour", then sorts the rest. Each public node gets its document from
 * Document.InitProjectDocument, runs Collect, and converts each match with
 * Internals.Convert.ToDynamoType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Revit.Elements;
using DB = Autodesk.Revit.DB;
using RevitDocument = Revit.Application.Document;

namespace Orchid.RevitProject.Common
{
    public class Attribute
    {
        private Attribute()
        {
        }

        /// <summary>
        /// Returns a lazy sequence ordered by CLR type name, then family name, so each enumeration
        /// runs the collector again.
        /// </summary>
        private static IEnumerable<DB.ElementType> Collect(DB.Document document)
        {
            var filter = new DB.ElementClassFilter(typeof(DB.LineAndTextAttrSymbol));
            var collection = new DB.FilteredElementCollector(document)
                .WherePasses(filter)
                .OfType<DB.ElementType>()
                .Where(x => x.GetType() != typeof(DB.FilledRegionType) &&
                    x.GetType() != typeof(DB.TextNoteType) &&
                    x.GetType() != typeof(DB.TextElementType))
                .Where(x => !x.FamilyName.Contains("Contour"))
                .OrderBy(x => x.GetType().Name)
                .ThenBy(x => x.FamilyName);
            return collection;
        }
        
        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> InDocument() => InDocument(null);

        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> InDocument(
            [DefaultArgument("null")]RevitDocument document)
        {
            var _document = Document.InitProjectDocument(document);
            
            var collection = Collect(_document);
            // GroupBy and Distinct both keep first-appearance order over the same sorted sequence,
            // so d1[i] is the family name shared by every type in the group d0[i].
            var query_01 = collection
                .GroupBy(x => x.FamilyName)
                .Select(x => x.Select(y => Internals.Convert.ToDynamoType(y)));
            var query_02 = collection
                .Select(x => x.FamilyName)
                .Distinct();

            return new Dictionary<string, object>
            {
                {"d0", query_01.ToList()},
                {"d1", query_02.ToList()}
            };
        }

        
        [NodeCategory("Query")]
        public static Element ByName(string name)
        {
            var _document = Document.InitProjectDocument();

            Element lattValue = null;
            try
            {
                // Takes the first type whose Name matches exactly, in Collect order; a
                // NullReferenceException from this step is reported as TypeNotFound instead.
                lattValue = Internals.Convert.ToDynamoType(
                    Collect(_document).Where(x => x.Name == name).FirstOrDefault());
            }
            catch (NullReferenceException)
            {
                throw new Exception(Notifications.DynamoBase.TypeNotFound);
            }

            var output = lattValue;
            return output;
        }
        
        [NodeCategory("Query")]
        public static List<Element> ByFamilyName(string name)
        {
            var _document = Document.InitProjectDocument();

            List<Element> collection = null;
            try
            {
                // Matches FamilyName exactly; no match gives an empty list, and a
                // NullReferenceException is reported as TypeNotFound.
                collection = Collect(_document)
                    .Where(x => x.FamilyName == name)
                    .Select(x => Internals.Convert.ToDynamoType(x))
                    .ToList();
            }
            catch (NullReferenceException)
            {
                throw new Exception(Notifications.DynamoBase.TypeNotFound);
            }

            var output = collection;
            return output;
        }
    }
}
