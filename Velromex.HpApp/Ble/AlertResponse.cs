namespace Velromex.Ble
{
    /// <summary>
    /// アラート応答の定義
    /// </summary>
    public enum AlertResponse
    {
        /// <summary>
        /// Cancel is 0 and OK is 1; these values are sent as the alert response.
        /// </summary>
        Cancel = 0,
        OK     = 1,
    }
}
