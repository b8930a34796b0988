/*
 * Binds one property of an "actual" object and reports whether it differs from the same property
 * on a "reference" object, with change notifications from Prism's BindableBase. The getter is
 * compiled from the lambda, and the setter is built from the property name through
 * ExpressionHelper. Both objects are fetched through delegates on each access, so the host objects
 * may be swapped underneath. A write goes to the actual object, runs the optional update callback
 * and rolls back if that throws, then raises notifications.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Prism.Mvvm;
using System;
using System.Linq.Expressions;

namespace Syrovio.Xamarin.Core.Utils
{
    public class ConfigurationModifyProperty<T> : ModifyProperty<Configuration, T>
    {
        public ConfigurationModifyProperty(Func<Configuration> getActualConfiguration, Func<Configuration> getReferenceConfiguration, Expression<Func<Configuration, T>> propertyExpression, Action<T> onUpdate = null) : base(getActualConfiguration, getReferenceConfiguration, propertyExpression, onUpdate)
        {
        }
    }

    /// <summary>
    /// Class joining varaible name with its accessing method
    /// </summary>
    public class ModifyProperty<TPropertyHost, TProperty> : BindableBase, IModifyProperty
    {
        private readonly Action<TPropertyHost, TProperty> _propertySetter;
        private readonly Func<TPropertyHost, TProperty> _propertyGetter;
        private readonly Func<TPropertyHost> _getReferenceObject;
        private readonly Func<TPropertyHost> _getActualObject;

        private readonly Action<TProperty> _onUpdate;

        private readonly string _propertyName;

        /// <summary>
        /// Wraps fixed objects in lambdas so both constructors share one path.
        /// </summary>
        public ModifyProperty(TPropertyHost actualObject, TPropertyHost referenceObject, Expression<Func<TPropertyHost, TProperty>> propertyExpression, Action<TProperty> onUpdate = null) : 
            this(() => actualObject, () => referenceObject, propertyExpression, onUpdate)
        {
        }

        public ModifyProperty(Func<TPropertyHost> getActualObject, Func<TPropertyHost> getReferenceObject, Expression<Func<TPropertyHost, TProperty>> propertyExpression, Action<TProperty> onUpdate = null)
        {
            if (getActualObject == null)
                throw new ArgumentNullException("getActualObject");

            if (getReferenceObject == null)
                throw new ArgumentNullException("getReferenceObject");

            if (propertyExpression == null)
                throw new ArgumentNullException("propertyExpression");

            _onUpdate = onUpdate;

            _getActualObject = getActualObject;
            _getReferenceObject = getReferenceObject;

            _propertyGetter = propertyExpression.Compile();
            // Resolves to the generic GetPropertyName overload, which throws
            // InvalidOperationException for a nested path such as x => x.A.B. The setter uses
            // Expression.Property, so the member must be a property on TPropertyHost, not a field.
            _propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            _propertySetter = ExpressionHelper.GetPropertySetter<TPropertyHost, TProperty>(_propertyName);
        }

        /// <summary>
        /// The delegate runs on each access, so one getter call may see different objects if the
        /// source changes in between.
        /// </summary>
        private TPropertyHost ActualObject => _getActualObject.Invoke();

        private TPropertyHost ReferenceObject => _getReferenceObject.Invoke();

        public TProperty Value
        {
            get
            {
                // Returns default(TProperty) while no actual object is available.
                return ActualObject != null ? _propertyGetter.Invoke(ActualObject) : default(TProperty);
            }
            set
            {
                UpdateValue(value);
            }
        }

        public bool IsModified
        {
            get
            {
                // Without both objects, nothing counts as modified.
                if(ActualObject == null || ReferenceObject == null) { return false; }

                var referenceValue = _propertyGetter.Invoke(ReferenceObject);;

                // With a null reference value, the property is modified exactly when the actual
                // value is non-null.
                if (referenceValue == null) { return _propertyGetter.Invoke(ActualObject) != null; }

                var actualValue = _propertyGetter.Invoke(ActualObject);

                // Static object.Equals uses the value's own Equals, so two boxed ints of 5 compare
                // equal.
                return !Equals(actualValue, referenceValue);

            }
        }

        private void UpdateValue(TProperty value)
        {
            // With no actual object, the write is dropped and no notification is raised.
            if (ActualObject == null) { return; }

            var currentValue = _propertyGetter.Invoke(ActualObject);

            // Writing the current value again neither calls the update callback nor raises events.
            if (Equals(value, currentValue))
                return;

            SetPropertyValue(ActualObject, value);

            // The callback runs after the new value is already on the object. If it throws, the
            // warning is tracked and the old value is written back, yet both notifications below
            // still fire.
            try
            {
                _onUpdate?.Invoke(value);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, $"_onUpdate");

                SetPropertyValue(ActualObject, currentValue);
            }

            RaisePropertyChanged(nameof(IsModified));
            RaisePropertyChanged(nameof(Value));
        }

        private void SetPropertyValue(TPropertyHost target, TProperty value)
        {
            _propertySetter(target, value);
        }
    }
}
