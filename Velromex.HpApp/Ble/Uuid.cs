/*
 * Builds 128-bit UUIDs from 16-bit ids, and lets service classes declare their UUID through
 * attributes.
 */
using System;

namespace Velromex.Ble
{
    public static class Uuid
    {
        /// <summary>
        /// Places the id in the Bluetooth base UUID, so Ble(0x180F) gives
        /// 0000180F-0000-1000-8000-00805f9b34fb.
        /// </summary>
        public static Guid Ble(ushort uuid) => Guid.Parse($"0000{uuid:X04}-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// Uses the same scheme over a vendor base, so Velromex(0x1EE0) gives
        /// 0B971EE0-479F-4A2E-9D41-1E158437B3E7.
        /// </summary>
        public static Guid Velromex(ushort uuid) => Guid.Parse($"0B97{uuid:X4}-479F-4A2E-9D41-1E158437B3E7");
    }

    class UuidAttribute : Attribute
    {
        public UuidAttribute(string uuid) =>
            Value = Guid.Parse(uuid);
        public UuidAttribute(Guid uuid) =>
            Value = uuid;

        public Guid Value { get; private set; }

        internal static Guid UuidOf<T>()
        {
            // Inherited attributes are included, so the Ble and Velromex subclasses are found; a
            // type with none throws ArgumentException.
            var attributes = typeof(T).GetCustomAttributes(typeof(UuidAttribute), true);
            if (attributes == null || attributes.Length == 0)
            {
                throw new ArgumentException();
            }
            return (attributes[0] as UuidAttribute).Value;
        }
    }

    class BleUuidAttribute : UuidAttribute
    {
        public BleUuidAttribute(ushort uuid) :
            base(Uuid.Ble(uuid))
        {}
    }
    class VelromexUuidAttribute : UuidAttribute
    {
        public VelromexUuidAttribute(ushort uuid) :
            base(Uuid.Velromex(uuid))
        {}
    }
}
