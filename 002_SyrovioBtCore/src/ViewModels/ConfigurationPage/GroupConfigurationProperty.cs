/*
 * Holds one setting across several groups, with entry 0 of the list treated as group 1 and as the
 * source for the others. SetExpertSettingsFlag derives the expert flag from the current values.
 * Clearing the flag copies group 1's value to every entry, so outside expert mode all groups end
 * up equal.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Utils;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    public class GroupConfigurationProperty<T> : BindableBase
    {
        private List<ConfigurationModifyProperty<T>> _properties;
        private bool _isExpertSettingsEnabled;
        private IBleController _activeController;

        private bool IsGroupingActive
        {
            get
            {
                return _activeController.IsGroupingEnabled;
            }
        }

        public bool IsExpertSettingsEnabled
        {
            get
            {
                return _isExpertSettingsEnabled;
            }

            set
            {
                if (value != _isExpertSettingsEnabled)
                {
                    _isExpertSettingsEnabled = value;
                    // Values are copied before the change notification, so bindings that react to
                    // the flag already see equal values; turning the flag on leaves the values as
                    // they are.
                    if(value == false)
                        PropagateGroup1ValueToAllOtherGroups();
                    RaisePropertyChanged("IsExpertSettingsEnabled");
                }
            }
        }

        public GroupConfigurationProperty(List<ConfigurationModifyProperty<T>> properties, IBleController activeController)
        {
            _properties = properties;
            _activeController = activeController;
        }

        /// <summary>
        /// With grouping off, the flag is always cleared. Otherwise it is set as soon as any entry
        /// differs from entry 0: for values 5, 5, 7 the third entry sets it. Values are compared by
        /// calling Equals on each entry, so they are expected to be non-null.
        /// </summary>
        public void SetExpertSettingsFlag()
        {
            if (!IsGroupingActive)
            {
                IsExpertSettingsEnabled = false;
                return;
            }

            foreach (var prop in _properties)
            {
                if (!prop.Value.Equals(_properties[0].Value))
                {
                    IsExpertSettingsEnabled = true;
                    return;
                }
            }

            IsExpertSettingsEnabled = false;
            return;
        }

        /// <summary>
        /// An empty list leaves the loop body unrun, so entry 0 is never read, here or in
        /// SetExpertSettingsFlag.
        /// </summary>
        public void PropagateGroup1ValueToAllOtherGroups()
        {
            foreach (var prop in _properties)
            {
                prop.Value = _properties[0].Value;
            }
        }
    }
}
