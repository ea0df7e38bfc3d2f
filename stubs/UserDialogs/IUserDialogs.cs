// Replacement for the Acr.UserDialogs library (Acr.UserDialogs): IUserDialogs, the dialogs the app shows.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>Shows alerts, confirmations and action sheets.</summary>
    public interface IUserDialogs
    {
        /// <summary>Shows an alert and returns at once.</summary>
        void Alert(string message, string title = null, string okText = null);

        /// <summary>Shows an alert; completes when it is dismissed.</summary>
        Task AlertAsync(string message, string title = null, string okText = null);

        /// <summary>Asks a yes/no question; true when the OK button was chosen.</summary>
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        /// <summary>Shows a list of options and runs the action of the chosen one.</summary>
        void ActionSheet(ActionSheetConfig config);
    }
}
