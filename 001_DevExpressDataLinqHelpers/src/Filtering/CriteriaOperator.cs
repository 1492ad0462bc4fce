/*
 * Criteria form a tree that turns into a System.Linq.Expressions body over one row parameter.
 * Properties become member accesses, values become constants, and equality and IN nodes combine
 * their children's expressions. The == and != operators build BinaryOperator nodes instead of
 * comparing, so filters can be written as ordinary equality expressions.
 */
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Data.Filtering {
    /// <summary>
    /// A criterion over a row; ToExpression builds it for a LINQ provider.
    /// </summary>
    public abstract class CriteriaOperator {
        protected internal abstract Expression ToExpression(ParameterExpression row);

        /// <summary>
        /// This returns a criterion, not a bool, so a == b never tests identity, and comparing a
        /// criterion with null this way also builds a node.
        /// </summary>
        public static CriteriaOperator operator ==(CriteriaOperator left, CriteriaOperator right) {
            return new BinaryOperator(left, right, false);
        }
        public static CriteriaOperator operator !=(CriteriaOperator left, CriteriaOperator right) {
            return new BinaryOperator(left, right, true);
        }
    }
    public class OperandProperty : CriteriaOperator {
        public readonly string PropertyName;

        public OperandProperty(string propertyName) {
            PropertyName = propertyName;
        }
        protected internal override Expression ToExpression(ParameterExpression row) {
            // Throws when the row type has no property or field of this name.
            return Expression.PropertyOrField(row, PropertyName);
        }
    }
    public class OperandValue : CriteriaOperator {
        public readonly object Value;

        public OperandValue(object value) {
            Value = value;
        }
        protected internal override Expression ToExpression(ParameterExpression row) {
            // The constant is typed by the value's runtime type, or by object when the value is
            // null.
            return Expression.Constant(Value);
        }
    }
    public class BinaryOperator : CriteriaOperator {
        readonly CriteriaOperator left, right;
        readonly bool notEqual;

        public BinaryOperator(CriteriaOperator left, CriteriaOperator right, bool notEqual) {
            this.left = left;
            this.right = right;
            this.notEqual = notEqual;
        }
        protected internal override Expression ToExpression(ParameterExpression row) {
            Expression l = left.ToExpression(row);
            // The right side is converted to the left side's type because Expression.Equal needs
            // operands of one type; for example, an int constant against a long property becomes a
            // long.
            Expression r = Expression.Convert(right.ToExpression(row), l.Type);
            return notEqual ? Expression.NotEqual(l, r) : Expression.Equal(l, r);
        }
    }
    /// <summary>
    /// Matches rows whose left operand equals one of the operands; an empty list matches nothing.
    /// </summary>
    public class InOperator : CriteriaOperator {
        readonly CriteriaOperator left;
        readonly CriteriaOperator[] operands;

        public InOperator(CriteriaOperator left, CriteriaOperator[] operands) {
            this.left = left;
            this.operands = operands;
        }
        protected internal override Expression ToExpression(ParameterExpression row) {
            // For operands a and b the result is (false OrElse left == a) OrElse left == b, and
            // BinaryOperator builds each equality.
            return operands.Select(o => new BinaryOperator(left, o, false).ToExpression(row)).Aggregate((Expression)Expression.Constant(false), Expression.OrElse);
        }
    }
}
