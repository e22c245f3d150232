/*
 * Drives the headset's vendor control service through three characteristics. One-byte status
 * requests go to the status characteristic, replies and unsolicited updates arrive as
 * notifications, and commands go to the operation characteristic as an opcode byte followed by
 * arguments. The first byte of each notification selects a Status case, and ValueChanged parses
 * the rest into validated properties; codes it does not handle are ignored. Sync queues three
 * status requests and sends them one at a time, each reply removing its entry and triggering the
 * next. The seek, volume, ANC and EQ commands set the property before writing and restore it if
 * anything fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Velromex;

namespace Velromex.Ble
{
    [VelromexUuid(0x1EE0)]
    class HpControlService : BleService, IPlaybackService, IHpControlService, IVolumeService, IAlertService, IUpdateService
    {
        /// <summary>
        /// Status requests are written here; their answers come back on _notify, not as results of
        /// this write.
        /// </summary>
        BleCharacteristic _status;
        /// <summary>
        /// Every command payload written here starts with an opcode byte.
        /// </summary>
        BleCharacteristic _operation;
        BleCharacteristic _notify;

        /// <summary>
        /// Status codes shared by requests and notifications: a request is only the code byte, and
        /// a notification repeats the code in byte 0 before its payload.
        /// </summary>
        public enum Status : byte
        {
            PlaybackInfo = 0x01,
            PlaybackTime = 0x02,
            TrackTitle = 0x03,
            AlbumName= 0x04,
            ArtistName = 0x05,
            TrackNumber = 0x06,
            BluetoothCodec = 0x07,
            VolumeInfo = 0x08,
            Alert = 0x09,
            AncStatus = 0x0B,
            EqStatus = 0x0C,
            FirmwareUpdate = 0x0D,
        }
        /// <summary>
        /// Codes still waiting for a reply during a sync; an empty list means no round is running,
        /// which is how Sync avoids starting a second one.
        /// </summary>
        List<Status> _syncCommands = new List<Status>();

        PlaybackStatus _playbackStatus = PlaybackStatus.NA;
        /// <summary>
        /// -1 means unknown; the time setters accept it alongside non-negative values.
        /// </summary>
        int _playbackTime = -1;
        int _totalTime = -1;
        string _trackTitle = "";
        string _albumName = "";
        string _artistName = "";
        int _trackNumber;
        int _totalTracks;
        string _codec = "";

        /// <summary>
        /// The initial range 0..0 with step 1 accepts only volume 0 until a VolumeInfo notification
        /// sets the real range.
        /// </summary>
        int _minVolume;
        int _maxVolume = 0;
        int _volumeStep = 1;
        int _volume = 0;
        bool _mute = false;

        AlertType _alertType;

        AncStatus _ancStatus = AncStatus.Unknown;
        EqStatus _eqStatus = EqStatus.NA;
        BassBoost _bassBoost = BassBoost.NA;

        PlaybackAvailability _playbackAvailability;
        bool _updateAvailable = false;
        UpdateStatus _updateStatus;
        int _updateProgress = 0;

        public HpControlService(BleDevice device) : 
            base(device)
        {
        }

        protected override async Task ServiceAttached(CancellationToken cancellationToken)
        {
            _status = await AttachCharacteristic(Uuid.Velromex(0x1EE1), "HpStatus");
            _operation = await AttachCharacteristic(Uuid.Velromex(0x1EE2), "HpOperation");
            _notify = await AttachCharacteristic(Uuid.Velromex(0x1EE3), "HpNotify");
            // _status is assigned before notifications start, so the null check in
            // OnNotifyValueUpdated passes for the first replies.
            _notify.ValueUpdated += (s, e) => OnNotifyValueUpdated(_notify.Value);
            await _notify.StartUpdateAsync();
        }
        protected override void ServiceDetached()
        {
            // With _status cleared, NextSync and OnNotifyValueUpdated ignore any further activity
            // after detach.
            _status = _operation = _notify = null;
        }

        /// <summary>
        /// Returns at once: the requests go out in the background through NextSync, and the replies
        /// arrive later as notifications. While a round is still pending, the call does nothing.
        /// </summary>
        internal override Task Sync()
        {
            if(_syncCommands.Count == 0)
            {
                _syncCommands = new List<Status>() {
                    Status.AncStatus,
                    Status.BluetoothCodec,
                    Status.FirmwareUpdate,
                };
                NextSync();
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Sends only the head of the queue and does not remove it; removal happens when the
        /// matching notification arrives, or here when the write fails. After a failure the next
        /// entry is tried at once, so one failed request does not stall the rest.
        /// </summary>
        async void NextSync()
        {
            // 接続済み確定後に行う必要あり
            if(_status != null)
            {
                if(_syncCommands.Count > 0)
                {
                    var s = _syncCommands.First();
                    try
                    {
                        await _status.WriteAsync(new byte[] { (byte)s });
                    }
                    catch(Exception ex)
                    {
                        Log.Exception(ex);
                        _syncCommands.Remove(s);
                        NextSync();
                    }
                }
            }
        }
        void OnNotifyValueUpdated(BleValue value)
        {
            if(_status != null)
            {
                // Payloads shorter than two bytes carry no data; they are dropped without
                // advancing the sync.
                if(value.Length >= 2)
                {
                    ValueChanged(value);

                    // List.Remove by the notification's code also covers unsolicited updates: a
                    // queued code is satisfied by any update carrying it, and other codes leave
                    // the list as it is.
                    _syncCommands.Remove((Status)value[0]);
                    if(_syncCommands.Count > 0)
                    {
                        NextSync();
                    }
                }
            }
        }

        void ValueChanged(BleValue value)
        {
            // The setters throw ArgumentException on out-of-range or unknown values, and the catch
            // logs it. Fields already assigned from the same message keep their new values.
            try
            {
                var status = (Status)value[0];
                switch(status)
                {
                case Status.PlaybackInfo:
                {
                    byte b0, b1;
                    // Status is at byte 1 and availability at byte 2; both are cast to their enums
                    // and checked by the setters.
                    if(value.GetByte(1, out b0) && value.GetByte(2, out b1))
                    {
                        PlaybackStatus = (PlaybackStatus)b0;
                        PlaybackAvailability = (PlaybackAvailability)b1;
                    }
                }
                break;

                case Status.PlaybackTime:
                    int i0, i1;
                    // Two signed 24-bit little-endian times at bytes 1-3 and 4-6; 0xFFFFFF decodes
                    // to -1, the unknown marker the setters accept.
                    if(value.GetInt24(1, out i0) && value.GetInt24(4, out i1))
                    {
                        PlaybackTime = i0;
                        TotalTime = i1;
                    }
                break;
                case Status.TrackTitle:
                    string s0;
                    // The text runs from byte 1 to the end of the payload as UTF-8.
                    if(value.GetString(1, out s0))
                    {
                        TrackTitle = s0;
                    }
                break;
                case Status.AlbumName:
                    string s1;
                    if(value.GetString(1, out s1))
                    {
                        AlbumName = s1;
                    }
                break;
                case Status.ArtistName:
                    string s2;
                    if(value.GetString(1, out s2))
                    {
                        ArtistName = s2;
                    }
                break;
                case Status.TrackNumber:
                    short number, total;
                    // Two 16-bit little-endian values at bytes 1-2 and 3-4.
                    if(value.GetShort(1, out number) && value.GetShort(3, out total))
                    {
                        TrackNumber = number;
                        TotalTracks = total;
                    }
                break;
                case Status.BluetoothCodec:
                    if(value.GetString(1, out var codec))
                    {
                        Codec = codec;
                    }
                break;
                case Status.VolumeInfo:
                    byte vmin, vmax, vstep, vv, vmute;
                    if(value.GetByte(1, out vmin) && value.GetByte(2, out vmax) &&
                        value.GetByte(3, out vstep) && value.GetByte(4, out vv) &&
                        value.GetByte(5, out vmute))
                    {
                        // The range is applied before the volume because the Volume setter checks
                        // against the current range, and VolumeRange is announced once for the
                        // whole change. Example: after min 0, max 30, step 2, a volume of 14 is
                        // accepted and 15 is rejected.
                        if(vmin != _minVolume || vmax != _maxVolume || vstep != _volumeStep)
                        {
                            MinVolume = vmin;
                            MaxVolume = vmax;
                            VolumeStep = vstep;
                            CallPropertyChanged("VolumeRange");
                        }
                        Volume = vv;
                        // Any nonzero mute byte counts as muted.
                        Mute = vmute != 0;
                    }
                break;
                case Status.Alert:
                    byte at;
                    if(value.GetByte(1, out at))
                    {
                        AlertType = (AlertType)at;
                    }
                break;
                case Status.AncStatus:
                    byte anc;
                    if(value.GetByte(1, out anc))
                    {
                        AncStatus = (AncStatus)anc;
                    }
                break;
                case Status.EqStatus:
                    byte eq, bb;
                    if(value.GetByte(1, out eq) && value.GetByte(2, out bb))
                    {
                        EqStatus = (EqStatus)eq;
                        BassBoost = (BassBoost)bb;
                    }
                break;
                case Status.FirmwareUpdate:
                    byte v1, v2;
                    if(value.GetByte(1, out v1) && value.GetByte(2, out v2))
                    {
                        // A pair of 0xFF bytes is read as no information: no update, status 0,
                        // progress 0.
                        if(v1 == 0xff && v2 == 0xff)
                        {
                            v1 = v2 = 0;
                        }
                        // The high nibble flags availability and the low nibble is the status, so
                        // 0x12 gives available with status 2.
                        UpdateAvailable = (v1 >> 4) != 0;
                        UpdateStatus = (UpdateStatus)(v1 & 0xf);
                        UpdateProgress = v2;
                    }
                break;
                }
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public PlaybackStatus PlaybackStatus
        {
            get => _playbackStatus;
            private set
            {
                CheckValue(value);
                SetProperty(ref _playbackStatus, value);
            }
        }
        public PlaybackAvailability PlaybackAvailability
        {
            get => _playbackAvailability;
            private set
            {
                CheckValue(value);
                SetProperty(ref _playbackAvailability, value);
            }
        }
        public int PlaybackTime
        {
            get => _playbackTime;
            private set
            {
                CheckValue(value >= -1, () => $"Invalid playback time: {value}");
                SetProperty(ref _playbackTime, value);
            }
        }
        public int TotalTime
        {
            get => _totalTime;
            private set
            {
                CheckValue(value >= -1, () => $"Invalid total time: {value}");
                SetProperty(ref _totalTime, value);
            }
        }
        public string TrackTitle
        {
            get => _trackTitle;
            private set
            {
                SetProperty(ref _trackTitle, value ?? "");
            }
        }
        public string AlbumName
        {
            get => _albumName;
            private set
            {
                SetProperty(ref _albumName, value ?? "");
            }
        }
        public string ArtistName
        {
            get => _artistName;
            private set
            {
                SetProperty(ref _artistName, value ?? "");
            }
        }
        public int TrackNumber
        {
            get => _trackNumber;
            private set
            {
                CheckValue(value >= -1, () => $"Invalid track number: {value}");
                SetProperty(ref _trackNumber, value);
            }
        }
        public int TotalTracks
        {
            get => _totalTracks;
            private set
            {
                CheckValue(value >= -1, () => $"Invalid total track: {value}");
                SetProperty(ref _totalTracks, value);
            }
        }
        public string Codec
        {
            get => _codec;
            private set
            {
                SetProperty(ref _codec, value ?? "");
            }
        }

        public int MinVolume
        {
            get => _minVolume;
            private set
            {
                CheckValue(0 <= value && value <= 100, () => $"Invalid min volume: {value}");
                SetProperty(ref _minVolume, value);
            }
        }
        public int MaxVolume
        {
            get => _maxVolume;
            private set
            {
                CheckValue(0 <= value && value <= 100, () => $"Invalid max volume: {value}");
                SetProperty(ref _maxVolume, value);
            }
        }
        public int VolumeStep
        {
            get => _volumeStep;
            private set
            {
                CheckValue(0 < value, () => $"Invalid volume step: {value}");
                SetProperty(ref _volumeStep, value);
            }
        }

        /// <summary>
        /// Read straight from the fields; its change notification comes from ValueChanged, not from
        /// a setter.
        /// </summary>
        public (int Min, int Max, int Step) VolumeRange => (_minVolume, _maxVolume, _volumeStep);
        public int Volume
        {
            get => _volume;
            private set
            {
                // VolumeStep's setter rejects 0 and the field starts at 1, so the modulo never
                // divides by zero. Example: min 10, step 5 accepts 25 but not 27.
                CheckValue(
                    _minVolume <= value && value <= _maxVolume &&
                    ((value - _minVolume) % _volumeStep) == 0,
                    () => $"Invalid volume value: {value}");
                SetProperty(ref _volume, value);
            }
        }
        public bool Mute
        {
            get => _mute;
            private set => SetProperty(ref _mute, value);
        }

        public AlertType AlertType
        {
            get => _alertType;
            private set
            {
                CheckValue(value);
                SetProperty(ref _alertType, value);
            }
        }

        public AncStatus AncStatus { 
            get => _ancStatus;
            private set 
            {
                CheckValue(value);
                SetProperty(ref _ancStatus, value);
            }
        }

        public EqStatus EqStatus { 
            get => _eqStatus;
            private set
            {
                CheckValue(value);
                SetProperty(ref _eqStatus, value);
            }
        }

        public BassBoost BassBoost { 
            get => _bassBoost;
            private set
            {
                CheckValue(value);
                SetProperty(ref _bassBoost, value);
            }
        }

        public bool UpdateAvailable
        {
            get => _updateAvailable;
            private set => SetProperty(ref _updateAvailable, value);
        }
        public UpdateStatus UpdateStatus
        {
            get => _updateStatus;
            private set
            {
                CheckValue(value);
                SetProperty(ref _updateStatus, value);
            }
        }
        public int UpdateProgress
        {
            get => _updateProgress;
            private set
            {
                CheckValue(0 <= value && value <= 100, () => $"Invalid UpdateProgress value: {value}");
                SetProperty(ref _updateProgress, value);
            }
        }

        /// <summary>
        /// The message delegate is invoked only on failure, so no string is built for valid values.
        /// </summary>
        void CheckValue(bool bl, Func<string> errorAction)
        {
            if(!bl) {
                throw new ArgumentException(errorAction());
            }
        }
        void CheckValue(Enum e)
        {
            if(!IsKnownValue(e)) {
                throw new ArgumentException($"Unknown {e.GetType().FullName} value: {Convert.ToInt32(e)}");
            }
        }
        bool IsKnownValue(Enum value)
        {
            // [Flags] enums take any combination of bits, so only they pass unchecked.
            if(value.GetType().IsDefined(typeof(FlagsAttribute), true))
            {
                return true;
            }
            // A non-flags enum passes only if it equals a declared member, so a raw byte cast to
            // an enum with no matching member is rejected.
            return value.GetType().GetEnumValues().Cast<Enum>().Contains(value);
        }

        /// <summary>
        /// Opcode 0x01 carries the operation as a single byte; failures are logged and not reported
        /// to the caller, and no property changes.
        /// </summary>
        public async Task PlaybackControl(PlaybackOperation op)
        {
            try
            {
                await _operation.WriteAsync(new byte[] { 
                    0x01, (byte)op
                });
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public async Task TimeSeek(int time)
        {
            // Invalid times throw to the caller before anything changes; 359999 is 0x057E3F, which
            // fits in the three bytes sent.
            if(time < 0 || 359999 < time)
            {
                throw new ArgumentException($"Invalid seek time: {time}");
            }

            var prevTime = PlaybackTime;
            try {
                // Set before the write; the catch restores the previous time if the write fails.
                PlaybackTime = time;

                // The time is sent low byte first, so 359999 goes out as 0x02, 0x3F, 0x7E, 0x05.
                await _operation.WriteAsync(new byte[] {
                    0x02, (byte)(time),
                    (byte)(time >> 8),
                    (byte)(time >> 16),
                });
            } catch(Exception ex) {
                Log.Exception(ex);
                PlaybackTime = prevTime;
            }
        }
        public async Task SetVolume(int volume)
        {
            // Volume and mute are always sent together, so each setter resends the other's current
            // value.
            await SetVolumeMute(volume, Mute);
        }
        public async Task SetMute(bool mute)
        {
            await SetVolumeMute(Volume, mute);
        }
        private async Task SetVolumeMute(int volume, bool mute)
        {
            // Only the range is checked here. A value off the step grid passes this test but is
            // rejected by the Volume setter inside the try, so it is logged and rolled back rather
            // than thrown, and nothing is written.
            if(volume < _minVolume || _maxVolume < volume)
            {
                throw new ArgumentException($"Volume out of range: {volume}");
            }

            var prevVolume = Volume;
            var prevMute = Mute;
            try {
                Volume = volume;
                Mute = mute;

                await _operation.WriteAsync(new byte[] {
                    0x08, (byte)volume, (byte)(mute ? 1 : 0)
                });
            } catch(Exception ex) {
                Log.Exception(ex);
                Volume = prevVolume;
                Mute = prevMute;
            }
        }

        /// <summary>
        /// Opcode 0x0A with the response byte; errors are only logged.
        /// </summary>
        public async Task SetAlertResponse(AlertResponse response)
        {
            try {
                await _operation.WriteAsync(new byte[] {
                    0x0A, (byte)response,
                });
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public async Task SetAnc(AncStatus anc)
        {
            // Unknown is refused with an exception to the caller, while other invalid values are
            // caught below and rolled back.
            if(anc == AncStatus.Unknown)
            {
                throw new ArgumentException();
            }

            var prev = AncStatus;
            try
            {
                AncStatus = anc;
                await _operation.WriteAsync(new byte[] {
                    0x0B, (byte)anc,
                });
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
                AncStatus = prev;
            }
        }

        public async Task SetEq(EqStatus eq)
        {
            await SetEqBassBoost(eq, BassBoost);
        }
        public async Task SetBassBoost(BassBoost bassBoost)
        {
            await SetEqBassBoost(EqStatus, bassBoost);
        }

        private async Task SetEqBassBoost(EqStatus eq, BassBoost bassBoost)
        {
            var prevEq = EqStatus;
            var prevBassBoost = BassBoost;
            try
            {
                // Applied before the write and rolled back together on failure, including an
                // unknown enum value that the setters reject.
                EqStatus = eq;
                BassBoost = bassBoost;

                await _operation.WriteAsync(new byte[] {
                    0x0C, (byte)eq, (byte)bassBoost,
                });
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
                EqStatus = prevEq;
                BassBoost = prevBassBoost;
            }
        }

        /// <summary>
        /// Opcode 0x04 with the update operation; as with PlaybackControl, failures are only
        /// logged.
        /// </summary>
        public async Task UpdateRequest(UpdateOperation op)
        {
            try
            {
                await _operation.WriteAsync(new byte[] {
                    0x04, (byte)op
                });
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
            }
        }
    }
}
