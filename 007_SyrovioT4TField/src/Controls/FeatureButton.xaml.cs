/*
 * Draws a feature tile whose overlays (disabled box, selected box, lock icon and status icon) are
 * shown or hidden by the property-changed callbacks of its bindable properties. The lock and
 * status callbacks cast BindingContext to ViewModels.FeatureInfoButton and take their icon paths
 * from it, so that context must already be set when those values change. Taps on the Button
 * element go through a TapGestureRecognizer to Exec, which runs ClickCommand only when a command
 * is set and IsBtnEnabled is true. Setting ClickCommand raises PropertyChanged under the name
 * "ClickCommand".
 */
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FeatureStatusKind = Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus;

namespace Syrovio.T4TField.Controls
{
    [XamlFilePath("Controls/FeatureButton.xaml")]
    public partial class FeatureButton : StackLayout
    {
        /// <summary>
        ///  Binable property this button is enabled
        /// </summary>
        public static readonly BindableProperty IsBtnEnabledProperty = BindableProperty.Create(
            propertyName: "IsBtnEnabled",
            returnType: typeof(bool),
            declaringType: typeof(FeatureButton),
            defaultValue: true,
            validateValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                // The callback is static, so the control instance is recovered from the bindable
                // argument.
                var view = ((FeatureButton)bindable);
                var model = (ViewModels.FeatureInfoButton)view.BindingContext;

                // True hides the DisabledBox overlay and re-runs layout; false shows it. The
                // callback fires only on a change, so while the value stays at its default of true
                // the overlay keeps whatever visibility the markup gives it.
                if ((bool)newValue)
                {
                    view.DisabledBox.IsVisible = false;
                    view.ForceLayout();
                }
                else
                {
                    view.DisabledBox.IsVisible = true;
                }
            });

        /// <summary>
        ///  Bindable property protection lock type
        /// </summary>
        public static readonly BindableProperty LockTypeProperty =
            BindableProperty.Create(
            propertyName: "LockType",
            returnType: typeof(ProtectionLock),
            declaringType: typeof(FeatureButton),
            defaultValue: ProtectionLock.None,
            validateValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                FeatureButton view = ((FeatureButton)bindable);
                ViewModels.FeatureInfoButton model = (ViewModels.FeatureInfoButton)view.BindingContext;
                Image LockIconBox = view.LockIconBox;
                // None hides the icon, and Master and Service each load their own icon path from
                // the view model. For example, going from Master to None hides the icon but keeps
                // the master image as its Source.
                switch ((ProtectionLock)newValue)
                {
                    // This case never touches the model, so a missing BindingContext does not
                    // matter here.
                    case ProtectionLock.None:
                        LockIconBox.IsVisible = false;
                        break;
                    case ProtectionLock.Master:
                        LockIconBox.Source = model.LockMasterIconLink;
                        LockIconBox.IsVisible = true;
                        break;
                    case ProtectionLock.Service:
                       LockIconBox.Source = model.LockServiceIconLink;
                        LockIconBox.IsVisible = true;
                        break;
                }

            });

        /// <summary>
        ///  Binable property feature is selected
        /// </summary>
        public static readonly BindableProperty IsFeatureSelectedProperty = BindableProperty.Create(
             propertyName: "IsFeatureSelected",
             returnType: typeof(bool),
             declaringType: typeof(FeatureButton),
             defaultValue: false,
             validateValue: null,
             defaultBindingMode: BindingMode.TwoWay,
             propertyChanged: (bindable, value, newValue) =>
             {
                 FeatureButton view = ((FeatureButton)bindable);
                 ViewModels.FeatureInfoButton model = (ViewModels.FeatureInfoButton)view.BindingContext;
                 // This mirrors IsBtnEnabled with the opposite sense: true shows the SelectedBox
                 // overlay and re-runs layout, and false hides it.
                 if ((bool)newValue)
                 {
                     view.SelectedBox.IsVisible = true;
                     view.ForceLayout();
                 }
                 else
                 {
                     view.SelectedBox.IsVisible = false;
                 }
             });

        /// <summary>
        ///  Bindable property feature status: S-Error, ,!-Warning, V - Ok
        /// </summary>
        public static readonly BindableProperty FeatureStatusProperty =
            BindableProperty.Create(
                  propertyName: "FeatureStatus",
                  returnType: typeof(FeatureStatusKind),
                  declaringType: typeof(FeatureButton),
                  defaultValue: FeatureStatusKind.Ok,
                  validateValue: null,
                  defaultBindingMode: BindingMode.TwoWay,
                  propertyChanged: (bindable, value, newValue) =>
                  {
                      FeatureButton view = ((FeatureButton)bindable);
                      ViewModels.FeatureInfoButton model = (ViewModels.FeatureInfoButton)view.BindingContext;

                      // The icon follows model.FeatureInfo.Status, read at the moment the bound
                      // value changes, rather than the newValue argument. Ok hides the icon, and
                      // Error and Warning show their own image.
                      switch (model.FeatureInfo.Status)
                      {
                          case FeatureStatusKind.Error:
                              {
                                  // ImageSource.FromFile treats the view model's link as a file
                                  // name or path.
                                  view.FeatureStatus.Source = ImageSource.FromFile(model.ErrorIconLink);
                                  view.FeatureStatus.IsVisible = true;
                                  break;
                              }
                          case FeatureStatusKind.Ok:
                              {
                                  view.FeatureStatus.IsVisible = false;
                                  break;
                              }
                          case FeatureStatusKind.Warning:
                              {
                                  view.FeatureStatus.Source = ImageSource.FromFile(model.WarningIconLink);
                                  view.FeatureStatus.IsVisible = true;
                                  break;
                              }
                      }
                  });

        /// <summary>
        ///  Binable property selected feature is selected
        /// </summary>
        public bool IsFeatureSelected
        {
            get { return (bool)GetValue(IsFeatureSelectedProperty); }
            set { SetValue(IsFeatureSelectedProperty, value); }
        }

        /// <summary>
        ///  Binable property protection lock type
        /// </summary>
        public ProtectionLock LockType
        {
            get { return (ProtectionLock)(GetValue(LockTypeProperty)); }
            set { SetValue(LockTypeProperty, value); }
        }

        /// <summary>
        ///  Adjust this button color according design
        /// </summary>
        public Color TextColor
        {
            // This is not a bindable property: it reads and writes the Text label's TextColor
            // directly, so it cannot be a binding target.
            get
            { return Text.TextColor; }

            set
            { Text.TextColor = value; }
        }

        /// <summary>
        /// Binable property this button is enabled
        /// </summary>
        public bool IsBtnEnabled
        {
            get { return (bool)GetValue(IsBtnEnabledProperty); }
            set { SetValue(IsBtnEnabledProperty, value); }
        }

        /// <summary>
        /// Buttons text control
        /// </summary>
        public Label TextControl
        {
            get
            { return Text; }

            // After this assignment, TextColor reads and writes the label that was passed in.
            set
            { Text = value; }
        }
        // Click command bindable property - execute the command when cell is clicked
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.CreateAttached(
  "ClickCommand", 
   typeof(ICommand), 
   typeof(StackLayoutButton),
   default(ICommand),
   BindingMode.Default,
  propertyChanged :
   (bindable, oldValue, newValue) =>
   {
       // Only the bindable argument is used further on; the old and new commands are passed along
       // but not read.
       OnCommandPropertyChanged(bindable, (ICommand)oldValue, (ICommand)newValue);
   });

        private static void OnCommandPropertyChanged(BindableObject bindable, ICommand oldValue, ICommand newValue)
        {
            var bindableObj =  (FeatureButton)bindable;
           
            if (bindableObj == null)
            {
                return;
            }
            bindableObj.OnCommandChanged();
        }
        

        /// <summary>
        /// Raising PropertyChanged with the bindable property's name lets observers of ClickCommand
        /// see the new command.
        /// </summary>
        private void OnCommandChanged()
        {
            OnPropertyChanged(ClickCommandPropertyName);
        }

        public ICommand ClickCommand
        {
            get
            {
                var command = (ICommand)GetValue(ClickCommandProperty);
                return command;
            }
            set { SetValue(ClickCommandProperty, value); }
        }
        /// <summary>
        /// Each read builds a new Command that wraps Exec; the constructor reads it once and keeps
        /// that instance in the tap recognizer.
        /// </summary>
        public ICommand ExecuteCommand => new Command(ExecuteAction());
        Action ExecuteAction() => Exec;
        public const string ClickCommandPropertyName = "ClickCommand";

        void Exec()
        {
            // Both guards must hold: a command is bound and the button is enabled. CanExecute is
            // not checked, and the command always gets a null parameter.
            if (ClickCommand != null && IsBtnEnabled)
            {
                ClickCommand.Execute(null);
            }

        }

        public FeatureButton()
        {
            // InitializeComponent must run first, because the Button element it creates is used on
            // the next lines.
            InitializeComponent();
            var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Command = ExecuteCommand;
                // The recognizer is attached to the Button element, not to the StackLayout itself,
                // so only taps on that element reach Exec.
                Button.GestureRecognizers.Add(tapGestureRecognizer);
            

        }
    }
}
