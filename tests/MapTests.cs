/*
 * Tests CloneableSortedStringTypeMap through its IDictionary<string,Type> view and its
 * ICollection<GenericPair<string,Type>> view. Each test starts from keys b, c and a inserted out
 * of order. The assembly-wide attribute runs all test classes one at a time, so the camera and
 * device tests never reset or use StandIn state while another test does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualC.StlClr;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapTests
{
    static IDictionary<string, Type> NewMap(out cliext.CloneableSortedStringTypeMap map)
    {
        map = new cliext.CloneableSortedStringTypeMap();
        IDictionary<string, Type> view = map;
        view["b"] = typeof(int);
        view["c"] = typeof(long);
        view.Add("a", typeof(string));
        return view;
    }

    [Fact]
    public void KeysValuesAndEnumerationComeInKeyOrder()
    {
        IDictionary<string, Type> view = NewMap(out _);
        var copy = new KeyValuePair<string, Type>[4];
        // CopyTo from index 1 leaves slot 0 as the default pair, with a null key.
        view.CopyTo(copy, 1);

        Assert.Equal(new[] { "a", "b", "c" }, view.Keys);
        Assert.Equal(new[] { typeof(string), typeof(int), typeof(long) }, view.Values);
        Assert.Equal(view.Keys, view.Select(p => p.Key));
        Assert.Equal(new[] { null, "a", "b", "c" }, copy.Select(p => p.Key));
    }

    [Fact]
    public void IndexerInsertsAndOverwritesWhileAddAndTryGetValueDoNot()
    {
        IDictionary<string, Type> view = NewMap(out _);
        // Add on an existing key keeps the old value and does not throw.
        view.Add("a", typeof(object));
        view["b"] = typeof(short);

        Assert.False(view.TryGetValue("d", out Type missing));
        Assert.Null(missing);
        Assert.Equal(3, view.Count);
        Assert.Equal(typeof(string), view["a"]);
        Assert.Equal(typeof(short), view["b"]);
        // Reading a missing key through the indexer inserts it with a null value, so the count
        // goes from 3 to 4.
        Assert.Null(view["d"]);
        Assert.Equal(4, view.Count);
        Assert.True(view.TryGetValue("c", out Type found));
        Assert.Equal(typeof(long), found);
    }

    [Fact]
    public void RemoveTakesOutOnlyAPresentKeyOrPair()
    {
        IDictionary<string, Type> view = NewMap(out _);

        Assert.True(view.Remove("b"));
        Assert.False(view.Remove("b"));
        // A pair is removed only when its value also matches.
        Assert.False(view.Remove(new KeyValuePair<string, Type>("a", typeof(int))));
        Assert.True(view.Remove(new KeyValuePair<string, Type>("a", typeof(string))));
        Assert.Equal(new[] { "c" }, view.Keys);
        Assert.False(view.ContainsKey("a"));

        Assert.Null(view["d"]);
        // The entry made by reading "d" matches a pair with a null value.
        Assert.True(view.Contains(new KeyValuePair<string, Type>("d", null)));
        Assert.False(view.Remove(new KeyValuePair<string, Type>("d", typeof(int))));
        Assert.True(view.Remove(new KeyValuePair<string, Type>("d", null)));
        Assert.Null(view["e"]);
        ICollection<GenericPair<string, Type>> pairs = (cliext.CloneableSortedStringTypeMap)view;
        Assert.True(pairs.Contains(new GenericPair<string, Type>("e", null)));
        Assert.True(pairs.Remove(new GenericPair<string, Type>("e", null)));
        Assert.Equal(new[] { "c" }, view.Keys);
    }

    [Fact]
    public void PairViewEnumeratesInOrderAndFailsAfterAChange()
    {
        NewMap(out var map);
        ICollection<GenericPair<string, Type>> pairs = map;

        Assert.Equal(new[] { "a", "b", "c" }, pairs.Select(p => p.first));
        using (var e = pairs.GetEnumerator())
        {
            Assert.True(e.MoveNext());
            pairs.Add(new GenericPair<string, Type>("d", typeof(byte)));
            // Adding after the enumerator has started makes its next MoveNext throw.
            Assert.Throws<InvalidOperationException>(() => e.MoveNext());
        }
    }

    [Fact]
    public void CloneSharesNoEntriesAndDisposeEmpties()
    {
        IDictionary<string, Type> view = NewMap(out var map);
        var clone = (IDictionary<string, Type>)map.Clone();
        // Changes to the clone leave the original's entries as they were.
        clone["a"] = typeof(void);
        clone.Remove("c");

        Assert.Equal(typeof(string), view["a"]);
        Assert.Equal(new[] { "a", "b", "c" }, view.Keys);
        Assert.Equal(new[] { "a", "b" }, clone.Keys);
        ((IDisposable)map).Dispose();
        // Dispose empties the original while the clone keeps its two entries.
        Assert.Empty(view);
        Assert.Equal(2, clone.Count);
    }
}
