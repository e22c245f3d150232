/*
 * Disposable contract that connects or disconnects the A2DP link and gives the connected device's
 * ID as bytes.
 */
using Velromex.Ble;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velromex.HpApp.Models
{
    public interface IA2dpService : IDisposable
    {
        event EventHandler ConnectedDeviceChanged;

        byte[] ConnectedDeviceId { get; }

        Task Connect(bool pairedDevice, IBleDeviceFactory bleDeviceFactory, CancellationToken token);

        Task Disconnect();
    }
}
