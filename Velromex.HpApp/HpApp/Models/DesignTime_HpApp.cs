/*
 * Implements the app interface with fixed, inert values: Bluetooth connection is never possible,
 * the status stays at Startup and Disconnected, and there is no BLE device. Its events are
 * declared but never raised here, and each async operation returns an already completed task
 * without doing any work. ProductInfo builds a new default-constructed HpProductInfo on every
 * read, so two reads never return the same object.
 */
using System;
using System.Threading.Tasks;
using Velromex.Ble;

namespace Velromex.HpApp.Models
{
	/// <inheritdoc />
	class DesignTime_HpApp : IHpApp
	{
		/// <inheritdoc />
		public event EventHandler AppStatusChanged;

		/// <inheritdoc />
		public event EventHandler ConnectStatusChanged;

		/// <inheritdoc />
		public event EventHandler Disconnected;

		/// <inheritdoc />
		public bool CanBluetoothConnect => false;

		/// <inheritdoc />
		public AppStatus Status => AppStatus.Startup;

		/// <inheritdoc />
		public ConnectStatus ConnectStatus => ConnectStatus.Disconnected;

		/// <inheritdoc />
		public IBleDevice BleDevice => null;

		/// <inheritdoc />
		public HpProductInfo ProductInfo => new HpProductInfo();

		/// <inheritdoc />
		public Task CancelConnect()
		{
			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public void ConnectDevice(bool pairedDevice)
		{
		}

		/// <inheritdoc />
		public Task Disconnect(bool withA2dp)
		{
			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public Task RequestPermission()
		{
			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public Task Reset()
		{
			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public Task Resume()
		{
			return Task.CompletedTask;
		}

		/// <inheritdoc />
		public void RetryConnect()
		{
		}

		/// <inheritdoc />
		public Task Sleep()
		{
			return Task.CompletedTask;
		}
	}
}
