/*
 * Defines the BLE error types and the base for a service object that binds to one native service,
 * creates its characteristic wrappers and raises property-change notifications. Subclasses
 * override ServiceAttached to call AttachCharacteristic for each characteristic they need. Detach
 * detaches each wrapper, drops the lock and native service, then calls ServiceDetached.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
namespace Velromex.Ble
{
	public class BleException : Exception
	{
		public BleException() {}
		public BleException(string message) : base(message) {}
		public BleException(string message, Exception innerException) : base(message, innerException) {}
	}
	public class NoCharacteristicException : BleException
	{
		public NoCharacteristicException() {}
		public NoCharacteristicException(string message) : base(message) {}
		public NoCharacteristicException(string message, Exception innerException) : base(message, innerException) {}
	}
	class BleService : IBleService, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected BleDevice Device {
			get;
		}
		protected IService NativeService {
			get; private set;
		}
		protected AsyncLock AsyncLock {
			get; private set;
		}
		protected BleService(BleDevice device) {
			Device = device;
		}
		internal virtual async Task Attach(AsyncLock asyncLock, IService service, CancellationToken cancellationToken)
		{
			// Only one binding per instance is allowed; Detach must clear NativeService before the
			// instance can be attached again.
			if (NativeService != null) {
				throw new InvalidOperationException();
			}
			AsyncLock = asyncLock;
			NativeService = service;
			await ServiceAttached(cancellationToken);
		}
		/// <summary>
		/// Requires Attach first, since it queries NativeService. A missing characteristic returns
		/// null when isOptional is set and throws NoCharacteristicException otherwise. Found ones
		/// receive the shared lock and are tracked so Detach can release them.
		/// </summary>
		protected async Task<BleCharacteristic> AttachCharacteristic(Guid uuid, string name, bool isOptional = false)
		{
			ICharacteristic native = await NativeService.GetCharacteristicAsync(uuid);
			if (native == null) {
				if (isOptional) {
					return null;
				}
				else {
					throw new NoCharacteristicException(String.Format("Service {0} does not have a characteristic {1}({2})", NativeService.Id, name, uuid));
				}
			}
			else {
				var ret = new BleCharacteristic();
				ret.Attach(native, AsyncLock, name);
				RegisterCharacteristics(ret);
				return ret;
			}
		}
		protected void RegisterCharacteristics(BleCharacteristic ch)
		{
			if (_chars == null) {
				_chars = new HashSet<BleCharacteristic>();
			}
			_chars.Add(ch);
		}

		HashSet<BleCharacteristic> _chars;

		internal virtual async Task Detach()
		{
			if (NativeService != null) {
				if (_chars != null){
					foreach (var ch in _chars){
						await ch.Detach();
					}
					_chars = null;
				}
				NativeService = null;
				AsyncLock = null;
				ServiceDetached();
			}
		}
		protected virtual Task ServiceAttached(CancellationToken cancellationToken){
			return Task.CompletedTask;
		}
		protected virtual void ServiceDetached(){
		}
		internal virtual Task Sync()
		{
			return Task.CompletedTask;
		}
		public async Task<string> ReadCharacteristicString(Guid uuid, CancellationToken cancellationToken = default(CancellationToken))
		{
			return (await ReadCharacteristic(uuid, cancellationToken)).GetString("");
		}
		/// <summary>
		/// Reads straight from the native characteristic, without the shared lock or the retries
		/// that BleCharacteristic applies.
		/// </summary>
		public async Task<BleValue> ReadCharacteristic(Guid uuid, CancellationToken cancellationToken = default(CancellationToken))
		{
			ICharacteristic native = await NativeService.GetCharacteristicAsync(uuid);
			if (native == null) {
				throw new NoCharacteristicException(string.Format("Service {0} does not have a characteristic {1}", NativeService.Id, uuid));
			}
			else {
				byte[] data = await native.ReadAsync(cancellationToken);
				return new BleValue(data);
			}
		}
		/// <summary>
		/// Assigns and raises PropertyChanged only when the default comparer sees a difference.
		/// CallerMemberName fills in the name, so a call from a property setter reports that
		/// property. The result says whether anything changed.
		/// </summary>
		protected bool SetProperty<T>(ref T to, T value, [CallerMemberName] string name = "")
		{
			if (!EqualityComparer<T>.Default.Equals(to, value))
			{
				to = value;
				CallPropertyChanged(name);
				return true;
			}
			return false;
		}
		protected void CallPropertyChanged(string name)
		{
			if (PropertyChanged != null){
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
	}
}
