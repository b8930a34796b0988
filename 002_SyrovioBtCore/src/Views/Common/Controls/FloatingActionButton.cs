/*
 * Declares a view whose only state of its own is a bindable ICommand that is meant to run when the
 * button is tapped. The value lives in the bindable property store under CommandProperty, so XAML
 * bindings and direct assignments to Command read and write the same slot. Nothing in this class
 * runs the command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    /// <summary>
    /// Material design floating action button control.
    /// </summary>
    public class FloatingActionButton : View
    {
        /// <summary>
        /// Identifies the Command bindable property.
        /// </summary>
        /// 
        /// <remarks>
        /// The Command property is set to an ICommand, which specifies what should happen when the button is tapped. This is a bindable property.
        /// </remarks>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FloatingActionButton), default(ICommand));

        /// <summary>
        /// Gets or sets an ICommand to be executed when the button is tapped.
        /// </summary>
        /// 
        /// <value>
        /// An ICommand instance that defines what should happen when the button is tapped. The default value is null.
        /// </value>
        /// 
        /// <remarks>
        /// To receive notifications when this property changes, handle the PropertyChanged event or override the OnPropertyChanged(String) method.
        /// </remarks>
        public ICommand Command
        {
            // Returns null until a command is set or bound, because the property's default is
            // default(ICommand).
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
