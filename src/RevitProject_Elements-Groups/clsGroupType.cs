/*
 * Exposes Dynamo nodes that query, place and delete Revit group types. Query nodes gather
 * GroupType elements from a project document with a class filter. Some narrow the result by
 * category, name or owning group. Each match becomes a Dynamo wrapper, returned through
 * SingleOrSeveral when condense is true and as a full list otherwise. The nesting queries look
 * only at the first placed instance of a type, so a type with no instances gives false or an empty
 * result. Place and Delete make their changes between TransactionEnsure and TransactionClose, with
 * the transaction named after the calling method.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.DesignScript.Geometry;
using Dynamo.Graph.Nodes;
using DSG      = Autodesk.DesignScript.Geometry;
using DSR      = Autodesk.Revit;
using DSIR     = Autodesk.Revit.DB;
using GCONV    = Revit.GeometryConversion;
using Revit.Elements;
using Orchid.Internals;
using Orchid.RevitProject.Common;

namespace Orchid.RevitProject.Elements
{
    public class GroupType
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so only its static
        /// methods are used as nodes.
        /// </summary>
        private GroupType() { }

        #region Query
        [NodeCategory("Query")]
        public static object InDocument(bool condense = true)
        {
            // Forwards a null document so both overloads share one collector query.
            return InDocument(null, condense);
        }

        [NodeCategory("Query")]
        public static object InDocument([DefaultArgument("null")] Revit.Application.Document document, bool condense = true)
        {
            DSIR.Document revitDocument = Common.Document.InitProjectDocument(document);
            DSIR.ElementClassFilter paramFilter = new DSIR.ElementClassFilter(typeof(DSIR.GroupType));
            var filteredElements = new DSIR.FilteredElementCollector(revitDocument).WherePasses(paramFilter);
            // The query is deferred: ToDynamoType runs only when SingleOrSeveral or ToList
            // enumerates it.
            var dynamoElements = from x in filteredElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }

        [NodeCategory("Query")]
        public static object Model(bool condense = true)
        {
            DSIR.Document revitDocument = Common.Document.InitProjectDocument(null);
            DSIR.ElementClassFilter paramFilter = new DSIR.ElementClassFilter(typeof(DSIR.GroupType));
            // Keeps group types whose category is model groups. Unlike InDocument, this node takes
            // no document argument and always passes null to InitProjectDocument.
            var filteredElements = from x in new DSIR.FilteredElementCollector(revitDocument).WherePasses(paramFilter) where x.Category.Id == new DSIR.ElementId(DSIR.BuiltInCategory.OST_IOSModelGroups) select x;
            var dynamoElements = from x in filteredElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }

        [NodeCategory("Query")]
        public static object Detail(bool condense = true)
        {
            DSIR.Document revitDocument = Common.Document.InitProjectDocument(null);
            DSIR.ElementClassFilter paramFilter = new DSIR.ElementClassFilter(typeof(DSIR.GroupType));
            // Same as Model, but keeps group types whose category is detail groups.
            var filteredElements = from x in new DSIR.FilteredElementCollector(revitDocument).WherePasses(paramFilter) where x.Category.Id == new DSIR.ElementId(DSIR.BuiltInCategory.OST_IOSDetailGroups) select x;
            var dynamoElements = from x in filteredElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }
        #endregion

        #region Query - Nesting
        /// <summary>
        /// Classifies an element by the text of its runtime type name, using case-sensitive
        /// substring checks. For example, a type name containing "DetailLine" gives true, while one
        /// ending in "Wall" gives false. Because the namespace is part of the checked name,
        /// namespace text also counts.
        /// </summary>
        internal static bool DetalingType(DSIR.Element element)
        {
            string elementType = element.GetType().ToString();
            if (elementType.Contains("Detail") || elementType.Contains("Sketch") || elementType.Contains("Dimension")) return true;
            return false;
        }

        [NodeCategory("Query")]
        public static bool HasNestedGroup(Revit.Elements.Element groupType)
        {
            DSIR.GroupType _groupType = groupType.InternalElement as DSIR.GroupType;
            // Counts the Group-class dependents of the type's first instance, or gives 0 when the
            // type has no instance. The threshold of 1 matches GetNestedGroup, which drops the
            // instance's own id from the same list. For example, ids {self, nestedA} give a count
            // of 2, which is true; {self} alone gives false.
            int dependentGroupCount = _groupType.Groups.OfType<DSIR.Group>().FirstOrDefault()?.GetDependentElements(new DSIR.ElementClassFilter(typeof(DSIR.Group))).Count() ?? 0;

            return dependentGroupCount > 1;
        }

        [NodeCategory("Query")]
        public static object GetNestedGroup(Revit.Elements.Element groupType, bool condense = true)
        {
            DSIR.GroupType _groupType = groupType.InternalElement as DSIR.GroupType;
            DSIR.Document document = _groupType.Document;

            DSIR.Group _group = _groupType.Groups.OfType<DSIR.Group>().FirstOrDefault();
            // When there is no instance, the fallback empty list means the where clause never
            // runs, so _group.Id is not read on a null group. The instance's own id is removed,
            // leaving only the nested groups.
            var dependentElements = from x in (_group?.GetDependentElements(new DSIR.ElementClassFilter(typeof(DSIR.Group))) ?? new List<DSIR.ElementId>()) where x != _group.Id select document.GetElement(x);
            var dynamoElements = from x in dependentElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }

        [NodeCategory("Query")]
        public static bool HasNestedElement(Revit.Elements.Element groupType)
        {
            DSIR.GroupType _groupType = groupType.InternalElement as DSIR.GroupType;
            DSIR.Document document = _groupType.Document;

            DSIR.Group _group = _groupType.Groups.OfType<DSIR.Group>().FirstOrDefault();
            // Resolves each member id of the first instance to an element and drops detailing
            // members. The result is true as soon as any non-detailing member remains.
            var queryElements = from x in (from y in (_group?.GetMemberIds() ?? new List<DSIR.ElementId>()) select document.GetElement(y)) where (!DetalingType(x)) select x;

            return queryElements.Count() > 0;
        }

        [NodeCategory("Query")]
        public static object GetNestedElement(Revit.Elements.Element groupType, bool condense = true)
        {
            DSIR.GroupType _groupType = groupType.InternalElement as DSIR.GroupType;
            DSIR.Document document = _groupType.Document;

            DSIR.Group _group = _groupType.Groups.OfType<DSIR.Group>().FirstOrDefault();
            // Uses the same member query as HasNestedElement, so both nodes agree on which members
            // count.
            var queryElements = from x in (from y in (_group?.GetMemberIds() ?? new List<DSIR.ElementId>()) select document.GetElement(y)) where (!DetalingType(x)) select x;
            var dynamoElements = from x in queryElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }
        #endregion

        #region Query - By
        [NodeCategory("Query")]
        public static object GetByName(String name, bool condense = true)
        {
            DSIR.Document revitDocument = Common.Document.InitProjectDocument(null);
            DSIR.ElementClassFilter paramFilter = new DSIR.ElementClassFilter(typeof(DSIR.GroupType));
            // The name comparison is exact and case-sensitive. Every group type with that name is
            // returned, so duplicates produce several results.
            var filteredElements = from x in new DSIR.FilteredElementCollector(revitDocument).WherePasses(paramFilter) where x.Name == name select x;
            var dynamoElements = from x in filteredElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }

        [NodeCategory("Query")]
        public static object GetByGroup(Revit.Elements.Element group, bool condense = true)
        {
            DSIR.Group _group = group.InternalElement as DSIR.Group;
            DSIR.Document revitDocument = _group.Document;

            DSIR.ElementClassFilter paramFilter = new DSIR.ElementClassFilter(typeof(DSIR.GroupType));
            // Scans all group types for the id of the group's type. Element ids are unique in a
            // document, so at most one element matches.
            var filteredElements = from x in new DSIR.FilteredElementCollector(revitDocument).WherePasses(paramFilter) where x.Id == _group.GroupType.Id select x;
            var dynamoElements = from x in filteredElements select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }

        [NodeCategory("Query")]
        public static object GetElement(Revit.Elements.Element groupType, bool condense = true)
        {
            DSIR.GroupType _groupType = groupType.InternalElement as DSIR.GroupType;
            // Returns every placed instance of the type, not only the first one the nesting
            // queries use.
            var dynamoElements = from x in _groupType.Groups.OfType<DSIR.Group>() select Internals.Convert.ToDynamoType(x);

            return condense ? Orchid.Internals.Services.SingleOrSeveral(dynamoElements) : dynamoElements.ToList();
        }
        #endregion

        #region Create
        [NodeCategory("Create")]
        public static object Place(Revit.Elements.Element groupType, Autodesk.DesignScript.Geometry.Point point)
        {
            // Builds a transaction label from the class and method names, for example
            // "GroupType.Place".
            string s_name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            DSIR.GroupType revitGroupType = groupType.InternalElement as DSIR.GroupType;
            DSIR.Document document = revitGroupType.Document;

            // The placement must happen between TransactionEnsure and TransactionClose because it
            // modifies the document.
            Orchid.Internals.Services.TransactionEnsure(document, s_name);
            // Converts the Dynamo point to a Revit XYZ and places a new instance of the type
            // there. The new group is wrapped for Dynamo before it is returned.
            DSIR.Group revitGroup = document.Create.PlaceGroup(GCONV.GeometryPrimitiveConverter.ToXyz(point, true), revitGroupType);
            Orchid.Internals.Services.TransactionClose();

            return Internals.Convert.ToDynamoType(revitGroup);
        }
        #endregion

        #region Delete
        public static void Delete(string name)
        {
            // Both Delete overloads resolve to the same label, "GroupType.Delete", because they
            // share a method name.
            string s_name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            DSIR.Document revitDocument = Common.Document.InitProjectDocument(null);
            DSIR.ElementClassFilter paramFilter = new DSIR.ElementClassFilter(typeof(DSIR.GroupType));
            var filteredElements = new DSIR.FilteredElementCollector(revitDocument).WherePasses(paramFilter);

            // The transaction opens before matching starts, so it also encloses the name scan
            // below.
            Orchid.Internals.Services.TransactionEnsure(revitDocument, s_name);
            List<DSIR.ElementId> elementIds = new List<DSIR.ElementId>();
            foreach (var element in filteredElements)
            {
                // Matching is exact and case-sensitive, so every group type with the given name is
                // deleted.
                if (element.Name == name)
                {
                    elementIds.Add(element.Id);
                }
            }

            // All matches are removed in a single Delete call. When no name matches, the list
            // passed is empty.
            revitDocument.Delete(elementIds);
            Orchid.Internals.Services.TransactionClose();
        }

        public static void Delete(Revit.Elements.Element groupType)
        {
            string s_name = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            // Reads the wrapped Revit element and its owning document, so the deletion targets the
            // document the element belongs to.
            DSIR.Element revitGroupType = groupType.InternalElement;
            DSIR.Document revitDocument = revitGroupType.Document;

            Orchid.Internals.Services.TransactionEnsure(revitDocument, s_name);
            // Deletes the element by id inside its own transaction, which TransactionClose then
            // ends.
            revitDocument.Delete(revitGroupType.Id);
            Orchid.Internals.Services.TransactionClose();
        }
        #endregion
    }
}
