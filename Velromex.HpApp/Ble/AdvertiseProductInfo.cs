/*
 * Holds the product details read from a device advertisement and compares two of them field by
 * field. LocalName uses culture-sensitive string.Compare, and BdAddress must match in length and
 * byte order.
 */
using System;
using System.Linq;
namespace Velromex.Ble
{
    public class AdvertiseProductInfo : IEquatable<AdvertiseProductInfo>
    {
        public Guid DeviceId { get; set; }
        public string LocalName { get; set; }
        public byte ProductId { get; set; }
        public byte Version { get; set; }
        public byte[] BdAddress { get; set; }
        public byte ProductImageId { get; set; }
        public bool Equals(AdvertiseProductInfo other)
        {
            return DeviceId == other.DeviceId &&
                string.Compare(LocalName, other.LocalName) == 0 &&
                ProductId == other.ProductId &&
                Version == other.Version &&
                BdAddress.SequenceEqual(other.BdAddress) &&
                ProductImageId == other.ProductImageId;
        }
    }
}
