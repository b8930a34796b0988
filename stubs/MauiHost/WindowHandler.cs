// Stand-in for the Android window handler: it gives the app's window its services (MauiContext) and draws nothing;
// the screen shows the window's pages as text.
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace MauiHost
{
    internal sealed class WindowHandler : ElementHandler<IWindow, object>
    {
        public WindowHandler()
            : base(new PropertyMapper<IWindow, WindowHandler>(), new CommandMapper<IWindow, WindowHandler>())
        {
        }

        protected override object CreatePlatformElement() => new object();
    }
}
