using System;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    /// <summary>
    /// Frequently polls the value to change and sets it as fast as possible to the controller.
    /// The value can be polled enormously fast, but the communication via Bluetooth and the controller is much, 
    /// much slower. So ignore all the values to change which occur while the value is updated via Bluetooth.
    /// After Bluetooth communication is finished, resume waiting until a new value is set.
    /// </summary>
    public class ValueSampler<T>
    {
        private readonly int _resumeTimeout;
        private readonly Func<T, CancellationToken, Task> _valueSetter;
        private volatile bool _isWritePending;
        private TaskCompletionSource<bool> _resumeTaskCompletionSource;
        private T _valueToWrite;

        public ValueSampler(Func<T, CancellationToken, Task> valueSetter, int resumeTimeout = 2000)
        {
            _valueSetter = valueSetter;
            _resumeTimeout = resumeTimeout;
        }

        /// <summary>
        /// Gets or sets a value indicating whether a write operation is currently active.
        /// </summary>
        public bool IsWritePending
        {
            get { return _isWritePending; }
            private set { _isWritePending = value; }
        }

        public async Task EnqueueWrite(T lightValue)
        {
            if (IsWritePending)
            {
                Logger.Current.Debug($"ValueSampler: ignoring old value {_valueToWrite}");
                // The new value is more recent, so forget the old one (ignore it)
            }

            _valueToWrite = lightValue;
            IsWritePending = true;
            await TryWriteAsync();
        }

        private async Task TryWriteAsync()
        {
            // No write needed?
            if (!IsWritePending)
                return;

            // Wait for a resume by await
            if (_resumeTaskCompletionSource != null && !_resumeTaskCompletionSource.Task.IsCompleted)
                return;

            // Write the new value until queue is empty
            var valueToWrite = _valueToWrite;
            IsWritePending = false;
            _resumeTaskCompletionSource = new TaskCompletionSource<bool>();
            try
            {
                await _valueSetter(valueToWrite, CancellationToken.None);
                var resumeTimedOut = (_resumeTaskCompletionSource != null) && !await _resumeTaskCompletionSource.Task.WithTimeout(_resumeTimeout);
                if (resumeTimedOut)
                {
                    throw new TimeoutException("Timeout while waiting for resume");
                }

            }
            catch (Exception exception)
            {
                Logger.Current.Exception("ValueSampler: " + exception.Message, exception);
                InternalResume(false);
            }
        }

        private async void InternalResume(bool isTimeout)
        {
            if (_resumeTaskCompletionSource != null)
            {
                _resumeTaskCompletionSource.TrySetResult(isTimeout);
                _resumeTaskCompletionSource = null;
            }
            await TryWriteAsync();
        }

        public void ResumeWrite()
        {
            InternalResume(true);
        }
    }
}
