/// <summary>
/// Remote settings lookup. There is no settings server, so every key answers with the default its
/// caller passes.
/// </summary>
public static class OnlineSettings
{
	public static int GetInt(string key, int defaultValue)
	{
		return defaultValue;
	}

	public static int GetInt(string key, int defaultValue, bool perPlatform)
	{
		return defaultValue;
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return defaultValue;
	}
}
