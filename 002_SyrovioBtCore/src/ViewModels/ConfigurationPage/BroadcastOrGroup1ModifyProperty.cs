/*
 * Presents one configuration setting through a single Value that goes either to the broadcast
 * property or to the group 1 property. The choice is made from the active controller's grouping
 * flag on every read and write. Both wrapped properties keep their own values, so turning grouping
 * on or off shows the other property's value without copying anything.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Utils;
using Prism.Mvvm;
using System;

namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    public class BroadcastOrGroup1ModifyProperty<T> : BindableBase
    {
        private ConfigurationModifyProperty<T> _pBroadcast;
        private ConfigurationModifyProperty<T> _pGroup1;
        private IBleController _activeController;
        private Action<T> _onGroup1Update;

        private bool IsGroupingActive
        {
            get
            {
                return _activeController.IsGroupingEnabled;
            }
        }

        /// <summary>
        /// The optional callback runs only after a write in grouping mode, and a null callback is
        /// skipped.
        /// </summary>
        public BroadcastOrGroup1ModifyProperty(ConfigurationModifyProperty<T> pBroadcast, ConfigurationModifyProperty<T> pGroup1, IBleController activeController, Action<T> onGroup1Update = null)
        {
            _pBroadcast = pBroadcast;
            _pGroup1 = pGroup1;
            _activeController = activeController;
            _onGroup1Update = onGroup1Update;
        }

        public virtual T Value
        {
            get
            {
                if (IsGroupingActive)
                {
                    return _pGroup1.Value;
                }
                else
                {
                    return _pBroadcast.Value;
                }
            }

            set
            {
                if (IsGroupingActive)
                {
                    _pGroup1.Value = value;

                    // Passes Value as read back after the assignment, so the callback gets what
                    // the group 1 property now holds rather than the raw argument.
                    _onGroup1Update?.Invoke(Value);
                }
                else
                {
                    _pBroadcast.Value = value;
                }

                // Both notifications are raised on every write, even when the value is unchanged,
                // so bindings on IsModified refresh together with Value.
                RaisePropertyChanged("IsModified");
                RaisePropertyChanged("Value");
            }
        }

        public bool IsModified
        {
            get
            {
                if (IsGroupingActive)
                {
                    return _pGroup1.IsModified;
                }
                else
                {
                    return _pBroadcast.IsModified;
                }
            }
        }
    }
}
