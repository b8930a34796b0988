/*
 * Two abstract bases over Prism's DelegateCommandBase that let subclasses write typed or
 * parameterless Execute and CanExecute methods instead of the object-based overrides. The generic
 * base checks that an incoming object fits T before casting it and calling the typed method. The
 * parameterless base ignores the parameter. Both offer ObservesProperty and ObservesCanExecute,
 * which pass the expressions to Prism's property observation. Once ObservesCanExecute has been
 * called, its compiled expression takes the place of the subclass's CanExecute.
 */
using System;

using System.Linq.Expressions;
using System.Reflection;
using Prism.Commands;

namespace Syrovio.Xamarin.Core.Commands
{
    public abstract class CommandBase<T> : DelegateCommandBase
    {
        private Func<T, bool> _canExecuteMethod;

        public abstract void Execute(T parameter);

        public abstract bool CanExecute(T parameter);

        protected override void Execute(object parameter)
        {
            // A parameter of the wrong type is ignored without any error, so the typed Execute is
            // never called with it.
            if (IsValidParameter(parameter))
            {
                Execute((T)parameter);
            }
        }

        protected override bool CanExecute(object parameter)
        {
            // A parameter that fails the type check always disables the command. Otherwise an
            // observed expression, when present, takes precedence over the subclass's CanExecute.
            return IsValidParameter(parameter) ? (_canExecuteMethod != null ? _canExecuteMethod((T)parameter) : CanExecute((T)parameter)) : false;
        }

        /// <summary>
        /// A non-null object is valid only if it is a T. Null is valid only when T is a reference
        /// type or a Nullable type. For example, null with T = int gives false, null with T = int?
        /// gives true, and null with T = Scene gives true, so a typed override can still receive
        /// null.
        /// </summary>
        private static bool IsValidParameter(object obj)
        {
            if (obj != null)
                return obj is T;
            var type = typeof(T);
            return Nullable.GetUnderlyingType(type) != null || !type.GetTypeInfo().IsValueType;
        }

        public CommandBase<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            this.ObservesPropertyInternal<TType>(propertyExpression);
            return this;
        }

        public CommandBase<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            // The expression body is wrapped in a new lambda whose parameter o of type T goes
            // unused, so the observed condition ignores the command parameter.
            var objectExpression = Expression.Lambda<Func<T, bool>>((Expression)canExecuteExpression.Body, Expression.Parameter(typeof(T), "o"));
            this._canExecuteMethod = objectExpression.Compile();
            this.ObservesPropertyInternal<bool>(canExecuteExpression);
            return this;
        }
    }

    public abstract class CommandBase : DelegateCommandBase
    {
        private Func<bool> _canExecuteMethod;

        public abstract void Execute();

        public virtual bool CanExecute()
        {
            return true;
        }

        protected override void Execute(object parameter)
        {
            Execute();
        }

        protected override bool CanExecute(object parameter)
        {
            // A compiled expression from ObservesCanExecute, once set, always replaces the virtual
            // CanExecute.
            return _canExecuteMethod != null ? _canExecuteMethod() : CanExecute();
        }

        public CommandBase ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public CommandBase ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }
}
