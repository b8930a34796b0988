/*
 * Shows the Forms FloatingActionButton as a Material FloatingActionButton with a white add icon
 * and runs the element's Command, with a null parameter, when it is tapped. The native button is
 * created only when an element is attached and no control exists yet. Its click handler is
 * detached on dispose.
 */
using AndroidX.Core.Content;
using Android.Content;
using Google.Android.Material.FloatingActionButton;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using FormsFunctionButton = Syrovio.Bt.Core.Views.Common.Controls.FloatingActionButton;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class FloatingActionButtonRenderer : ViewRenderer<FormsFunctionButton, FloatingActionButton>
    {
        public FloatingActionButtonRenderer(Context context) : base(context)
        {
        }

        protected override FloatingActionButton CreateNativeControl()
        {
            var button = new FloatingActionButton(Context);
            button.SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.ic_add_white));
            button.Click += button_Click;

            return button;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<FormsFunctionButton> e)
        {
            base.OnElementChanged(e);

            // Nothing is created while an element is being removed. An existing native control is
            // reused when a new element is attached, so the click handler is subscribed only once.
            if (e.NewElement == null)
            {
                return;
            }

            if (Control != null)
            {
                return;
            }

            SetNativeControl(CreateNativeControl());
        }

        private void button_Click(object sender, EventArgs e)
        {
            // If the element or its command is null, the tap does nothing.
            Element?.Command?.Execute(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                Control.Click -= button_Click;
            }

            base.Dispose(disposing);
        }
    }
}
