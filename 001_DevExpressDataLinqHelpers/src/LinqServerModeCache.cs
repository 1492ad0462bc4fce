/*
 * Positions in Args.Q are resolved through a lazily built tree of group nodes. The root, at level
 * -1, holds the total row count. When a node is first asked for its children, one grouped count
 * query runs for the next sort description, filtered to the values of the node and its ancestors.
 * Each child's TopRecordIndex is the running sum of its earlier siblings' counts, which places a
 * group's rows without loading them. InconsistencyDetected and CrashLanding by default only set
 * IsLanded, and the row lookups are abstract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Linq.Helpers {
    /// <summary>
    /// Answers a sorted and grouped IQueryable by position without loading all rows. The total
    /// count and each group's children are queried once and kept; a cache that finds the source
    /// changed since then lands and queries no more.
    /// </summary>
    public abstract class LinqServerModeCache {
        public readonly LinqServerModeCacheCreationArgs Args;
        /// <summary>
        /// The dictionary is keyed by criterion instance, and the shown criteria classes do not
        /// override Equals, so only the same instance reuses a compiled delegate.
        /// </summary>
        readonly Dictionary<CriteriaOperator, Delegate> evaluators = new Dictionary<CriteriaOperator, Delegate>();
        LinqServerModeListSourceGroupInfo totalGroupInfo;
        bool isLanded;

        protected LinqServerModeCache(LinqServerModeCacheCreationArgs args) {
            Args = args;
        }
        public bool IsLanded { get { return isLanded; } }
        public LinqServerModeListSourceGroupInfo TotalGroupInfo {
            get {
                if (totalGroupInfo == null) {
                    totalGroupInfo = new LinqServerModeListSourceGroupInfo(null);
                    totalGroupInfo.Level = -1;
                    // The total is counted once, and later changes to the source do not update it.
                    totalGroupInfo.ChildDataRowCount = Args.Q.Count();
                }
                return totalGroupInfo;
            }
        }
        public int Count() {
            return TotalGroupInfo.ChildDataRowCount;
        }
        /// <summary>
        /// The groups of the next sort column inside group, in row order.
        /// </summary>
        protected List<ListSourceGroupInfo> GetGroupInfo(LinqServerModeListSourceGroupInfo group) {
            if (group.ChildrenGroups == null) {
                List<ListSourceGroupInfo> children = new List<ListSourceGroupInfo>();
                // The root at level -1 picks sort description 0, so this may be called only on
                // nodes above the last sort level.
                LinqServerModeSortDescription sort = Args.SortDescription[group.Level + 1];
                int top = group.TopRecordIndex;
                foreach (object[] groupCount in AddGroupWhere(Args.Q, group).GroupCounts(sort.SortExpression, sort.IsDescending)) {
                    LinqServerModeListSourceGroupInfo child = new LinqServerModeListSourceGroupInfo(group);
                    child.Level = group.Level + 1;
                    child.GroupValue = groupCount[0];
                    child.ChildDataRowCount = (int)groupCount[1];
                    child.TopRecordIndex = top;
                    // With groups A = 0 of 2200 rows and A = 1 of 160 rows, the children get
                    // TopRecordIndex 0 and 2200, and the next child starts at 2360.
                    top += child.ChildDataRowCount;
                    children.Add(child);
                }
                group.ChildrenGroups = children;
            }
            return group.ChildrenGroups;
        }
        protected IQueryable AddGroupWhere(IQueryable q, LinqServerModeListSourceGroupInfo group) {
            // Here == builds a BinaryOperator criterion. With sort descriptions A then B, a
            // level-1 node with B = 2 under A = 0 appends Where(B == 2) and then Where(A == 0),
            // while the root adds nothing.
            for (LinqServerModeListSourceGroupInfo g = group; g.Level >= 0; g = g.Parent)
                q = q.AppendWhere(Args.SortDescription[g.Level].SortExpression == new OperandValue(g.GroupValue));
            return q;
        }
        protected object GetKeyFromRow(object row) {
            return EvaluateOnInstance(row, Args.KeyCriteria);
        }
        protected bool KeyEquals(object a, object b) {
            // The static object.Equals treats two nulls as equal and compares boxed keys by value.
            return Equals(a, b);
        }
        protected object EvaluateOnInstance(object row, CriteriaOperator criteria) {
            Delegate evaluator;
            if (!evaluators.TryGetValue(criteria, out evaluator)) {
                ParameterExpression p = Expression.Parameter(Args.Q.ElementType, "row");
                evaluator = Expression.Lambda(criteria.ToExpression(p), p).Compile();
                evaluators.Add(criteria, evaluator);
            }
            return evaluator.DynamicInvoke(row);
        }
        protected virtual void InconsistencyDetected() {
            isLanded = true;
        }
        protected virtual void CrashLanding(Exception ex) {
            isLanded = true;
        }
        public abstract object Indexer(int index);
        public abstract int GetRowIndexByKey(object key);
        public abstract int IndexOf(object value);
        public abstract bool Contains(object value);
        public virtual object GetRowKey(int index) {
            object row = Indexer(index);
            return row == null ? null : GetKeyFromRow(row);
        }
    }
}
