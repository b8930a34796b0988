/*
 * Positions a round "+" button at the right edge, nine tenths of the way down its parent, and
 * forwards a bindable ICommand to it so that tapping the button runs that command.
 */
using System.Windows.Input;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PortableFloatingActionButton : AbsoluteLayout
	{
		/// <summary>
		/// Each new value is pushed into the ActionButton child created by InitializeComponent.
		/// With the null default, nothing is pushed until a command is bound.
		/// </summary>
		public static readonly BindableProperty ActionButtonCommandProperty = BindableProperty.Create(
					propertyName: "ActionButtonCommand",
					returnType: typeof(ICommand),
					declaringType: typeof(PortableFloatingActionButton),
					defaultValue: null,
					defaultBindingMode: BindingMode.OneWay,
					validateValue: null,
					propertyChanged: (bindable, value, newValue) => {
						((PortableFloatingActionButton)bindable).ActionButton.Command = (ICommand)newValue;
					}
		);

		public PortableFloatingActionButton()
		{
			InitializeComponent();
		}

		public ICommand ActionButtonCommand
		{
			get => (ICommand)GetValue(ActionButtonCommandProperty);
			set => SetValue(ActionButtonCommandProperty, value);
		}

	}
}
