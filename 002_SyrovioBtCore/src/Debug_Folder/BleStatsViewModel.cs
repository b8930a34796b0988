/*
 * Debug screen of the BLE traffic: the parameter reads (with their duration or error) and the
 * command queue's events as text lines, newest first; a button starts or stops a scan and one
 * reads the active controller's configuration page.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Events;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Messages.Debug;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Debug_Folder
{
    public class BleStatsViewModel : BaseViewModel
    {
        private readonly IBluetoothService _bluetoothService;
        private readonly IBleControllerManager _bleControllerManager;
        private ICommand _toggleScanCommand;
        private ICommand _readConfigurationBulkCommand;

        public BleStatsViewModel(IBluetoothService bluetoothService, IBleControllerManager bleControllerManager)
        {
            _bluetoothService = bluetoothService;
            _bleControllerManager = bleControllerManager;
            Title = "BLE";

            // Each handler runs on the UI thread, so it may change the bound collections directly.
            // Parameter reads go to Messages and command queue events to BleCommandQueueMessages.
            EventAggregator.Subscribe<GetParameterCompletedEvent, GetParameterCompletedMessage>(
                m => Add(Messages, $"{m.PcsParameter} {m.ElapsedTime}ms"), ThreadOption.UIThread);
            EventAggregator.Subscribe<GetParameterErrorEvent, GetParameterErrorMessage>(
                m => Add(Messages, $"{m.PcsParameter} error: {m.Exception?.Message}"), ThreadOption.UIThread);
            EventAggregator.Subscribe<CommandEnqueuedEvent, CommandEnqueuedMessage>(
                m => Add(BleCommandQueueMessages, $"enqueued {m.Command.Name} ({m.QueueCount} waiting)"), ThreadOption.UIThread);
            EventAggregator.Subscribe<CommandStartedEvent, CommandStartedMessage>(
                m => Add(BleCommandQueueMessages, $"started {m.Command.Name}"), ThreadOption.UIThread);
            EventAggregator.Subscribe<CommandCompletedEvent, CommandCompletedMessage>(
                m => Add(BleCommandQueueMessages, $"completed {m.Command.Name} {m.ElapsedTime}ms"), ThreadOption.UIThread);
            EventAggregator.Subscribe<CommandErrorEvent, CommandErrorMessage>(
                m => Add(BleCommandQueueMessages, $"failed {m.Command.Name} {m.ElapsedTime}ms"), ThreadOption.UIThread);
        }

        public ObservableCollection<string> Messages { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> BleCommandQueueMessages { get; } = new ObservableCollection<string>();

        /// <summary>
        /// This is computed from IsScanning on every read, so the screen only shows a new text when
        /// PropertyChanged is raised for it, as the toggle command does.
        /// </summary>
        public string ToggleScanButtonText => _bluetoothService.IsScanning ? "Stop scan" : "Start scan";

        /// <summary>
        /// The command is built on first use and kept in the field, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand ToggleScanCommand => _toggleScanCommand ?? (_toggleScanCommand = new Command(async () =>
        {
            if (_bluetoothService.IsScanning)
            {
                await _bluetoothService.StopScanningForControllersAsync();
            }
            else
            {
                await _bluetoothService.StartScanningForControllersAsync();
            }
            // This is raised only after the start or stop call has finished, so the label reads
            // the new IsScanning state.
            await RaisePropertyChanged(nameof(ToggleScanButtonText));
        }));

        public ICommand ReadConfigurationBulkCommand => _readConfigurationBulkCommand ?? (_readConfigurationBulkCommand = new Command(async () =>
        {
            var controller = _bleControllerManager.ActiveController;
            // With no active controller the button does nothing.
            if (controller != null)
            {
                await controller.LoadConfigurationParametersFastAsync(true);
            }
        }));

        private static void Add(ObservableCollection<string> lines, string line)
        {
            // Inserting at index 0 keeps the newest line at the top of each list.
            lines.Insert(0, line);
        }
    }
}
