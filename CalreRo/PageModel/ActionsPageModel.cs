/*
 * View model for one lottery game's actions page. The constructor decides whether history and
 * alerts are available from the game's last numbers and jackpot. GetNumbersAsync posts the game's
 * details to the "number_combinations" API and zero-pads single-digit picks. It turns each
 * returned ball set into a GameResult that carries the game's options, publishes those results as
 * Picks and pushes a PickedNumbersPage built on this model. AddToHistoryAsync separately inserts
 * one game into the user history table, and each property setter raises PropertyChanged only when
 * the value differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using CalreRo.Common;
using CalreRo.Model;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using CalreRo.Model.Azure;
using Xamarin.Forms;
using CalreRo.Pages;

namespace CalreRo.PageModel
{
    public class ActionsPageModel : BasePageModel, INotifyPropertyChanged
	{
		public delegate void GameLoadedHandler();
		public event GameLoadedHandler OnGameLoaded;

        public ActionsPageModel(GameResult GameResult)
        {
			this.GameResult = GameResult;
			Picks = new ObservableCollection<GameResult> ();
			// History is enabled only when LastNumbers matches one of the two lotto patterns;
			// GetNumbersAsync applies the same test before calling the API.
			HistoryEnabled = RegexUtils.PlainLotto.IsMatch (GameResult.LastNumbers) ||
				RegexUtils.EnhancedLotto.IsMatch (GameResult.LastNumbers);

			// Alerts need a positive jackpot; zero or a negative value leaves them disabled.
			AlertsEnabled = GameResult.JackpotAsInt > 0;
		}

		private ObservableCollection<GameResult> _Picks;
		public ObservableCollection<GameResult> Picks
		{
			get { return _Picks; }
			private set 
			{
				if (_Picks == value)
					return;

				_Picks = value;
				OnPropertyChanged ("Picks");
			}
		}

		private GameResult _GameResult;
		public GameResult GameResult
		{
			get { return _GameResult; }
			private set 
			{
				if (_GameResult == value)
					return;

				_GameResult = value;
				OnPropertyChanged ("GameResult");
			}
		}

		private bool _HistoryEnabled;
		public bool HistoryEnabled
		{
			get { return _HistoryEnabled; }
			set 
			{
				if (_HistoryEnabled == value)
					return;

				_HistoryEnabled = value;
				OnPropertyChanged ("HistoryEnabled");
			}
		}

		private bool _AlertsEnabled;
		public bool AlertsEnabled
		{
			get { return _AlertsEnabled; }
			set 
			{
				if (_AlertsEnabled == value)
					return;

				_AlertsEnabled = value;
				OnPropertyChanged ("AlertsEnabled");
			}
		}
		private double _PlayCount;
		public double PlayCount
		{
			get { return _PlayCount; }
			set
			{
				if (_PlayCount == value)
					return;

				_PlayCount = value;
				OnPropertyChanged("PlayCount");
			}
		}

		private double _GenerateCount;
		public double GenerateCount
		{
			get { return _GenerateCount; }
			set
			{
				if (_GenerateCount == value)
					return;

				_GenerateCount = value;
				OnPropertyChanged("GenerateCount");
			}
		}
		public async Task GetNumbersAsync( bool ProbabilityMode )
		{
			try
			{
				SetBusy(true);
				// Numbers matching neither pattern return without any API call; the finally block
				// still runs, so busy is cleared twice on this path.
				if (!(RegexUtils.PlainLotto.IsMatch (GameResult.LastNumbers) || RegexUtils.EnhancedLotto.IsMatch (GameResult.LastNumbers))) {
					SetBusy(false);
					return; 
				}

				// PlayCount and the mode flag travel as strings from ToString, so the flag is sent
				// as "True" or "False".
				Dictionary<string, string> paramz = new Dictionary<string, string> () {
					{"numbers", GameResult.LastNumbers},
					{"state_name", GameResult.StateName},
					{"game_name", GameResult.GameType},
					{"times_played", PlayCount.ToString()},
					{"probability_mode", ProbabilityMode.ToString()}
				};

				List<Ball[]> list = await App.MobileService.InvokeApiAsync<List<Model.Azure.Ball[]>> ("number_combinations", System.Net.Http.HttpMethod.Post, paramz);
				ApplyZeroPadding (list);

				// The page is created before Picks is replaced, and it is only pushed after the
				// new collection is assigned.
				PickedNumbersPage pnp = new PickedNumbersPage (this);
				List<GameResult> tmpPicks = new List<GameResult>();
				foreach(Ball[] balls in list)
				{
					GameResult CombinationResult = null;
					if (GameResult.Options.Count > 0) 
					{
						foreach (KeyValuePair<string, string> kvp in GameResult.Options) 
						{
							// The first option creates the result from the parent game and the
							// joined picks; each later option is added to that same result, so
							// every ball set yields one GameResult. Picks "07" and "12" join as
							// "07|12".
							if (CombinationResult == null) 
								CombinationResult = new GameResult (GameResult, kvp.Key, kvp.Value, string.Join ("|", balls.Select (x => x.Pick)));
							else 
								CombinationResult.WithOption (kvp.Key, kvp.Value);
						}
					} 
					else
					{
						CombinationResult = new GameResult (GameResult, "", "", string.Join ("|", balls.Select (x => x.Pick)));	
					}

					tmpPicks.Add (CombinationResult);
				}
				Picks = new ObservableCollection<GameResult>(tmpPicks);
				await Application.Current.MainPage.Navigation.PushAsync (pnp);
				// The event fires only after navigation completes; any exception earlier in the
				// try skips it and is tracked and printed instead.
				if (OnGameLoaded != null) 
					OnGameLoaded ();
			}
			catch(Exception ex) 
			{
				Helpers.Analytics.Manager.Instance.TrackException(ex);
				Console.WriteLine (ex);
			}
			finally
			{
				SetBusy(false);
			}
		}

		private static void ApplyZeroPadding( List<Ball[]> list )
		{
			foreach (var group in list)
		    {
		        foreach (var ball in group)
		        {
		            // Only picks with an empty BallType and one character are padded: "7" becomes
		            // "07", while "12" or a typed ball stays unchanged.
		            if (ball.BallType.Length == 0 && ball.Pick.Length == 1)
		                ball.Pick = "0" + ball.Pick;
		        }
		    }
		}

		public async Task AddToHistoryAsync( GameResult game )
		{
			try
			{

				UserHistory userHistoryEntry = new UserHistory ();
				// If there is no authenticated user this throws, and the catch below handles it
				// like a failed insert.
				userHistoryEntry.ProviderId = App.AuthenticatedUser.UserId;
				userHistoryEntry.GameCountry = game.GameCountry;
				userHistoryEntry.GameLocale = game.StateName;
				userHistoryEntry.GameId = game.GameId;
				// GameDate records the local time of saving, not a draw date.
				userHistoryEntry.GameDate = DateTime.Now;
				userHistoryEntry.Picks = game.LastNumbers;

				IMobileServiceTable<UserHistory> userHistory = App.MobileService.GetTable<UserHistory>();
				await userHistory.InsertAsync(userHistoryEntry);
				// The flag is set only after the insert has completed.
				game.SavedToHistory = true;
			}
			catch(Exception ex)
			{
				// A failed insert is only logged, and the game is not marked as saved.
				Helpers.Analytics.Manager.Instance.TrackException (ex);
				Console.WriteLine (ex);
			}
		}
				
		#region INotifyPropertyChanged implementation
		/// <summary>
		/// The field target puts NonSerialized on the event's backing field, so subscribers are
		/// left out of serialization.
		/// </summary>
		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged( string propertyName )
		{
			// Reading the handler into a local means an unsubscribe between the null check and the
			// call cannot make it null.
			var changed = PropertyChanged;
			if (changed == null)
				return;

			changed.Invoke(this, new PropertyChangedEventArgs(propertyName) );
		}
		#endregion

	}
			
}
