/*
 * Both sort orders of the source are built once, at construction. Each applies the sort
 * descriptions in order and then the key as a final tie-breaker, which gives rows with unique keys
 * a single order.
 */
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Linq.Helpers {
    public class LinqServerModeSortDescription {
        public readonly CriteriaOperator SortExpression;
        public readonly bool IsDescending;

        public LinqServerModeSortDescription(CriteriaOperator sortExpression, bool isDescending) {
            SortExpression = sortExpression;
            IsDescending = isDescending;
        }
    }
    /// <summary>
    /// Q is the source sorted by the sort descriptions and then by the key; QReversed flips every
    /// direction. The first GroupByCount sort descriptions group.
    /// </summary>
    public class LinqServerModeCacheCreationArgs {
        public readonly IQueryable Q;
        public readonly IQueryable QReversed;
        public readonly CriteriaOperator KeyCriteria;
        public readonly LinqServerModeSortDescription[] SortDescription;
        public readonly int GroupByCount;

        public LinqServerModeCacheCreationArgs(IQueryable source, CriteriaOperator keyCriteria, LinqServerModeSortDescription[] sortDescription, int groupByCount) {
            KeyCriteria = keyCriteria;
            SortDescription = sortDescription;
            GroupByCount = groupByCount;
            Q = Sort(source, false);
            QReversed = Sort(source, true);
        }
        IQueryable Sort(IQueryable q, bool reversed) {
            // IsDescending != reversed flips each direction when reversed is true. Only the first
            // description uses OrderBy, and the rest use ThenBy.
            for (int i = 0; i < SortDescription.Length; i++)
                q = q.OrderBy(SortDescription[i].SortExpression, SortDescription[i].IsDescending != reversed, i == 0);
            // The key sorts ascending in Q and descending in QReversed, and it starts the chain
            // itself when there are no sort descriptions.
            return q.OrderBy(KeyCriteria, reversed, SortDescription.Length == 0);
        }
    }
}
