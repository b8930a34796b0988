/*
 * A list row built on a Grid that shows a button, an optional description and a thin separator
 * line below them. Title, Description and ClickCommand are bindable properties whose change
 * callbacks copy each new value into the button text, the description label and the button
 * command, so binding to the row drives those inner views. The separator is created in code after
 * the markup loads, and HasSeparator reads and writes its visibility.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls.Cells {
	public partial class ButtonListItemView: Grid {
		BoxView _separatorLine;

		public ButtonListItemView ()
		{
			InitializeComponent ();
			_separatorLine = new BoxView { BackgroundColor = Color.FromRgb (240, 240, 240), HeightRequest = 1 };
			// Column 0, row 1, so the separator sits below whatever the markup puts in row 0.
			Children.Add (_separatorLine, 0, 1);
			HasSeparator = true;
			BackgroundColor = Color.White;
		}

		public bool HasSeparator {
			// HasSeparator has no storage of its own and relies on the constructor having created
			// the line.
			get { return _separatorLine.IsVisible; }
			set { _separatorLine.IsVisible = value; }
		}

		public string Title {
			get { return (string)GetValue (TitleProperty); }
			set { SetValue (TitleProperty, value); }
		}

		public string Description {
			get { return (string)GetValue (DescriptionProperty); }
			set { SetValue (DescriptionProperty, value); }
		}

		public ICommand ClickCommand {
			get { return (ICommand)GetValue (ClickCommandProperty); }
			set { SetValue (ClickCommandProperty, value); }
		}

		public static readonly BindableProperty TitleProperty = BindableProperty.Create (propertyName: "Title", returnType: typeof (string), declaringType: typeof (ButtonListItemView),
			defaultValue: "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => {
				ButtonListItemView control = (ButtonListItemView)bindable;
				control.ActionButton.Text = (string)newValue;
			});

		public static readonly BindableProperty DescriptionProperty = BindableProperty.Create (propertyName: "Description", returnType: typeof (string), declaringType: typeof (ButtonListItemView),
			defaultValue: "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => {
				ButtonListItemView control = (ButtonListItemView)bindable;
				string strNewDescription = (string)newValue;
				control.DescriptionLabel.Text = strNewDescription;
				// A null or empty description hides the label instead of showing an empty one.
				control.DescriptionLabel.IsVisible = string.IsNullOrEmpty (strNewDescription) == false;
			});

		public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create (propertyName: "ClickCommand", returnType: typeof (ICommand), declaringType: typeof (ListItemView),
			defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => {
				ButtonListItemView control = (ButtonListItemView)bindable;
				ICommand cmd = (ICommand)newValue;
				control.ActionButton.Command = cmd;
			});
	}
}
