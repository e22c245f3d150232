// Stand-in for the headset itself (no hardware here): one simulated device read from the phone's JSON file.
// It keeps its state, answers GATT reads from it, applies the operations written to it and notifies the changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Simulator
{
    public class Headset
    {
        // Classic Bluetooth
        public string Address { get; set; } = "F4:0E:11:00:00:01";
        public string Name { get; set; } = "HP-01";
        public bool InRange { get; set; } = true;
        public bool Bonded { get; set; }
        public bool AudioConnected { get; set; }
        public bool HandsFreeConnected { get; set; }

        // BLE
        public Guid BleId { get; set; } = Guid.Parse("00000000-0000-0000-0000-f40e11000002");
        public string BleName { get; set; } = "HP-01 LE";
        public bool BleInSystemList { get; set; }
        public ushort CompanyId { get; set; } = 0x2F06;
        public byte ProductId { get; set; } = 2;
        public byte Version { get; set; } = 1;
        public byte ImageId { get; set; }

        // Device information, product information and battery
        public string Manufacturer { get; set; } = "";
        public string Model { get; set; } = "";
        public string Firmware { get; set; } = "";
        public string Software { get; set; } = "";
        public string Brand { get; set; } = "";
        public byte UpdateNumber { get; set; }
        public byte Battery { get; set; } = 100;

        // Control state
        public byte Anc { get; set; }
        public byte Eq { get; set; }
        public byte BassBoost { get; set; }
        public byte VolumeMin { get; set; }
        public byte VolumeMax { get; set; } = 30;
        public byte VolumeStep { get; set; } = 1;
        public byte Volume { get; set; }
        public bool Mute { get; set; }
        public string Codec { get; set; } = "SBC";
        public byte PlaybackStatus { get; set; } = 3;
        public byte PlaybackAvailability { get; set; }
        public int PlaybackTime { get; set; }
        public int TotalTime { get; set; }
        public string TrackTitle { get; set; } = "";
        public string AlbumName { get; set; } = "";
        public string ArtistName { get; set; } = "";
        public short TrackNumber { get; set; }
        public short TotalTracks { get; set; }
        public bool UpdateAvailable { get; set; }
        public byte UpdateStatus { get; set; }
        public byte UpdateProgress { get; set; }
        public byte Alert { get; set; }

        /// <summary>
        /// Whether a phone holds the BLE link; set by the BLE side, dropped by DropBle.
        /// </summary>
        public bool BleConnected { get; set; }

        /// <summary>
        /// A characteristic changed its value: (service, characteristic, value).
        /// </summary>
        public event Action<Guid, Guid, byte[]> Notified;

        public static Guid BleUuid(ushort id) => Guid.Parse($"0000{id:X4}-0000-1000-8000-00805f9b34fb");
        public static Guid VendorUuid(ushort id) => Guid.Parse($"0B97{id:X4}-479F-4A2E-9D41-1E158437B3E7");

        byte[] AddressBytes => Address.Split(':').Select(s => Convert.ToByte(s, 16)).ToArray();

        /// <summary>
        /// Manufacturer data as advertised and as read from 1ED3: company id (little-endian),
        /// product id, version, the last three bytes of the classic address and the image id.
        /// </summary>
        public byte[] ManufacturerData
        {
            get
            {
                var a = AddressBytes;
                return new byte[] { (byte)CompanyId, (byte)(CompanyId >> 8), ProductId, Version, a[3], a[4], a[5], ImageId };
            }
        }

        public bool Advertising => InRange && !BleConnected;

        // ----- classic links

        public void SetAudio(bool connected)
        {
            if (AudioConnected != connected)
            {
                AudioConnected = connected;
                Phone.RaiseAudio();
            }
        }

        public void SetBonded(bool bonded)
        {
            if (Bonded != bonded)
            {
                Bonded = bonded;
                Phone.RaiseBond();
            }
        }

        /// <summary>
        /// The BLE link goes down without the phone asking (out of range, switched off, radio off).
        /// </summary>
        public void DropBle()
        {
            if (BleConnected)
            {
                BleConnected = false;
                Phone.RaiseBleLost();
            }
        }

        // ----- GATT

        public class Characteristic
        {
            public Guid Id;
            public bool CanRead, CanWrite, CanNotify;
            public Func<byte[]> Read;
            public Action<byte[]> Write;
        }

        /// <summary>
        /// Services 180A, 180F, 1ED0 (product information) and 1EE0 (control) with their characteristics.
        /// </summary>
        public IReadOnlyDictionary<Guid, Characteristic[]> Gatt => new Dictionary<Guid, Characteristic[]>
        {
            [BleUuid(0x180A)] = new[]
            {
                Readable(BleUuid(0x2A29), () => Utf8(Manufacturer)),
                Readable(BleUuid(0x2A24), () => Utf8(Model)),
                Readable(BleUuid(0x2A26), () => Utf8(Firmware)),
                Readable(BleUuid(0x2A28), () => Utf8(Software)),
            },
            [BleUuid(0x180F)] = new[]
            {
                new Characteristic { Id = BleUuid(0x2A19), CanRead = true, CanNotify = true, Read = () => new[] { Battery } },
            },
            [VendorUuid(0x1ED0)] = new[]
            {
                Readable(VendorUuid(0x1ED1), () => Utf8(Brand)),
                Readable(VendorUuid(0x1ED2), () => new[] { UpdateNumber }),
                Readable(VendorUuid(0x1ED3), () => ManufacturerData),
            },
            [VendorUuid(0x1EE0)] = new[]
            {
                new Characteristic { Id = VendorUuid(0x1EE1), CanWrite = true, Write = RequestStatus },
                new Characteristic { Id = VendorUuid(0x1EE2), CanWrite = true, Write = Operate },
                new Characteristic { Id = VendorUuid(0x1EE3), CanNotify = true, Read = () => new byte[0] },
            },
        };

        static Characteristic Readable(Guid id, Func<byte[]> read) => new Characteristic { Id = id, CanRead = true, Read = read };

        static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s ?? "");

        /// <summary>
        /// Sends the status with the given code as a 1EE3 notification.
        /// </summary>
        public void NotifyStatus(byte code) =>
            Notified?.Invoke(VendorUuid(0x1EE0), VendorUuid(0x1EE3), Status(code));

        void RequestStatus(byte[] data)
        {
            if (data.Length > 0)
            {
                NotifyStatus(data[0]);
            }
        }

        /// <summary>
        /// Status layout: the code, then its fields; numbers are little-endian.
        /// </summary>
        public byte[] Status(byte code)
        {
            var body = new List<byte> { code };
            switch (code)
            {
                case 0x01: body.AddRange(new[] { PlaybackStatus, PlaybackAvailability }); break;
                case 0x02: body.AddRange(Int24(PlaybackTime).Concat(Int24(TotalTime))); break;
                case 0x03: body.AddRange(Utf8(TrackTitle)); break;
                case 0x04: body.AddRange(Utf8(AlbumName)); break;
                case 0x05: body.AddRange(Utf8(ArtistName)); break;
                case 0x06: body.AddRange(BitConverter.GetBytes(TrackNumber).Concat(BitConverter.GetBytes(TotalTracks))); break;
                case 0x07: body.AddRange(Utf8(Codec)); break;
                case 0x08: body.AddRange(new[] { VolumeMin, VolumeMax, VolumeStep, Volume, (byte)(Mute ? 1 : 0) }); break;
                case 0x09: body.Add(Alert); break;
                case 0x0B: body.Add(Anc); break;
                case 0x0C: body.AddRange(new[] { Eq, BassBoost }); break;
                case 0x0D: body.AddRange(new[] { (byte)((UpdateAvailable ? 0x10 : 0) | UpdateStatus), UpdateProgress }); break;
            }
            return body.ToArray();
        }

        static byte[] Int24(int v) => new[] { (byte)v, (byte)(v >> 8), (byte)(v >> 16) };

        /// <summary>
        /// Applies an operation written to 1EE2 and notifies the status it changed.
        /// </summary>
        void Operate(byte[] data)
        {
            if (data.Length < 2)
            {
                return;
            }
            byte changed = data[0];
            switch (data[0])
            {
                case 0x01:
                    switch (data[1])
                    {
                        case 1: case 2: case 3: PlaybackStatus = data[1]; break;
                        case 4: TrackNumber = (short)Math.Max(1, TrackNumber - 1); PlaybackTime = 0; changed = 0x06; break;
                        case 6: TrackNumber = (short)Math.Min(TotalTracks, TrackNumber + 1); PlaybackTime = 0; changed = 0x06; break;
                    }
                    break;
                case 0x02:
                    if (data.Length >= 4)
                    {
                        PlaybackTime = data[1] | (data[2] << 8) | (data[3] << 16);
                    }
                    break;
                case 0x04:
                    UpdateStatus = data[1] == 3 ? (byte)2 : (byte)1;
                    changed = 0x0D;
                    break;
                case 0x08:
                    Volume = data[1];
                    Mute = data.Length > 2 && data[2] != 0;
                    break;
                case 0x0A:
                    Alert = 0;
                    changed = 0x09;
                    break;
                case 0x0B:
                    Anc = data[1];
                    break;
                case 0x0C:
                    Eq = data[1];
                    BassBoost = data.Length > 2 ? data[2] : BassBoost;
                    break;
                default:
                    return;
            }
            NotifyStatus(changed);
        }
    }
}
