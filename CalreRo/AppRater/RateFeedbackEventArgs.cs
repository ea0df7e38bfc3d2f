/*
 * Event arguments carrying a RateFeedbackResult, which is set in the constructor and cannot be
 * changed from outside the class.
 */
using System;

using CalreRo.AppRater.Abstractions;

namespace CalreRo.AppRater
{
	public class RateFeedbackEventArgs : EventArgs
	{
		public RateFeedbackEventArgs(RateFeedbackResult result)
		{
			Result = result;
		}

		public RateFeedbackResult Result
		{
			get;
			private set;
		}
	}
}
