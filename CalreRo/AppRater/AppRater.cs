/*
 * Exposes the IAppRater implementation registered with DependencyService through a static
 * accessor.
 */
using CalreRo.AppRater.Abstractions;

using Xamarin.Forms;

namespace CalreRo.AppRater
{
	public static class AppRater
	{
		public static IAppRater Instance
		{
			get { return DependencyService.Get<IAppRater>(); }
		}
	}
}
