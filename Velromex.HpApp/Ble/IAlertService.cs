using System.ComponentModel;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// アラートサービスUUID 0x65E7875A-0E01-4273-98A5-4B45C3430715
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IAlertService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        /// <summary>
        /// alertType characteristic
        /// </summary>
        AlertType AlertType { get; }

        /// <summary>
        /// alertResponse characteristic
        /// </summary>
        /// <param name="response">alertType</param>
        Task SetAlertResponse(AlertResponse response);
    }
}
