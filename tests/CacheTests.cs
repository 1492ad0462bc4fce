/*
 * Checks LinqServerModeKeyedCache over an in-memory list against a LINQ-to-objects sort that
 * mirrors the cache's order: A ascending, B descending, then Id. Rows are read by position and
 * positions by key with zero, one or two grouping levels, and out-of-range or unknown input must
 * give null or -1 without landing the cache. A wrapping provider checks that a key lookup leaves
 * no enumeration open. Edits to the live list after the cache has counted or loaded rows must land
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;
using Xunit;

public class CacheTests {
    public class Row {
        public int Id { get; set; }
        public int A { get; set; }
        public int B { get; set; }
    }

    // 3000 rows: A = 0 holds 2200 (over 2048), A = 1..5 hold 160 each; B in 0..2, sorted descending.
    static List<Row> MakeRows() {
        // 7919 shares no factor with 3000, so Id = i * 7919 % 3000 takes every value from 0 to
        // 2999 exactly once; for example, i = 1 gives 1919 and i = 2 gives 838. Unique ids make
        // the key tie-breaker decide every tie.
        return Enumerable.Range(0, 3000).Select(i => new Row { Id = i * 7919 % 3000, A = i < 2200 ? 0 : 1 + i % 5, B = i % 3 }).ToList();
    }
    static List<Row> Sorted(List<Row> rows) {
        // This uses the same order as MakeCache's sort descriptions followed by the Id key, so
        // Sorted(rows)[i] is the row the cache must put at position i.
        return rows.OrderBy(r => r.A).ThenByDescending(r => r.B).ThenBy(r => r.Id).ToList();
    }
    static LinqServerModeKeyedCache MakeCache(IQueryable source, int groupByCount) {
        LinqServerModeSortDescription[] sort = {
            new LinqServerModeSortDescription(new OperandProperty("A"), false),
            new LinqServerModeSortDescription(new OperandProperty("B"), true)
        };
        return new LinqServerModeKeyedCache(new LinqServerModeCacheCreationArgs(source, new OperandProperty("Id"), sort, groupByCount));
    }

    [Theory]
    [InlineData(1, 2500)] // whole small group
    [InlineData(1, 10)] // top rows of a large group
    [InlineData(1, 300)] // forward key window
    [InlineData(1, 2000)] // reversed key window
    [InlineData(2, 500)] // all keys of a group under 2048 rows
    [InlineData(0, 1500)] // no groups, forward key window
    [InlineData(0, 2900)] // no groups, reversed key window
    [InlineData(2, -1)]
    [InlineData(2, 3000)]
    public void RowByPosition(int groupByCount, int index) {
        List<Row> rows = MakeRows();
        LinqServerModeKeyedCache cache = MakeCache(rows.AsQueryable(), groupByCount);
        // Same rather than Equal, because the cache must return the list's own row objects. For
        // index 2500 that is a row with A = 2, whose group starts at 2360.
        Assert.Same(index < 0 || index >= rows.Count ? null : Sorted(rows)[index], cache.Indexer(index));
        Assert.False(cache.IsLanded);
    }

    [Theory]
    [InlineData(0, 100)] // first keys of a large group
    [InlineData(0, 2900)] // last keys of a large group
    [InlineData(0, 1500)] // all keys of a large group
    [InlineData(1, 2500)] // descends to a small group
    [InlineData(2, 1000)] // descends two levels
    public void PositionByKey(int groupByCount, int index) {
        List<Row> rows = MakeRows();
        LinqServerModeKeyedCache cache = MakeCache(rows.AsQueryable(), groupByCount);
        Assert.Equal(index, cache.GetRowIndexByKey(Sorted(rows)[index].Id));
        Assert.False(cache.IsLanded);
    }

    [Fact]
    public void NullOrAbsentKey() {
        LinqServerModeKeyedCache cache = MakeCache(MakeRows().AsQueryable(), 1);
        Assert.Equal(-1, cache.GetRowIndexByKey(null));
        // Ids run from 0 to 2999, so -5 matches no row.
        Assert.Equal(-1, cache.GetRowIndexByKey(-5));
        Assert.False(cache.IsLanded);
    }

    // Passes queries on to the source's provider and counts their enumerators not yet released.
    class OpenCounter : IQueryable, IQueryProvider {
        readonly IQueryable inner;
        public readonly int[] Open;
        public OpenCounter(IQueryable inner, int[] open) { this.inner = inner; Open = open; }
        public Expression Expression { get { return inner.Expression; } }
        public Type ElementType { get { return inner.ElementType; } }
        public IQueryProvider Provider { get { return this; } }
        /// <summary>
        /// Derived queries are wrapped again and share the Open array, so enumerations of every
        /// query built from the source are counted together.
        /// </summary>
        public IQueryable CreateQuery(Expression expression) { return new OpenCounter(inner.Provider.CreateQuery(expression), Open); }
        public IQueryable<T> CreateQuery<T>(Expression expression) { throw new NotSupportedException(); }
        /// <summary>
        /// Scalar queries such as Count run straight through and open no enumeration.
        /// </summary>
        public object Execute(Expression expression) { return inner.Provider.Execute(expression); }
        public T Execute<T>(Expression expression) { throw new NotSupportedException(); }
        public IEnumerator GetEnumerator() {
            // As part of an iterator, this runs at the first MoveNext, and the finally block runs
            // when enumeration ends or the enumerator is disposed.
            Open[0]++;
            IEnumerator en = inner.GetEnumerator();
            try {
                while (en.MoveNext()) yield return en.Current;
            } finally {
                Open[0]--;
            }
        }
    }

    [Fact]
    public void KeyLookupReleasesItsQueries() {
        List<Row> rows = MakeRows();
        OpenCounter source = new OpenCounter(rows.AsQueryable(), new int[1]);
        LinqServerModeKeyedCache cache = MakeCache(source, 0);
        Assert.Equal(1500, cache.GetRowIndexByKey(Sorted(rows)[1500].Id));
        Assert.Equal(0, source.Open[0]);
    }

    [Fact]
    public void LookupsOfCachedRows() {
        List<Row> rows = MakeRows();
        List<Row> sorted = Sorted(rows);
        LinqServerModeKeyedCache cache = MakeCache(rows.AsQueryable(), 1);
        object row = cache.Indexer(5);
        Assert.True(cache.Contains(row));
        Assert.Equal(5, cache.IndexOf(row));
        Assert.Equal(sorted[5].Id, cache.GetRowKey(5));
        // These absence checks come before GetRowKey(1700), since the base GetRowKey reads that
        // row through Indexer.
        Assert.False(cache.Contains(sorted[1700]));
        Assert.Equal(-1, cache.IndexOf(sorted[1700]));
        Assert.Equal(sorted[1700].Id, cache.GetRowKey(1700));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RowInsertedAfterKeysWereCachedLands(bool byKey) {
        List<Row> rows = MakeRows();
        LinqServerModeKeyedCache cache = MakeCache(rows.AsQueryable(), 0);
        cache.Indexer(1500);
        // AsQueryable reads the list at each query, so this row with A = -1 sorts first and shifts
        // every position after the cache has loaded rows.
        rows.Add(new Row { Id = -1, A = -1 });
        if (byKey)
            Assert.Equal(-1, cache.GetRowIndexByKey(-1));
        else
            Assert.Null(cache.Indexer(10));
        Assert.True(cache.IsLanded);
    }

    [Fact]
    public void RowsLostAfterCountLand() {
        List<Row> rows = MakeRows();
        LinqServerModeKeyedCache cache = MakeCache(rows.AsQueryable(), 1);
        cache.Count();
        // The cached total stays 3000 while the list drops to 2500 rows, so position 2990 no
        // longer exists.
        rows.RemoveRange(0, 500);
        Assert.Null(cache.Indexer(2990));
        Assert.True(cache.IsLanded);
    }
}
