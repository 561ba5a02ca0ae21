using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This system looks at what trick the player is currently doing and increases the time that trick has been performed.
/// These tricks are grouped in Combos, which are grouped in a Sequence.
/// A Sequence represents all the tricks that the player does while in the air: spining, using nitro, being airborne for a long time.
/// A Combo represents a sequence of similar tricks: spinning 360 degrees gets its own combo.
/// A trick is something specific, counting how much the player was spinning during the combo, how long the player was in the air for, etc.
/// </summary>

public class VehicleStunting : Photon.MonoBehaviour {
	private VehiclePhysics physics;
	
	public Sequence currentSequence = new Sequence(); //Stores all the combos and tricks of the current sequence
	
	public float trickMultiplier = 1; //Trick multiplier increases points by a certain percentage
	private int maxTrickMultiplier = 5; //5x points
	private float trickMultiplierAddedPerPoint = 0.001f; //With each point that is scored, the multiplier goes up a little bit (capped at 5x)
	private float trickMultiplierDecay = 0.15f; //The multiplier slowly drops down, multiplier points per second
	
	private float timeOfNoTricksTillSequenceEnds = 3;
	private float timeUntilMultiplierDecay = 1;
	
	private float maxYAngleForCleanLanding = 35; //Between the car's Y axis (upwards) and the ramp's upwards (Y), the largest difference in degrees that is allowed for a 'clean landing'
	private float maxXZAngleForCleanLanding = 25; //Like above, but how much the car can be turned around to the side, unwanted
	private float maxVerticalVelcocityFactorForCleanLanding = 0.45F; //To make sure the car isn't landing 'flat', without bumping, like on the ground, or hitting something

	public int totalScore;
	
	public bool isStunting;
	
	private float trickResetTime;

	public Combo currentCombo;
	public static TrickType[] instantTricks = new TrickType[] {TrickType.Cleanlanding, TrickType.Gap, TrickType.Reverse};
	
	int printedTricks;
	
	bool colliding;
	
	float collisionTime;

	//Just some caching
	void Awake ()
	{
		physics = GetComponent<VehiclePhysics>();
	}
	
	void Start()
	{
		if (GameManager.SP != null)
		{
			GameManager.SP.CheckMyViewID(gameObject);
		}
		
		if (!GameUtils.IsLocalPlayer(photonView)){
			// Remote cars skip FixedUpdate, so only the owner scores.
			enabled = false; //if we're remotely controlled, disable this
			return;
		}
	}

	void StartCombo()
	{
		isStunting = true;
		currentCombo = new Combo();
		currentSequence.combos.Add(currentCombo);
		collisionTime = 0f;
	}

	public void EndCombo()
	{
		if (isStunting)
		{
			int oldMultiplier = (int)trickMultiplier;
			
			// Each point adds 0.001, so a 1000 point combo adds a whole 1x. Payouts cast to int,
			// so 1.9x still pays as 1x.
			trickMultiplier += currentCombo.score * trickMultiplierAddedPerPoint;
			if (trickMultiplier > maxTrickMultiplier)
			{
				trickMultiplier = maxTrickMultiplier;
			}
			
			// The sound plays only when the integer part rises, e.g. going from 1.8 to 2.1.
			if ((int)trickMultiplier > oldMultiplier)
			{
				AudioManager.SP.PlaySound("multiplier", Camera.main.transform, false, 1f, true, 1f + trickMultiplier * 0.1f);
			}
		}

		//Update the sequence (shows current rank, color, level, and such)
		UpdateSequenceInfo(currentSequence);
		PrintSequence();
		
		if (EventManager.SP.GetComponent<Event_Tag>() != null)
		{
			EventManager.SP.GetComponent<Event_Tag>().ComboEnded(currentCombo.score * (int)trickMultiplier);
		}
		
		Achievements.SP.CheckCombo(currentCombo, (int)trickMultiplier);
		
		isStunting = false;
	}

	public void EndSequence()
	{
		// Scores are recomputed before reading them. The second update after Clear brings the
		// score to 0, and PrintSequence then blanks the HUD.
		UpdateSequenceInfo(currentSequence);

		int points = currentSequence.score * (int)trickMultiplier;
		if (points != 0)
		{
			totalScore += points;

			// Integer division: 1249 points gives 24 cash.
			int cashEarnedFromStunt = points / 50;
			PlayerManager.SP.GiveCash(cashEarnedFromStunt);
			
			PlayerManager.SP.totalScore += points;
			
			LevelManager.SP.AddScore(points);

			AudioManager.SP.PlaySound("stuntfinished", Camera.main.transform, false, 0.5f, true, 1f);
		}
		
		currentSequence.combos.Clear();
		UpdateSequenceInfo(currentSequence);

		PrintSequence();
	}	
	
	float lastGap = -1;
	public void TriggerGap(string gapName, int gapPoints)
	{
		// A gap within 2 s of the last accepted gap is ignored.
		if (lastGap > Time.time - 2)
		{
			return;
		}
		
		if (!isStunting)
		{
			StartCombo();
		}
		
		currentCombo.DoGap(gapName, gapPoints);
		AudioManager.SP.PlaySound("gap");

		lastGap = Time.time;
	}

	void FixedUpdate()
	{
		if (!colliding)
		{
			collisionTime = 0;
			trickResetTime += Time.fixedDeltaTime; //Increase the time since the last trick was performed

			if (!isStunting)
			{
				if (!physics.chassis.onGround || physics.chassis.skidding)
				{
					StartCombo(); //Start combo if we're in the air
				}
			}

			if (isStunting)
			{
				//Determine how long the trick has been performed
				if (physics.chassis.wasOnGround && !physics.chassis.onGround) //Started airtime
				{
					LeftGround();
				}
				if (!physics.chassis.wasOnGround && physics.chassis.onGround) //Landed
				{
					LandedOnGround();
				}

				if (!physics.chassis.onGround)
				{
					InAir();	
				}
				else
				{
					OnGround();
				}

				UpdateSequenceInfo(currentSequence); //Update the sequence, ranking, color, level, etc.
				PrintSequence();

				if (currentCombo.score != 0)
				{
					// Only a scoring combo holds off the sequence timeout. Airborne time that
					// earns nothing still counts towards it.
					trickResetTime = 0;
				}

				if (physics.chassis.onGround && !physics.chassis.skidding) //If we're on the ground but no longer skidding
					EndCombo(); //End the combo just like we would when landing
			}
		}

		// A sequence ends only when no combo is open and 3 s have passed since a combo last
		// scored. An empty sequence is never paid out.
		if (!isStunting && trickResetTime > timeOfNoTricksTillSequenceEnds && currentSequence.combos.Count != 0)
		{
			EndSequence();
		}
		
		// Cleared after the checks so the flag set by this step's OnCollisionStay callbacks is
		// what the next FixedUpdate sees. While it is set, trick tracking pauses and collisionTime
		// keeps accumulating.
		colliding = false;

		int oldMultiplier = (int)trickMultiplier;
		
		//Trick multiplier decay, don't start till you pass "timeUntilMultiplierDecay"
		if (trickResetTime > timeOfNoTricksTillSequenceEnds + timeUntilMultiplierDecay)
		{
			// Decay begins only after 4 s without a scoring trick (3 + 1), at 0.15 per second, so
			// a full 5x takes about 26.7 s to fall back to 1x.
			trickMultiplier -= trickMultiplierDecay * Time.fixedDeltaTime;	
		}
		if (trickMultiplier < 1)
		{
			trickMultiplier = 1;
		}
		
		if ((int)trickMultiplier < oldMultiplier)
		{
			AudioManager.SP.PlaySound("multiplierdecrease", Camera.main.transform, false, 1f, true, 1f + trickMultiplier * 0.1f);
		}
		
		GameGUI.SP.SetMultiplier(trickMultiplier);
	}




	void LeftGround()
	{
		currentCombo.FinishTrick(TrickType.Drift); //Terminate all and any skidding

		if (physics.chassis.forwardVelocity < -1f)
		{
			currentCombo.DoTrick(TrickType.Reverse);
		}
	}

	void LandedOnGround()
	{
		currentCombo.FinishTrick(TrickType.Airtime);
		currentCombo.FinishTrick(TrickType.Spin);
		currentCombo.FinishTrick(TrickType.Frontflip);
		currentCombo.FinishTrick(TrickType.Backflip);

		// Below 10 m/s a clean landing is never awarded, but the combo still ends.
		if (GetComponent<Rigidbody>().velocity.magnitude > 10)
		{
			//Y axis, horizontal landing (in ground space, the Y velocity should be as low as possible to land upright):
			float verticalVelocity = (Mathf.Abs(Vector3.Dot(GetComponent<Rigidbody>().velocity, physics.chassis.groundNormal)) / GetComponent<Rigidbody>().velocity.magnitude);
			
			//XpZ axis, aligned landing (the car's nose should be facing up the ground):
			float dotAlign = Vector3.Angle(physics.chassis.groundNormal, transform.up); //The angle between the upright ground and the car, basically measuring the turning on the XZ axis
			
			//Next, flush angle
			Vector3 groundSpaceVelocityNormal = GetComponent<Rigidbody>().velocity - Vector3.Dot(GetComponent<Rigidbody>().velocity, physics.chassis.groundNormal) * physics.chassis.groundNormal;
			Vector3 projectedForward = transform.forward - Vector3.Dot(transform.forward, physics.chassis.groundNormal) * physics.chassis.groundNormal;
			
			float flushAngle = Vector3.Angle(groundSpaceVelocityNormal, projectedForward);
			
			Debug.DrawRay(transform.position, physics.chassis.groundNormal, Color.red, 5);
			Debug.DrawRay(transform.position, transform.up, Color.magenta, 5);
			
			Debug.DrawRay(transform.position, groundSpaceVelocityNormal.normalized, Color.green, 5);
			Debug.DrawRay(transform.position, projectedForward.normalized, Color.magenta, 5);
			
			if (dotAlign < maxXZAngleForCleanLanding) //Check to see if we should land clean
			{
				//Check to see if we're flat against the ground and not going too fast when we land
				if (flushAngle < maxYAngleForCleanLanding || 180 - flushAngle < maxYAngleForCleanLanding)
				{
					if (verticalVelocity < maxVerticalVelcocityFactorForCleanLanding)
					{
						currentCombo.DoTrick(TrickType.Cleanlanding); //...Clean landing!
					}
				}
			}
		}

		EndCombo(); //End the combo, we are on the ground
		// The new combo leaves isStunting true on the ground so drifts can be tracked.
		StartCombo(); //Regardless of whether the combo ended clean or we fell to our death, as long as we're on the ground, start a new combo
	}

	void InAir()
	{
		Vector3 turnSpeed = physics.steering.turnSpeed; //in local space
		Vector3 angularVelocity = transform.InverseTransformDirection(GetComponent<Rigidbody>().angularVelocity); //transform worldspace spin to local space
		// Spin adds sum.y/180 per step and flips add sum.x/360. UpdateTrickInfo rounds these
		// accumulated amounts.
		Vector3 sum = turnSpeed * Time.fixedDeltaTime + angularVelocity; //This is the next angular velocity (all in local space)
		
		//Spin
		currentCombo.DoTrick(TrickType.Spin, Mathf.Abs(sum.y / 180f));
		
		//Flips
		if (sum.x > 0)
		{
			currentCombo.DoTrick(TrickType.Frontflip, Mathf.Abs(sum.x / 360f));
		}
		else
		{
			currentCombo.DoTrick(TrickType.Backflip, Mathf.Abs(sum.x / 360f));
		}
		
		//Airtime
		currentCombo.DoTrick(TrickType.Airtime, Time.fixedDeltaTime);
	}
 
	void OnGround()
	{
		if (physics.chassis.skidding)
		{
			currentCombo.DoTrick(TrickType.Drift, GetComponent<Rigidbody>().velocity.magnitude * Time.fixedDeltaTime);
			
			//Manage skid achievement optimistically
			PlayerManager.SP.totalDriftDistance += GetComponent<Rigidbody>().velocity.magnitude * Time.fixedDeltaTime;
		}
	}
	
	void PrintSequence()
	{
		int oldPrinted = printedTricks;
		printedTricks = 0;
		
		string textExpanded = "";
		string textCombined = "";
		int firstPoints = 0;
		if (currentSequence.score != 0)
		{
			int maxListed = 4;
			int combosPrinted = 0;
			// Newest combo first. The first combo with a scoring trick goes to textExpanded and
			// later ones to textCombined, one per line.
			for (int c = currentSequence.combos.Count - 1; c >= 0; c--)
			{
				Combo combo = currentSequence.combos[c];
				bool comboHadOneTrick = false;

				if (combo.score != 0)
				{
					foreach (Trick trick in combo.tricks)
					{
						if (trick.score != 0)
						{
							comboHadOneTrick = true;
							
							if (combosPrinted == 0)
							{
								textExpanded += trick.trickString + " + ";
								printedTricks += 1;
							}
							else
							{
								textCombined += trick.trickString + " + ";
							}
						}
					}

					if (comboHadOneTrick)
					{
						if (combosPrinted == 0)
						{
							textExpanded = textExpanded.Remove(textExpanded.Length-2); //Removes the ending '+ ' bit
						}
						else
						{
							textCombined = textCombined.Remove(textCombined.Length-2); //Removes the ending '+ ' bit
							textCombined += "\n";
						}
					}
				}
				
				if (comboHadOneTrick)
				{
					combosPrinted += 1;
					
					// The fifth printed combo trips this, so textCombined keeps at most 3 lines
					// followed by "...". Any later line is cut off again.
					if (combosPrinted > maxListed)
					{
						//Remove the last '\n'
						textCombined = textCombined.Remove(textCombined.Length-1);
						
						//Find the second-last '\n' and remove the rest of the string since it goes outside
						textCombined = textCombined.Substring(0, textCombined.LastIndexOf('\n') + 1);
						textCombined += "...";
					}
				}
			}
		}
		
		//get the first combo's score 
		for (int c = currentSequence.combos.Count - 1; c >= 0; c--)
		{
			if (firstPoints == 0)
			{
				firstPoints = currentSequence.combos[c].score;
			}
		}
		
		// Pops only when the newest combo gained a visible trick.
		if (printedTricks > oldPrinted)
		{
			GameGUI.SP.PopStuntText();
		}
		GameGUI.SP.UpdateStuntText(firstPoints * (int)trickMultiplier, currentSequence.score * (int)trickMultiplier, textExpanded, textCombined);
	}
	
	void UpdateTrickInfo(Trick trick, Combo comboTrickIsPartOf)
	{
		switch (trick.trickType)
		{
			//Define a new scoring and string formula for every type of trick
			
			case TrickType.Spin:
				// Spin rounds up from .75: an amount of 1.8 gives (int)2.05 = 2, so 200 points
				// shown as "360".
				trick.score = (int)(trick.amount + 0.25f) * 100;
				trick.trickString = (180 * (trick.score / 100)) + " " + Language.Get("STUNT_SPIN");
				return;
			case TrickType.Drift:
				// 73.4 m gives 73 points. At 50 m or less the score stays 0, but the text is still
				// built.
				if (trick.amount > 50) //50m's required in a trck to count
				{
					trick.score = (int)trick.amount;
				}
				trick.trickString = trick.score.ToString("N0") + "m " + Language.Get("STUNT_DRIFT");
				return;
			
			case TrickType.Airtime:
				if (trick.amount > 1) //1 sec required in a trick to count
				{
					// 1.5 s gives 150 points.
					trick.score = (int)(trick.amount * 100);
				}
				
				trick.trickString = trick.amount.ToString("N1") + "s " + Language.Get("STUNT_AIRTIME");
				return;

			case TrickType.Frontflip:
				// Flips round at .5: 1.5 becomes 2, for 1000 points.
				int ffAmount = (int)(trick.amount + 0.5f);
				trick.score = ffAmount * 500;
				trick.trickString = ffAmount + "x " + Language.Get("STUNT_FF");
				return;
			case TrickType.Backflip:
				int bfAmount = (int)(trick.amount + 0.5f);
				trick.score = bfAmount * 500;	
				trick.trickString = bfAmount + "x " + Language.Get("STUNT_BF");
				return;
			
			case TrickType.Cleanlanding:
				if (comboTrickIsPartOf != null)
				{
					// combo.score here is the total from the previous update, including this
					// trick's earlier score.
					if (comboTrickIsPartOf.score != 0) //Only a bonus when the combo already scored points
					{
						trick.score = 500;
						trick.trickString = Language.Get("STUNT_CLEAN");
					}
				}
				
				return;
			case TrickType.Reverse:
				if (comboTrickIsPartOf != null)
				{
					if (comboTrickIsPartOf.score != 0) //Only a bonus when the combo already scored points
					{
						trick.score = 250;
						trick.trickString = Language.Get("STUNT_REVERSE");
					}
				}
				
				return;

			case TrickType.Gap:

				return;

			default:
				Debug.LogWarning("Help! I don't have a scoring formula yet for " + trick.trickType);
				return;
		}
	}
	
	void UpdateComboInfo(Combo combo)
	{
		int points = 0;
		foreach (Trick trick in combo.tricks)
		{
			UpdateTrickInfo(trick, combo);
			points += trick.score;
		}
		combo.score = points;
	}

	void UpdateSequenceInfo(Sequence seq)
	{
		int points = 0;
		foreach (Combo combo in seq.combos)
		{
			UpdateComboInfo(combo);
			points += combo.score;
		}
		seq.score = points;
	}
	
	void OnCollisionStay(Collision collision) {
		colliding = true;
		
		// Collision messages also reach disabled scripts, so remote cars are filtered out here.
		if (physics != null && 
			(!physics.chassis.onGround) && 
			GameUtils.IsLocalPlayer(photonView)) //Colliding with a wall and in the air
		{
			// Called once per contacting collider each step, so several contacts reach the 1 s
			// limit sooner.
			collisionTime += Time.fixedDeltaTime;
			
			if (collisionTime > 1.0f) //If we've be colliding in the air with a wall for 1 second
			{
				//Invalidate the current sequence, set the car in reset mode
				if (currentCombo != null)
				{
					currentCombo.score = 0;
					currentCombo.tricks.Clear();
				
					EndCombo();
					UpdateSequenceInfo(currentSequence);
					PrintSequence();
				}
				
				physics.stunting.resetMode = true;
			}
		}
	}
	
	public int GetRealtimeScore()
	{
		// Includes the unpaid current sequence at the current integer multiplier.
		return totalScore + currentSequence.score * (int)trickMultiplier;
	}
}
