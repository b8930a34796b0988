// Stand-in for Camera.MAUI (CameraInfo).
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace Camera.MAUI
{
    /// <summary>A camera of the device.</summary>
    public class CameraInfo
    {
        public List<Size> AvailableResolutions { get; } = new List<Size>();
    }
}
