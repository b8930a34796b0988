using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// A GATT characteristic of the simulated controller. A write stores the value
    /// (<see cref="Write"/>) and raises <see cref="ValueUpdated"/>, which is how the controller mocks
    /// react to commands; a read answers the current value.
    /// </summary>
    public class CharacteristicMock : ICharacteristic
    {
        #region ICharacteristic

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id { get; }

        public string Name { get; }

        public byte[] Value { get; protected set; }

        public bool CanRead { get; }

        public bool CanWrite { get; }

        public bool CanUpdate { get; }

        public CharacteristicWriteType WriteType { get; set; }

        public Task<byte[]> ReadAsync()
        {
            return Task.FromResult(Value);
        }

        public Task<bool> WriteAsync(byte[] data)
        {
            if (!CanWrite || data == null)
            {
                return Task.FromResult(false);
            }

            Write(data);
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            return Task.FromResult(true);
        }

        public Task StartUpdatesAsync()
        {
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        public CharacteristicMock(Guid id, string name, bool isReadable, bool isWritable, bool isIndicateable, byte[] value = null)
        {
            Id = id;
            Name = name;
            CanRead = isReadable;
            CanWrite = isWritable;
            CanUpdate = isIndicateable;
            Value = value ?? new byte[0];
        }

        /// <summary>
        /// Takes the written data as the new value.
        /// </summary>
        public virtual void Write(byte[] data)
        {
            Value = data;
        }

        /// <summary>
        /// Copies the written bytes over the current value, keeping its length where the data is shorter.
        /// </summary>
        protected void WriteOver(byte[] data)
        {
            var value = new byte[Math.Max(Value.Length, data.Length)];
            Value.CopyTo(value, 0);
            data.CopyTo(value, 0);
            Value = value;
        }
    }
}
