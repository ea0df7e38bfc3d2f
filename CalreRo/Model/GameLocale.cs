/*
 * Describes one state or region and the games offered there, normalising the country name as it is
 * assigned.
 */
using System.Collections.Generic;

namespace CalreRo.Model
{
	public class GameLocale
	{
		private string _stateName;
		private string _country;

		#region Properities

		public GameLocale ()
		{
		}

		public string Country {
			get {
				return _country;
			}
			set {
				// On Windows Phone, "U.S.A." and "United Kingdom" become "USA" and "UK". Other
				// platforms turn "U.S.A." into "United States" and keep "United Kingdom" as given.
				// Matching ignores case, and a null value throws at ToUpper.
				if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.WinPhone) {
					if (value.ToUpper ().Equals ("U.S.A.")) {
						_country = "USA";
					} else if (value.ToUpper ().Equals ("UNITED KINGDOM")) {
						_country = "UK";
					} else {
						_country = value;
					}
				} else {
					if (value.ToUpper ().Equals ("U.S.A.")) {
						_country = "United States";
					} else {
						_country = value;
					}
				}
			}
		}

		public string StateName {
			get {
				return _stateName;
			}
			set {
				_stateName = value;
			}
		}

		public string StateId { get; set; }

		public IEnumerable<Game> Games { get; set; }

		#endregion

		public override string ToString ()
		{
			return string.Format ("[GameLocale: StateName={0}, StateId={1}, Games={2}]", StateName, StateId, Games);
		}
	}
}
