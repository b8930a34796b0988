/*
 * Stores one value per light group in a single array property; group ids map to array slots by
 * subtracting one.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// A parameter holding one value per light group (group 1 first), read and written as one property.
    /// </summary>
    public class GroupsPcsParameter<T> : PcsParameter<T[]>
    {
        public GroupsPcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, T[] initValue, int packageSize)
            : base(parameterMetaData, parameterHandler, initValue ?? new T[packageSize])
        {
        }

        public T GetValue(GroupIdType groupId)
        {
            var values = Value;
            int index = (int)groupId - 1;
            // Group 1 reads slot 0; a group id of 0 or beyond the array gives default(T) instead
            // of throwing.
            return index >= 0 && index < values.Length ? values[index] : default(T);
        }

        public void SetValue(T value, GroupIdType groupId)
        {
            var values = Value;
            int index = (int)groupId - 1;
            // An out-of-range group is ignored without an error.
            if (index < 0 || index >= values.Length)
            {
                return;
            }

            values[index] = value;
            // The array from Value may be a fresh copy (bool arrays are rebuilt from Data), so
            // assigning it back is what changes Data.
            Value = values;
        }
    }
}
