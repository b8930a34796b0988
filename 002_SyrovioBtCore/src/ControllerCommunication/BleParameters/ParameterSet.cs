/*
 * Keeps a named collection of device parameters and lets callers read, write and reach them. The
 * base class holds the PcsParameter objects keyed by name and can read or write all of them in
 * turn. The generic class adds typed access through property expressions, whose property name
 * serves as the key. It also adds a stub mode in which values live in a local dictionary instead
 * of in parameters. Stub mode is on unless the constructor taking a factory is used.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    [Serializable]
    public abstract class ParameterSet
    {
        /// <summary>
        /// Filled by derived classes; keys must equal the property names that the expression-based
        /// accessors extract, or lookups throw ArgumentException.
        /// </summary>
        protected readonly IDictionary<string, PcsParameter> Parameters = new Dictionary<string, PcsParameter>();


        /// <summary>
        /// Returns the dictionary's live values view, so later changes to Parameters show through
        /// it.
        /// </summary>
        public ICollection<PcsParameter> GetAllParameters()
        {
            return Parameters.Values;
        }

        /// <summary>
        /// Reads one parameter at a time, awaiting each before the next starts; nothing returned by
        /// the reads is checked here, so one failed read does not stop the rest.
        /// </summary>
        public async Task ReadAllParametersAsync()
        {
            if (Parameters.Count == 0)
            {
                return;
            }

            foreach (PcsParameter parameter in Parameters.Values)
            {
                await parameter.GetAsync();
            }
        }


        /// <summary>
        /// Stops at the first write that reports false, leaving earlier parameters written and
        /// later ones not tried; an empty set counts as success.
        /// </summary>
        public async Task<bool> WriteAllParametersAsync()
        {
            if (Parameters.Count == 0)
            {
                return true;
            }

            foreach (PcsParameter parameter in Parameters.Values)
            {
                bool setResult = await parameter.SetAsync(CancellationToken.None);
                if (!setResult)
                {
                    return false;
                }
            }

            return true;
        }
    }

    [Serializable]
    public abstract class ParameterSet<TParameterSet> : ParameterSet
        where TParameterSet : IParameterSet
    {
        /// <summary>
        /// Used only in stub mode; a value equal to its type default is not added unless its key
        /// already exists.
        /// </summary>
        protected readonly IDictionary<string, object> StubParameterValues = new Dictionary<string, object>();
        /// <summary>
        /// Only the constructor taking a factory clears this flag, so the parameterless constructor
        /// gives stub mode.
        /// </summary>
        protected readonly bool IsStubMode = true;


        protected ParameterSet()
            : base()
        {
        }


        protected ParameterSet(IParameterFactory parameterFactory)
            : this()
        {
            IsStubMode = false;
        }


        /// <summary>
        /// ExpressionHelper turns the lambda into a property name, which then serves as the
        /// dictionary key.
        /// </summary>
        public PcsParameter<TParameterValue> GetParameter<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            return GetParameter<TParameterValue>(propertyName);
        }

        public TComplexParameter GetComplexParameter<TComplexParameter>(Expression<Func<TParameterSet, TComplexParameter>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            return GetComplexParameter<TComplexParameter>(propertyName);
        }


        /// <summary>
        /// The type check rejects anything not derived from PcsParameter with
        /// InvalidOleVariantTypeException. The cast through object then throws InvalidCastException
        /// if the stored entry is a different PcsParameter subtype.
        /// </summary>
        public TComplexParameter GetComplexParameter<TComplexParameter>(string parameterName)
        {
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }

            if (!typeof(PcsParameter).IsAssignableFrom(typeof(TComplexParameter)))
            {
                throw new InvalidOleVariantTypeException();
            }

            PcsParameter parameter;

            if (!Parameters.TryGetValue(parameterName, out parameter))
            {
                throw new ArgumentException(string.Format("Current ParameterSet does not contain the parameter \"{0}\".", parameterName), "parameterName");
            }

            return (TComplexParameter)(object)parameter;
        }


        /// <summary>
        /// Throws ArgumentNullException for a null name, and ArgumentException when the name is
        /// missing. It throws InvalidOperationException when the stored parameter has another value
        /// type, for example asking for PcsParameter&lt;int&gt; when a PcsParameter&lt;byte&gt; is
        /// stored.
        /// </summary>
        protected virtual PcsParameter<TParameterValue> GetParameter<TParameterValue>(string parameterName)
        {
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }

            PcsParameter parameter;

            if (!Parameters.TryGetValue(parameterName, out parameter))
            {
                throw new ArgumentException(string.Format("Current ParameterSet does not contain the parameter \"{0}\".", parameterName), "parameterName");
            }

            var typedParameter = parameter as PcsParameter<TParameterValue>;

            if (typedParameter == null)
            {
                throw new InvalidOperationException(string.Format(
                    "The parameter \"{0}\" is an instance of {1} and it is not compatible with {2}.", parameterName,
                    parameter.GetType(), typeof(PcsParameter<TParameterValue>)));
            }

            return typedParameter;
        }


        public TParameterValue GetParameterValue<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            return GetParameterValue<TParameterValue>(propertyName);
        }


        /// <summary>
        /// In stub mode a missing name yields default, such as 0 for int or null for string, and a
        /// stored value of another type throws InvalidCastException on the cast. In real mode the
        /// parameter's current Value is returned, with the lookup errors of GetParameter.
        /// </summary>
        protected virtual TParameterValue GetParameterValue<TParameterValue>(string parameterName)
        {
            // Stub mode
            if (IsStubMode)
            {
                TParameterValue result;

                // Reads and writes lock the same SyncRoot, so a stub lookup cannot overlap a stub
                // update.
                lock (((System.Collections.ICollection)StubParameterValues).SyncRoot)
                {
                    object rawValue;

                    if (!StubParameterValues.TryGetValue(parameterName, out rawValue))
                    {
                        result = default(TParameterValue);
                    }
                    else
                    {
                        result = (TParameterValue)rawValue;
                    }
                }

                return result;
            }

            // Real mode
            else
            {
                return GetParameter<TParameterValue>(parameterName).Value;
            }
        }


        public void SetParameterValue<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression,
            TParameterValue parameterValue)
            where TParameterValue : IEquatable<TParameterValue>
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            SetParameterValue<TParameterValue>(propertyName, parameterValue);
        }


        /// <summary>
        /// In stub mode an existing key is always overwritten, even with a default value, but a new
        /// key is added only for a non-default value. Example for int: setting 0 on an absent key
        /// stores nothing, and a later read still gives 0; setting 5 then 0 keeps the key with 0.
        /// In real mode only the parameter's Value is assigned; WriteParameterAsync is the method
        /// here that passes it to the handler.
        /// </summary>
        protected virtual void SetParameterValue<TParameterValue>(string parameterName, TParameterValue parameterValue)
            where TParameterValue : IEquatable<TParameterValue>
        {
            if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }

            // Stub mode
            if (IsStubMode)
            {
                lock (((System.Collections.ICollection)StubParameterValues).SyncRoot)
                {
                    // Stub mode.
                    if (StubParameterValues.ContainsKey(parameterName))
                    {
                        // Only update existing parameter value.
                        StubParameterValues[parameterName] = parameterValue;
                    }
                    else
                    {
                        if (!EqualityComparer<TParameterValue>.Default.Equals(parameterValue, default(TParameterValue)))
                        {
                            // Only add the parameter value to the dictionary if the value is not default.
                            StubParameterValues.Add(parameterName, parameterValue);
                        }
                    }
                }
            }

            // Real mode
            else
            {
                GetParameter<TParameterValue>(parameterName).Value = parameterValue;
            }
        }

        public Task<(bool success, TParameterValue value)> ReadParameterAsync<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            return ReadParameterAsync<TParameterValue>(propertyName);
        }


        /// <summary>
        /// Passes true to GetAsync, forcing a fresh read; the tuple carries the handler's success
        /// flag together with the value.
        /// </summary>
        protected virtual Task<(bool success, TParameterValue value)> ReadParameterAsync<TParameterValue>(string parameterName)
        {
            PcsParameter<TParameterValue> parameter = GetParameter<TParameterValue>(parameterName);
            var result = parameter.GetAsync(true);
            return result;
        }


        /// <summary>
        /// Returns Task, so the bool from the protected overload is not visible to callers through
        /// this method.
        /// </summary>
        public Task WriteParameterAsync<TParameterValue>(Expression<Func<TParameterSet, TParameterValue>> propertyExpression)
        {
            string propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            return WriteParameterAsync<TParameterValue>(propertyName);
        }


        /// <summary>
        /// Sends whatever Value currently holds, so set it first, for example through
        /// SetParameterValue.
        /// </summary>
        protected virtual Task<bool> WriteParameterAsync<TParameterValue>(string parameterName)
        {
            var parameter = GetParameter<TParameterValue>(parameterName);
            var value = parameter.Value;
            return parameter.SetAsync(value);
        }
    }
}
