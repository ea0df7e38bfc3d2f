/*
 * Persists app preferences in the cross-platform settings store and exposes each one as a typed
 * static property. Every getter reads the value under a fixed key and falls back to that
 * property's default when nothing is saved. Every setter writes straight back under the same key.
 * Nothing is cached in the class, so each read goes to the store and no setup or call order is
 * needed.
 */
using System;
using Refractored.Xam.Settings.Abstractions;
using Refractored.Xam.Settings;

namespace CalreRo.Common
{
	public static class Settings
	{
		/// <summary>
		/// These strings are the keys under which values are kept on the device, so changing one
		/// leaves an earlier saved value unreachable and the property falls back to its default;
		/// several keys differ from their property names, e.g. DefaultGameDrawCount is stored under
		/// action_page_slider_value.
		/// </summary>
		const string PickerCountKey = "picker_count";
		const string DialogUpsaleKey = "upsale_notice";
		const string DialogUpsaleTriggerDateKey = "upsale_notice_date";
		const string XmlChecksumKey = "xml_md5sum";
		const string SelectedGameCountryKey = "select_game_country";
		const string SelectedGameStateKey = "select_game_state";
		const string DialogSaveHistoryDisplayedKey = "presented_save_game";
		const string DialogRandomPicksInfoDisplayedKey = "presented_random_picks_info";
		const string DialogProbablePicksInfoDisplayedKey = "presented_probable_picks_info";
		const string DialogJackpotAlertsDisplayedKey = "presented_jackpot_alerts";
		const string DialogGameOverviewDisplayedKey = "presented_game_overview";
		const string DialogUserAlertInfoDisplayedKey = "user_alert_info";
		const string DefaultGameDrawCountKey = "action_page_slider_value";

		/// <summary>
		/// Resolved on every access rather than held in a field, so each property call uses
		/// whatever CrossSettings.Current returns at that moment.
		/// </summary>
		static ISettings AppSettings {
			get {
				return CrossSettings.Current;
			}
		}

		/// <summary>
		/// Defaults to zero when unset.
		/// </summary>
		public static int PickerCount {
			get { return AppSettings.GetValueOrDefault <int> (PickerCountKey, default(int)); }
			set { AppSettings.AddOrUpdateValue<int> (PickerCountKey, value); }
		}

		public static bool DialogUpsaleDisplayed {
			get { return AppSettings.GetValueOrDefault <bool> (DialogUpsaleKey, default(bool)); }
			set { AppSettings.AddOrUpdateValue<bool> (DialogUpsaleKey, value); }
		}

		public static DateTime? DialogUpsaleTriggerDate {
			get {
				// The current time serves as a marker default: when nothing is saved, the store
				// hands back this same value, which the comparison below turns into null.
				var defaultDateTime = DateTime.Now;
				var value = AppSettings.GetValueOrDefault <DateTime?> (DialogUpsaleTriggerDateKey, defaultDateTime);
				// Gives null when nothing was saved and the stored date otherwise; only a stored
				// date equal to the time captured above, to the tick, would be taken for the
				// missing case.
				return (value == defaultDateTime) ? null : value;
			}
			set {
				AppSettings.AddOrUpdateValue<DateTime?> (DialogUpsaleTriggerDateKey, value);
			}
		}
					
		/// <summary>
		/// Defaults to an empty string when unset, as do the country and state selections below.
		/// </summary>
		public static string XmlChecksum {
			get { return AppSettings.GetValueOrDefault <string> (XmlChecksumKey, string.Empty); }
			set { AppSettings.AddOrUpdateValue<string> (XmlChecksumKey, value); }
		}

		public static string SelectedGameCountry {
			get { return AppSettings.GetValueOrDefault <string> (SelectedGameCountryKey, string.Empty); }
			set { AppSettings.AddOrUpdateValue<string> (SelectedGameCountryKey, value); }
		}

		public static string SelectedGameState {
			get { return AppSettings.GetValueOrDefault <string> (SelectedGameStateKey, string.Empty); }
			set { AppSettings.AddOrUpdateValue<string> (SelectedGameStateKey, value); }
		}

		public static bool DialogSaveHistoryDisplayed {
			get { return AppSettings.GetValueOrDefault<bool> (DialogSaveHistoryDisplayedKey, default(bool)); }
			set { AppSettings.AddOrUpdateValue<bool> (DialogSaveHistoryDisplayedKey, value); }
		}

		public static bool DialogRandomPicksDisplayed {
			get { return AppSettings.GetValueOrDefault<bool> (DialogRandomPicksInfoDisplayedKey, default(bool)); }
			set { AppSettings.AddOrUpdateValue<bool> (DialogRandomPicksInfoDisplayedKey, value); }
		}

		public static bool DialogProbablePicksDisplayed {
			get { return AppSettings.GetValueOrDefault<bool> (DialogProbablePicksInfoDisplayedKey, default(bool)); }
			set { AppSettings.AddOrUpdateValue<bool> (DialogProbablePicksInfoDisplayedKey, value); }
		}

		public static bool DialogJackpotAlertsDisplayed {
			get { return AppSettings.GetValueOrDefault<bool> (DialogJackpotAlertsDisplayedKey, default(bool)); }
			set { AppSettings.AddOrUpdateValue<bool> (DialogJackpotAlertsDisplayedKey, value); }
		}

		public static bool DialogGameOverviewDisplayed {
			get {
				return AppSettings.GetValueOrDefault<bool> (DialogGameOverviewDisplayedKey, default(bool));
			}
			set {
				AppSettings.AddOrUpdateValue<bool> (DialogGameOverviewDisplayedKey, value);
			}
		}

		public static bool DialogUserAlertInfoDisplayed {
			get {
				return AppSettings.GetValueOrDefault<bool> (DialogUserAlertInfoDisplayedKey, default(bool));
			}
			set {
				AppSettings.AddOrUpdateValue<bool> (DialogUserAlertInfoDisplayedKey, value);
			}
		}
					
		public static double DefaultGameDrawCount {
			// Falls back to 5 when unset; the value is a double though it counts draws, so a
			// caller needing a whole count must round or truncate it.
			get { return AppSettings.GetValueOrDefault <double> (DefaultGameDrawCountKey, 5d); }
			set { AppSettings.AddOrUpdateValue<double> (DefaultGameDrawCountKey, value); }
		}
	}
}
