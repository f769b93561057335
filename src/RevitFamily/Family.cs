/*
 * Dynamo nodes that list, find and load the families nested inside a Revit family document. Each
 * method first resolves its target through FamilyDocument.InitFamilyDocument, which throws unless
 * that document is a family document. The query methods collect Autodesk.Revit.DB.Family elements
 * with an ElementClassFilter and wrap them with Convert.ToDynamoType. The Load overloads call
 * Services.KillTransactionManager before LoadFamily, and return the loaded family as a Dynamo
 * Family.
 */
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.Attributes;
using static Orchid.Internals.Services;

using Category = Revit.Elements.Category;
using RevitFamily = Revit.Elements.Family;
using Element = Revit.Elements.Element;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitFamily
{
    public class Family
    {
        /// <summary>
        /// The private constructor leaves the class usable only through its static members.
        /// </summary>
        private Family() { }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetNested([DefaultArgument("null")] Revit.Application.Document familyDocument, bool condense = true)
        {
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);
            var classFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Family));
            var collector = new FilteredElementCollector(doc);
            var relevantElements = collector.WherePasses(classFilter);
            var familiesDynamo = new List<Element>();
            var categories = new List<Category>();
            // Each element that passes the class filter is cast to Family in the loop header.
            foreach (Autodesk.Revit.DB.Family _rfamily in relevantElements)
            {
                var _fdynamo = Convert.ToDynamoType(_rfamily);
                // If either conversion throws, the family is skipped entirely, so categories and
                // familiesDynamo stay the same length and aligned by index, which the Zip below
                // relies on.
                try
                {
                    var cat = Convert.ToDynamoType(_rfamily.FamilyCategory);
                    categories.Add(cat);
                    familiesDynamo.Add(_fdynamo);
                }
                catch (Exception) { }
            }
            // Pairs each category name with its family, groups by name and keeps only the
            // families, giving one list per category in order of first appearance. For example,
            // categories [Doors, Windows, Doors] with families [A, B, C] give [[A, C], [B]].
            var famesGw = 
                ( from x in categories.Select(c => c.Name).Cast<Object>()
                    .Zip(familiesDynamo.Cast<Object>(), (k, v) => new { key = k, item = v })
                  group x by x.key into x
                  select x.Select(y => y.item).ToList()
                ).ToList();
            // Keeps one category per distinct name in the same grouping order as famesGw, so d1[i]
            // is the category of the families in d0[i].
            var catsGw =
                ( from x in categories
                  group x by x.Name into x
                  select x.First()
                ).ToList(); // Toset
            var dict = new Dictionary<string, object>
            {
                { "d0", famesGw},
                { "d1", catsGw}
            };
            return dict;
        }

        [NodeCategory("Query")]
        public static Element GetNestedByName([DefaultArgument("null")] Revit.Application.Document familyDocument, string name)
        {
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);
            var classFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Family));
            // Takes the first family whose Name equals name exactly; if none matches, fi is null
            // and that null is passed to the converter.
            var fi = (from Autodesk.Revit.DB.Element x in new FilteredElementCollector(doc).WherePasses(classFilter)
                      where x.Name == name
                      select x).FirstOrDefault();
            return Convert.ToDynamoType(fi);
        }

        [NodeCategory("Query")]
        public static object GetNestedByCategory([DefaultArgument("null")] Revit.Application.Document familyDocument, Category category, bool condense = true)
        {
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);
            var classFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Family));
            // Matches by category name rather than by id, and skips families that have no
            // category. The query is lazy until SingleOrSeveral or ToList enumerates it.
            var fi = from Autodesk.Revit.DB.Family x in new FilteredElementCollector(doc).WherePasses(classFilter)
                     where x.FamilyCategory != null && x.FamilyCategory.Name == category.Name
                     select Convert.ToDynamoType(x);
            return condense ? SingleOrSeveral(fi) : fi.ToList();
        }

        public static Revit.Elements.Family Load(Revit.Elements.Family family)
        {
            // The target is the current Dynamo document, which must itself be a family document.
            var doc = FamilyDocument.InitFamilyDocument();
            var _family = family.InternalElement as Autodesk.Revit.DB.Family;
            Services.KillTransactionManager();
            // If the family is the owner family of its own document, that document is loaded
            // directly. Otherwise EditFamily opens the nested family as its own document, which is
            // then loaded.
            var _familyDoc = _family.Document.IsFamilyDocument && _family.Document.OwnerFamily.Id == _family.Id ? _family.Document : _family.Document.EditFamily(_family);
            // An Internals.FamilyOption instance is passed as the load options for LoadFamily.
            var _loaded = _familyDoc.LoadFamily(doc, new Internals.FamilyOption());
            return Convert.ToDynamoType(_loaded) as Revit.Elements.Family;
        }

        public static Revit.Elements.Family Load(Revit.Application.Document familyDocument)
        {
            var doc = FamilyDocument.InitFamilyDocument();
            var _family = Convert.ToRevitType(familyDocument);
            // The source document must be a family document, or the same error as
            // InitFamilyDocument is thrown.
            if (!_family.IsFamilyDocument)
                throw new Exception(OrchidBase.NotRevitFamily);
            Services.KillTransactionManager();
            var _loaded = _family.LoadFamily(doc, new Internals.FamilyOption());
            return Convert.ToDynamoType(_loaded) as Revit.Elements.Family;
        }
    }
}
