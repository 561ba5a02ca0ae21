using System.Collections.Generic;

/// <summary>
/// All combos of one run of tricks; paid out when it ends.
/// </summary>
public class Sequence
{
	public List<Combo> combos = new List<Combo>();
	public int score;
}
