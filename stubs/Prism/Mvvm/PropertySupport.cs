// Stand-in for Prism 5: Microsoft.Practices.Prism.Mvvm.PropertySupport, the name of the property a
// `() => Property` expression reads.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.Mvvm
{
    public static class PropertySupport
    {
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", "propertyExpression");
            }
            PropertyInfo property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The member access expression does not access a property.", "propertyExpression");
            }
            if (property.GetGetMethod(true).IsStatic)
            {
                throw new ArgumentException("The referenced property is a static property.", "propertyExpression");
            }
            return memberExpression.Member.Name;
        }
    }
}
