/*
 * Three-state check value; with no explicit numbers, Intermediate is 0 and the default.
 */
namespace Velromex.Forms
{
    public enum CheckState
    {
        Intermediate,
        Unchecked,
        Checked
    }
}
