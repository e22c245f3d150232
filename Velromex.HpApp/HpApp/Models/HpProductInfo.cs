/*
 * Pairs a product id with an image id, one byte each.
 */
namespace Velromex.HpApp.Models
{
    public class HpProductInfo
    {
        public byte ProductId;
        public byte ImageId;
    }
}
