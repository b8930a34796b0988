using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Syrovio.Xamarin.Core.Utils
{
    public static class ExpressionHelper
    {
        private static readonly string ShouldNotBeNull = "{0} should not be null!";

        /// <summary>
        /// Gets the member path for a property / field access expression.
        /// NOTE: This method is CPU expensive, so in critical paths, the result should be cached!
        /// </summary>
        /// <param name="lambdaExpression">The lambda expression to check.</param>
        /// <returns>A string representing the member path, e.g. PropertyA.PropertyA.PropertyB.</returns>
        /// <typeparam name="T">The parameter type of the expression (most often type of sender)</typeparam>
        public static string GetMemberPath<T>(Expression<Func<T, object>> lambdaExpression, out Type propertyType)
        {
            MemberExpression memberExpression = GetMemberExpression(lambdaExpression);

            var path = memberExpression.Member.Name;
            propertyType = memberExpression.Type;

            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                var nestedMemberNames = new Stack<string>();
                nestedMemberNames.Push(path);

                Expression nestedExpression = memberExpression.Expression;

                while (nestedExpression.NodeType == ExpressionType.MemberAccess)
                {
                    memberExpression = (MemberExpression)nestedExpression;
                    nestedMemberNames.Push(memberExpression.Member.Name);
                    nestedExpression = memberExpression.Expression;
                }

                if (nestedExpression.NodeType != ExpressionType.Parameter)
                {
                    throw new NotImplementedException();
                }

                var stringBuilder = new StringBuilder();
                while (nestedMemberNames.Count != 0)
                {
                    stringBuilder.Append(nestedMemberNames.Pop());
                    stringBuilder.Append('.');
                }
                stringBuilder.Remove(stringBuilder.Length - 1, 1); // remove the trailing '.'
                path = stringBuilder.ToString();
            }

            return path;
        }

        /// <summary>
        /// Gets the name of the "property" path using an expression like this: () =&gt; SettingsPage.Property;.
        /// </summary>
        /// <returns>The property name.</returns>
        /// <param name="propertyExpression">Property expression.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return GetPropertyName((LambdaExpression)propertyExpression);
        }

        /// <summary>
        /// Gets the name of the "property" path using an expression like this: () =&gt; SettingsPage.Property;.
        /// </summary>
        /// <returns>The property name.</returns>
        /// <param name="propertyExpression">The lambda expression.</param>
        public static string GetPropertyName(LambdaExpression propertyExpression)
        {
            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");

            return GetMemberExpression(propertyExpression).Member.Name;
        }

        /// <summary>
        /// Get the name of a property / field
        /// </summary>
        /// <typeparam name="T">The type on which the property / field is available</typeparam>
        /// <param name="lambdaExpression">The lambda expression to get the name from</param>
        /// <returns>Name of property</returns>
        public static string GetPropertyName<T>(Expression<Func<T, object>> lambdaExpression)
        {
            return GetPropertyName<T, object>(lambdaExpression);
        }

        /// <summary>
        /// Get the name of a property / field
        /// </summary>
        /// <typeparam name="T">The type on which the property / field is available</typeparam>
        /// <typeparam name="TResult">The output type of the expression</typeparam>
        /// <param name="lambdaExpression">The lambda expression to get the name from</param>
        /// <returns>Name of property</returns>
        public static string GetPropertyName<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            MemberExpression memberExpression = GetMemberExpression(lambdaExpression);

            var memberName = memberExpression.Member.Name;

            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                throw new InvalidOperationException();
            }

            return memberName;
        }

        ///<param name="lambdaExpression">The lambda expression.</param>
        private static MemberExpression GetMemberExpression(LambdaExpression lambdaExpression, bool throwIfPropertyIsStatic = false)
        {
            if (lambdaExpression == null)
                throw new ArgumentNullException("lambdaExpression");

            var memberExpression = lambdaExpression.Body as MemberExpression;

            if (memberExpression == null)
            {
                var unaryExpression = lambdaExpression.Body as UnaryExpression;

                if (unaryExpression == null)
                {
                    throw new NotImplementedException();
                }

                memberExpression = unaryExpression.Operand as MemberExpression;

                if (memberExpression == null)
                {
                    throw new ArgumentException("Expression is not a member access expression", "lambdaExpression");
                }
            }

            return memberExpression;
        }

        /// <summary>
        /// Get the member info for a given expression
        /// </summary>
        ///<param name="lambdaExpression">The expression to get the member info from.</param>
        /// <typeparam name="T">The type on which the property / field is available</typeparam>
        /// <typeparam name="TResult">The output type of the expression</typeparam>
        /// <returns>Member info of member in expression</returns>
        public static MemberInfo GetMemberInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            return GetMemberExpression(lambdaExpression).Member;
        }

        /// <summary>
        /// Get the property info from an expression
        /// </summary>
        /// <typeparam name="T">The type on which the property / field is available</typeparam>
        /// <typeparam name="TResult">The output type of the expression</typeparam>
        /// <param name="lambdaExpression">The expression to get the property info from.</param>
        /// <returns>The property info for a property or field</returns>
        public static PropertyInfo GetPropertyInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var memberInfo = GetMemberInfo(lambdaExpression);
            var result = memberInfo as PropertyInfo;
            if (result == null)
            {
                throw new InvalidOperationException("The provided lambda expression is not a property expression!");
            }

            return result;
        }

        /// <summary>
        /// Make a function for reading a given property.
        /// </summary>
        /// <param name="obj">The object with the given property.</param>
        /// <param name="memberName">The name of the member.</param>
        /// <returns>A function, that on invoke, reads the property or field.</returns>
        public static Func<object, object> GetMemberFunction(object obj, string memberName)
        {
            var constExpr = Expression.Constant(obj);

            var propertyOrFieldExpr = Expression.PropertyOrField(constExpr, memberName);
            var parameterExpr = Expression.Parameter(typeof(object), "x");
            var lambdaExpr = Expression.Lambda<Func<object, object>>(Expression.Convert(propertyOrFieldExpr, typeof(object)), parameterExpr);
            return lambdaExpr.Compile();
        }

        /// <summary>
        /// Gets a Property Setter
        /// </summary>
        /// <typeparam name="TObject">The parent object type</typeparam>
        /// <typeparam name="TProperty">The property type</typeparam>
        /// <param name="propertyName">The name of the property to set</param>
        /// <returns>
        /// An Action that will set the property value for the provided object instance passed into the delegate
        /// </returns>
        public static Action<TObject, TProperty> GetPropertySetter<TObject, TProperty>(string propertyName)
        {
            // the input parameter we will pass to our expression
            var objParameter = Expression.Parameter(typeof(TObject));
            var propValueParameter = Expression.Parameter(typeof(TProperty), propertyName);

            var setExpression = Expression.Assign(Expression.Property(objParameter, propertyName), propValueParameter);

            var action = Expression.Lambda<Action<TObject, TProperty>>(setExpression, objParameter, propValueParameter);

            return action.Compile();
        }
    }
}
