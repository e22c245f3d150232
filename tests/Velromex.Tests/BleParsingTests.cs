/*
 * Checks the parsing rules of the BLE layer against fixed byte inputs. The inputs cover address
 * text, little-endian value reads, UUID expansion and advertised product data, plus one resource
 * lookup through the translate extension. No simulated phone is started, and each check builds its
 * own input.
 */
using System;
using Velromex.Ble;
using Xunit;

namespace Velromex.Tests
{
    /// <summary>
    /// The rules the BLE layer reads the headset's data by.
    /// </summary>
    public class BleParsingTests
    {
        [Fact]
        public void AddressesParseAndCheckTheManufacturerPrefix()
        {
            // Six colon-separated hex pairs parse into six bytes in text order, while five pairs
            // make TryParse return false.
            Assert.True(BdAddress.TryParse("F4:0E:11:12:34:56", out var address));
            Assert.Equal(new byte[] { 0xF4, 0x0E, 0x11, 0x12, 0x34, 0x56 }, address);
            Assert.False(BdAddress.TryParse("F4:0E:11:12:34", out _));
            // Parse turns text that TryParse rejects into a FormatException, and dashes count as
            // such text.
            Assert.Throws<FormatException>(() => BdAddress.Parse("F4-0E-11-12-34-56"));
            // The factory judges an address by its leading three bytes: F4 0E 11 is accepted and
            // 00 09 B0 is not.
            Assert.True(new BleDeviceFactory().IsKnownBdAddress(address));
            Assert.False(new BleDeviceFactory().IsKnownBdAddress(new byte[] { 0x00, 0x09, 0xB0, 1, 2, 3 }));
        }

        [Fact]
        public void ValuesReadLittleEndianAndSignExtend24Bits()
        {
            // 0x34 0x12 read as a ushort gives 0x1234. The three 0xFF bytes at index 2 sign-extend
            // to -1. A uint at index 3 would need four bytes where only two remain, so it fails.
            // Index 9 is out of range, so GetByte returns the default 7 it was given.
            var value = new BleValue(new byte[] { 0x34, 0x12, 0xFF, 0xFF, 0xFF });
            Assert.Equal(0x1234, value.GetUShort(0));
            Assert.True(value.GetInt24(2, out var v) && v == -1);
            Assert.False(value.GetUInt(3, out _));
            Assert.Equal(7, value.GetByte(9, 7));
        }

        [Fact]
        public void UuidsExpandIntoTheirBases()
        {
            // The 16-bit value takes the low half of the first group of the base UUID: 0x180F
            // lands in the Bluetooth base, and 0x1EE0 lands in the app's own base, whose first
            // group starts 0B97.
            Assert.Equal(Guid.Parse("0000180F-0000-1000-8000-00805f9b34fb"), Uuid.Ble(0x180F));
            Assert.Equal(Guid.Parse("0B971EE0-479F-4A2E-9D41-1E158437B3E7"), Uuid.Velromex(0x1EE0));
        }

        [Fact]
        public void AdvertisedProductDataParsesWithOrWithoutItsCompanyId()
        {
            // With the company id, the layout is two company-id bytes, the product id 2, a byte
            // not asserted here, three address bytes and the image id. Three bytes are too short
            // to parse.
            Assert.True(HpSpecificData.TryParse(new byte[] { 0x06, 0x2F, 2, 1, 0x12, 0x34, 0x56, 1 }, out var data));
            Assert.Equal(HpSpecificData.VelromexCompanyId, data.CompanyId);
            Assert.Equal(2, data.ProductId);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, data.BdAddress);
            Assert.Equal(1, data.ProductImageId);
            Assert.False(HpSpecificData.TryParse(new byte[] { 0x06, 0x2F, 2 }, out _));
            // Passing false means the input has no company-id bytes, so the same fields start two
            // bytes earlier and CompanyId still comes out as the known constant.
            Assert.True(HpSpecificData.TryParse(new byte[] { 2, 1, 0x12, 0x34, 0x56, 1 }, false, out data));
            Assert.Equal(HpSpecificData.VelromexCompanyId, data.CompanyId);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, data.BdAddress);
        }

        [Fact]
        public void TranslateGivesTheResourceTextForAKey()
        {
            // The manager and culture are static, so they must be set before ProvideValue looks up
            // the key.
            Localize.LocalizeManager = Velromex.HpApp.Resx.AppResource.ResourceManager;
            Localize.Culture = new System.Globalization.CultureInfo("en");
            Assert.Equal("Retry", new TranslateExtension { Text = "connect_button_retry" }.ProvideValue(null));
            Assert.Equal("Connect", Velromex.HpApp.Resx.AppResource.connect_title);
            Assert.Contains("MIT", Velromex.HpApp.ResX.LicenseResource.Rg_Plugins_Popup);
        }
    }
}
