/*
 * Wraps one property of a host object for two-way binding and change tracking. Value reads and
 * writes the property on the actual object, and IsModified compares it with the same property on a
 * reference object. Both hosts are fetched through lambdas on every access, so replacing the
 * object behind a lambda takes effect without rebuilding the wrapper. A write goes through a
 * compiled setter and then an optional callback, and if the callback throws, the old value is
 * written back. ConfigurationModifyProperty fixes the host type to Configuration.
 */
using System;
using System.Linq.Expressions;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Helpers;
using Prism.Mvvm;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Implementation of a two-way property pointing somewhere from the source object.
    /// </summary>
    public class ConfigurationModifyProperty<T> : ModifyProperty<global::Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.Configuration, T>
    {
        /// <summary>
        /// Constructor with PropertySource and ReferenceSource for comparison.
        /// </summary>
        public ConfigurationModifyProperty(
            Func<global::Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.Configuration> getActualConfiguration, 
            Func<global::Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.Configuration> getReferenceConfiguration, 
            Expression<Func<global::Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration.Configuration, T>> propertyExpression,
            Action<T> onUpdate = null) : base(getActualConfiguration, getReferenceConfiguration, propertyExpression, onUpdate)
        {
        }
    }

    /// <summary>
    /// Implementation of a two-way property pointing somewhere from the source object.
    /// </summary>
    public class ModifyProperty<TPropertyHost, TProperty> : BindableBase, IModifyProperty
    {
        #region Fields

        /// <summary>
        /// Built from the property name alone, so it can only assign a settable property declared
        /// on the host.
        /// </summary>
        private readonly Action<TPropertyHost, TProperty> _propertySetter;

        /// <summary>
        /// Compiled from the whole expression and used to read both the actual and the reference
        /// object.
        /// </summary>
        private readonly Func<TPropertyHost, TProperty> _propertyGetter;

        private readonly Func<TPropertyHost> _getReferenceObject;

        /// <summary>
        /// Each call may return null, and Value, IsModified and UpdateValue all treat that as
        /// nothing to read or write.
        /// </summary>
        private readonly Func<TPropertyHost> _getActualObject;

        /// <summary>
        /// Optional and run only after a write that really changes the value. If it throws, that
        /// write is undone.
        /// </summary>
        private readonly Action<TProperty> _onUpdate;

        private readonly string _propertyName;

        #endregion

        /// <summary>
        /// Constructor with PropertySource and ReferenceSource for comparison.
        /// </summary>
        public ModifyProperty(TPropertyHost actualObject, TPropertyHost referenceObject, 
            Expression<Func<TPropertyHost, TProperty>> propertyExpression, Action<TProperty> onUpdate = null) 
            : this(()=> actualObject, () => referenceObject, propertyExpression, onUpdate)
        { }

        /// <summary>
        /// Constructor with LAMBDA getters that returns PropertySource and ReferenceSource.
        /// </summary>
        public ModifyProperty(Func<TPropertyHost> getActualObject, Func<TPropertyHost> getReferenceObject, Expression<Func<TPropertyHost, TProperty>> propertyExpression, Action<TProperty> onUpdate = null)
        {
            if (getActualObject == null)
                throw new ArgumentNullException(nameof(getActualObject));

            if (getReferenceObject == null)
                throw new ArgumentNullException(nameof(getReferenceObject));

            if (propertyExpression == null)
                throw new ArgumentNullException(nameof(propertyExpression));

            _onUpdate = onUpdate;
            _getActualObject = getActualObject;
            _getReferenceObject = getReferenceObject;

            _propertyGetter = propertyExpression.Compile();
            // The name must come first because the setter is built from it. A nested path such as
            // x => x.A.B makes GetPropertyName throw InvalidOperationException, and a body that is
            // not a member access throws as well.
            _propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            _propertySetter = ExpressionHelper.GetPropertySetter<TPropertyHost, TProperty>(_propertyName);
        }

        #region Properties

        /// <summary>
        /// The source object from we get the value.
        /// </summary>
        private TPropertyHost ActualObject => _getActualObject();

        /// <summary>
        /// The object where the property is comparing to.
        /// </summary>
        private TPropertyHost ReferenceObject => _getReferenceObject();

        /// <summary>
        /// Property value.
        /// </summary>
        public virtual TProperty Value
        {
            get
            {
                // Without an actual object the value is default(TProperty), which is 0 for int and
                // null for reference types.
                if (ActualObject == null)
                    return default(TProperty);

                return _propertyGetter(ActualObject);
            }
            set
            {
                UpdateValue(value);
            }
        }

        /// <summary>
        /// Compare the reference to the actual input value.
        /// </summary>
        public bool IsModified
        {
            get
            {
                if(ActualObject == null || ReferenceObject == null)
                    return false;

                // A null reference value counts as modified only when the actual value is not
                // null. A null actual value against a non-null reference counts as modified.
                // Otherwise Equals decides, so a reference of 10 and an actual of 12 give true.
                TProperty referenceValue = _propertyGetter(ReferenceObject);
                if (referenceValue == null)
                    return _propertyGetter(ActualObject) != null;

                TProperty actualValue = _propertyGetter(ActualObject);
                if (actualValue == null)
                    return true;

                return !actualValue.Equals(referenceValue);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// With no actual object the write is dropped and no change notification is raised.
        /// </summary>
        private void UpdateValue(TProperty value)
        {
            if(ActualObject == null)
                return;

            TProperty actualValue = _propertyGetter(ActualObject);
            // Writing the current value, such as 5 over 5, returns at once, with no callback and
            // no notifications.
            if (value == null ? actualValue == null : value.Equals(actualValue))
                return;

            // Update
            SetPropertyValue(ActualObject, value);

            // DO business logic
            try
            {
                _onUpdate?.Invoke(value);
            }
            catch (Exception e)
            {
                // If fail with the reverting behavior

                Track.TrackWarning(e, GetType().Name, nameof(_onUpdate));
                // Restores the value read before the write, so the host keeps the state it had
                // when the callback rejected the new value.
                SetPropertyValue(ActualObject, actualValue);
            }

            // Refresh everything
            RaisePropertyChanged(nameof(IsModified));
            // Both notifications are raised after success and after a revert, so bindings re-read
            // whatever value the host now holds.
            RaisePropertyChanged(nameof(Value));
        }

        private void SetPropertyValue(TPropertyHost target, TProperty value)
        {
            _propertySetter(target, value);
        }

        #endregion
    }
}
