using Syrovio.Xamarin.Core.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Represents a collection of PCS parameters in a usable form.
    /// </summary>
    /// <typeparam name="TParameterSet">The type of parameter set.</typeparam>
    [Serializable]
    public abstract class ParameterSet<TParameterSet> : ParameterSet
        where TParameterSet : IParameterSet
    {
        /// <summary>
        /// Holds an internal representation of parameter names and values that should be used instead of Parameters from the base class. 
        /// </summary>
        protected readonly IDictionary<string, object> StubParameterValues = new Dictionary<string, object>();
        protected readonly bool IsStubMode = true;

        protected ParameterSet()
        {
        }

        protected ParameterSet(IParameterFactory parameterFactory) : this()
        {
            IsStubMode = false;
        }

        /// <summary>
        /// Gets an instance of PcsParameter for the specified property expression.
        /// </summary>
        public PcsParameter<TParameterValue> GetParameter<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string parameterName = ExpressionHelper.GetPropertyName(propertyExpression);
            return GetParameter<TParameterValue>(parameterName);
        }

        /// <summary>
        /// Gets an instance of PcsParameter for the specified parameter name.
        /// </summary>
        protected virtual PcsParameter<TParameterValue> GetParameter<TParameterValue>(string parameterName)
        {
            if (parameterName == null)
                throw new ArgumentNullException("parameterName");

            PcsParameter parameter;
            if (!Parameters.TryGetValue(parameterName, out parameter))
                throw new ArgumentException(string.Format("Current ParameterSet does not contain the parameter \"{0}\".", parameterName), "parameterName");

            PcsParameter<TParameterValue> typedParameter = parameter as PcsParameter<TParameterValue>;
            if (typedParameter == null)
                throw new InvalidOperationException(string.Format("The parameter \"{0}\" is an instance of {1} and it is not compatible with {2}.", parameterName, parameter.GetType(), typeof(PcsParameter<TParameterValue>)));

            return typedParameter;
        }

        /// <summary>
        /// Gets an instance of the parameter value for the specified property expression.
        /// </summary>
        public TParameterValue GetParameterValue<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string parameterName = ExpressionHelper.GetPropertyName(propertyExpression);
            return GetParameterValue<TParameterValue>(parameterName);
        }

        /// <summary>
        /// Gets an instance of the parameter value for the specified parameter name.
        /// </summary>
        protected virtual TParameterValue GetParameterValue<TParameterValue>(string parameterName)
        {
            if (IsStubMode)
            {
                object value;
                lock (((ICollection)StubParameterValues).SyncRoot)
                {
                    if (!StubParameterValues.TryGetValue(parameterName, out value))
                        return default(TParameterValue);
                    return (TParameterValue)value;
                }
            }
            return GetParameter<TParameterValue>(parameterName).Value;
        }

        /// <summary>
        /// Sets an instance of the parameter value for the specified property expression.
        /// </summary>
        public void SetParameterValue<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression, TParameterValue parameterValue)
            where TParameterValue : IEquatable<TParameterValue>
        {
            string parameterName = ExpressionHelper.GetPropertyName(propertyExpression);
            SetParameterValue(parameterName, parameterValue);
        }

        /// <summary>
        /// Sets an instance of the parameter value for the specified parameter name.
        /// </summary>
        protected virtual void SetParameterValue<TParameterValue>(string parameterName, TParameterValue parameterValue)
            where TParameterValue : IEquatable<TParameterValue>
        {
            if (parameterName == null)
                throw new ArgumentNullException("parameterName");

            if (IsStubMode)
            {
                lock (((ICollection)StubParameterValues).SyncRoot)
                {
                    if (StubParameterValues.ContainsKey(parameterName))
                    {
                        StubParameterValues[parameterName] = parameterValue;
                        return;
                    }
                    if (!EqualityComparer<TParameterValue>.Default.Equals(parameterValue, default(TParameterValue)))
                        StubParameterValues.Add(parameterName, parameterValue);
                }
            }
            else
                GetParameter<TParameterValue>(parameterName).Value = parameterValue;
        }

        /// <summary>
        /// Executes async operations to retrieve a parameter.
        /// </summary>
        /// <typeparam name="TParameterValue">Parameter type.</typeparam>
        /// <param name="propertyExpression">Respective property expression.</param>
        /// <returns>An awaitable task that contains the requested parameter.</returns>
        public Task<TParameterValue> ReadParameterAsync<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string parameterName = ExpressionHelper.GetPropertyName(propertyExpression);
            return ReadParameterAsync<TParameterValue>(parameterName);
        }

        /// <summary>
        /// Executes async operations to retrieve a parameter.
        /// </summary>
        /// <typeparam name="TParameterValue">Parameter type.</typeparam>
        /// <param name="parameterName">Respective parameter name.</param>
        /// <returns>An awaitable task that contains the requested parameter.</returns>
        protected virtual Task<TParameterValue> ReadParameterAsync<TParameterValue>(string parameterName)
        {
            return GetParameter<TParameterValue>(parameterName).GetAsync(true);
        }

        /// <summary>
        /// Executes async operations to write a parameter.
        /// </summary>
        /// <typeparam name="TParameterValue">Parameter type.</typeparam>
        /// <param name="propertyExpression">Respective property expression.</param>
        /// <returns>An awaitable task.</returns>
        public Task WriteParameterAsync<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string parameterName = ExpressionHelper.GetPropertyName(propertyExpression);
            return WriteParameterAsync<TParameterValue>(parameterName);
        }

        /// <summary>
        /// Executes async operations to write a parameter.
        /// </summary>
        /// <typeparam name="TParameterValue">Parameter type.</typeparam>
        /// <param name="parameterName">Respective parameter name.</param>
        /// <returns>An awaitable task.
        /// `true` if value was set to device successfully, `false` if the device rejected the value and the previous value was restored.</returns>
        protected virtual Task<bool> WriteParameterAsync<TParameterValue>(string parameterName)
        {
            var parameter = GetParameter<TParameterValue>(parameterName);
            TParameterValue parameterValue = parameter.Value;
            return parameter.SetAsync(parameterValue);
        }
    }
}
