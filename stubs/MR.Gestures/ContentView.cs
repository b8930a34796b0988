// Stand-in for MR.Gestures (ContentView): a Xamarin.Forms ContentView with the gesture events its users handle and the
// tapping command. Gestures come from the platform's touch renderer, which is not here: the events are never raised;
// the text screen runs the tapping command as a tap.
using System;
using System.Windows.Input;

namespace MR.Gestures
{
    public class ContentView : Xamarin.Forms.ContentView
    {
        public static readonly Xamarin.Forms.BindableProperty TappingCommandProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(TappingCommand), typeof(ICommand), typeof(ContentView));

        public static readonly Xamarin.Forms.BindableProperty TappingCommandParameterProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(TappingCommandParameter), typeof(object), typeof(ContentView));

        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<TapEventArgs> Tapped;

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
    }
}
