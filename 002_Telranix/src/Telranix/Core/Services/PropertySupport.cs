using System;
using System.Linq.Expressions;

namespace Telranix.Core.Services
{
    public static class PropertySupport
    {
        /// <summary>
        /// Name of the member that a property expression reads; a boxed value type read is
        /// wrapped in a Convert node, which is unwrapped first.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            UnaryExpression convert = body as UnaryExpression;
            if (convert != null && convert.NodeType == ExpressionType.Convert)
            {
                body = convert.Operand;
            }
            MemberExpression member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must read a property.", "property");
            }
            return member.Member.Name;
        }
    }
}
