/*
 * Exposes the active Bluetooth controller's connection, demo, presentation, tunable-white and
 * light-sensor state as bindable properties that are recomputed from the controller manager's
 * ActiveController on every read. Bindings stay current because aggregator events raise
 * property-changed notifications. The constructor subscribes the sensor and tunable-white
 * handlers, while the connection-state and presentation-mode handlers are only subscribed in
 * Start. Loaded and Resumed re-raise every property, and Cleanup drops all subscriptions at once.
 */
using System;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;

namespace Syrovio.Xamarin.Core.ViewModels.Common
{
    public abstract class ConnectionBaseViewModel : BaseViewModel
    {
        protected readonly IBleControllerManager BleControllerManager;
        protected readonly IEventAggregatorComponent EventAggregator;

        protected ConnectionBaseViewModel()
        {
            // Both services come from the MvvmCross container, and EventAggregator has to be
            // resolved before the Subscribe calls below use it.
            EventAggregator = MvvmCross.Platform.Mvx.Resolve<IEventAggregatorComponent>();
            BleControllerManager = MvvmCross.Platform.Mvx.Resolve<IBleControllerManager>();
            // These three handlers are subscribed at construction, so they fire even before Start
            // runs; each one raises only the single property its event affects.
            EventAggregator.Subscribe<Events.TwPresentStatusChangedEvent, ControllerCommunication.BleParameters.PcsParameter>(OnTwPresentStatusChanged);
            EventAggregator.Subscribe<Events.NumberOfLightSensorsChangedEvent, ControllerCommunication.BleParameters.PcsParameter>(OnNumberOfLightSensorsChanged);
            EventAggregator.Subscribe<Events.LightSensorPresentChangedEvent, ControllerCommunication.BleParameters.PcsParameter>(OnLightSensorPresentChanged);
        }

        public virtual void OnNumberOfLightSensorsChanged(ControllerCommunication.BleParameters.PcsParameter obj)
        {
            RaisePropertyChanged(() => NumberOfLightSensors);
        }

        public virtual void OnLightSensorPresentChanged(ControllerCommunication.BleParameters.PcsParameter obj)
        {
            RaisePropertyChanged(() => LightSensorPresent);
        }

        /// <summary>
        /// Called after the tunable white command response was received. This will raise the HasTunableWhite property changed event.
        /// </summary>
        /// <param name="obj">The parameter transmission object.</param>
        public virtual void OnTwPresentStatusChanged(ControllerCommunication.BleParameters.PcsParameter obj)
        {
            RaisePropertyChanged(() => HasTunableWhite);
        }

        /// <summary>
        /// A null active controller counts as offline, so with no controller this is true while the
        /// online and demo flags below are false; IsDemoMode and IsCurrentDeviceInDemoMode compute
        /// the same result.
        /// </summary>
        public bool IsCurrentControllerOffline => ActiveController == null || ActiveController.State == ControllerState.Offline;
        public bool IsDemoMode => ActiveController != null && ActiveController.State == ControllerState.Demo;
        public bool IsCurrentControllerOnline => ActiveController?.State == ControllerState.Online;
        public bool IsCurrentDeviceInDemoMode => ActiveController?.State == ControllerState.Demo;
        protected IBleController ActiveController => BleControllerManager.ActiveController;
        /// <summary>
        /// Falls back to Offline when there is no controller, which agrees with
        /// IsCurrentControllerOffline.
        /// </summary>
        public ControllerState CurrentDeviceState => ActiveController?.State ?? ControllerState.Offline;
        protected ControllerCommunication.Controller.ControllerInfo CurrentControllerInfo => ActiveController?.ControllerInfo;
        public bool IsPresentationMode => ActiveController?.IsPresentationModeActive ?? false;
        public bool HasTunableWhite => ActiveController?.HasTunableWhite ?? false;
        public int NumberOfLightSensors => ActiveController?.NumberOfLightSensors ?? 0;
        /// <summary>
        /// With no active controller the null-conditional yields null, which compares unequal to
        /// Yes and so gives false.
        /// </summary>
        public bool LightSensorPresent => ActiveController?.LiveData.LightSensorPresent == ControllerCommunication.Controller.LightSensorPresent.Yes;
        public bool HasLightSensor => ActiveController?.HasLightSensor ?? false;

        public override void Start()
        {
            base.Start();
            EventAggregator.Subscribe<Events.ActiveControllerConnectionStateEvent, Messages.CurrentController.ControllerConnectionStateMessage>(OnActiveControllerConnectionStateChangedAsync);
            EventAggregator.Subscribe<Events.PresentationModeChangedEvent, Messages.CurrentController.PresentationModeChangedMessage>(_ => OnPresentationModeChanged());
        }

        protected virtual void OnActiveControllerConnectionStateChangedAsync(Messages.CurrentController.ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            // A connection change can alter every derived property, so all of them are re-raised
            // rather than picked one by one.
            RaiseAllPropertiesChanged();
        }

        private void OnPresentationModeChanged()
        {
            RaisePropertyChanged(() => IsPresentationMode);
        }

        public override void Loaded()
        {
            base.Loaded();
            // None of these properties are cached, so re-raising them makes the view re-read
            // controller state that may have changed while the page was hidden.
            RaiseAllPropertiesChanged();
        }

        public override void Resumed()
        {
            base.Resumed();
            RaiseAllPropertiesChanged();
        }

        public override System.Threading.Tasks.Task Cleanup()
        {
            // Removes the constructor and Start subscriptions alike, so no handler fires after
            // cleanup.
            EventAggregator.UnsubscribeAll();
            return base.Cleanup();
        }
    }
}
