/*
 * A view that holds only a bindable ICommand, so the action behind the floating button can be
 * supplied through data binding.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class FloatingActionButton : View
    {
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(FloatingActionButton));
    }
}
