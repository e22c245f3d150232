/*
 * Value type with mutable public fields for a popup's title and description.
 */
namespace Velromex.HpApp.Views
{
    public struct HowToUsePopupBlock
    {
        public string Title;
        public string Description;
    }
}
