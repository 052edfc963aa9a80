/*
 * Converts an amount in a chosen unit into a TimeSpan and wraps it in a WaitForTime instruction,
 * which a coroutine yields so that Run blocks for that span.
 */
namespace PrintSpooling.Coroutines
{
	public enum DateTimeUnit
	{
		Milliseconds,
		Seconds,
		Minutes,
		Hours,
		Days
	}

	public static class Wait
	{
		public static YieldInstruction For(double timeout, DateTimeUnit unit)
		{
			System.TimeSpan timeSpan;
			switch (unit)
			{
				case DateTimeUnit.Milliseconds:
					// Fractional amounts are kept, so Wait.For(1.5, DateTimeUnit.Seconds) gives
					// 1500 milliseconds.
					timeSpan = System.TimeSpan.FromMilliseconds(timeout);
					break;
				case DateTimeUnit.Seconds:
					timeSpan = System.TimeSpan.FromSeconds(timeout);
					break;
				case DateTimeUnit.Minutes:
					timeSpan = System.TimeSpan.FromMinutes(timeout);
					break;
				case DateTimeUnit.Hours:
					timeSpan = System.TimeSpan.FromHours(timeout);
					break;
				case DateTimeUnit.Days:
					timeSpan = System.TimeSpan.FromDays(timeout);
					break;
				// Values outside the five named units, such as an integer cast to DateTimeUnit,
				// are rejected.
				default:
					throw new System.ArgumentOutOfRangeException("unit");
			}

			return new WaitForTime(timeSpan);
		}
	}
}
