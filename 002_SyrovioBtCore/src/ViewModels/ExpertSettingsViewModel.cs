/*
 * Builds the expert settings list from an ExpertSettingsParameters passed as ClassParameter and
 * keeps LR group slaves in step with their master. Start reads the parameter and calls Init, which
 * creates one list item per ParameterData and subscribes to each master's value changes. When a
 * master value changes, the handler writes it into the slave entries. Each row wraps the same
 * ConfigurationModifyProperty object, so the rows see the new value.
 */
namespace Syrovio.Bt.Core.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using Resources;
	using Helpers;
	using Utils;
	using Common;

	/// <summary>
	/// Expert settings list view model.
	/// </summary>
	public class ExpertSettingsViewModel : ConnectionBaseViewModel
	{
		private string _settingsParameterBaseName;
		private ExpertSettingsParameters _parameters;

		/// <summary>
		/// Constructor
		/// </summary>
		public ExpertSettingsViewModel()
		{
			Title = AppResources.ExpertSettingsTitle;
		}

		public ObservableCollectionEx<ExpertSettingsListItemViewModel<byte>> ParametersList { get; set; }

		public string SettingsParameterBaseName
		{
			get
			{
				return _settingsParameterBaseName;
			}
			set
			{
				if (value != _settingsParameterBaseName)
				{
					_settingsParameterBaseName = value;
					RaisePropertyChanged();
				}
			}
		}

		public override void Start()
		{
			base.Start();

			try
			{
				_parameters = ClassParameter as ExpertSettingsParameters;
				Init();
			}
			catch (Exception ex)
			{
				// Logs and rethrows, so a failure in Init still reaches the caller of Start.
				Logger.Current.Exception("Start", ex);
				throw;
			}
		}

		private void Init()
		{
			Title = _parameters.UiTitle;
			SettingsParameterBaseName = _parameters?.ParameterGroupName;

			ParametersList = new ObservableCollectionEx<ExpertSettingsListItemViewModel<byte>>();

			try
			{
				for (var i = 0; i < _parameters.ParameterList.Count; i++)
				{
					// A row is linked only when the controller supports LR groups and the entry is
					// a group member but not the master; masters, and all rows on controllers
					// without support, get plain rows.
					ParametersList.Add(new ExpertSettingsListItemViewModel<byte>(
						GenerateParameterName(i),
						_parameters.ParameterList[i].ParameterDescription,
						_parameters.ParameterList[i].ParameterValue,
						_parameters.MinValueSetting,
						_parameters.MaxValueSetting,
						IsLrGroupSupportedByController
						&& _parameters.ParameterList[i].ParameterIsInLrGroup
						&& !_parameters.ParameterList[i].ParameterIsLrGroupMaster,
						_parameters.ParameterList[i].ParameterLrGroupMasterValue
					));

					// LR Group Master is responsible for controlling all its slaves
					// so we need subscribe to all changes of the master
					if (IsLrGroupSupportedByController
						&& _parameters.ParameterList[i].ParameterIsInLrGroup
						&& _parameters.ParameterList[i].ParameterIsLrGroupMaster)
					{
						_parameters.ParameterList[i].ParameterValue.PropertyChanged +=
							OnItemLrGroupMasterValueChanged;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private string GenerateParameterName(int index)
		{
			string resultName = "";

			// An unnamed entry gets a numbered default from its position: index 2 becomes the
			// Grouping_Group text followed by 3.
			if (string.IsNullOrEmpty(_parameters.ParameterList[index].ParameterName))
			{
				resultName = string.Format("{0} {1}", AppResources.Grouping_Group, index + 1);
			}
			else
			{
				resultName = _parameters.ParameterList[index].ParameterName;
			}

			// Notes are shown only on controllers with LR group support, appended in brackets
			// after the name.
			if (IsLrGroupSupportedByController
				&& !string.IsNullOrEmpty(_parameters.ParameterList[index].ParameterNote))
			{
				resultName = resultName + "  [ " + _parameters.ParameterList[index].ParameterNote + " ]";
			}

			return resultName;
		}

		private void OnItemLrGroupMasterValueChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is ConfigurationModifyProperty<byte> masterParam)
			{
				// Selects every in-group entry that is not a master, without checking which master
				// raised the event; the handler runs for any property change the master raises.
				var slaveParamList = _parameters.ParameterList
					.Where(x => x.ParameterIsInLrGroup && !x.ParameterIsLrGroupMaster);

				foreach (var param in slaveParamList)
				{
					param.ParameterLrGroupMasterValue = masterParam;

					// If slave has 0 (no changes) do not propagate this parameter
					if (param.ParameterValue.Value > 0)
					{
						// For example, a master change to 80 moves a slave at 30 to 80, while a
						// slave at 0 stays 0.
						param.ParameterValue.Value = masterParam.Value;
					}
				}
			}
		}
	}
}
