/*
 * Wraps an A2DP or headset profile object so callers can read its connected devices and connection
 * states directly. Connect and Disconnect call the profile's non-public methods named "connect"
 * and "disconnect" through HiddenApi. HiddenApi finds a Java method by its name and by the runtime
 * classes of the arguments, invokes it, and turns the result into a bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;

namespace Velromex.Bluetooth
{
    /// <summary>
    /// Bluetoothプロファイルのプロキシ。接続・切断は非公開APIのためリフレクションで呼ぶ。
    /// </summary>
    public abstract class ProfileProxy
    {
        readonly IBluetoothProfile _profile;

        protected ProfileProxy(IBluetoothProfile profile)
        {
            // Every member forwards to this profile, so a null profile is rejected here rather
            // than failing on first use.
            _profile = profile ?? throw new ArgumentNullException(nameof(profile));
        }

        public IBluetoothProfile Profile => _profile;

        public IList<BluetoothDevice> ConnectedDevices => _profile.ConnectedDevices;

        public ProfileState GetConnectionState(BluetoothDevice device) => _profile.GetConnectionState(device);

        public bool Connect(BluetoothDevice device) => HiddenApi.Call((Java.Lang.Object)_profile, "connect", device);

        public bool Disconnect(BluetoothDevice device) => HiddenApi.Call((Java.Lang.Object)_profile, "disconnect", device);
    }

    public class A2dpProxy : ProfileProxy
    {
        public A2dpProxy(BluetoothA2dp a2dp) : base(a2dp)
        {
        }
    }

    public class HeadsetProxy : ProfileProxy
    {
        public HeadsetProxy(BluetoothHeadset headset) : base(headset)
        {
        }
    }

    /// <summary>
    /// 非公開APIをJavaのリフレクションで呼び出す
    /// </summary>
    static class HiddenApi
    {
        internal static bool Call(Java.Lang.Object target, string name, params Java.Lang.Object[] args)
        {
            // Parameter types must equal the arguments' runtime classes exactly, so a method
            // declared with a wider parameter type is not found. A null argument fails at a.Class.
            var method = target.Class.GetMethod(name, args.Select(a => a.Class).ToArray());
            // Any result other than a Java Boolean counts as false, including null.
            return method.Invoke(target, args) is Java.Lang.Boolean result && result.BooleanValue();
        }
    }
}
