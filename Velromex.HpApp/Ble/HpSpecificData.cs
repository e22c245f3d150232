namespace Velromex.Ble
{
	/// <summary>
	/// Product data carried in the advertisement's manufacturer-specific field.
	/// </summary>
	class HpSpecificData
	{
		public const ushort VelromexCompanyId = 0x2F06;
		public ushort CompanyId;
		public byte ProductId;
		public byte Version;
		public byte[] BdAddress;
		public byte ProductImageId;
		public static bool TryParse(byte[] data, out HpSpecificData ret)
		{
			return TryParse(data, true, out ret);
		}
		/// <summary>
		/// Layout is company id (2 bytes, little-endian, only when hasCompanyId), product id,
		/// version, 3 address bytes and image id. That is 8 bytes with a company id or 6 without.
		/// </summary>
		public static bool TryParse(byte[] data, bool hasCompanyId, out HpSpecificData ret)
		{
			ret = new HpSpecificData();
			if (data != null && data.Length >= (hasCompanyId ? 8 : 6))
			{
				int i = 0;
				if (hasCompanyId){
					ret.CompanyId = (ushort)(data[i++] | (data[i++] << 8));
				}
				else {
					// Data without a company id is taken to be from this vendor.
					ret.CompanyId = VelromexCompanyId;
				}
				ret.ProductId = data[i++];
				ret.Version = data[i++];
				ret.BdAddress = new byte[] { data[i++], data[i++], data[i++] };
				ret.ProductImageId = data[i++];
				return true;
			}
			else {
				return false;
			}
		}
	}
}
