using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Convert = System.Convert;

namespace Orchid.Common
{
    /// <summary>
    /// List operations
    /// </summary>
    public class List
    {
        /// <summary>
        /// The private constructor stops instances from being made, so only the static members are
        /// used.
        /// </summary>
        private List() { }

        /// <summary>
        /// Check that all the values of the list are true
        /// </summary>
        /// <param name="list">list of boolean values</param>
        /// <returns name="result">result">TRUE if all the values are TRUE</returns>
        [NodeCategory("Query")]
        public static bool AllTrue(List<bool> list)
        {
            // An empty list gives true. AnyTrue and AnyFalse give false on an empty list, and
            // AllFalse gives true.
            foreach (var item in list)
            {
                if (item is false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Check that any of the values of the list are true
        /// </summary>
        /// <param name="list">list of boolean values</param>
        /// <returns name="result">result">TRUE if any of the values are TRUE</returns>
        [NodeCategory("Query")]
        public static bool AnyTrue(List<bool> list)
        {
            foreach (var item in list)
            {
                if (item is true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check that all the values of the list are false
        /// </summary>
        /// <param name="list">list of boolean values</param>
        /// <returns name="result">result">TRUE if all the values are FALSE</returns>
        [NodeCategory("Query")]
        public static bool AllFalse(List<bool> list)
        {
            foreach (var item in list)
            {
                if (item is true)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Check that any of the values of the list are false
        /// </summary>
        /// <param name="list">list of boolean values</param>
        /// <returns name="result">result">TRUE if any of the values are FALSE</returns>
        [NodeCategory("Query")]
        public static bool AnyFalse(List<bool> list)
        {
            foreach (var item in list)
            {
                if (item is false)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each empty list among the search values becomes the marker "_orchid_empty_list", and
        /// non-empty lists yield nothing, so only scalars and the marker can match. For example,
        /// [null, "", []] becomes [null, "", "_orchid_empty_list"].
        /// </summary>
        internal static IEnumerable Search(IEnumerable list)
        {
            foreach (var item in list)
            {
                if (item is IList)
                {
                    var temp = item as IList;
                    if (temp.Count is 0)
                    {
                        yield return "_orchid_empty_list";
                    }
                }
                else
                {
                    yield return item;
                }
            }
        }

        internal static IList CleanUtil(IList list, IList searchFor)
        {
            if (list == null)
            {
                return null;
            }

            // An empty input comes back as the same instance, not as a copy.
            if (list.Count == 0)
            {
                // Parent list is empty
                return list;
            }

            var cleanedList = new List<object>();

            // Check if all elements are null
            if (list.Cast<object>().All((el) => el == null))
            {
                return cleanedList;
            }

            var _searchFor = new List<object>();
            _searchFor = Search(searchFor).Cast<object>().ToList();
            object cleanItem = null;

            foreach (var item in list)
            {
                if (item is IList)
                {
                    var temp = item as IList;
                    if (temp.Count == 0)
                    {
                        cleanItem = temp;
                    }
                    else
                    {
                        // The raw searchFor is passed down and Search runs again at each level, so
                        // every depth uses the same rules.
                        cleanItem = CleanUtil(temp, searchFor);
                    }
                }
                else
                {
                    cleanItem = item;
                }

                if (item is IList)
                {
                    // An empty sublist is dropped only when an empty list is among the search
                    // values. This includes a sublist that became empty after cleaning: with the
                    // defaults, [[null]] cleans its inner list to [] and then drops it.
                    if (_searchFor.Contains("_orchid_empty_list"))
                    {
                        var temp = cleanItem as IList;
                        if (temp.Count == 0)
                        {
                            continue;
                        }
                    }
                }

                // Contains uses Equals, so a non-empty sublist only matches a search value that is
                // the same reference, and in practice it is kept.
                if (!_searchFor.Contains(cleanItem))
                {
                    cleanedList.Add(cleanItem);
                }
            }
            return cleanedList;
        }

        internal static IList ReplaceUtil(IList list, IList searchFor, object replace)
        {
            if (list == null)
            {
                return null;
            }

            if (list.Count == 0)
            {
                // Parent list is empty
                return list;
            }

            var replacedList = new List<object>();

            // Check if all elements are null
            if (list.Cast<object>().All((el) => el == null) && !searchFor.Contains(null))
            {
                return replacedList;
            }

            var _searchFor = new List<object>();
            _searchFor = Search(searchFor).Cast<object>().ToList();
            object cleanItem = null;

            foreach (var item in list)
            {
                if (item is IList)
                {
                    var temp = item as IList;
                    if (temp.Count == 0)
                    {
                        cleanItem = temp;
                    }
                    else
                    {
                        cleanItem = ReplaceUtil(temp, searchFor, replace);
                    }
                }
                else
                {
                    cleanItem = item;
                }

                if (item is IList)
                {
                    if (_searchFor.Contains("_orchid_empty_list"))
                    {
                        var temp = cleanItem as IList;
                        if (temp.Count == 0)
                        {
                            // The replacement value takes the place of an empty sublist, including
                            // one that only became empty after the recursive pass.
                            cleanItem = replace;
                        }
                    }
                }

                // If the replacement value is itself one of the search values, the else branch
                // adds it anyway, so the result is the same either way.
                if (!_searchFor.Contains(cleanItem))
                {
                    replacedList.Add(cleanItem);
                }
                else
                {
                    replacedList.Add(replace);
                }
            }
            return replacedList;
        }

        /// <summary>
        /// Remove the specified items from a list of data.
        /// This operation is performed at any depth level of a list structure.
        /// </summary>
        /// <param name="list">A list to clean.</param>
        /// <param name="searchFor" default="[ null, &quot;&quot;, [] ]">A list of items to remove from list.</param>
        /// <returns name="cleanList">Clean list.</returns>
        public static object Clean(IList list, [DefaultArgument("[ null, \"\", [] ]")] IList searchFor)
        {
            searchFor = searchFor ?? new List<object>();

            // A null or empty searchFor means the defaults. A non-null empty list passed in by the
            // caller receives these defaults in place.
            if (searchFor.Count is 0)
            {
                searchFor.Add(null);
                searchFor.Add("");
                searchFor.Add(new List<object>());
            }
            IList cleanedList = CleanUtil(list, searchFor);

            // Returns null instead of an empty list when nothing survives cleaning.
            if (cleanedList != null && cleanedList.Count != 0)
            {
                return cleanedList;
            }
            return null;
        }

        /// <summary>
        /// Replace the specified items of a list with another value.
        /// This operation is performed at any depth level of a list structure.
        /// </summary>
        /// <param name="list">A input list.</param>
        /// <param name="searchFor" default="[ null, &quot;&quot;, [] ]">A list of items to search for and replace with a new value.</param>
        /// <param name="replaceWith">A new value.</param>
        /// <returns name="list">Replaced list.</returns>
        public static IList Replace(IList list, [DefaultArgument("[ null, \"\", [] ]")] IList searchFor, object replaceWith)
        {
            searchFor = searchFor ?? new List<object>();
            if (searchFor.Count is 0)
            {
                searchFor.Add(null);
                searchFor.Add("");
                searchFor.Add(new List<object>());
            }
            return ReplaceUtil(list, searchFor, replaceWith);
        }

        internal static IList SortRecursive(IList list, bool descending)
        {
            // Create the sublist
            List<object> sortedList = new List<object>();
            List<object> subList = new List<object>();
            foreach (var item in list)
            {
                if (item is IList)
                {
                    var subItem = item as IList;
                    subList.Add(subItem);
                }
                else
                {
                    // Scalars are sorted first, and sublists are appended after them in their
                    // original relative order, each sorted in turn. For example, [3, [2, 1], 1]
                    // gives [1, 3, [1, 2]]. New lists are built, so the input is left unchanged.
                    sortedList.Add(item);
                }
            }

            if (descending)
            {
                sortedList = sortedList.OrderByDescending(x => x, new ObjectComparer()).ToList();
            }
            else
            {
                sortedList = sortedList.OrderBy(x => x, new ObjectComparer()).ToList();
            }

            foreach (IList item in subList)
            {
                sortedList.Add(SortRecursive(item, descending));
            }

            return sortedList;
        }

        internal static IList SortNaturalRecursive(IList list, bool descending)
        {
            // Create the sublist
            var sortedList = new List<object>();
            var subList = new List<object>();
            foreach (var item in list)
            {
                if (item is IList)
                {
                    var subItem = item as IList;
                    subList.Add(subItem);
                }
                else
                {
                    sortedList.Add(item);
                }
            }

            if (descending)
            {
                // Convert.ToString turns null into an empty string, so nulls sort with empty
                // strings.
                sortedList = sortedList.OrderByDescending(x => Convert.ToString(x), new NaturalStringComparer()).ToList();
            }
            else
            {
                sortedList = sortedList.OrderBy(x => Convert.ToString(x), new NaturalStringComparer()).ToList();
            }

            foreach (IList item in subList)
            {
                sortedList.Add(SortNaturalRecursive(item, descending));
            }

            return sortedList;
        }

        /// <summary>
        /// Sort a list. 
        /// This operation is performed at any depth level of a list structure.
        /// </summary>
        /// <param name="list">A list to sort.</param>
        /// <param name="descending" default="false">If true the sorting will be descending. By default the sorting is ascending.</param>
        /// <returns name="list">Sorted list with its same structure.</returns>
        public static object Sort(IList list, bool descending = false)
        {
            return SortRecursive(list, descending);
        }

        /// <summary>
        /// Sort a list. 
        /// This operation is performed at any depth level of a list structure.
        /// </summary>
        /// <param name="list">A list to sort.</param>
        /// <param name="descending" default="false">If true the sorting will be descending. By default the sorting is ascending.</param>
        /// <returns name="list">Sorted list with its same structure.</returns>
        public static object SortNatural(IList list, bool descending = false)
        {
            return SortNaturalRecursive(list, descending);
        }

        /// <summary>
        /// Groups the list based on a list of keys
        /// </summary>
        /// <param name="list">Values list</param>
        /// <param name="keys">Keys list</param>
        /// <param name="descending" default="false">Sort the groups descending</param>
        /// <returns name="groups">Values grouped</returns>
        /// <returns name="keys">Groups keys</returns>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GroupByKey(IList list, IList keys, bool descending = false)
        {
            if (list == null || keys == null) return null;
            // Items and keys are paired by position, so both must have the same length.
            if (list.Count != keys.Count)
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }
            // A key that is itself a list or collection is rejected before any sorting or
            // grouping.
            if (keys.Cast<object>().Any(key => key is IList || key is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }
            IOrderedEnumerable<(object item, object key)> keyedItems;
            if (descending)
            {
                keyedItems = list.Cast<object>().Zip(keys.Cast<object>(), (item, key) => (item, key)).OrderByDescending(x => x.Item2, new ObjectComparer());
            }
            else
            {
                keyedItems = list.Cast<object>().Zip(keys.Cast<object>(), (item, key) => (item, key)).OrderBy(x => x.Item2, new ObjectComparer());
            }
            // GroupBy keeps the order of first appearance, so the groups come out in sorted key
            // order. keyedItems is deferred and is enumerated again for groupKeys.
            var groupedItems = keyedItems.GroupBy(x => x.Item2).Select(x => x.Select(y => y.Item1).ToList());
            var groupKeys = keyedItems.Select(x => x.Item2).Distinct();
            return new Dictionary<string, object>
            {
                { "d0", groupedItems },
                { "d1", groupKeys }
            };
        }

        /// <summary>
        /// Groups the list based on a list of second keys, and sorts the groups by a list of
        /// sorted keys.
        /// </summary>
        /// <param name="items">Values list</param>
        /// <param name="keys">Keys list</param>
        /// <param name="sortedKeys">Second Keys (sorting list)</param>
        /// <returns name="groups">Values grouped</returns>
        /// <returns name="keys">Groups keys</returns>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GroupBySortedKey(IList items, IList keys, IList sortedKeys)
        {
            if (items == null || keys == null || sortedKeys == null) return null;
            if (items.Count != keys.Count)
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }
            if (keys.Cast<object>().Any(key => key is IList || key is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }
            if (sortedKeys.Cast<object>().Any(key => key is IList || key is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }
            var keyedItems = items.Cast<object>().Zip(keys.Cast<object>(), (item, key) => new
            {
                item,
                key
            }).OrderBy(x => sortedKeys.IndexOf(x.key));

            var groupedItems = keyedItems.GroupBy(x => x.key).Select(x => x.Select(y => y.item).ToList());
            // Each key is repeated once per item in its group. For example, keys [a, b, a] give
            // [[a, a], [b]].
            var groupKeys = keyedItems.GroupBy(x => x.key).Select(x => x.Select(y => y.key).ToList());

            return new Dictionary<string, object>
            {
                { "d0", groupedItems },
                { "d1", groupKeys }
            };
        }

        /// <summary>
        /// Sorts and groups the list based on a list of keys, and sorts the
        /// groups by a list of sorted keys.
        /// Key sorting is done first, so that the groups will be ordered irrespective
        /// of the sortedKeys list.
        /// </summary>
        /// <param name="list">List</param>
        /// <param name="keys">Keys</param>
        /// <param name="sortedKeys">Sorted Keys</param>
        /// <returns name="u">Sorted and grouped list</returns>
        /// <returns name="i">Sorted and grouped Key</returns>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> SortGroupByKey(IList list, IList keys, IList sortedKeys)
        {
            if (list == null || keys == null) return null;
            if (list.Count != keys.Count)
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }
            if (keys.Cast<object>().Any(key => key is IList || key is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }
            if (sortedKeys.Cast<object>().Any(key => key is IList || key is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }

            // Here Sort and Group
            IList outputValues = new List<object>();
            IList outputKeys = new List<object>();
            // Groups follow the order of sortedKeys. A sort key with no match gives an empty group
            // with a null key, and keys not listed in sortedKeys are left out.
            foreach (var sortKey in sortedKeys)
            {
                IList groups = new List<object>();
                IList groupKeys = new List<object>();
                for (int i = 0; i < keys.Count; i++)
                {
                    var key = keys[i];
                    if (sortKey.Equals(key))
                    {
                        groups.Add(list[i]);
                        groupKeys.Add(key);
                    }
                }
                outputValues.Add(groups);
                var orderedGroupKeys = groupKeys.Cast<object>().Distinct().ToList();
                outputKeys.Add(orderedGroupKeys.FirstOrDefault());
            }

            return new Dictionary<string, object>
            {
                { "d0", outputValues },
                { "d1", outputKeys }
            };
        }

        #region Index Of
        // https://stackoverflow.com/a/56172289

        internal static List<object> FindIndex(IList list, object find, int subLevel = 0, List<int> tree = null)
        {
            int i = 0;
            tree = tree ?? new List<int>();
            var ii = new List<object>();
            foreach (var child in list)
            {
                // A sublist that equals find is reported and is then also searched into. For
                // example, finding 5 in [1, [2, 5]] gives [[1, 1]], and when nothing matches the
                // result is an empty list.
                if (Equals(child, find))
                {
                    var index = new List<object>();
                    for (int level = 0; level < subLevel; level++)
                    {
                        index.Add(tree[level]);
                    }
                    index.Add(i);
                    ii.Add(index);
                }

                if (child is IList subList)
                {
                    // The tree list holds the path of indices down to the current list, and
                    // subLevel always equals its length. The push here and the pop after the
                    // recursion keep both in step for the next sibling.
                    subLevel++;
                    tree.Add(i);
                    ii.AddRange(FindIndex(subList, find, subLevel, tree));
                    tree.RemoveAt(tree.Count - 1);
                    subLevel--;
                }

                i++;
            }
            return ii;
        }

        #endregion

        #region Replace At Index
        // https://stackoverflow.com/a/30768194

        internal static object GetItem(IList list, IList index)
        {
            var i = Convert.ToInt32(index[0]);
            var item = list[i];
            if (index.Count > 1)
            {
                // The head of the path is removed from the caller's own index list, so after the
                // call it holds only its last element and cannot be reused. The same holds for
                // InsertItem, RemoveItem and ReplaceItem.
                index.RemoveAt(0);
                var temp = list[i] as IList;
                item = GetItem(temp, index);
            }
            return item;
        }

        internal static void InsertItem(IList list, IList index, object item)
        {
            var i = Convert.ToInt32(index[0]);
            if (index.Count > 1)
            {
                index.RemoveAt(0);
                var temp = list[i] as IList;
                InsertItem(temp, index, item);
            }
            else
            {
                list.Insert(i, item);
            }
        }

        internal static void RemoveItem(IList list, IList index)
        {
            var i = Convert.ToInt32(index[0]);
            if (index.Count > 1)
            {
                index.RemoveAt(0);
                var temp = list[i] as IList;
                RemoveItem(temp, index);
            }
            else
            {
                list.RemoveAt(i);
            }
        }

        internal static void ReplaceItem(IList list, IList index, object item)
        {
            var i = Convert.ToInt32(index[0]);
            if (index.Count > 1)
            {
                index.RemoveAt(0);
                var temp = list[i] as IList;
                ReplaceItem(temp, index, item);
            }
            else
            {
                list[i] = item;
            }
        }
        #endregion

        /// <summary>
        /// Get the index of an item in a 2D list.
        /// </summary>
        /// <param name="list">A 2D list input</param>
        /// <param name="item">An item to find in the list</param>
        /// <returns name="index">The index of the item in the 2D list. When the item is not found in the 2D list, it returns empty list.</returns>
        [NodeCategory("Query")]
        public static object IndexOf(System.Collections.IList list, object item)
        {
            return FindIndex(list, item);
        }

        /// <summary>
        /// Get an item in a 2D list by index.
        /// </summary>
        /// <param name="list">A 2D list input</param>
        /// <param name="index">An index to find the item in the 2D list. If the item is not found in the 2D list, it returns empty list.</param>
        /// <returns name="item">The item (or a list of the index belong more than one item)  found by the index in the 2D list. When the index is not found in the 2D list, it returns empty list.</returns>
        [NodeCategory("Query")]
        public static object GetItemAtIndex(IList list, IList index)
        {
            var result = new List<object>();
            foreach (IList id in index)
            {
                result.Add(GetItem(list, id));
            }
            return result;
        }

        /// <summary>
        /// Insert an item to a 2D list at specified index
        /// </summary>
        /// <param name="list">A 2D list to insert the item</param>
        /// <param name="item">An item to insert into the 2D list</param>
        /// <param name="index">Specified index to insert the item into the 2D list</param>
        /// <returns name="list">A 2D list after inserted an item</returns>
        public static IList Insert(IList list, object item, IList index)
        {
            // Inserts are applied in the order given, so each later path refers to the list as it
            // stands after the earlier inserts.
            foreach (IList id in index)
            {
                InsertItem(list, id, item);
            }
            // The input list and its nested lists are changed in place, and the same instance is
            // returned.
            return list;
        }

        /// <summary>
        /// Remove an item in a 2D list at specified index
        /// </summary>
        /// <param name="list">A 2D list to remove the item</param>
        /// <param name="index">An index to remove the item in the 2D list</param>
        /// <returns name="list">A 2D list after removing the item</returns>
        public static IList RemoveItemAtIndex(IList list, IList index)
        {
            var ordered = index.Cast<IList>().ToList();
            // Paths are removed from last to first so that removing one item never shifts the
            // position of another path still waiting. For example, with [a, b, c] and paths [0]
            // and [2], index 2 goes first and the result is [b]. A child path such as [1, 0] sorts
            // after its parent [1], so it is removed before the parent.
            ordered.Sort((a, b) => CompareIndex(b, a));
            foreach (IList id in ordered)
            {
                RemoveItem(list, id);
            }
            return list;
        }

        /// <summary>
        /// Compares paths element by element, and a path that is a prefix of another counts as
        /// smaller. For example, [1] is less than [1, 0], and [1, 0] is less than [2].
        /// </summary>
        private static int CompareIndex(IList a, IList b)
        {
            for (int k = 0; k < a.Count && k < b.Count; k++)
            {
                int c = Convert.ToInt32(a[k]).CompareTo(Convert.ToInt32(b[k]));
                if (c != 0) return c;
            }
            return a.Count.CompareTo(b.Count);
        }

        /// <summary>
        /// Replace an item in a 2D list by index with a new item
        /// </summary>
        /// <param name="list">A 2D list to replace the item by index</param>
        /// <param name="index">An index to find the item to replace in the 2D list</param>
        /// <param name="item">An item replace in the 2D list</param>
        /// <returns name="list"></returns>
        public static IList ReplaceItemAtIndex(IList list, IList index, object item)
        {
            foreach (IList id in index)
            {
                ReplaceItem(list, id, item);
            }
            return list;
        }

        internal static Tuple<List<object>, List<object>> FilterByNull(IEnumerable<object> list, IEnumerable<object> mask)
        {
            var wireList = new List<object>();
            var isolateList = new List<object>();
            var filterItem = list.Zip(mask, (item, flag) => new { item, flag });
            foreach (var item in filterItem)
            {
                // The function recurses only when both the mask and the item are lists, and both
                // outputs then get a sublist, even an empty one. A list mask against a scalar item
                // counts as non-null. Zip stops at the shorter of the two.
                if (item.flag is IList && item.item is IList)
                {
                    var f = FilterByNull((item.item as IList).Cast<object>(), (item.flag as IList).Cast<object>());
                    wireList.Add(f.Item1);
                    isolateList.Add(f.Item2);
                }
                else
                {
                    if (item.flag != null)
                    {
                        wireList.Add(item.item);
                    }
                    else
                    {
                        isolateList.Add(item.item);
                    }
                }
            }
            var result = Tuple.Create(wireList, isolateList);
            return result;
        }

        /// <summary>
        /// Filter a list with a mask.
        /// This operation is performed at any depth level of a list structure.
        /// </summary>
        /// <param name="list">List to apply the filter.</param>
        /// <param name="mask">List of values to apply; null values mark the items to reject.</param>
        /// <returns name="filtered">The result of filtering list keeping only the items where the mask is not null.</returns>
        /// <returns name="rejected">The result of filtering list keeping only the items where the mask is null.</returns>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> FilterByNullMask(IList list, IList mask)
        {
            var result = FilterByNull(list.Cast<object>(), mask.Cast<object>());
            return new Dictionary<string, object>
            {
                { "d0", result.Item1 },
                { "d1", result.Item2 },
            };
        }

        /// <summary>
        /// This node returns the items of both lists whose keys match between the lists, together with the matching keys.
        /// </summary>
        /// <param name="list1">List 1</param>
        /// <param name="key1">List 1 keys</param>
        /// <param name="list2">List 2</param>
        /// <param name="key2">List 2 keys</param>
        /// <returns name="d0">The items in list 1 with a matching key in the list 2</returns>
        /// <returns name="d1">The items in list 2 with a matching key in the list 1</returns>
        /// <returns name="d2" >List of the matching keys</returns>
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> FilterByKey(IList list1, IList key1, IList list2, IList key2)
        {
            if (list1 == null || key1 == null) return null;
            if (list2 == null || key2 == null) return null;
            if (list1.Count != key1.Count)
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }
            if (list2.Count != key2.Count)
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }

            if (key1.Cast<object>().Any(k => k is IList || k is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }
            if (key2.Cast<object>().Any(k => k is IList || k is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }

            IList outputList1 = new List<object>();
            IList outputList2 = new List<object>();
            IList outputKeys = new List<object>();

            var keyedList1 = key1.Cast<object>().Zip(list1.Cast<object>(), (k, v) => new { k, v });
            var keyedList2 = key2.Cast<object>().Zip(list2.Cast<object>(), (k, v) => new { k, v });

            foreach (var item1 in keyedList1)
            {
                foreach (var item2 in keyedList2)
                {
                    // Every pair of keys is compared, so duplicates multiply. For example, a key
                    // appearing twice in key1 and three times in key2 yields six rows. Output
                    // order follows list1.
                    if (item1.k.Equals(item2.k))
                    {
                        outputList1.Add(item1.v);
                        outputList2.Add(item2.v);
                        outputKeys.Add(item1.k);
                    }
                }
            }
            return new Dictionary<string, object>
            {
                { "d0", outputList1 },
                { "d1", outputList2 },
                { "d2", outputKeys },
            };
        }

        /// <summary>
        /// Returns the summation of sub-list grouped by key.
        /// </summary>
        /// <param name="list">Numbers list</param>
        /// <param name="keys">Keys list</param>
        /// <returns name="values">Summation by key</returns>
        /// <returns name="keys">Grouped keys</returns>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> SummationByKey(IList list, IList keys)
        {
            if (list.Count != keys.Count)
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }
            if (keys.Cast<object>().Any(key => key is IList || key is ICollection))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysErrorMessage);
            }
            // Every item must convert to a double, otherwise Convert throws.
            var numbers = list.Cast<object>().Select(x => Convert.ToDouble(x)).ToList();
            var groupSum = numbers.Zip(keys.Cast<object>(), (item, key) => new { item, key }).GroupBy(x => x.key).Select(x => x.Sum(y => y.item));
            var isInteger = groupSum.All(Services.IsInteger);
            object output = null;
            // When every sum passes Services.IsInteger, the sums are returned as ints. A sum
            // outside the int range makes Convert.ToInt32 throw.
            if (isInteger)
            {
                output = groupSum.Select(x => Convert.ToInt32(x)).ToList();
            }
            else
            {
                output = groupSum.ToList();
            }
            // Distinct and GroupBy both keep the order of first appearance under default equality,
            // so each key lines up with its sum. For example, keys [b, a, b] with values [1, 2, 3]
            // give sums [4, 2] for keys [b, a].
            var groupKeys = keys.Cast<object>().Distinct().ToList();
            return new Dictionary<string, object>
            {
                { "d0", output },
                { "d1", groupKeys }
            };
        }

        #region Join Lists
        // https://stackoverflow.com/a/31678927

        private static IList _Join(IList list, IList lists)
        {

            ArrayList result = new ArrayList();

            for (int i = 0; i < list.Count; i++)
            {
                ArrayList temp = new ArrayList();

                // The first list decides the shape of the result. Element i of every list goes
                // together, and where the first list holds a non-empty sublist, the paired
                // elements are joined again one level down. For example, Join([1, 2], [a, b])
                // gives [[1, a], [2, b]]. The other lists must have at least as many items as the
                // first at each level.
                var item = list[i] as IList;
                if (item != null && item != null && item.Count != 0)
                {
                    for (int x = 0; x < lists.Count; x++)
                        temp.Add((lists[x] as IList)[i]);
                    result.Add(_Join(item, temp));
                }
                else
                {
                    for (int x = 0; x < lists.Count; x++)
                        temp.Add((lists[x] as IList)[i]);
                    result.Add(temp);
                }
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Join multiple lists. 
        /// Lists need to be same length.
        /// </summary>
        /// <param name="lists"></param>
        /// <returns name="OUT">"Joined lists</returns>
        public static IList Join(params IList[] lists)
        {
            // The first list is also part of lists, so its own items appear first in every joined
            // group.
            return _Join(lists[0], lists as IList);
        }

        /// <summary>
        /// Groups sub-lists of elements that are the same
        /// </summary>
        /// <param name="list">A list of elements</param>
        /// <returns name="groupLists">A list of list where each sublist is elements of the same value</returns>
        /// <returns name="keys">A list of the unique keys</returns>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GroupByEqual(IList list)
        {
            // Groups follow the order in which each distinct value first appears, and every group
            // is built by rescanning the whole list.
            var keys = list.Cast<object>().Distinct().ToList();
            var groupList = new List<object>();
            foreach (var key in keys)
            {
                var newList = new List<object>();
                foreach (var item in list)
                {
                    if (Equals(key, item))
                    {
                        newList.Add(item);
                    }
                }
                groupList.Add(newList);

            }
            return new Dictionary<string, object>
            {
                { "d0", groupList },
                { "d1", keys },
            };
        }

        /// <summary>
        /// Return incremental number for each item of the list
        /// </summary>
        /// <param name="list"></param>
        /// <returns name="incremental"></returns>
        public static IList IncrementalCount(IList list)
        {
            // The counter is local to each call, so every nested non-empty list restarts at 1.
            // Empty sublists and scalars take a number. For example, [a, [b, c], d] gives [1, [1,
            // 2], 3].
            int count = 1;
            var incremental = new List<object>();
            foreach (var item in list)
            {
                var temp = item as IList;
                if (temp != null && temp != null & temp.Count != 0)
                {
                    incremental.Add(IncrementalCount(temp));
                }
                else
                {
                    incremental.Add(count++);
                }
            }
            return incremental;
        }
    }
}
