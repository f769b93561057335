/*
 * Tests the Orchid list nodes on nested lists, using Graph.Show to turn each result into text.
 * Lists show as [..] and dictionaries as {key: value}, with keys d0, d1 and so on. Most nodes work
 * at every depth and keep the nesting of their input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xunit;
using OrchidList = Orchid.Common.List;

namespace Orchid.Tests
{
    public class ListTests
    {
        public ListTests() => Start.Host();

        /// <summary>
        /// Builds a list of objects, so nulls, strings, numbers and sublists can be mixed.
        /// </summary>
        private static List<object> L(params object[] items) => new List<object>(items);

        private static string Show(object value) => Orchid.Host.Graph.Show(value);

        [Fact]
        public void CleanAndReplaceWorkAtAnyDepth()
        {
            // Nulls, empty strings and empty lists are removed at every depth.
            Assert.Equal("[1, [2]]", Show(OrchidList.Clean(L(1, null, "", L(), L(2, null)), null)));
            // When nothing is left, the result is null rather than an empty list.
            Assert.Null(OrchidList.Clean(L(null, ""), null));
            // Empty strings are replaced along with nulls, inside sublists too.
            Assert.Equal("[1, 0, [0]]", Show(OrchidList.Replace(L(1, null, L("")), null, 0)));
        }

        [Fact]
        public void SortsKeepTheStructure()
        {
            // Each level is sorted on its own: items come first, then the sorted sublist.
            Assert.Equal("[1, 3, [1, 2]]", Show(OrchidList.Sort(L(3, L(2, 1), 1))));
            // With true the order is reversed, and strings come before numbers.
            Assert.Equal("[b, a, 2]", Show(OrchidList.Sort(L("a", 2, "b"), true)));
            // Natural sort ignores case and reads digits as numbers, so a2 comes before a10.
            Assert.Equal("[A1, a2, a10, [x9, x10]]", Show(OrchidList.SortNatural(L("a10", L("x10", "x9"), "a2", "A1"))));
        }

        [Fact]
        public void GroupsByKeyOrRefusesBadKeys()
        {
            // Groups follow ascending key order (1, then 2), with the distinct keys listed under
            // d1.
            Assert.Equal("{d0: [[b], [a, c]], d1: [1, 2]}", Show(OrchidList.GroupByKey(L("a", "b", "c"), L(2, 1, 2))));
            // The third list sets the order of the groups: y first, then x.
            Assert.Equal("{d0: [[a, c], [b]], d1: [y, x]}", Show(OrchidList.SortGroupByKey(L("a", "b", "c"), L("y", "x", "y"), L("y", "x"))));
            var length = Assert.Throws<ArgumentException>(() => OrchidList.GroupByKey(L("a"), L(1, 2)));
            Assert.Equal("The list and its keys must have the same length.", length.Message);
            // A key that is itself a list is refused as well.
            Assert.Throws<ArgumentException>(() => OrchidList.GroupByKey(L("a"), L(L(1))));
        }

        [Fact]
        public void SummationByKeyKeepsFractions()
        {
            // a sums to 1 + 2 = 3, and b keeps its 0.5.
            Assert.Equal("{d0: [3, 0.5], d1: [a, b]}", Show(OrchidList.SummationByKey(L(1, 0.5, 2), L("a", "b", "a"))));
            // Whole-number sums stay whole: x = 1 + 3 = 4.
            Assert.Equal("{d0: [4, 2], d1: [x, y]}", Show(OrchidList.SummationByKey(L(1, 2, 3), L("x", "y", "x"))));
        }

        [Fact]
        public void FiltersByMaskAndByKey()
        {
            // Items whose mask entry is null move to d1, and the nesting is kept.
            Assert.Equal("{d0: [[1], 3], d1: [[2]]}", Show(OrchidList.FilterByNullMask(L(L(1, 2), 3), L(L(1, null), 1))));
            // Only key 2 is wanted, so "a" (key 2) is kept and "b" (key 3) is dropped.
            Assert.Equal("{d0: [a], d1: [z], d2: [2]}", Show(OrchidList.FilterByKey(L("a", "b"), L(2, 3), L("z"), L(2))));
        }

        [Fact]
        public void IndexNodesWalkNestedLists()
        {
            var list = L(L(1, 2), L(3, 1));
            // Each match gives its [sublist, item] index pair.
            Assert.Equal("[[0, 0], [1, 1]]", Show(OrchidList.IndexOf(list, 1)));
            Assert.Equal("[3]", Show(OrchidList.GetItemAtIndex(list, L(L(1, 0)))));
            // The expected results below show list itself changed: Insert puts 9 into it, and the
            // removal takes it out again.
            Assert.Equal("[[1, 2], [3, 9, 1]]", Show(OrchidList.Insert(list, 9, L(L(1, 1)))));
            Assert.Equal("[[1, 2], [3, 1]]", Show(OrchidList.RemoveItemAtIndex(list, L(L(1, 1)))));
            // Both indices refer to the original positions, so removing items 0 and 1 leaves [3].
            Assert.Equal("[[3]]", Show(OrchidList.RemoveItemAtIndex(L(L(1, 2, 3)), L(L(0, 0), L(0, 1)))));
            Assert.Equal("[[0, 2], [3, 1]]", Show(OrchidList.ReplaceItemAtIndex(list, L(L(0, 0)), 0)));
        }

        [Fact]
        public void JoinGroupAndCount()
        {
            // Items are paired by position across the lists.
            Assert.Equal("[[1, 3], [2, 4]]", Show(OrchidList.Join(L(1, 2), L(3, 4))));
            Assert.Equal("{d0: [[a, a], [b]], d1: [a, b]}", Show(OrchidList.GroupByEqual(L("a", "b", "a"))));
            // Counting restarts inside each sublist (1, 2), and the top-level "c" counts as 1.
            Assert.Equal("[[1, 2], 1]", Show(OrchidList.IncrementalCount(L(L("a", "b"), "c"))));
            Assert.True(OrchidList.AllTrue(new List<bool> { true, true }));
            Assert.True(OrchidList.AnyFalse(new List<bool> { true, false }));
        }
    }
}
