// Stand-in for MR.Gestures (Image): a Xamarin.Forms Image with the gesture events and the tapping command.
// Gestures come from the platform's touch renderer; Raise* hands one in (the renderer is not here).
using System;
using System.Windows.Input;

namespace MR.Gestures
{
    public class Image : Xamarin.Forms.Image
    {
        public static readonly Xamarin.Forms.BindableProperty TappingCommandProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(TappingCommand), typeof(ICommand), typeof(Image));

        public static readonly Xamarin.Forms.BindableProperty TappingCommandParameterProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(TappingCommandParameter), typeof(object), typeof(Image));

        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<TapEventArgs> Tapping;
        public event EventHandler<TapEventArgs> Tapped;
        public event EventHandler<TapEventArgs> DoubleTapped;
        public event EventHandler<LongPressEventArgs> LongPressing;
        public event EventHandler<PanEventArgs> Panning;

        public ICommand TappingCommand
        {
            get => (ICommand)GetValue(TappingCommandProperty);
            set => SetValue(TappingCommandProperty, value);
        }

        public object TappingCommandParameter
        {
            get => GetValue(TappingCommandParameterProperty);
            set => SetValue(TappingCommandParameterProperty, value);
        }

        public void RaiseDown(DownUpEventArgs e) => Down?.Invoke(this, e);

        public void RaiseUp(DownUpEventArgs e) => Up?.Invoke(this, e);

        /// <summary>A tap: Tapping and its command, then Tapped.</summary>
        public void RaiseTapped(TapEventArgs e)
        {
            Tapping?.Invoke(this, e);
            if (TappingCommand?.CanExecute(TappingCommandParameter) == true)
            {
                TappingCommand.Execute(TappingCommandParameter);
            }
            Tapped?.Invoke(this, e);
        }

        public void RaiseDoubleTapped(TapEventArgs e) => DoubleTapped?.Invoke(this, e);

        public void RaiseLongPressing(LongPressEventArgs e) => LongPressing?.Invoke(this, e);

        public void RaisePanning(PanEventArgs e) => Panning?.Invoke(this, e);
    }
}
