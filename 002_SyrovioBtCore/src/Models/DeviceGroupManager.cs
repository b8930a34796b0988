/*
 * Holds the ID of the one device with a pending add-to-group request and raises ChangeRequest
 * whenever that ID changes. 0xFF marks no request, and IsFree tells whether a given device may
 * proceed.
 */
namespace Syrovio.Bt.Core.Models
{
    using System;

    public class DeviceGroupManager
    {
        private const int InvalidIdentifier = 0xFF;

        /// <summary>
        /// Starts at 0, not 0xFF, so until GroupRequest_Reset runs, IsFree is true only for device
        /// 0.
        /// </summary>
        private int _deviceID_AddToGroupRequest = 0;

        /// <summary>
        /// Get Controller Alive to add Group
        /// </summary>
        public int GroupRequest
        {
            get { return _deviceID_AddToGroupRequest; }
            set
            {
                var tmp = _deviceID_AddToGroupRequest;
                _deviceID_AddToGroupRequest = value;
                // Compares the old and new values, so setting the same ID again raises no event.
                if (tmp != _deviceID_AddToGroupRequest)
                {
                    OnChangeRequest(EventArgs.Empty);
                }
            }
        }

        public bool IsFree(int DeviceID)
        {
            return ((_deviceID_AddToGroupRequest == InvalidIdentifier) || (_deviceID_AddToGroupRequest == DeviceID));
        }

        public event EventHandler ChangeRequest;

        protected virtual void OnChangeRequest(EventArgs e)
        {
            ChangeRequest?.Invoke(this, e);
        }

        public void GroupRequest_Reset()
        {
            GroupRequest = InvalidIdentifier;
        }
    }
}
