/*
 * Base for a connected peripheral. Attach stores the advertisement info and the native device,
 * fetches its services and lets a subclass bind its own service objects through AttachServices and
 * AttachService. Every bound service shares this device's single AsyncLock, so reads, writes and
 * update changes made through BleCharacteristic run one at a time per device. Detach tears the
 * services down and clears state so the object can be attached again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
namespace Velromex.Ble
{
	abstract class BleDevice : IBleDevice
	{
        public Guid Id => ProductInfo.DeviceId;
        AdvertiseProductInfo ProductInfo {
            get; set;
        }
        protected AsyncLock AsyncLock = new AsyncLock();
		protected IDevice NativeDevice {
			get; private set;
		}
		public virtual async Task Attach(AdvertiseProductInfo productInfo, IDevice device, CancellationToken cancellationToken)
		{
			if (productInfo == null || device == null)
			{
				throw new ArgumentNullException();
			}
			// One native device is bound at a time, so Detach must run before a second Attach.
			if (NativeDevice != null){
				throw new InvalidOperationException();
			}
			try {
                ProductInfo = productInfo;
				NativeDevice = device;
                var services = await device.GetServicesAsync(cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
				await AttachServices(services, cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
			}
			catch (Exception e) {
				Log.Exception(e);
				await Detach();
				throw;
			}
		}
		protected virtual Task AttachServices(IList<IService> bleServices, CancellationToken cancellationToken)
		{
			return Task.CompletedTask;
		}
		public virtual async Task Detach()
		{
			try {
				if (NativeDevice != null) {
					if (_services != null) {
						foreach (var svc in _services) {
							await svc.Detach();
						}
						_services = null;
					}
                    ProductInfo = null;
					NativeDevice = null;
				}
			}
			catch (Exception e) {
				Log.Exception(e);
			}
		}
		protected async Task<T> AttachService<T>(T service, IEnumerable<IService> bleServices, CancellationToken cancellationToken) where T : BleService
		{
            if (service == null)
			{
				throw new ArgumentNullException();
			}
			if (bleServices == null)
			{
				throw new ArgumentNullException();
			}
			cancellationToken.ThrowIfCancellationRequested();
			Type t = typeof(T);
			// The service type must carry a UuidAttribute. Its value picks the native service with
			// the same Id, and the service is registered only after its own Attach succeeds.
			var attr = t.GetCustomAttributes(false).Where((object a) => a is UuidAttribute).Cast<UuidAttribute>().FirstOrDefault();
			if (attr == null)
			{
				throw new ArgumentException(string.Format("Type {0} does not have a Uuid attribute", t.FullName));
			}
			var native = bleServices.FirstOrDefault((IService svc) => svc.Id == attr.Value);
			if (native == null)
			{
				throw new BleException(string.Format("Peripheral does not have a service: {0}", attr.Value));
			}
			await service.Attach(AsyncLock, native, cancellationToken);
			RegisterService(service);
			return service;
		}
		protected void RegisterService(BleService service)
		{
			if (service == null){
				throw new ArgumentNullException();
			}
			if (_services == null){
				_services = new HashSet<BleService>();
			}
			_services.Add(service);
		}
		public T GetService<T>() where T : class, IBleService
		{
			GetService<T>(out var ret);
			return ret;
		}
		/// <summary>
		/// Returns the first registered service assignable to T. HashSet order is unspecified, so
		/// when several match, which one is returned is not defined. A miss logs a warning and
		/// yields null.
		/// </summary>
		public virtual bool GetService<T>(out T ret) where T : class, IBleService
		{
			if (_services != null){
				foreach (var s in _services){
					if (s is T){
						ret = s as T;
						return true;
					}
				}
			}
			ret = null;
			Log.Warn(string.Format("GetService service not found: {0}", typeof(T).FullName));
			return false;
		}

		HashSet<BleService> _services;
		/// <summary>
		/// Services are synced one after another, each awaited before the next.
		/// </summary>
		public virtual async Task Sync()
		{
			if (_services != null){
				foreach (var s in _services){
					await s.Sync();
				}
			}
		}

	}
}
