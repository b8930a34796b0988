/*
 * Carries the input for the expert settings page: a title, a group name, one min/max range shared
 * by all parameters, and per-parameter data. That data holds the editable byte value, a note, the
 * LR group role and a reference to the master's value.
 */
namespace Syrovio.Bt.Core.ViewModels
{
	using System.Collections.Generic;
	using Utils;
	using Common;

	public class ExpertSettingsParameters : BaseViewModelParameter
	{
		public string UiTitle;

		public string ParameterGroupName;

		public int MinValueSetting;

		public int MaxValueSetting;

		public IList<ParameterData> ParameterList;

		public ExpertSettingsParameters(bool isModal) : base(isModal)
		{
		}

		public class ParameterData
		{
			public string ParameterName;

			public string ParameterNote;

			public string ParameterDescription;

			public ConfigurationModifyProperty<byte> ParameterValue;

			public bool ParameterIsInLrGroup;

			public bool ParameterIsLrGroupMaster;

			public ConfigurationModifyProperty<byte> ParameterLrGroupMasterValue;
		}
	}
}
