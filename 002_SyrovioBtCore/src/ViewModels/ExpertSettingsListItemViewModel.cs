/*
 * Represents one row of the expert settings list, wrapping a byte ConfigurationModifyProperty with
 * its label, description and allowed range. For rows linked to an LR group, ParameterType drives a
 * two-entry picker: one entry zeroes the value, and the other copies the group master's value into
 * it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
	public class ExpertSettingsListItemViewModel<T> : ConnectionBaseViewModel
	{
		public ExpertSettingsListItemViewModel(
			string parameterName,
			string parameterDescription,
			ConfigurationModifyProperty<byte> configurationModifyProperty,
			int minValue,
			int maxValue,
			bool isLrGroupLinkedParameter,
			ConfigurationModifyProperty<byte> parameterLrGroupMasterValue
		)
		{
			ParameterName = parameterName;
			ParameterDescription = parameterDescription;
			ParameterModifyProperty = configurationModifyProperty;
			ParameterMinValue = minValue;
			ParameterMaxValue = maxValue;
			IsLrGroupLinkedParameter = isLrGroupLinkedParameter;
			ParameterLrGroupMasterValue = parameterLrGroupMasterValue;

			// ParameterTypeList is filled only for linked rows; other rows leave it null.
			if (IsLrGroupLinkedParameter)
			{
				ParameterTypeList = new ObservableCollection<PickerItemViewModel>()
				{
					new PickerItemViewModel(
						0,
						AppResources.LrGroupSlaveStandbyLevelTo0
					),
					new PickerItemViewModel(
						1,
						AppResources.LrGroupSlaveStandbyLevelToGp1
					),
				};
			}
		}

		public string ParameterName { get; }

		public string ParameterDescription { get; }

		public ConfigurationModifyProperty<byte> ParameterModifyProperty { get; set; }

		public int ParameterMinValue { get; }

		public int ParameterMaxValue { get; }

		public bool IsLrGroupLinkedParameter { get; private set; }

		public ConfigurationModifyProperty<byte> ParameterLrGroupMasterValue { get; set; }

		public IList<PickerItemViewModel> ParameterTypeList { get; set; }

		public int ParameterType
		{
			get
			{
				// Maps any nonzero value to picker entry 1, and zero or a missing property to
				// entry 0; for example, a stored 37 reads as 1.
				if ((ParameterModifyProperty?.Value ?? 0) == 0)
				{
					return 0;
				}
				else
				{
					return 1;
				}
			}

			set
			{
				if (value == 0)
				{
					ParameterModifyProperty.Value = 0;
				}
				else
				{
					// Copies the master's current value, or keeps the row's own value when there
					// is no master; for example, with a master at 55, choosing entry 1 stores 55.
					ParameterModifyProperty.Value =
						ParameterLrGroupMasterValue?.Value ?? ParameterModifyProperty.Value;
				}
			}
		}
	}
}
