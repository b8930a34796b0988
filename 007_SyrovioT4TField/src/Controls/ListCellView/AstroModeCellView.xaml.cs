/*
 * Drives two pickers in a list cell: one chooses between time-based and astronomical dimming, the
 * other chooses the operating mode. The constructor fills both pickers from resource strings and
 * preselects entries from the resolved feature and operating-mode data. It then runs each change
 * handler once by hand before attaching it, so the current selection is published over the
 * messenger at startup. Item text is mapped back to enums by string comparison, so the picker
 * items and the mapping methods must stay in step. The astro picker is enabled only while the
 * operating mode is astro dimming and IsEditable is true.
 */
namespace Syrovio.T4TField.Controls.ListCellView
{
    using MvvmCross;
    using MvvmCross.Plugin.Messenger;
    using Syrovio.T4TField.Messaging.Events;
    using Syrovio.TFTBackend.DataModel.Data.Contracts;
    using Syrovio.TFTBackend.DataModel.Feature.Contracts;
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class AstroModeCellView : ViewCell
    {
        /// <summary>
        /// Defaults to true. The change callback re-reads the stored operating mode rather than the
        /// picker, so toggling IsEditable only enables or disables ModeAstroDim and publishes no
        /// event.
        /// </summary>
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create(
            "IsEditable",
            typeof(bool),
            typeof(AstroModeCellView),
            true,
            BindingMode.OneWay, null,
            (bindable, value, newValue) =>
            {
                AstroModeCellView control = (AstroModeCellView)bindable;
                control.EnableDisableOperatingModePicker(control._operatingModeData.GetCurrentOperatingModeEnum());
            });

        private readonly IMvxMessenger _messenger;
        private readonly IAstroDimFeature _astroDimFeature;
        private readonly IOperatingModeData _operatingModeData;
        /// <summary>
        /// Position of the 'Other' entry in ModeOperating. It is correct only because that entry is
        /// added third, after the on/off and astro dim entries.
        /// </summary>
        private int indexNone = 2;

        public AstroModeCellView()
        {
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _astroDimFeature = Mvx.IoCProvider.Resolve<IAstroDimFeature>();
            _operatingModeData = Mvx.IoCProvider.Resolve<IOperatingModeData>();

            InitializeComponent();

            // Mode picker
            ModeAstroDim.Items.Add(Resources.AppResources.F_AstroModeTimeBased);
            ModeAstroDim.Items.Add(Resources.AppResources.F_AstroModeAstroBased);
            // The index is set before the handler is attached, so this assignment raises no event;
            // the explicit call below does the initial publish instead.
            ModeAstroDim.SelectedIndex = GetAstroDimModeIndex();

            ModeAstroDim_SelectedIndexChanged(ModeAstroDim, null);
            // Removing before adding ensures the handler ends up attached only once.
            ModeAstroDim.SelectedIndexChanged -= ModeAstroDim_SelectedIndexChanged;
            ModeAstroDim.SelectedIndexChanged += ModeAstroDim_SelectedIndexChanged;

            // Dim mode picker
            ModeOperating.Items.Add(Resources.AppResources.F_OperatingModeOnOff);
            ModeOperating.Items.Add(Resources.AppResources.F_OperatingModeAstroDim);
            ModeOperating.Items.Add(Resources.AppResources.F_OperatingModeOther);
            // This must run while all three items are present, because any mode other than on/off
            // or astro dim maps to 'Other' at index 2.
            ModeOperating.SelectedIndex = GetDimmingModeIndex();
            // 'Other' stays only while no concrete mode is stored; for example, a stored on/off
            // mode selects index 0 and the list shrinks to two entries.
            if (ModeOperating.SelectedIndex != indexNone)
            {
                ModeOperating.Items.RemoveAt(indexNone);
            }

            // Execute this method so the IsEnabled property of the ModeAstroDim picker is set correct after startup
            ModeDimming_SelectedIndexChanged(ModeOperating, null);
            // The preceding call passes null event args, so it publishes the mode and sets the
            // astro picker's enabled state without writing the mode back to storage. Only the
            // user's later choices, arriving through the attached handler, are persisted.
            ModeOperating.SelectedIndexChanged -= ModeDimming_SelectedIndexChanged;
            ModeOperating.SelectedIndexChanged += ModeDimming_SelectedIndexChanged;
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Maps the feature's mode to its picker position by looking up the item's text. Any mode
        /// other than astro-geo or time-based falls back to index 0.
        /// </summary>
        private int GetAstroDimModeIndex()
        {
            AstroDimMode astroDimMode = _astroDimFeature.AstroDimMode;
            int index = 0;
            if (astroDimMode == AstroDimMode.AstroGeo)
            {
                // First() throws if the text is missing, so this relies on both items having been
                // added already.
                var tempItem = ModeAstroDim.Items.Where(item => item == Resources.AppResources.F_AstroModeAstroBased).First();
                index = ModeAstroDim.Items.IndexOf(tempItem);
            }
            else if (astroDimMode == AstroDimMode.TimeBased)
            {
                var tempItem = ModeAstroDim.Items.Where(item => item == Resources.AppResources.F_AstroModeTimeBased).First();
                index = ModeAstroDim.Items.IndexOf(tempItem);
            }

            return index;
        }

        private int GetDimmingModeIndex()
        {
            OperatingModeEnum operatingModeEnum = _operatingModeData.GetCurrentOperatingModeEnum();
            int index = 0;
            if (operatingModeEnum == OperatingModeEnum.OnOffMode)
            {
                var tempItem = ModeOperating.Items.Where(item => item == Resources.AppResources.F_OperatingModeOnOff).First();
                index = ModeOperating.Items.IndexOf(tempItem);
            }
            else if (operatingModeEnum == OperatingModeEnum.AstroDimMode)
            {
                var tempItem = ModeOperating.Items.Where(item => item == Resources.AppResources.F_OperatingModeAstroDim).First();
                index = ModeOperating.Items.IndexOf(tempItem);
            }
            else
            {
                var tempItem = ModeOperating.Items.Where(item => item == Resources.AppResources.F_OperatingModeOther).First();
                index = ModeOperating.Items.IndexOf(tempItem);
            }

            return index;
        }

        private void ModeAstroDim_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is Picker picker)
            {
                // Throws if the selected text matches neither resource string, for example when
                // nothing is selected.
                AstroDimMode astroDimType = GetAstroDimModeEnum((string)picker.SelectedItem);
                _messenger.Publish(new SelectedAstroModeEvent(this, astroDimType));
            }
        }

        private void ModeDimming_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is Picker picker)
            {
                OperatingModeEnum operatingModeEnum = GetOperatingModeEnum((string)picker.SelectedItem);

                if (operatingModeEnum != OperatingModeEnum.NotDefined)
                {
                    // Once a concrete mode is chosen, 'Other' is removed for good; for example,
                    // picking astro dim while 'Other' is listed leaves two items.
                    if (picker.Items.Contains(Resources.AppResources.F_OperatingModeOther))
                    {
                        // If we already had stored a OperatingModeEnum, we have to remove the 'Other' entry
                        // of the selection prompt.
                        picker.Items.RemoveAt(indexNone);
                    }
                }

                // Null args mark the constructor's synchronising call, so only real selection
                // changes are stored.
                if (e != null)
                {
                    _operatingModeData.SetOperatingModeEnum(operatingModeEnum);
                }

                // Published on every call, including the initial one, so listeners receive the
                // starting mode.
                _messenger.Publish(new SelectedOperatingModeEvent(this, operatingModeEnum));

                EnableDisableOperatingModePicker(operatingModeEnum);
            }
        }

        public void EnableDisableOperatingModePicker(OperatingModeEnum mode)
        {
            // Both conditions are required, so a read-only cell keeps the astro picker disabled
            // even in astro dim mode.
            if (mode == OperatingModeEnum.AstroDimMode && IsEditable)
            {
                ModeAstroDim.IsEnabled = true;
            }
            else
            {
                ModeAstroDim.IsEnabled = false;
            }
        }

        private AstroDimMode GetAstroDimModeEnum(string text)
        {
            if (text == Resources.AppResources.F_AstroModeTimeBased)
            {
                return AstroDimMode.TimeBased;
            }
            else if (text == Resources.AppResources.F_AstroModeAstroBased)
            {
                return AstroDimMode.AstroGeo;
            }
            else
            {
                // Programming error
                throw new Exception("AstroMode enum not found!");
            }
        }

        /// <summary>
        /// 'Other' maps to NotDefined; any text outside the three entries throws.
        /// </summary>
        private OperatingModeEnum GetOperatingModeEnum(string text)
        {
            if (text == Resources.AppResources.F_OperatingModeOnOff)
            {
                return OperatingModeEnum.OnOffMode;
            }
            else if (text == Resources.AppResources.F_OperatingModeAstroDim)
            {
                return OperatingModeEnum.AstroDimMode;
            }
            else if (text == Resources.AppResources.F_OperatingModeOther)
            {
                return OperatingModeEnum.NotDefined;
            }
            else
            {
                // Programming error
                throw new Exception("AstroMode enum not found!");
            }
        }
    }
}
