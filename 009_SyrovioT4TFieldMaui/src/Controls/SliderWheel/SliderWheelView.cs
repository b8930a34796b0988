/*
 * Keeps a Slider, two output labels and a button in step with the bindable properties. Each change
 * to the range, the intensity, the output texts or the enabled state reruns Refresh, which writes
 * all of them into the children. User moves come back through OnSliderValueChanged, rounded to
 * whole numbers. A _refreshing flag tells those moves apart from the writes Refresh makes itself.
 */
using System.Windows.Input;

namespace Syrovio.T4TField.Maui.Controls.SliderWheel
{
    /// <summary>
    /// The jog wheel that sets a light intensity between MinValue and MaxValue and shows the
    /// resulting output. The phone draws it as a wheel (JogWheelRenderer); here it is a slider with
    /// the output and a button for entering a value directly. A moved slider sets LightIntensity
    /// and runs Command with the new value; the button runs SetValueCommand.
    /// </summary>
    public class SliderWheelView : ContentView
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(SliderWheelType), typeof(SliderWheelView), SliderWheelType.Slider);
        /// <summary>
        /// TwoWay, so an intensity taken from the slider reaches the bound source.
        /// </summary>
        public static readonly BindableProperty LightIntensityProperty = BindableProperty.Create(nameof(LightIntensity), typeof(int), typeof(SliderWheelView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty MinValueProperty = BindableProperty.Create(nameof(MinValue), typeof(int), typeof(SliderWheelView), 0, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(int), typeof(SliderWheelView), 100, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty OutputProperty = BindableProperty.Create(nameof(Output), typeof(long), typeof(SliderWheelView), 0L, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty OutputMinProperty = BindableProperty.Create(nameof(OutputMin), typeof(long), typeof(SliderWheelView), 0L);
        public static readonly BindableProperty OutputMaxProperty = BindableProperty.Create(nameof(OutputMax), typeof(long), typeof(SliderWheelView), 0L);
        public static readonly BindableProperty OutputUnitProperty = BindableProperty.Create(nameof(OutputUnit), typeof(string), typeof(SliderWheelView), string.Empty, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty SecondOutputProperty = BindableProperty.Create(nameof(SecondOutput), typeof(string), typeof(SliderWheelView), string.Empty, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty IsSliderEnabledProperty = BindableProperty.Create(nameof(IsSliderEnabled), typeof(bool), typeof(SliderWheelView), true, propertyChanged: (b, o, n) => ((SliderWheelView)b).Refresh());
        public static readonly BindableProperty IsButtonVisibleProperty = BindableProperty.Create(nameof(IsButtonVisible), typeof(bool), typeof(SliderWheelView), true);
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(SliderWheelView), false, BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SliderWheelView));
        public static readonly BindableProperty SetValueCommandProperty = BindableProperty.Create(nameof(SetValueCommand), typeof(ICommand), typeof(SliderWheelView));

        private readonly Slider _slider = new Slider();
        private readonly Label _output = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 22 };
        private readonly Label _secondOutput = new Label { HorizontalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// True while Refresh writes into the slider, so the ValueChanged events those writes raise
        /// are not taken as user input.
        /// </summary>
        private bool _refreshing;

        public SliderWheelView()
        {
            var setValue = new Button { Text = "…" };
            // The button passes no parameter and does not check CanExecute.
            setValue.Clicked += (s, e) => SetValueCommand?.Execute(null);
            _slider.ValueChanged += OnSliderValueChanged;
            Content = new VerticalStackLayout { Children = { _output, _secondOutput, _slider, setValue } };
            // Callbacks do not run for defaults, so this first Refresh sets the range 0..100 and
            // the output text "0 ".
            Refresh();
        }

        public SliderWheelType Type { get => (SliderWheelType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }

        public int LightIntensity { get => (int)GetValue(LightIntensityProperty); set => SetValue(LightIntensityProperty, value); }

        public int MinValue { get => (int)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }

        public int MaxValue { get => (int)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }

        public long Output { get => (long)GetValue(OutputProperty); set => SetValue(OutputProperty, value); }

        public long OutputMin { get => (long)GetValue(OutputMinProperty); set => SetValue(OutputMinProperty, value); }

        public long OutputMax { get => (long)GetValue(OutputMaxProperty); set => SetValue(OutputMaxProperty, value); }

        public string OutputUnit { get => (string)GetValue(OutputUnitProperty); set => SetValue(OutputUnitProperty, value); }

        public string SecondOutput { get => (string)GetValue(SecondOutputProperty); set => SetValue(SecondOutputProperty, value); }

        public bool IsSliderEnabled { get => (bool)GetValue(IsSliderEnabledProperty); set => SetValue(IsSliderEnabledProperty, value); }

        public bool IsButtonVisible { get => (bool)GetValue(IsButtonVisibleProperty); set => SetValue(IsButtonVisibleProperty, value); }

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public ICommand SetValueCommand { get => (ICommand)GetValue(SetValueCommandProperty); set => SetValue(SetValueCommandProperty, value); }

        private void Refresh()
        {
            _refreshing = true;
            // Maximum is set first and kept at least one above MinValue: with MinValue 50 and
            // MaxValue 50 the slider still gets 50..51. Setting it before Minimum also means that
            // a range moved upwards, say from 0..100 to 150..200, never has a minimum above the
            // current maximum.
            _slider.Maximum = Math.Max(MaxValue, MinValue + 1);
            _slider.Minimum = MinValue;
            // Math.Clamp throws when its lower bound exceeds its upper one, hence the Max. An
            // intensity out of range is only shown clamped: 130 with 0..100 puts the slider at 100
            // while LightIntensity stays 130.
            _slider.Value = Math.Clamp(LightIntensity, MinValue, Math.Max(MaxValue, MinValue));
            _slider.IsEnabled = IsSliderEnabled;
            // With Output 350 and OutputUnit "mA" this reads "350 mA"; an empty unit leaves a
            // trailing space.
            _output.Text = $"{Output} {OutputUnit}";
            _secondOutput.Text = SecondOutput;
            _refreshing = false;
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (_refreshing)
            {
                return;
            }

            // Math.Round uses banker's rounding, so 42.6 gives 43 and 42.5 gives 42.
            int value = (int)Math.Round(e.NewValue);
            // A drag that rounds to the current intensity changes nothing, so Command runs only
            // when the whole number changes.
            if (value != LightIntensity)
            {
                // Setting LightIntensity reruns Refresh, which snaps the slider to the rounded
                // value under the guard, so 42.6 becomes 43 on the slider too. Command then gets
                // the new int as its parameter, with no CanExecute check.
                LightIntensity = value;
                Command?.Execute(value);
            }
        }
    }
}
