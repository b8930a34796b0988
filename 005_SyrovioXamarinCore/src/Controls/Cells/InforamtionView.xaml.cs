/*
 * A grid control that shows a title, an image, a collapsible description and an optional extra
 * button. Each bindable property's change callback copies its new value onto a named child created
 * by InitializeComponent, so the view reflects values set in XAML or by binding. The description
 * starts hidden and toggles whenever the title area is tapped.
 */
namespace Syrovio.Xamarin.Core.Controls.Cells
{
	using System;
	using Xamarin.Forms;

	public partial class InforamtionView : Grid
	{
		/// <summary>
		/// The callback runs only when the value actually changes, so setting it to the value it
		/// already holds will not re-apply visibility after a tap has toggled it.
		/// </summary>
		public static readonly BindableProperty OpenDescriptionOnStartProperty = BindableProperty.Create("OpenDescriptionOnStart", typeof(bool), typeof(InforamtionView), false, BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable).DescriptionLabel.IsVisible = (bool)newValue);

		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(InforamtionView), "", BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable).TitleLabel.Text = (string)newValue);

		public static readonly BindableProperty DescriptionProperty = BindableProperty.Create("Description", typeof(string), typeof(InforamtionView), "", BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable).DescriptionLabel.Text = (string)newValue);

		/// <summary>
		/// The string is handed to the image through the Xamarin.Forms implicit conversion from
		/// string to ImageSource.
		/// </summary>
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(string), typeof(InforamtionView), "", BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable).ImageCtrl.Source = (string)newValue);

		/// <summary>
		/// Assigning a command is what makes the button appear; its text comes separately from
		/// ShowMoreButtonText.
		/// </summary>
		public static readonly BindableProperty ShowMoreButtonCommandProperty = BindableProperty.Create("ShowMoreButtonCommand", typeof(System.Windows.Input.ICommand), typeof(InforamtionView), null, BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) =>
			{
				var c = (InforamtionView)bindable;
				var cmd = (System.Windows.Input.ICommand)newValue;
				c.ShowMoreButton.Command = cmd;
				c.ShowMoreButton.IsVisible = true;
			});

		public static readonly BindableProperty ShowMoreButtonTextProperty = BindableProperty.Create("ShowMoreButtonText", typeof(string), typeof(InforamtionView), "", BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) => ((InforamtionView)bindable).ShowMoreButton.Text = (string)newValue);

		public InforamtionView()
		{
			InitializeComponent();

			// Make sure it is hidden at the begining
			this.ShowMoreButton.IsVisible = false;
			// Both children start hidden; OpenDescriptionOnStart set to true re-shows the
			// description through its callback.
			this.DescriptionLabel.IsVisible = false;

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
			// Only the title area responds to taps, not the image or the description.
			this.TitleStackLayout.GestureRecognizers.Add(tapGestureRecognizer);
		}

		private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
			// Toggles the label directly without writing back to OpenDescriptionOnStart, so the
			// property and the visible state can differ.
			this.DescriptionLabel.IsVisible = !this.DescriptionLabel.IsVisible;
		}

		public bool OpenDescriptionOnStart
		{
			get { return (bool)GetValue(OpenDescriptionOnStartProperty); }
			set { SetValue(OpenDescriptionOnStartProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public string Description
		{
			get { return (string)GetValue(DescriptionProperty); }
			set { SetValue(DescriptionProperty, value); }
		}

		public string ImageSource
		{
			get { return (string)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		public System.Windows.Input.ICommand ShowMoreButtonCommand
		{
			get { return (System.Windows.Input.ICommand)GetValue(ShowMoreButtonCommandProperty); }
			set { SetValue(ShowMoreButtonCommandProperty, value); }
		}

		public string ShowMoreButtonText
		{
			get { return (string)GetValue(ShowMoreButtonTextProperty); }
			set { SetValue(ShowMoreButtonTextProperty, value); }
		}
	}
}
