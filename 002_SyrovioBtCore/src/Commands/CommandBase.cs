/*
 * Two abstract Prism command bases: one takes a typed parameter and one takes none. Prism's
 * object-based Execute and CanExecute overrides forward to abstract members that subclasses
 * implement. The typed variant first checks that the incoming object fits T; if it does not,
 * execution is skipped and the command reports disabled. ObservesCanExecute compiles an expression
 * that, once set, is used instead of the subclass's CanExecute. ObservesProperty registers
 * properties whose changes should refresh the command's state.
 */
using Prism.Commands;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Syrovio.Bt.Core.Commands
{
    public abstract class CommandBase<T> : DelegateCommandBase
    {
        /// <summary>
        /// Stays null until ObservesCanExecute runs, so the subclass's CanExecute(T) decides until
        /// then.
        /// </summary>
        private Func<T, bool> _canExecuteMethod;

        public abstract void Execute(T parameter);
        public abstract bool CanExecute(T parameter);

        protected override void Execute(object parameter)
        {
            if (!IsValidParameter(parameter))
            {
                return;
            }

            Execute((T)parameter);
        }

        protected override bool CanExecute(object parameter)
        {
            if (!IsValidParameter(parameter))
            {
                return false;
            }

            // After ObservesCanExecute has been called, the compiled expression wins and
            // CanExecute(T) is never consulted.
            return _canExecuteMethod?.Invoke((T)parameter) ?? CanExecute((T)parameter);
        }

        private static bool IsValidParameter(object obj)
        {
            if (obj != null)
            {
                return obj is T;
            }

            var targetType = typeof(T);
            // Null counts as valid only when T can hold null: with T = int, a null parameter gives
            // false; with T = int? or any class, it gives true.
            return Nullable.GetUnderlyingType(targetType) is object || !targetType.GetTypeInfo().IsValueType;
        }

        public CommandBase<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public CommandBase<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            // The parameterless body is wrapped in a lambda with an extra T parameter named "o" so
            // it fits Func<T, bool>. The body never reads that parameter, so the result ignores
            // the command argument.
            Expression<Func<T, bool>> canExecutePredicate = Expression.Lambda<Func<T, bool>>(canExecuteExpression.Body, Expression.Parameter(typeof(T), "o"));

            _canExecuteMethod = canExecutePredicate.Compile();
            ObservesPropertyInternal(canExecuteExpression);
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
            // As in the typed variant, an observed expression replaces the virtual CanExecute,
            // which otherwise always returns true.
            return _canExecuteMethod?.Invoke() ?? CanExecute();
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
