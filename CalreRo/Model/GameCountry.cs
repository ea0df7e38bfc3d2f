/*
 * Holds one country name and its game locales, rewriting some country names when they are assigned
 * so that the stored text depends on the running platform.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CalreRo.Model
{
	public class GameCountry
	{
	    private string _country;

		public GameCountry()
		{
		}

        public String Country
        {
            get { return _country; }
            // Matching ignores case through ToUpper; on Windows Phone "U.S.A." becomes "USA" and
            // "United Kingdom" becomes "UK", while elsewhere only "U.S.A." is rewritten, to
            // "United States".
            set
            {
                if (Device.OS == TargetPlatform.WinPhone)
                {
                    if (value.ToUpper().Equals("U.S.A."))
                        _country = "USA";
                    else if (value.ToUpper().Equals("UNITED KINGDOM"))
                        _country = "UK";
                    else
                        _country = value;
                }
                else
                {
                    if (value.ToUpper().Equals("U.S.A."))
                        _country = "United States";
                    else
                        _country = value;
                }
            }
        }

        public IEnumerable<GameLocale> GameLocales { get; set; }

        public override string ToString()
        {
            return string.Format("[GameCountry: Country={0}]", Country);
        }
	}
}
