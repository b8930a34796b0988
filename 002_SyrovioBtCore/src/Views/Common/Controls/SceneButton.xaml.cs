/*
 * Exposes a scene entry's content and actions as bindable properties on a Grid whose XAML layout
 * binds back to them through the x:Reference named XSceneButton, so they resolve against the
 * control and not its BindingContext. Command and Title values flow straight into the XAML
 * bindings. LightLevel and TwColor use change callbacks to push values into the named LightBall
 * image and TwBall swatch, which share one cell so the image draws over the swatch. The
 * constructor adds press feedback to the title area.
 */
using System;
using System.Windows.Input;
using MR.Gestures;
using Syrovio.Bt.Core.Converters;
using Xamarin.Forms;


namespace Syrovio.Bt.Core.Views.Common.Controls
{
	public partial class SceneButton : Xamarin.Forms.Grid
    {

        /// <summary>
        /// The TapCommand pair feeds the MR.Gestures ContentView around the title label as
        /// TappingCommand and TappingCommandParameter.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(
            propertyName: "TapCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(SceneButton),
            defaultValue: default(ICommand));

        public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.Create(
            propertyName: "TapCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(SceneButton),
            defaultValue: default(object));

        /// <summary>
        /// The SceneIdTapCommand pair drives the round numbered button in the first column, which
        /// shares that cell with the status ball.
        /// </summary>
        public static readonly BindableProperty SceneIdTapCommandProperty = BindableProperty.Create(
            propertyName: "SceneIdTapCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(SceneButton),
            defaultValue: default(ICommand));

        public static readonly BindableProperty SceneIdTapCommandParameterProperty = BindableProperty.Create(
            propertyName: "SceneIdTapCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(SceneButton),
            defaultValue: default(object));

        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(
            propertyName: "LongPressCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(SceneButton),
            defaultValue: default(ICommand));

        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.Create(
            propertyName: "LongPressCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(SceneButton),
            defaultValue: default(object));

        /// <summary>
        /// The ContextActionCommand pair is run by the tap recognizer on the "more" image in the
        /// third column.
        /// </summary>
        public static readonly BindableProperty ContextActionCommandProperty = BindableProperty.Create(
            propertyName: "ContextActionCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(SceneButton),
            defaultValue: default(ICommand));

        public static readonly BindableProperty ContextActionCommandParameterProperty = BindableProperty.Create(
            propertyName: "ContextActionCommandParameter",
            returnType: typeof(object),
            declaringType: typeof(SceneButton),
            defaultValue: default(object));

        /// <summary>
        /// Title has no callback because the label binds to it directly by reference.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(SceneButton),
            defaultValue: default(string));

        /// <summary>
        /// The default of 255 never reaches the image, because the callback runs only when the
        /// stored value changes, so LightBall stays empty until a different level is set.
        /// </summary>
        public static readonly BindableProperty LightLevelProperty = BindableProperty.Create(
            propertyName: "LightLevel",
            returnType: typeof(int),
            declaringType: typeof(SceneButton),
            defaultValue: 255,
            propertyChanged: LightLevelPropertyChanged

        );

        /// <summary>
        /// Runs the converter with null target type, parameter and culture and casts its result to
        /// string. ImageSource's implicit conversion from string then loads it as a file source. A
        /// non-string result would throw here.
        /// </summary>
        private static void LightLevelPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = (SceneButton) bindable;
            control.LightBall.Source = (string) (new LightLevelToImageConverter()).Convert(newvalue, null, null, null);
        }

        /// <summary>
        /// The default is transparent, so only the light image shows until a colour is bound.
        /// </summary>
        public static readonly BindableProperty TwColorProperty = BindableProperty.Create(
            propertyName: "TwColor",
            returnType: typeof(Color),
            declaringType: typeof(SceneButton),
            defaultValue: Color.Transparent,
            propertyChanged: TwColorPropertyChanged

        );

        /// <summary>
        /// The property's return type is Color, so the stored value always unboxes to Color.
        /// </summary>
        private static void TwColorPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = (SceneButton) bindable;
            control.TwBall.Color = (Color) newvalue;
        }

        /// <summary>
        /// Bindings and XAML call SetValue directly and bypass these wrappers, so any logic added
        /// to a setter would not run for bound values; put it in a propertyChanged callback
        /// instead.
        /// </summary>
        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string) GetValue(TitleProperty); }
        }

        public Color TwColor
        {
            set { SetValue(TwColorProperty, value); }
            get { return (Color) GetValue(TwColorProperty); }
        }

        public int LightLevel
        {
            set { SetValue(LightLevelProperty, value); }
            get { return (int) GetValue(LightLevelProperty); }
        }

        public ICommand TapCommand
        {
            set { SetValue(TapCommandProperty, value); }
            get { return (ICommand) GetValue(TapCommandProperty); }
        }

        public object TapCommandParameter
        {
            set { SetValue(TapCommandParameterProperty, value); }
            get { return GetValue(TapCommandParameterProperty); }
        }

        public ICommand SceneIdTapCommand
        {
            set { SetValue(SceneIdTapCommandProperty, value); }
            get { return (ICommand) GetValue(SceneIdTapCommandProperty); }
        }

        public object SceneIdTapCommandParameter
        {
            set { SetValue(SceneIdTapCommandParameterProperty, value); }
            get { return GetValue(SceneIdTapCommandParameterProperty); }
        }

        public ICommand LongPressCommand
        {
            set { SetValue(LongPressCommandProperty, value); }
            get { return (ICommand) GetValue(LongPressCommandProperty); }
        }

        public object LongPressCommandParameter
        {
            set { SetValue(LongPressCommandParameterProperty, value); }
            get { return GetValue(LongPressCommandParameterProperty); }
        }

        public ICommand ContextActionCommand
        {
            set { SetValue(ContextActionCommandProperty, value); }
            get { return (ICommand) GetValue(ContextActionCommandProperty); }
        }

        public object ContextActionCommandParameter
        {
            set { SetValue(ContextActionCommandParameterProperty, value); }
            get { return GetValue(ContextActionCommandParameterProperty); }
        }

        /// <summary>
        /// InitializeComponent must run first, because it creates ContentViewer and the other named
        /// elements that the handlers and callbacks use.
        /// </summary>
        public SceneButton ()
		{
		    InitializeComponent ();
		    // Restores full opacity when the press on the title area ends.
		    ContentViewer.Up += (sender, e) =>
		    {
		        this.Opacity = 1;
		    };
		    // Dims the whole entry, not just the title, while the title area is pressed.
		    ContentViewer.Down += (sender, e) =>
		    {
                this.Opacity = 0.7;
		    };
		}


	}
}
