/*
 * Builds fixed lists of Dynamo categories and subcategories for a discipline from JSON files
 * embedded in the assembly. Each public node reads the resource named after itself. GenericSet
 * then picks the instance or type entries and keeps those listed for the running Revit version. It
 * resolves them against the document and returns them sorted by name.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;
using Orchid.RevitProject.Common;
using Orchid.Internals;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Orchid.RevitProject.Categories
{
    /// <summary>
    /// Json item
    /// </summary>
    class JsonItem
    {
        /// <summary>
        /// Item is the category or subcategory name. A null Parent marks a top-level category, and
        /// otherwise Parent names the category that owns the subcategory Item.
        /// </summary>
        public string Item {get; set;}
        public string Parent {get; set;}
        /// <summary>
        /// The version strings the entry applies to, compared with AdeskApp.Revit.Format.
        /// </summary>
        public List<string> RevitVersion {get; set;}
    }

    public class CategorySet
    {
        private CategorySet(){}

        private static JObject ReadEmbeddedJson(string name)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // For Architecture the name becomes
            // "Orchid.RevitProject.Categories.Architecture.json", so renaming a node or its
            // resource breaks the lookup.
            var resourceName = String.Format("Orchid.RevitProject.Categories.{0}.json", name);
            using (Stream resources = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(resources))
            {
                string json = reader.ReadToEnd();
                return JObject.Parse(json);
            }
        }

        private static List<Revit.Elements.Category> GenericSet(bool instance, string version, JObject jsonObject)
        {
            List<JToken> categoryTokens;
            if (instance)
            {
                categoryTokens = jsonObject["Instance"].Children().ToList();
            }
            else
            {
                categoryTokens = jsonObject["Type"].Children().ToList();
            }

            var jsonItems = categoryTokens.Select(x => x.ToObject<JsonItem>()).Where(x => x.RevitVersion.Contains(version));

            // Top-level entries go through Category.ToCategory, which throws if the name is not a
            // category in the document. Entries with a Parent go through SubCategory.ByName.
            var categories = jsonItems.Where(x => x.Parent == null).Select(x => Orchid.Internals.Convert.ToDynamoType(Category.ToCategory(x.Item)));
            var subCategories = jsonItems.Where(x => x.Parent != null).Select(x => SubCategory.ByName(x.Parent, x.Item));

            // Union merges both groups and drops duplicate items before the ObjectComparer sort by
            // name.
            var categorySet = categories.Union(subCategories).OrderBy(x => x.Name, new ObjectComparer()).ToList();
            return categorySet;
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> Architecture(bool instance = false)
        {
            string version = AdeskApp.Revit.Format;
            // GetCurrentMethod().Name is "Architecture" here, and the same pattern in the other
            // nodes selects each node's own resource.
            var jsonObject = ReadEmbeddedJson(System.Reflection.MethodBase.GetCurrentMethod().Name);

            return GenericSet(instance, version, jsonObject);
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> Structure(bool instance = false)
        {
            string version = AdeskApp.Revit.Format;
            var jsonObject = ReadEmbeddedJson(System.Reflection.MethodBase.GetCurrentMethod().Name);

            return GenericSet(instance, version, jsonObject);
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> Mechanical(bool instance = false)
        {
            string version = AdeskApp.Revit.Format;
            var jsonObject = ReadEmbeddedJson(System.Reflection.MethodBase.GetCurrentMethod().Name);

            return GenericSet(instance, version, jsonObject);
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> Electrical(bool instance = false)
        {
            string version = AdeskApp.Revit.Format;
            var jsonObject = ReadEmbeddedJson(System.Reflection.MethodBase.GetCurrentMethod().Name);

            return GenericSet(instance, version, jsonObject);
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> Piping(bool instance = false)
        {
            string version = AdeskApp.Revit.Format;
            var jsonObject = ReadEmbeddedJson(System.Reflection.MethodBase.GetCurrentMethod().Name);

            return GenericSet(instance, version, jsonObject);
        }
    }
}
