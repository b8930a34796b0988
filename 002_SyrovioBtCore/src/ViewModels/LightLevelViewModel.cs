/*
 * Base for pages that adjust a light level live and save it on demand. Start takes a Parameter
 * from ClassParameter, and Init sets the target from it and then assigns the start level, which
 * sends that level to the lights at once. Every LightLevel change sends commands through the
 * lighting control service and sets IsSaveNeeded. SaveCommand runs the subclass's SaveImplAsync
 * and closes the page only when it returns true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
	/// <summary>
	/// Light setting page view model base class.
	/// </summary>
	public abstract class LightLevelViewModel : ConnectionBaseViewModel
	{
		private bool _isSaveNeeded;

		private readonly Contracts.ILightingControlService _lightingControlService;
		protected LevelsData LevelData;
		protected Parameter Parameters;



		protected abstract Task<bool> SaveImplAsync();

		protected LightLevelViewModel(Contracts.ILightingControlService lightingControlService)
		{
			LevelData = new LevelsData();
			_lightingControlService = lightingControlService;
		}

		protected void WriteLightLevel(LevelsData levelsData)
		{
			_lightingControlService.SendLevels(levelsData);

		}
		protected void WriteLightCommand(LightCommandExtended lightCommand)
		{
			_lightingControlService.SendLightCommand(lightCommand);

		}



		/// <summary>
		/// Gets or sets the light level.
		/// </summary>
		/// <value>The light level.</value>
		public int LightLevel
		{
			get { return LevelData.LightLevel; }
			set
			{
				// Values outside 0 to 255 wrap in the byte cast; for example, 300 becomes 44.
				LevelData.LightLevel = (byte) value;
				WriteLevel();
				IsSaveNeeded = true;
				RaisePropertyChanged();
			}
		}

		public async void WriteLevel()
		{
			var list = new List<LevelsData>();
			// Per-group commands are sent only when grouping is enabled, the controller supports
			// LR groups and the target bitmask is not GroupAll; every other case sends one command
			// using LevelData's CmdType and Address.
			if (GroupingEnabled)
			{

				if (IsLrGroupSupportedByController
					&& TargetGroupsBitmask != TargetGroupsFlags.GroupAll)
				{
					if (IsLightServiceGroupcastCmdWithBitmaskAddressSupportedByController)
					{
						list.Add(new LevelsData()
						{
							ChangeTw = false,
							IsOn = LevelData.IsOn,
							LightLevel = LevelData.LightLevel,
							TwLevel = 65535,
							CmdType = FieldDeviceCmdType.GroupcastWithBitmaskAddress,
							Address = (byte)TargetGroupsBitmask
						});
					}
					else
					{
						// Without bitmask addressing, one groupcast goes to each set bit among the
						// low four bits, at addresses 1 to 4; for example, a bitmask of 0b0101
						// sends to groups 1 and 3.
						for (byte i = 1; i < 5; i++)
						{
							if ((((byte)TargetGroupsBitmask) & (byte)(1 << (i - 1))) > 0)
							{
								list.Add(new LevelsData()
								{
									ChangeTw = false,
									IsOn = LevelData.IsOn,
									LightLevel = LevelData.LightLevel,
									TwLevel = 65535,
									CmdType = FieldDeviceCmdType.Groupcast,
									Address = i
								});

							}
						}
					}
				}
				else
				{
					list.Add(new LevelsData()
					{
						ChangeTw = false,
						IsOn = LevelData.IsOn,
						LightLevel = LevelData.LightLevel,
						TwLevel = 65535,
						CmdType = LevelData.CmdType,
						Address = LevelData.Address
					});

				}
			}
			else
			{
				list.Add(new LevelsData()
				{
					ChangeTw = false,
					IsOn = LevelData.IsOn,
					LightLevel = LevelData.LightLevel,
					TwLevel = 65535,
					CmdType = LevelData.CmdType,
					Address = LevelData.Address
				});
			}

			// Commands go out 100 ms apart. Because WriteLevel is async void and the setter does
			// not await it, the commands after the first are sent after the setter has returned.
			foreach (LevelsData levelsData in list)
			{
				WriteLightLevel(levelsData);
				await Task.Delay(100);
			}

		}



		/// <summary>
		/// Gets or sets whether saving is needed.
		/// </summary>
		/// <value>True if there are unsaved changes.</value>
		public bool IsSaveNeeded
		{
			get { return _isSaveNeeded; }
			protected set
			{
				// Raises change notification on every set, even when the value is unchanged.
				_isSaveNeeded = value;
				RaisePropertyChanged();
			}
		}

		public TargetGroupsFlags TargetGroupsBitmask { get; set; }

		/// <summary>
		/// Command to save the current parameters
		/// </summary>
		public ICommand SaveCommand
		{
			get { return new Command(Save); }
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			base.Start();

			try
			{
				Parameters = ClassParameter as Parameter;
				Init();
			}
			catch (System.Exception ex)
			{
				Logger.Current.Exception("Start", ex);
				throw;
			}
		}

		private void Init()
		{
			TargetGroupsBitmask = Parameters.TargetGroupsBitmask;
			// CmdType and Address must be set before LightLevel, because the LightLevel setter
			// sends right away using them; that first send also sets IsSaveNeeded to true.
			LevelData.CmdType = Parameters.TargetGroupId == GroupIdType.GroupIdAll ? FieldDeviceCmdType.Broadcast : FieldDeviceCmdType.Groupcast;
			LevelData.Address = (byte)Parameters.TargetGroupId;
			LightLevel = Parameters.StartDimmingLevel;
		}

		private async void Save()
		{
			var saved = false;
			try
			{
				saved = await SaveImplAsync();
			}
			catch (System.Exception ex)
			{
				Track.TrackWarning(ex, GetType().Name, nameof(Save));
			}

			// A false result or an exception leaves the page open with IsSaveNeeded still set.
			if (!saved)
			{
				return;
			}

			IsSaveNeeded = false;

			await Close();
		}

		public class Parameter : BaseViewModelParameter
		{
			public Parameter(bool isModal) : base(isModal)
			{

			}

			public System.Action<bool> OnClose { get; set; }

			public byte StartDimmingLevel { get; set; }

			public GroupIdType TargetGroupId { get; set; }

			public TargetGroupsFlags TargetGroupsBitmask { get; set; }

		}
	}
}
