/// <summary>
/// Cleanlanding, Gap and Reverse are instant tricks (VehicleStunting.instantTricks); the others
/// accumulate an amount while they run.
/// </summary>
public enum TrickType
{
	Spin,
	Frontflip,
	Backflip,
	Airtime,
	Drift,
	Cleanlanding,
	Reverse,
	Gap
}
