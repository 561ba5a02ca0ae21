using System;

public static class ChristmasEnabler
{
	/// <summary>
	/// December 15 up to and including January 6.
	/// </summary>
	public static bool IsXmas()
	{
		DateTime now = DateTime.Now;
		return (now.Month == 12 && now.Day >= 15) || (now.Month == 1 && now.Day <= 6);
	}
}
