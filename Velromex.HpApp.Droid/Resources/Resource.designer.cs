// Resource ids, as Xamarin.Android generates them from Resources/values/strings.xml.
namespace Velromex.HpApp
{
    public partial class Resource
    {
        public partial class String
        {
            public const int brand = 0x7f0b0000;

            public const int version = 0x7f0b0001;
        }
    }
}
