/*
 * Keeps two settings in the Xamarin.Forms Application.Current.Properties dictionary: a list of
 * AdvertiseProductInfo stored as one XML string, and a set of device GUIDs stored as one
 * comma-separated string. Each is read into a cache field on first use, and every change rewrites
 * its whole string. AddUsedDevice writes the dictionary to storage through Save, but
 * AddProductInfo only changes the dictionary, so its result is persisted only by a later Save.
 * Reset empties the dictionary and drops both caches so the next access reads again. Callers share
 * the one instance exposed by Current.
 */
namespace Velromex.HpApp.Models
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using Velromex.Ble;
    using Xamarin.Forms;

    internal class AppSettings
    {
        private static readonly string key_ProductInfo = "ProductInfo";

        private static readonly string key_UsedDevice = "UsedDevice";

        /// <summary>
        /// 保存されている製品情報群
        /// </summary>
        private List<AdvertiseProductInfo> _productInfos;

        /// <summary>
        /// Cached used-device IDs; SortedSet drops duplicates and keeps the saved string in sorted
        /// order.
        /// </summary>
        private SortedSet<Guid> _usedIds;

        /// <summary>
        /// 引数に一致する<see cref="AdvertiseProductInfo"/>を返す
        /// </summary>
        /// <param name="bdAddress">BDアドレス</param>
        /// <returns>製品情報</returns>
        public AdvertiseProductInfo GetProductInfo(byte[] bdAddress)
            => GetProductInfos().FirstOrDefault(pi => pi.BdAddress.SequenceEqual(bdAddress));

        /// <summary>
        /// 保存されている<see cref="AdvertiseProductInfo"/>をすべて返す
        /// </summary>
        /// <returns>製品情報群</returns>
        public IReadOnlyList<AdvertiseProductInfo> GetProductInfos()
        {
            // A null cache means nothing has been read yet, or Reset has run since the last read.
            if (_productInfos == null)
            {
                // If the key is missing or its value is not a string, the list starts empty
                // instead of failing.
                if (Application.Current.Properties.TryGetValue(key_ProductInfo, out var obj) &&
                    obj is string s)
                {
                    var ser = new XmlSerializer(typeof(List<AdvertiseProductInfo>));
                    var mem = new MemoryStream(Encoding.UTF8.GetBytes(s));
                    // The stored XML string is turned back into UTF-8 bytes so XmlSerializer can
                    // read it from a stream.
                    _productInfos = ser.Deserialize(mem) as List<AdvertiseProductInfo>;
                }
                else
                {
                    _productInfos = new List<AdvertiseProductInfo>();
                }
            }
            return _productInfos;
        }

        /// <summary>
        /// <see cref="AdvertiseProductInfo"/>を追加する。
        /// 重複する場合は上書きされる。
        /// </summary>
        /// <param name="productInfo">製品情報</param>
        /// <returns>追加/更新の場合は<c>true</c>、データが変わらずスキップした場合は<c>false</c></returns>
        public bool AddProductInfo(AdvertiseProductInfo productInfo)
        {
            // 受け入れようが無い
            if (productInfo == null)
            {
                throw new ArgumentNullException();
            }
            // 未読込時は読み込んでおく
            if (_productInfos == null)
            {
                GetProductInfos();
            }
            // 同じDeviceIdのものがあれば変更前エントリを探す
            var origInfo = _productInfos.FirstOrDefault(pi => pi.DeviceId == productInfo.DeviceId);
            // すでに同じ内容で保存済みなら何もしない
            if (productInfo == origInfo)
            {
                return false;
            }
            // DeviceIdが同じものがあればそれを削除
            _productInfos.Remove(origInfo);
            // 追加
            _productInfos.Add(productInfo);
            // シリアライズして保存
            var ser = new XmlSerializer(typeof(List<AdvertiseProductInfo>));
            // The whole list is written out again each time, not just the changed entry.
            var mem = new MemoryStream();
            ser.Serialize(mem, _productInfos);
            var data = Encoding.UTF8.GetString(mem.ToArray());
            // This only updates the in-memory dictionary; Save must be called to write it to
            // storage.
            Application.Current.Properties[key_ProductInfo] = data;
            return true;
        }

        /// <summary>
        /// デバイスを接続済みとして記憶する
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <returns>記憶された場合はtrue</returns>
        public async Task<bool> AddUsedDevice(Guid deviceId)
        {
            // Loaded lazily on the first call. Guid.Parse throws on a malformed stored entry.
            if (_usedIds == null)
            {
                _usedIds = new SortedSet<Guid>();
                if (Application.Current.Properties.TryGetValue(key_UsedDevice, out var obj) &&
                    obj is string s)
                {
                    // RemoveEmptyEntries makes an empty stored string give an empty set.
                    foreach (var id in s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        _usedIds.Add(Guid.Parse(id));
                    }
                }
            }
            // Add returns false for an ID already present, so nothing is rewritten or saved and
            // the method returns false.
            if (_usedIds.Add(deviceId))
            { 
                Application.Current.Properties[key_UsedDevice] = string.Join(",", _usedIds.Select(id => id.ToString()));
                await Save();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 設定をストレージに保存する
        /// </summary>
        /// <returns>タスク</returns>
        public async Task Save()
        {
            await Application.Current.SavePropertiesAsync();
        }

        public async Task Reset()
        {
            // Clears every key in Properties, not only the two used by this class.
            Application.Current.Properties.Clear();
            await Save();
            // The caches are dropped after saving so the next access reloads from the now-empty
            // dictionary.
            _productInfos = null;
            _usedIds = null;
        }

        public static AppSettings Current { get; } = new AppSettings();
    }
}
