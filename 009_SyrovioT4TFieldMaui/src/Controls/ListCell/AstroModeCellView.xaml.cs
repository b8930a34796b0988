/*
 * Offers a picker with the two astronomical dimming modes and preselects the mode reported by the
 * resolved astro-dim feature. Every selection is broadcast as a SelectedAstroModeEvent through the
 * default weak-reference messenger. The constructor sends the current mode once before hooking the
 * change handler, so listeners learn the starting mode without any user action. Picker texts map
 * back to the enum by comparison with the same resource strings the picker was filled from.
 */
using CommunityToolkit.Mvvm.Messaging;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;

namespace Syrovio.T4TField.Maui.Controls.ListCell
{
    public partial class AstroModeCellView : ViewCell
    {
        public static readonly BindableProperty IsEditableProperty = BindableProperty.Create(
            propertyName: "IsEditable",
            returnType: typeof(bool),
            declaringType: typeof(AstroModeCellView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var view = (AstroModeCellView)bindable;
                view.ModeAstroDim.IsEnabled = (bool)newValue;
            });

        private readonly IAstroDimFeature _astroDimFeature;
        private readonly IOperatingModeData _operatingModeData;

        private int indexNone = 2;

        public AstroModeCellView()
        {
            // Both services are resolved before InitializeComponent, so the container must already
            // have them registered when a cell is created.
            _astroDimFeature = IoCProvider.Resolve<IAstroDimFeature>();
            _operatingModeData = IoCProvider.Resolve<IOperatingModeData>();

            InitializeComponent();

            // Add AstroDim modes
            ModeAstroDim.Items.Add(Resources.AppResources.F_AstroModeTimeBased);
            // The order fixes the indices: the time-based text is index 0 and the astro-based text
            // is index 1.
            ModeAstroDim.Items.Add(Resources.AppResources.F_AstroModeAstroBased);
            // No handler is attached yet, so setting the index sends no message. The direct call
            // that follows sends the one for the starting mode.
            ModeAstroDim.SelectedIndex = GetAstroDimModeIndex();

            ModeAstroDim_SelectedIndexChanged(ModeAstroDim, null);
            // Removing the handler first keeps it from being attached twice.
            ModeAstroDim.SelectedIndexChanged -= ModeAstroDim_SelectedIndexChanged;
            ModeAstroDim.SelectedIndexChanged += ModeAstroDim_SelectedIndexChanged;
        }

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// FixedTurnOnTimes gives the index of the astro-based text (1), and SunTimeBased gives the
        /// time-based text (0). Any other mode falls back to 0.
        /// </summary>
        private int GetAstroDimModeIndex()
        {
            var currentVal = _astroDimFeature.AstroDimMode;
            var ind = 0;
            if (currentVal == AstroDimMode.FixedTurnOnTimes)
            {
                var val = ModeAstroDim.Items.Where(item => item ==
                            Resources.AppResources.F_AstroModeAstroBased).First();
                ind = ModeAstroDim.Items.IndexOf(val);
            }
            else if (currentVal == AstroDimMode.SunTimeBased)
            {
                var val = ModeAstroDim.Items.Where(item => item ==
                            Resources.AppResources.F_AstroModeTimeBased).First();
                ind = ModeAstroDim.Items.IndexOf(val);
            }

            return ind;
        }

        private void ModeAstroDim_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is Picker picker)
            {
                // SelectedItem is null when nothing is selected, and that makes the lookup throw.
                var selectedMode = GetAstroDimModeEnum(picker.SelectedItem as string);
                WeakReferenceMessenger.Default.Send(new SelectedAstroModeEvent(selectedMode));
            }
        }

        /// <summary>
        /// Time-based text gives TimeBased and astro-based text gives AstroBased, the modes the
        /// carousel and AstroDimViewModel compare with. Any other text, null included, throws.
        /// </summary>
        private AstroDimMode GetAstroDimModeEnum(string text)
        {
            if (text == Resources.AppResources.F_AstroModeTimeBased)
                return AstroDimMode.TimeBased;
            else if (text == Resources.AppResources.F_AstroModeAstroBased)
                return AstroDimMode.AstroBased;
            else
                throw new Exception("AstroMode enum not found!");
        }
    }
}
