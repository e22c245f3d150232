/*
 * Wraps one native BLE characteristic so that reads, writes and update subscriptions run under the
 * lock shared with the owning service and device, and read errors are retried. Attach must run
 * before use. Until then, and after Detach, the capability flags are false, reads return an empty
 * value and writes return false. StartUpdateAsync hooks native change notifications, and
 * valueUpdated forwards them to ValueUpdated subscribers except while a read is in progress.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
namespace Velromex.Ble
{
	public class BleCharacteristic
	{
		public event EventHandler ValueUpdated;
		AsyncLock _asyncLock;
		ICharacteristic _ch;
		public BleCharacteristic()
		{
		}
		internal void Attach(ICharacteristic ch, AsyncLock asyncLock, string name)
		{
			// The lock is stored as given, so every characteristic of one device serialises on the
			// same instance.
			_ch = ch ?? throw new InvalidOperationException();
			_asyncLock = asyncLock;
			this.Id = ch.Id;
			this.Name = name;
		}
		internal async Task Detach()
		{
			// Stops notifications before dropping the native reference, because StopUpdateAsync
			// needs _ch to unsubscribe.
			if (_ch != null){
				await StopUpdateAsync();
				_ch = null;
			}
		}
		public Guid Id { get; private set; }
		public string Name { get; private set; }
		public bool CanUpdate => _ch?.CanUpdate ?? false;
		public bool CanWrite => _ch?.CanWrite ?? false;
		public bool CanRead => _ch?.CanRead ?? false;
		public BleValue Value => new BleValue(_ch?.Value ?? new byte[] { });
		public async Task<BleValue> ReadAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (_ch != null) {
				using (await _asyncLock.LockAsync()){
					try {
						// Set only after the lock is taken, so notifications that arrive during
						// this read are not forwarded as updates.
						_reading = true;
						return await autoRetry("Read", async () => {
							return await ReadAsyncInternal(cancellationToken);
						});
					}
					finally {
						_reading = false;
					}
				}
			}
			else {
				return BleValue.Empty;
			}
		}
		public Task<bool> WriteAsync(byte data, CancellationToken cancellationToken = default(CancellationToken))
		{
			return WriteAsync(new byte[] { data }, cancellationToken);
		}
		public Task<bool> WriteAsync(short data, CancellationToken cancellationToken = default(CancellationToken))
		{
			// The cast keeps the bits, so -2 becomes 0xFFFE and is sent as {0xFE, 0xFF}.
			return WriteAsync((ushort)data, cancellationToken);
		}
		public Task<bool> WriteAsync(ushort data, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Little-endian: 0x1234 is sent as {0x34, 0x12}.
			return WriteAsync(new byte[] { (byte)((data >> 0) & 0xFF), (byte)((data >> 8) & 0xFF) }, cancellationToken);
		}
		public Task<bool> WriteAsync(int data, CancellationToken cancellationToken = default(CancellationToken))
		{
			return WriteAsync((uint)data, cancellationToken);
		}
		public Task<bool> WriteAsync(uint data, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Little-endian: 0x12345678 is sent as {0x78, 0x56, 0x34, 0x12}.
			return WriteAsync(new byte[] { (byte)((data >> 0) & 0xFF), (byte)((data >> 8) & 0xFF), (byte)((data >> 0x10) & 0xFF), (byte)((data >> 24) & 0xFF) }, cancellationToken);
		}
		public async Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (data == null) {
				throw new ArgumentNullException();
			}
			if (_ch != null && _ch.CanWrite) {
				using (await _asyncLock.LockAsync()) {
					return await autoRetry("Write", async () => {	
						return await WriteAsyncInternal(data, cancellationToken);
					});
				}
			}
			else {
				return false;
			}
		}
		public async Task StartUpdateAsync()
		{
			// _updateWatch is checked before the lock is taken, so a repeated call while already
			// subscribed returns without waiting.
			if (_ch != null && _ch.CanUpdate && !_updateWatch) {
				using (await _asyncLock.LockAsync()) {
					if (await autoRetry("StartUpdateAsync", StartUpdateAsyncInternal)) {
						_updateWatch = true;
						_ch.ValueUpdated += valueUpdated;
					}
				}
			}
		}
		async Task<BleValue> ReadAsyncInternal(CancellationToken cancellationToken)
		{
			if (_ch != null){
				var data = await _ch.ReadAsync(cancellationToken);
				return new BleValue(data);
			}
			else {
				return BleValue.Empty;
			}
		}
		async Task<bool> WriteAsyncInternal(byte[] data, CancellationToken cancellationToken)
		{
			return _ch != null && await _ch.WriteAsync(data, cancellationToken);
		}
		async Task<bool> StartUpdateAsyncInternal()
		{
			if (_ch != null){
				await _ch.StartUpdatesAsync();
				return true;
			}
			else {
				return false;
			}
		}

		bool _updateWatch;
		bool _reading;
		public async Task StopUpdateAsync()
		{
			if (_ch != null && _updateWatch){
				using (await _asyncLock.LockAsync()){
					try {
						// The flag is cleared and the handler removed before the native stop, so
						// that step is skipped when the device is no longer connected. Errors are
						// logged and swallowed so Detach can go on.
						_updateWatch = false;
						_ch.ValueUpdated -= valueUpdated;
						if (_ch.Service.Device.State == DeviceState.Connected){
							await _ch.StopUpdatesAsync();
						}
					}
					catch (Exception e){
						Log.Error(string.Format("Char: {0} StopUpdateAsync exception, ignored", Name));
						Log.Exception(e);
					}
				}
			}
		}
		/// <summary>
		/// Only CharacteristicReadException is retried: up to five attempts in all, 250 ms apart,
		/// and the fifth failure is rethrown. Cancellation is rethrown without logging, and any
		/// other error is logged and rethrown at once.
		/// </summary>
		async Task<T> autoRetry<T>(string actionName, Func<Task<T>> action)
		{
			for (var count = 1;; ++count){
				try {
					return await action();
				}
				catch (TaskCanceledException) {
					throw;
				}
				catch (CharacteristicReadException e){
					if (count < 5)
					{
						Log.Error(string.Format("Char: {0} {1} exception Retry {2}", Name, actionName, count));
						await Task.Delay(250);
					}
					else {
						Log.Error(string.Format("Char: {0} {1} exception (too many error)", Name, actionName));
						Log.Exception(e);
						throw;
					}
				}
				catch (Exception e){
					Log.Error(string.Format("Char: {0} {1} exception", Name, actionName));
					Log.Exception(e);
					throw;
				}
			}
		}

		void valueUpdated(object sender, CharacteristicUpdatedEventArgs e)
		{
			if (!_reading)
			{
				try {
					var handler = ValueUpdated;
					if (handler == null){
						return;
					}
					// Handler errors are logged here rather than passed back into the native
					// notification path.
					handler.InvokeOnMainThread(this, EventArgs.Empty);
				}
				catch (Exception ex){
					Log.Error(string.Format("Char: {0} Updated  caught exception, ignored.", Name));
					Log.Exception(ex);
				}
			}
		}

		string valueToString()
		{
			return valueToString((byte[])Value);
		}
		string valueToString(byte[] value)
		{
			if (value == null){
				return "null";
			}
			// Shows at most the first 16 bytes as space-separated hex pairs, so {1, 171} becomes
			// "01 AB".
			int length = Math.Min(value.Length, 16);
			return string.Join(" ", value.Take(length).Select((byte v) => { return string.Format("{0:X2}", v); }	));
		}
		/// <summary>
		/// Prefixes the encoded bytes with their count: "AB" in ASCII gives {2, 0x41, 0x42}, and
		/// dataLength is 2.
		/// </summary>
		public static byte[] MakeStringPacket(string str, Encoding enc, out int dataLength)
		{
			if (str == null){
				throw new ArgumentNullException();
			}
			var dat = enc.GetBytes(str);
			var ret = new byte[1 + dat.Length];
			ret[0] = (byte)dat.Length;
			Buffer.BlockCopy(dat, 0, ret, 1, dat.Length);
			dataLength = dat.Length;
			return ret;
		}
	}
}
