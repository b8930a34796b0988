// Stand-in for Prism.Core (Commands/DelegateCommandBase): an ICommand whose CanExecuteChanged is raised on
// request and whenever a property it observes (ObservesPropertyInternal) changes on its owner.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
            {
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Raises CanExecuteChanged when the property the expression reads (owner.Property) changes.</summary>
        protected internal void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body is UnaryExpression unary ? unary.Operand : propertyExpression.Body;
            if (!(body is MemberExpression member) || member.Expression == null)
            {
                throw new ArgumentException("The expression must read a property of an object", nameof(propertyExpression));
            }
            // The owner is read only once, so if the chain later leads to another object, this
            // stub still listens to the old one; Prism follows every link of the chain.
            var owner = Expression.Lambda(member.Expression).Compile().DynamicInvoke() as INotifyPropertyChanged;
            if (owner == null)
            {
                return;
            }
            var propertyName = member.Member.Name;
            // This stub does not refuse a property that is observed twice, so each change raises
            // the event twice; Prism throws ArgumentException.
            owner.PropertyChanged += (sender, args) =>
            {
                if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == propertyName)
                {
                    RaiseCanExecuteChanged();
                }
            };
        }
    }
}
