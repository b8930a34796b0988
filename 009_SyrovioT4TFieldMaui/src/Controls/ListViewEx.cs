/*
 * Turns ListView ItemTapped events into calls to a bindable ItemClickCommand, passing the tapped
 * item as the parameter. The constructor subscribes the handler once. The command runs only when
 * the item is non-null, a command is bound and its CanExecute returns true for that item.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace Syrovio.T4TField.Maui.Controls
{
    public class ListViewEx : ListView
    {
        public ListViewEx()
        {
            ItemTapped += OnItemTapped;
        }

        public ICommand ItemClickCommand
        {
            get
            {
                return (ICommand)GetValue(ItemClickCommandProperty);
            }
            set
            {
                SetValue(ItemClickCommandProperty, value);
            }
        }

        /// <summary>
        /// The property binds one-way by default, so the view reads the command from the view model
        /// and never writes it back.
        /// </summary>
        public static BindableProperty ItemClickCommandProperty = BindableProperty.Create(propertyName: "ItemClickCommand",
                                                                                    returnType: typeof(ICommand),
                                                                                    declaringType: typeof(ListViewEx),
                                                                                    defaultValue: null,
                                                                                    defaultBindingMode: BindingMode.OneWay);



        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // With a null item, an unbound command, or CanExecute returning false, the tap is
            // ignored.
            if (e.Item != null && ItemClickCommand != null && ItemClickCommand.CanExecute(e.Item))
            {
                ItemClickCommand.Execute(e.Item);
            }
        }
    }
}
