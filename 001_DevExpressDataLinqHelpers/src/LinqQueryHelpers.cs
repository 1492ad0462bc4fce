/*
 * Each helper wraps the query's expression in a call to a System.Linq.Queryable method and hands
 * it to the query's own provider. The query stays deferred until it is enumerated or, for Count,
 * executed. Lambdas come from a criterion's ToExpression over a fresh parameter of the current
 * element type.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Linq.Helpers {
    /// <summary>
    /// Queries on a non-generic IQueryable, built with System.Linq.Expressions so that they run on
    /// any LINQ provider.
    /// </summary>
    public static class LinqQueryHelpers {
        public static IQueryable AppendWhere(this IQueryable q, CriteriaOperator criteria) {
            return Call(q, "Where", criteria.ToExpression);
        }
        public static IQueryable MakeSelect(this IQueryable q, CriteriaOperator criteria) {
            return Call(q, "Select", criteria.ToExpression);
        }
        public static IQueryable OrderBy(this IQueryable q, CriteriaOperator criteria, bool descending, bool first) {
            // Expression.Call finds ThenBy only when q.Expression is already an ordered query, so
            // first must be true for the first ordering of a chain.
            return Call(q, (first ? "OrderBy" : "ThenBy") + (descending ? "Descending" : ""), criteria.ToExpression);
        }
        public static IQueryable Take(this IQueryable q, int count) {
            return q.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Take", new[] { q.ElementType }, q.Expression, Expression.Constant(count)));
        }
        public static int Count(this IQueryable q) {
            return (int)q.Provider.Execute(Expression.Call(typeof(Queryable), "Count", new[] { q.ElementType }, q.Expression));
        }
        /// <summary>
        /// Groups by criteria, ordered by the group value; each element is { group value, row count }.
        /// </summary>
        public static IQueryable GroupCounts(this IQueryable q, CriteriaOperator criteria, bool descending) {
            // This is saved because after GroupBy the element type is a grouping, while
            // Enumerable.Count below needs the row type as its type argument.
            Type rowType = q.ElementType;
            q = Call(q, "GroupBy", criteria.ToExpression).OrderBy(new OperandProperty("Key"), descending, true);
            return Call(q, "Select", g => Expression.NewArrayInit(typeof(object),
                Expression.Convert(Expression.Property(g, "Key"), typeof(object)),
                Expression.Convert(Expression.Call(typeof(Enumerable), "Count", new[] { rowType }, g), typeof(object))));
        }
        static IQueryable Call(IQueryable q, string method, Func<ParameterExpression, Expression> body) {
            ParameterExpression row = Expression.Parameter(q.ElementType, "row");
            LambdaExpression lambda = Expression.Lambda(body(row), row);
            // Where takes only the source type as a type argument, while Select, GroupBy and the
            // ordering methods also take the lambda's result type.
            Type[] types = method == "Where" ? new[] { q.ElementType } : new[] { q.ElementType, lambda.Body.Type };
            // Quote passes the lambda as an expression tree, because Queryable methods take
            // Expression<Func<...>> rather than a delegate.
            return q.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, types, q.Expression, Expression.Quote(lambda)));
        }
    }
}
