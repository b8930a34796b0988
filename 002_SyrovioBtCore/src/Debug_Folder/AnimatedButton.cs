using System;

using Xamarin.Forms;

namespace Syrovio.Bt.Core.Debug_Folder
{
	/// <summary>
	/// 	A control that represents a button with centered text and tap gesture recognizer. It also provides an
	/// 	animation when a tap occurs.
	/// </summary>
	public class AnimatedButton : ContentView
	{
		private readonly StackLayout _layout;


		private readonly Label _textLabel;
		public AnimatedButton(string text, Action callback = null)
		{
			_layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
                Padding = 5
            };

			_textLabel = new Label
			{
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = text,
                TextColor = Color.White,

                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
			};

			_layout.Children.Add(_textLabel);

			GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(async (o) =>
				{
					await this.ScaleTo(0.95, 50, Easing.CubicOut);
					await this.ScaleTo(1, 50, Easing.CubicIn);

					// call callback
					callback?.Invoke();
				})
			});

			Content = _layout;
		}

		/// <summary>
		/// 	Change the font size of the text
		/// </summary>
		public virtual double FontSize
		{
			get { return _textLabel.FontSize; }
			set { _textLabel.FontSize = value; }
		}

		/// <summary>
		/// 	Change the text color of the text
		/// </summary>
		public virtual Color TextColor
		{
			get { return _textLabel.TextColor; }
			set { _textLabel.TextColor = value; }
		}
	}
}
