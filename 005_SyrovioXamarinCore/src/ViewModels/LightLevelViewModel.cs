/*
 * Base for light-level screens: it keeps the edited levels in LevelData and pushes each change to
 * the active controller through value samplers. It flags IsSaveNeeded on every change. Saving is
 * left to subclasses through SaveImplAsync, and the screen closes once that reports success.
 */
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
	public abstract class LightLevelViewModel : ConnectionBaseViewModel
	{
		#region fields
		protected LevelsData LevelData;
		private const byte MagicLightLevelForTw = 0xFF;
		private const byte MagicTwForLightLevel = 0xFF;
		private bool _isSaveNeeded;
		#endregion fields

		protected ValueSampler<byte> LightLevelValueSampler {get; private set;}
		protected ValueSampler<LevelsData> LevelValueSampler {get; private set;}
		protected ValueSampler<Models.LightState> LightStateValueSampler {get; private set;}

		protected LightLevelViewModel()
		{
			LevelData = new LevelsData();

			// With no controller at construction, all samplers stay null.
			if (ActiveController != null)
			{
				InitializeSamplers(ActiveController);
			}
		}

		/// <summary>
		/// Creates either LevelValueSampler for tunable-white controllers or LightLevelValueSampler
		/// otherwise, never both, plus LightStateValueSampler; each wraps the matching controller
		/// SetAsync with 500.
		/// </summary>
		private void InitializeSamplers(Contracts.IBleController activeController)
		{
			if (activeController == null) { throw new ArgumentNullException("activeController"); }

			if (activeController.SupportsTunnableWhite)
			{
				LevelValueSampler = new ValueSampler<LevelsData>(activeController.Levels.SetAsync, 500);
			}
			else
			{
				LightLevelValueSampler = new ValueSampler<byte>(activeController.LightLevel.SetAsync, 500); 
			}

			LightStateValueSampler = new ValueSampler<Models.LightState>(activeController.LightState.SetAsync, 500);
		}

		#region Properties

		public int LightLevel
		{
			get
			{
				return LevelData.LightLevel;
			}
			set
			{
				// Comparing before the byte cast skips the write and save flag when nothing
				// changed; the cast wraps out-of-range input, e.g. 300 becomes 44.
				if (LevelData.LightLevel == value) { return; }

				LevelData.LightLevel = (byte)value;

				WriteLightLevel();

				IsSaveNeeded = true;
				RaisePropertyChanged("LightLevel");
			}
		}

		public bool IsSaveNeeded 
		{
			get { return _isSaveNeeded; }
			protected set 
			{
				_isSaveNeeded = value;
				RaisePropertyChanged("IsSaveNeeded");
			}
		}

		public ICommand SaveCommand
		{
			// A new Command is built on each read.
			get { return new Command(Save); }
		}

		public bool HasDimming
		{
			get
			{
				// True when no controller is active or its type is one of the three Dali types.
				return ActiveController == null ||
					new ControllerType[]
					{
						ControllerType.Dali,
						ControllerType.DaliBt,
						ControllerType.DaliEcoBt
					}.Contains(ActiveController.Type);
			}
		}
		
		#endregion Properties

		#region Methods "Save"
		private async void Save()
		{
			bool saved = false;
			try
			{
				// A thrown exception is logged as a warning and counts as not saved, so
				// IsSaveNeeded stays true and the screen stays open.
				saved = await SaveImplAsync();
			}
			catch (Exception e)
			{
				Track.TrackWarning(e, GetType().Name, "Save");
			}

			if (!saved)
			{
				return;
			}

			IsSaveNeeded = false;
			Close();
		}

		protected abstract Task<bool> SaveImplAsync();
		#endregion Methods "Save"

		#region Methods "WriteLightLevel"
		private void WriteLightLevel()
		{
			try
			{
				if
					(
						IsCurrentControllerOffline
					)
				{
					return;
				}

				// The write goes through the sampler that InitializeSamplers created for this
				// controller kind.
				if (ActiveController.SupportsTunnableWhite)
				{
					// Only brightness and on-state are sent; ChangeTw is false and TwLevel is
					// fixed at 0xFFFF.
					var data = new LevelsData { ChangeTw = false, IsOn = LevelData.IsOn, LightLevel = LevelData.LightLevel, TwLevel = 0xFFFF };
					LevelValueSampler.EnqueueWrite(data);
				}
				else
				{
					LightLevelValueSampler.EnqueueWrite(LevelData.LightLevel);
				}
			}
			catch (Exception ex)
			{
				Track.TrackError(ex, GetType().Name, "WriteLightLevel");
			}
		}
		#endregion Methods "WriteLightLevel"
	}
}
