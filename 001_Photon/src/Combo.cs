using System.Collections.Generic;

/// <summary>
/// A group of tricks. Each trick type has at most one running trick that DoTrick adds to until
/// FinishTrick closes it; the next DoTrick of that type then starts a new one.
/// </summary>
public class Combo
{
	public List<Trick> tricks = new List<Trick>();
	public int score;

	Dictionary<TrickType, Trick> running = new Dictionary<TrickType, Trick>();

	/// <summary>
	/// An instant trick: recorded once, already finished.
	/// </summary>
	public void DoTrick(TrickType type)
	{
		Trick trick = new Trick();
		trick.trickType = type;
		trick.amount = 1;
		tricks.Add(trick);
	}

	public void DoTrick(TrickType type, float amount)
	{
		Trick trick;
		// A cleared list (a combo dropped against a wall) also drops its running tricks.
		if (!running.TryGetValue(type, out trick) || !tricks.Contains(trick))
		{
			trick = new Trick();
			trick.trickType = type;
			tricks.Add(trick);
			running[type] = trick;
		}
		trick.amount += amount;
	}

	public void FinishTrick(TrickType type)
	{
		running.Remove(type);
	}

	/// <summary>
	/// Gap points and name are fixed here; UpdateTrickInfo leaves Gap tricks as they are.
	/// </summary>
	public void DoGap(string gapName, int gapPoints)
	{
		Trick trick = new Trick();
		trick.trickType = TrickType.Gap;
		trick.amount = 1;
		trick.score = gapPoints;
		trick.trickString = gapName;
		tricks.Add(trick);
	}
}
