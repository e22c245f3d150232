/*
 * Tracks the battery level as an int property that raises LevelChanged only when the value
 * actually changes. On attach it resets the level, attaches the level characteristic and
 * subscribes to its updates. Notifications and the one-shot read in Sync both go through the same
 * parser, which takes byte 0 and ignores empty payloads.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Velromex;

namespace Velromex.Ble
{
    [BleUuidAttribute(0x180F)]
    class BatteryService : BleService, IBatteryService
    {
        public BatteryService(BleDevice device) :
            base(device)
        {}

        protected override async Task ServiceAttached(CancellationToken cancellationToken)
        {
            // -1 marks "no reading yet" and is reset on every attach, so a stale level from an
            // earlier connection is not kept.
            _level = -1;
            _batteryLevel = await AttachCharacteristic(Uuid.Ble(0x2A19), "BatteryLevel");
            _batteryLevel.ValueUpdated += (s, e) => batteryLevelChanged(_batteryLevel.Value);
            await _batteryLevel.StartUpdateAsync();
        }
        protected override void ServiceDetached()
        {
            _batteryLevel = null;
        }

        internal override async Task Sync()
        {
            var ret = await _batteryLevel.ReadAsync();
            batteryLevelChanged(ret);
        }

        private void batteryLevelChanged(BleValue value)
        {
            // An empty or null payload leaves Level unchanged instead of forcing it to 0.
            if(value.GetByte(0, out var v))
            {
                Level = v;
            }
        }

        public int Level
        {
            get => _level;
            private set
            {
                // LevelChanged is raised only when SetProperty returns true, so repeated identical
                // readings produce no event.
                if(SetProperty(ref _level, value))
                {
                    LevelChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler LevelChanged;

        BleCharacteristic _batteryLevel;
        int _level;
    }
}
