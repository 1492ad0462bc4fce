/*
 * Caches the rows of a server-mode list by absolute row index, together with a two-way map between
 * row keys and indices, and fills them lazily from queries built on Args.Q. Indexer walks down the
 * group tree to the deepest group that contains the requested index. It then either reads that
 * group's leading rows directly or loads keys around the index and fetches the missing rows by key
 * with one IN filter. GetRowIndexByKey confirms that a key exists, descends to its group by
 * evaluating the sort expressions on the row, and loads pages of keys (top, then bottom, then all)
 * until the key appears. Both paths share FillKeys. Any disagreement between cached and queried
 * positions goes to InconsistencyDetected, and any exception goes to CrashLanding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Linq.Helpers {
    public class LinqServerModeKeyedCache : LinqServerModeCache {
        /// <summary>
        /// Fetched row objects by absolute index; a key can be known in KeysByIndex while its row
        /// is still absent here.
        /// </summary>
        protected readonly Dictionary<int, object> RowsByIndex = new Dictionary<int, object>();
        /// <summary>
        /// Inverse of KeysByIndex; FillKeys and the direct row fetch add to both maps together so
        /// they stay in step.
        /// </summary>
        protected readonly Dictionary<object, int> IndexByKey = new Dictionary<object, int>();
        protected readonly Dictionary<int, object> KeysByIndex = new Dictionary<int, object>();

        public LinqServerModeKeyedCache(LinqServerModeCacheCreationArgs args) : base(args) {
        }

        public override object Indexer(int index) {
            // Out-of-range indices return null without issuing any query.
            if (index < 0 || index >= Count()) return null;
            object row;
            if (RowsByIndex.TryGetValue(index, out row)) return row;
            // Once landed, no further queries run and only already cached rows are served.
            if (IsLanded) return null;

            LinqServerModeListSourceGroupInfo gi = TotalGroupInfo;
            // Descends one grouping level per pass, stopping when no deeper level exists or the
            // current group has at most FetchRowsFetchAllThreshold rows (256 by default) and can
            // be read whole.
            while (true) {
                int prop = gi.Level + 1;
                if (prop >= Args.GroupByCount) break;
                if (gi.ChildDataRowCount <= MagicNumberFetchRowsFetchAllThreshold) break;

                LinqServerModeListSourceGroupInfo containingChild = null;
                foreach (LinqServerModeListSourceGroupInfo _child in GetGroupInfo(gi)) {
                    // Children are taken in order, so the first whose end lies past index contains
                    // it; no such child means the counts no longer match the data.
                    if (_child.TopRecordIndex + _child.ChildDataRowCount > index) {
                        containingChild = _child;
                        break;
                    }
                }
                if (containingChild == null) { InconsistencyDetected(); return null; }
                gi = containingChild;
            }
            if (IsLanded) return null;
            // Direct row read when the group is small or index falls within its first FetchRowsTop
            // rows; e.g. TopRecordIndex 1000 and index 1030 gives 30 < 64, so the first 64 rows of
            // the group are read.
            if (gi.ChildDataRowCount <= MagicNumberFetchRowsFetchAllThreshold || index - gi.TopRecordIndex < MagicNumberFetchRowsTop) {
                try {
                    IQueryable q = AddGroupWhere(Args.Q, gi);
                    int take;
                    if (gi.ChildDataRowCount <= MagicNumberFetchRowsFetchAllThreshold)
                        take = gi.ChildDataRowCount; // no need to take all data rows
                    else {
                        take = MagicNumberFetchRowsTop;
                        q = q.Take(take);
                    }
                    IEnumerator en = q.GetEnumerator();

                    int _topIndex = gi.TopRecordIndex;
                    using (en as IDisposable)
                        while (en.MoveNext()) {
                            object _row = en.Current;
                            object _key = GetKeyFromRow(_row);

                            object knownKey;
                            // A key already cached at this position must be the same key, and the
                            // same key must not sit at another position.
                            if (KeysByIndex.TryGetValue(_topIndex, out knownKey) && !KeyEquals(_key, knownKey)) {
                                InconsistencyDetected();
                                return null;
                            }
                            int knownIndex;
                            if (IndexByKey.TryGetValue(_key, out knownIndex) && knownIndex != _topIndex) {
                                InconsistencyDetected();
                                return null;
                            }

                            // Rows already cached are kept; only new positions are added, together
                            // with their key mappings.
                            if (!RowsByIndex.ContainsKey(_topIndex)) {
                                RowsByIndex.Add(_topIndex, _row);
                                KeysByIndex[_topIndex] = _key;
                                IndexByKey[_key] = _topIndex;
                            }
                            _topIndex++;
                            take--;
                        }
                    // take counts down once per row, so a non-zero remainder means the server
                    // returned a different number of rows than the group count predicts.
                    if (take != 0)
                        InconsistencyDetected();
                } catch (Exception ex) {
                    CrashLanding(ex);
                }
            } else {
                // Keys path: a window of keys is loaded only when the key at index is not cached
                // yet.
                if (!KeysByIndex.ContainsKey(index)) {
                    try {
                        int _r = index - gi.TopRecordIndex;
                        // _r counts rows above index in the group, _bottom rows below it; scanning
                        // from the end is chosen only when the bottom side is clearly shorter,
                        // e.g. _r=900, _bottom=500 gives _weightedBottom=750 and a reversed scan.
                        int _bottom = gi.ChildDataRowCount - _r - 1;
                        int _weightedBottom = _bottom * 3 / 2;
                        bool _rev = _weightedBottom < _r;
                        int _take = _rev ? _bottom : _r;
                        // The window starts at one screen (32) and doubles until it exceeds _take;
                        // e.g. _take=532 grows 32, 64, ..., 512, then stops at 1024.
                        _take += MagicNumberRowsInScreen;
                        int _window = MagicNumberRowsInScreen;
                        while (_window <= _take) _window *= 2;
                        int expectedKeyCount;
                        bool rev;
                        IQueryable q;
                        // Small groups, or groups the window would cover anyway, get all their
                        // keys read in forward order.
                        if (gi.ChildDataRowCount <= MagicNumberFetchKeysAllThreshold || gi.ChildDataRowCount <= _window) {
                            rev = false;
                            expectedKeyCount = gi.ChildDataRowCount; // no need to take all data rows
                            q = AddGroupWhere(Args.Q, gi).MakeSelect(Args.KeyCriteria);
                        } else {
                            rev = _rev;
                            expectedKeyCount = _window;
                            // A reversed query scans from the group's end, and FillKeys then
                            // assigns indices downward from the group's last row.
                            q = rev ? Args.QReversed : Args.Q;
                            q = AddGroupWhere(q, gi);
                            q = q.MakeSelect(Args.KeyCriteria).Take(_window);
                        }
                        FillKeys(q, gi, expectedKeyCount, rev);
                        if (IsLanded) return null;
                    } catch (Exception ex) {
                        CrashLanding(ex);
                    }
                }
                // Collects up to 32 keys whose rows are missing, first scanning forward from index
                // over 48 positions, then backward from index - 1.
                List<CriteriaOperator> missingKeys = new List<CriteriaOperator>();
                int toFill = MagicNumberFetchRowsInSize;
                int fetchSize = toFill * 3 / 2;
                for (int i = index; i < index + fetchSize && missingKeys.Count < toFill; i++) {
                    if (!RowsByIndex.ContainsKey(i)) {
                        object key;
                        if (KeysByIndex.TryGetValue(i, out key))
                            missingKeys.Add(new OperandValue(key));
                    }
                }
                for (int i = index - 1; i > index - fetchSize && missingKeys.Count < toFill; i--) {
                    if (!RowsByIndex.ContainsKey(i)) {
                        object key;
                        if (KeysByIndex.TryGetValue(i, out key))
                            missingKeys.Add(new OperandValue(key));
                    }
                }
                try {
                    // A single IN query fetches the rows, and each returned row is placed at the
                    // index its key was mapped to.
                    IEnumerator _en = Args.Q.AppendWhere(new InOperator(Args.KeyCriteria, missingKeys.ToArray())).GetEnumerator();
                    int _count = 0;
                    using (_en as IDisposable)
                        while (_en.MoveNext()) {
                            object _row = _en.Current;
                            object _key = GetKeyFromRow(_row);
                            int _index = IndexByKey[_key];
                            RowsByIndex.Add(_index, _row);
                            _count++;
                        }
                    // A count mismatch means some requested keys matched no row, or more rows came
                    // back than keys were sent.
                    if (_count != missingKeys.Count) InconsistencyDetected();
                } catch (Exception ex) {
                    CrashLanding(ex);
                }
            }

            // Null when none of the fetches placed a row at index.
            RowsByIndex.TryGetValue(index, out row);
            return row;
        }
        public override int GetRowIndexByKey(object key) {
            if (key == null) return -1;
            int index;
            // Cached keys are answered without any query.
            if (IndexByKey.TryGetValue(key, out index)) return index; // exit point #1
            if (IsLanded) return -1;
            object row = null;
            try {
                // One equality query confirms that the key exists and supplies the row whose
                // values choose the group path below.
                IEnumerator en = Args.Q.AppendWhere(Args.KeyCriteria == new OperandValue(key)).GetEnumerator();
                using (en as IDisposable) {
                    if (!en.MoveNext()) return -1; // key not found, exit point #0
                    row = en.Current;
                }
            } catch (Exception) {
                // Query errors return -1 here without landing the cache.
                return -1;
            }
            if (IsLanded) return -1;
            if (row == null) return -1;

            LinqServerModeListSourceGroupInfo gi = TotalGroupInfo;
            while (true) {
                // Descends while the group has at least FetchKeysAllThreshold rows (2048 by
                // default) and a deeper level exists, picking the child whose GroupValue equals
                // the row's value for that level's sort expression.
                if (gi.ChildDataRowCount < MagicNumberFetchKeysAllThreshold) break;
                int prop = gi.Level + 1;
                if (prop >= Args.GroupByCount) break;
                object val = EvaluateOnInstance(row, Args.SortDescription[prop].SortExpression);

                LinqServerModeListSourceGroupInfo matchingChild = null;
                foreach (LinqServerModeListSourceGroupInfo _child in GetGroupInfo(gi)) {
                    if (KeyEquals(val, _child.GroupValue)) {
                        matchingChild = _child;
                        break;
                    }
                }
                if (matchingChild == null) { // exit point #2
                    InconsistencyDetected();
                    return -1;
                }
                gi = matchingChild;
            }
            {
                IQueryable q = AddGroupWhere(Args.Q, gi).MakeSelect(Args.KeyCriteria);
                // Large groups try the top FetchKeysTop keys (256), then the bottom 256 by the
                // reversed query, before reading every key in the group.
                if (gi.ChildDataRowCount > MagicNumberFetchKeysAllThreshold) {
                    int _limit = MagicNumberFetchKeysTop;
                    bool topKeysCached = true;
                    for (int i = 0; i < _limit; i++) {
                        if (!KeysByIndex.ContainsKey(i + gi.TopRecordIndex)) {
                            topKeysCached = false;
                            break;
                        }
                    }
                    if (!topKeysCached) {
                        FillKeys(q.Take(_limit), gi, _limit, false);
                        if (IndexByKey.TryGetValue(key, out index)) return index; // exit point #3
                    }
                    bool bottomKeysCached = true;
                    for (int i = 0; i < _limit; i++) {
                        if (!KeysByIndex.ContainsKey(gi.TopRecordIndex + gi.ChildDataRowCount - 1 - i)) {
                            bottomKeysCached = false;
                            break;
                        }
                    }
                    if (!bottomKeysCached) {
                        IQueryable qr = AddGroupWhere(Args.QReversed, gi).MakeSelect(Args.KeyCriteria);
                        FillKeys(qr.Take(_limit), gi, _limit, true);
                        if (IndexByKey.TryGetValue(key, out index)) return index; // exit point #4
                    }
                }

                // A full key scan runs only if some position in the group still lacks a key.
                bool allKeysCached = true;
                for (int i = 0; i < gi.ChildDataRowCount; i++) {
                    if (!KeysByIndex.ContainsKey(i + gi.TopRecordIndex)) {
                        allKeysCached = false;
                        break;
                    }
                }
                if (!allKeysCached) {
                    FillKeys(q, gi, gi.ChildDataRowCount, false);
                    if (IndexByKey.TryGetValue(key, out index)) return index; // exit point #5
                }
                // The key exists on the server but was not found in its group, so cached and
                // server data disagree.
                InconsistencyDetected();
                return -1;
            }
        }

        /// <summary>
        /// Defaults all derive from MagicNumberRowsInScreen (32): FetchKeysTop 256,
        /// FetchKeysAllThreshold 2048, FetchRowsTop 64, FetchRowsFetchAllThreshold 256; overriding
        /// RowsInScreen scales them.
        /// </summary>
        protected virtual int MagicNumberFetchKeysTop { get { return MagicNumberRowsInScreen * 8; } }
        protected virtual int MagicNumberFetchKeysAllThreshold { get { return MagicNumberFetchKeysTop * 8; } }
        protected virtual int MagicNumberFetchRowsInSize { get { return 32; } }
        protected virtual int MagicNumberFetchRowsTop { get { return MagicNumberRowsInScreen * 2; } }
        protected virtual int MagicNumberFetchRowsFetchAllThreshold { get { return MagicNumberFetchRowsTop * 4; } }
        protected virtual int MagicNumberRowsInScreen { get { return 32; } }

        /// <summary>
        /// Enumerates a key-only query and assigns consecutive indices, starting at the group's
        /// first row, or at its last row going downward when reversed.
        /// </summary>
        private void FillKeys(IQueryable limitedByGroupKeys, LinqServerModeListSourceGroupInfo group, int validateRowCount, bool reversed) {
            if (IsLanded) return;
            try {
                IEnumerator en = limitedByGroupKeys.GetEnumerator();
                int topIndex = reversed ? group.TopRecordIndex + group.ChildDataRowCount - 1 : group.TopRecordIndex;
                using (en as IDisposable)
                    while (en.MoveNext()) {
                        object key = en.Current;
                        int keyRowIndex;
                        // A key already mapped to a different index, or an index already holding
                        // another key, means the data changed and filling stops.
                        if (IndexByKey.TryGetValue(key, out keyRowIndex)) {
                            if (keyRowIndex != topIndex) {
                                InconsistencyDetected();
                                return;
                            }
                        } else {
                            if (KeysByIndex.ContainsKey(topIndex)) {
                                InconsistencyDetected();
                                return;
                            }
                            IndexByKey.Add(key, topIndex);
                            KeysByIndex.Add(topIndex, key);
                        }
                        if (reversed) topIndex--;
                        else topIndex++;
                    }
                // The cursor must have moved exactly validateRowCount positions; e.g. reversed
                // with top 100, count 1000 and 256 keys starts at 1099 and must end at 843.
                if (reversed) { if (topIndex != group.TopRecordIndex + group.ChildDataRowCount - 1 - validateRowCount) InconsistencyDetected(); }
                else if (topIndex != group.TopRecordIndex + validateRowCount) InconsistencyDetected();
            } catch (Exception ex) {
                CrashLanding(ex);
            }
        }
        public override int IndexOf(object value) {
            // Only rows already in the cache are considered; others give -1 without a query.
            if (!Contains(value)) return -1;
            return GetRowIndexByKey(GetKeyFromRow(value));
        }
        public override bool Contains(object value) {
            // Linear scan over cached rows using their default equality.
            return RowsByIndex.ContainsValue(value);
        }
        public override object GetRowKey(int index) {
            object key;
            // Cached keys are answered locally; other indices defer to the base class.
            if (KeysByIndex.TryGetValue(index, out key)) return key;
            return base.GetRowKey(index);
        }
    }
}
