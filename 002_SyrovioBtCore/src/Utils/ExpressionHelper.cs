using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Syrovio.Bt.Core.Utils
{
    public static class ExpressionHelper
    {
        #region Constants and Fields

        private static readonly string ShouldNotBeNull = "{0} should not be null!";

        #endregion

        /// <summary>
        /// Returns the full path of the lambda expression. (i.e. 'Property.Property')
        /// </summary>
        /// <param name="lambdaExpression">
        /// The lambda expression.
        /// Property expression.
        /// </param>
        /// <param name="propertyType"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns>
        /// The  full path as <see cref="string"/>.
        /// </returns>
        public static string GetMemberPath<T>(Expression<Func<T, object>> lambdaExpression, out Type propertyType)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);

            var path = memberExpression.Member.Name;

            propertyType = memberExpression.Type;

            // try to compose the full path of the attribute when it has been embedded -> a.b.Value
            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                var stack = new Stack<string>();

                stack.Push(path);

                Expression exp = memberExpression.Expression;

                while (exp.NodeType == ExpressionType.MemberAccess)
                {
                    memberExpression = (MemberExpression)exp;

                    stack.Push(memberExpression.Member.Name);

                    exp = memberExpression.Expression;
                }

                if (exp.NodeType != ExpressionType.Parameter)
                {
                    throw new NotImplementedException();
                }

                var stringBuilder = new StringBuilder();

                while (stack.Count != 0)
                {
                    stringBuilder.Append(stack.Pop());
                    stringBuilder.Append('.');
                }

                // remove the last point in the ToString()
                stringBuilder.Remove(stringBuilder.Length - 1, 1);

                path = stringBuilder.ToString();
            }

            return path;
        }

        /// <summary>Gets the name of a property.</summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The name of the property.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="propertyExpression"/> is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="propertyExpression"/> is not a valid property expression.</exception>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return GetPropertyName((LambdaExpression)propertyExpression);
        }

        /// <summary>Gets the name of a property.</summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The name of the property.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="propertyExpression"/> is null.</exception>
        /// <exception cref="ArgumentException">If <paramref name="propertyExpression"/> is not a valid property expression.</exception>
        public static string GetPropertyName(LambdaExpression propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            MemberExpression memberExpression = GetMemberExpression(
                propertyExpression,
                false);

            return memberExpression.Member.Name;
        }

        /// <summary>
        /// Returns the name of a property.
        /// </summary>
        /// <param name="lambdaExpression">
        /// The lambda expression.
        /// Property expression.
        /// </param>
        /// <typeparam name="T"></typeparam>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string GetPropertyName<T>(Expression<Func<T, object>> lambdaExpression)
        {
            return GetPropertyName<T, object>(lambdaExpression);
        }

        /// <summary>
        /// Returns the name of a property.
        /// </summary>
        /// <param name="lambdaExpression">
        /// The lambda expression.
        /// Property expression.
        /// </param>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string GetPropertyName<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            MemberExpression memberExpression = GetMemberExpression(lambdaExpression);

            var result = memberExpression.Member.Name;

            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                throw new InvalidOperationException();
            }

            return result;
        }

        #region Private

        private static MemberExpression GetMemberExpression(LambdaExpression lambdaExpression, bool throwIfPropertyIsStatic = false)
        {
            if (lambdaExpression == null)
            {
                throw new ArgumentNullException(nameof(lambdaExpression));
            }

            if (!(lambdaExpression.Body is MemberExpression memberExpression))
            {
                if (!(lambdaExpression.Body is UnaryExpression unaryExpression))
                {
                    throw new NotImplementedException();
                }

                memberExpression = unaryExpression.Operand as MemberExpression;

                if (memberExpression == null)
                {
                    throw new ArgumentException("Expression is not a member access expression", nameof(lambdaExpression));
                }
            }

            return memberExpression;
        }

        #endregion

        public static MemberInfo GetMemberInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            return GetMemberExpression(lambdaExpression).Member;
        }

        public static PropertyInfo GetPropertyInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var propertyInfo = GetMemberInfo(lambdaExpression) as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new InvalidOperationException("The provided lambda expression is not a property expression!");
            }
            else
            {
                return propertyInfo;
            }
        }

        public static Func<object, object> GetMemberFunction(object obj, string memberName)
        {
            var memberExpression = Expression.PropertyOrField(Expression.Constant(obj), memberName);
            var paramExpression = Expression.Parameter(typeof(object), "x");

            return Expression.Lambda<Func<object, object>>(Expression.Convert(memberExpression, typeof(object)), paramExpression).Compile();
        }

        public static Action<TObject, TProperty> GetPropertySetter<TObject, TProperty>(string propertyName)
        {
            ParameterExpression objectParameterExpression = Expression.Parameter(typeof(TObject));
            ParameterExpression valueParameterExpression = Expression.Parameter(typeof(TProperty), propertyName);

            MemberExpression propertyExpression = Expression.Property(objectParameterExpression, propertyName);
            BinaryExpression assigment = Expression.Assign(
                propertyExpression,
                valueParameterExpression);

            Expression<Action<TObject, TProperty>> lambda = Expression.Lambda<Action<TObject, TProperty>>(
                assigment,
                objectParameterExpression,
                valueParameterExpression);

            return lambda.Compile();
        }
    }
}
