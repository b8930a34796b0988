/*
 * Wraps a Plugin.BLE device for binding and copies its name and connection state when it is
 * constructed. Name and Device raise change notifications when set, so bound lists update.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.T4TField.Maui.Models;

public class BTLEDeviceViewModel : ObservableObject
{
    private IDevice _device;
    private bool _isConnected;
    private string _name;

    public BTLEDeviceViewModel(IDevice device)
    {
        // A null device fails at once, because the name and state are read from it.
        if (device == null)
            throw new ArgumentNullException(nameof(device));

        Device = device;
        Name = device.Name;
        _isConnected = device.State == DeviceState.Connected;
    }

    public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); } }
    public IDevice Device { get => _device; set { _device = value; OnPropertyChanged(nameof(Device)); } }
}
