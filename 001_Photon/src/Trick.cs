/// <summary>
/// One trick of a combo. amount is half turns for Spin, turns for flips, seconds of Airtime and
/// metres of Drift; VehicleStunting.UpdateTrickInfo turns it into score and trickString.
/// </summary>
public class Trick
{
	public TrickType trickType;
	public float amount;
	public int score;
	public string trickString = "";
}
