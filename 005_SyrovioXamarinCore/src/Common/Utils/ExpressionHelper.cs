/*
 * Reads member names and dotted member paths out of lambda expressions, and compiles small getter
 * and setter delegates from member names. Every lambda-reading method goes through
 * GetMemberExpression. It accepts a body that is a member access, or a unary node wrapping one,
 * such as the Convert added when a value-type member is returned as object. The name and path
 * methods then differ only in how they treat members nested under other members.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;
using System.Text;

namespace Syrovio.Xamarin.Core.Common.Utils
{
    public static class ExpressionHelper
    {
        private static readonly string ShouldNotBeNull = "{0} should not be null!";

        /// <summary>
        /// Builds the full path from the lambda parameter down to the accessed member, and reports
        /// the type of that last member through propertyType. Example: x =&gt; x.Room.Lamp.Name
        /// yields Room.Lamp.Name, with the type of Name.
        /// </summary>
        public static string GetMemberPath<T>(Expression<Func<T, object>> lambdaExpression, out Type propertyType)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);
            string path = memberExpression.Member.Name;
            propertyType = memberExpression.Type;

            #region Evaluate child properties at any level

            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                // The walk goes from the leaf toward the parameter, so a stack reverses the order.
                // Name, Lamp and Room are pushed in that order and popped as Room, Lamp, Name.
                var properties = new Stack<string>();
                properties.Push(path);
                var expression = memberExpression.Expression;
                while (expression.NodeType == ExpressionType.MemberAccess)
                {
                    memberExpression = (MemberExpression)expression;
                    properties.Push(memberExpression.Member.Name);

                    expression = memberExpression.Expression;
                }

                // A chain whose root is not the lambda parameter, such as a captured variable,
                // throws here.
                if (expression.NodeType != ExpressionType.Parameter)
                {
                    throw new NotImplementedException();
                }

                var pathBuilder = new StringBuilder();
                while (properties.Count != 0)
                {
                    pathBuilder.Append(properties.Pop());
                    pathBuilder.Append('.');
                }
                // Drops the dot appended after the last name. The stack held at least two names,
                // so the builder is never empty here.
                pathBuilder.Remove(pathBuilder.Length - 1, 1);
                path = pathBuilder.ToString();
            }

            #endregion

            return path;
        }

        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return GetPropertyName((LambdaExpression)propertyExpression);
        }

        public static string GetPropertyName(LambdaExpression propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = GetMemberExpression(propertyExpression);

            return memberExpression.Member.Name;
        }

        public static string GetPropertyName<T>(Expression<Func<T, object>> lambdaExpression)
        {
            return GetPropertyName<T, object>(lambdaExpression);
        }

        /// <summary>
        /// Accepts only a direct member of the parameter. For x =&gt; x.Room.Name the inner access
        /// is itself a member access, so an InvalidOperationException is thrown.
        /// </summary>
        public static string GetPropertyName<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);

            string propertyName = memberExpression.Member.Name;
            if (memberExpression.Expression.NodeType == ExpressionType.MemberAccess)
            {
                throw new InvalidOperationException();
            }

            return propertyName;
        }

        /// <summary>
        /// Unwraps at most one unary node. A body that is neither a member access nor a unary node
        /// throws NotImplementedException, and a unary node around anything other than a member
        /// access throws ArgumentException.
        /// </summary>
        static MemberExpression GetMemberExpression(LambdaExpression lambdaExpression, bool throwIfPropertyIsStatic = false)
        {
            if (lambdaExpression == null)
            {
                throw new ArgumentNullException("lambdaExpression");
            }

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

        public static MemberInfo GetMemberInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            var memberExpression = GetMemberExpression(lambdaExpression);

            return memberExpression.Member;
        }

        public static PropertyInfo GetPropertyInfo<T, TResult>(Expression<Func<T, TResult>> lambdaExpression)
        {
            // Field accesses pass GetMemberInfo but fail this cast, so they throw here.
            var member = GetMemberInfo(lambdaExpression) as PropertyInfo;
            if (member == null)
            {
                throw new InvalidOperationException("The provided lambda expression is not a property expression!");
            }

            return member;
        }

        /// <summary>
        /// The object is embedded as a constant, so the compiled function always reads memberName
        /// from obj. PropertyOrField throws at build time when obj's type has no such member.
        /// </summary>
        public static Func<object, object> GetMemberFunction(object obj, string memberName)
        {
            var constantExpression = Expression.Constant(obj);
            var member = Expression.PropertyOrField(constantExpression, memberName);
            var parameter = Expression.Parameter(typeof(object), "x");

            return Expression.Lambda<Func<object, object>>(
                    Expression.Convert(member, typeof(object)),
                    parameter).Compile();
        }

        /// <summary>
        /// Compiles a delegate that assigns its second argument to the named property of its first.
        /// Expression.Property throws at build time when TObject has no such property, and Assign
        /// requires TProperty to be assignable to that property's type.
        /// </summary>
        public static Action<TObject, TProperty> GetPropertySetter<TObject, TProperty>(string propertyName)
        {
            var objectType = Expression.Parameter(typeof(TObject));
            var propertyValue = Expression.Parameter(typeof(TProperty), propertyName);
            var result =
                Expression.Lambda<Action<TObject, TProperty>>
                (
                    Expression.Assign
                    (
                        Expression.Property
                        (
                            objectType,
                            propertyName
                        ),
                        propertyValue
                    ),
                    objectType,
                    propertyValue
                );

            return result.Compile();
        }
    }
}
