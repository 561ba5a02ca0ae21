/// <summary>
/// Indexes into PlayerManager.cars; each must match the car's place in carPrefabNames.
/// </summary>
public enum Vehicle
{
	Van = 29
}
