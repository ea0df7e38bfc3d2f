/*
 * Backs a page for editing one game's jackpot alert for the signed-in user, kept in an Azure
 * Mobile Services table. The constructor builds a draft alert from the game's current jackpot.
 * Init then swaps in the stored alert, or clears the draft's Id if none is stored. Save inserts or
 * updates depending on that Id. TriggerAmount shows Threshold as whole-currency text and parses
 * edits back into it, and each setter raises PropertyChanged so bound views refresh.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CalreRo.Model;
using CalreRo.Model.Azure;
using Microsoft.WindowsAzure.MobileServices;
using Xamarin.Forms;
using System.ComponentModel;

namespace CalreRo.PageModel
{
    public class AlertsPageModel : BasePageModel, INotifyPropertyChanged
    {
        GameResult gameResult;
        UserAlert alert;
        bool alertsEnabled;
        int scale;

        /// <summary>
        /// The table handle is taken once when the model is built, and both Init and Save go
        /// through it.
        /// </summary>
        readonly IMobileServiceTable<UserAlert> table = App.MobileService.GetTable<UserAlert>();

        public AlertsPageModel(GameResult GameResult)
        {
            this.GameResult = GameResult;
            // The draft threshold starts at the current jackpot, so with no stored alert the
            // trigger defaults to today's amount; this line needs App.AuthenticatedUser to be set
            // already.
            Alert = new UserAlert { Threshold = GameResult.JackpotAsInt, GameId = GameResult.GameId, ProviderId = App.AuthenticatedUser.UserId };
        }

        public GameResult GameResult {
            get
            {
                return gameResult;
            }
            private set
            {
                if (gameResult == value)
                    return;

                gameResult = value;
                OnPropertyChanged("GameResult");
            }
        }

        public UserAlert Alert
        {
            get
            {
                return alert;
            }
            private set
            {
                if (alert == value)
                    return;

                alert = value;
                // TriggerAmount is derived from Alert.Threshold, so replacing the alert must
                // refresh it as well.
                OnPropertyChanged("TriggerAmount");
                OnPropertyChanged("Alert");
            }
        }

        public string TriggerAmount
        {
            // C0 uses the current culture's currency format with no decimals, so a threshold of
            // 1500000 shows as "$1,500,000" under en-US.
            get { return string.Format("{0:C0}", Alert.Threshold); }
            set
            {
                // Comparing against the formatted text means a binding that writes back the same
                // string causes no reparse or notification.
                if (string.Equals(TriggerAmount, value, StringComparison.Ordinal))
                    return;
                try
                {
                    decimal v;
                    decimal.TryParse(value, System.Globalization.NumberStyles.Currency, null, out v);
                    // decimal.TryParse does not throw. The shown form, with its currency symbol and
                    // separators, is read back; unparsable text leaves v at 0, so Threshold becomes 0.
                    // The cast drops fractions (1234.99 becomes 1234) and throws
                    // OverflowException above 2,147,483,647, which the catch handles.
                    Alert.Threshold = (int)v;
                }
                catch (Exception)
                {
                    // After an overflow the threshold is set to 999999999 and the method returns
                    // before OnPropertyChanged, so bound views are not told of this change.
                    Alert.Threshold = 999999999;
                    return;
                }
                OnPropertyChanged("TriggerAmount");
            }
        }

        public bool AlertsEnabled
        {
            get
            {
                return alertsEnabled;
            }
            set
            {
                if (alertsEnabled == value)
                    return;

                alertsEnabled = value;
                OnPropertyChanged("AlertsEnabled");
            }
        }

        public int Scale
        {
            get
            {
                return scale;
            }
            private set
            {
                if (scale == value)
                    return;

                scale = value;
                OnPropertyChanged("Scale");
            }
        }

        public async Task Init()
        {
            // Only the first alert for this game and user is used, and any others are
            // ignored.
            var results = await table.Where(i => i.GameId == GameResult.GameId && i.ProviderId == App.AuthenticatedUser.UserId).ToListAsync();
            // With none stored (deleted from the alerts list meanwhile), Save inserts the alert
            // anew instead of updating a row that is gone.
            if (results.Count == 0)
                Alert.Id = null;
            foreach(var a in results)
            {
                // Assigning through the setter raises Alert and TriggerAmount changes, so the page
                // shows the stored threshold.
                Alert = a;
                break;
            }
        }

        public async Task<bool> Save()
        {
            try
            {
                // A null Id marks an alert that has no stored row yet.
                if (Alert.Id == null)
                    await table.InsertAsync(Alert);
                else
                    await table.UpdateAsync(Alert);
                return true;
            }
            catch (Exception e)
            {
                // Any failure is only logged, and false tells the caller the save did not happen;
                // Alert keeps its edits, so Save can be called again.
                Debug.WriteLine(e.ToString());
                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a subscriber that detaches between the null
            // check and the call from causing a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
