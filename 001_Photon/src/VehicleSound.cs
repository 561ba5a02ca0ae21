using UnityEngine;

/// <summary>
/// Engine, skid and horn sounds of a car, each on its own AudioSource. The engine pitch follows
/// the speed and the skid sound plays while the car skids.
/// </summary>
public class VehicleSound : MonoBehaviour
{
	public AudioClip engineClip;
	public AudioClip skidClip;
	public AudioClip hornClip;
	public AudioClip suspensionClip;

	public float minEnginePitch = 0.7f;
	public float maxEnginePitch = 2f;
	public float speedForMaxPitch = 40f;

	AudioSource engineSource;
	AudioSource skidSource;
	AudioSource hornSource;
	VehiclePhysics physics;
	bool onlyHorn = false;

	void Awake()
	{
		physics = GetComponent<VehiclePhysics>();
		engineSource = AddSource(engineClip, true);
		skidSource = AddSource(skidClip, true);
		hornSource = AddSource(hornClip, false);
	}

	AudioSource AddSource(AudioClip clip, bool loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.rolloffMode = AudioRolloffMode.Logarithmic;
		source.maxDistance = 250;
		return source;
	}

	bool SoundOn()
	{
		return PlayerManager.SP == null || PlayerManager.SP.enableSFX;
	}

	void Update()
	{
		if (onlyHorn || physics == null || !SoundOn())
		{
			if (engineSource.isPlaying) engineSource.Stop();
			if (skidSource.isPlaying) skidSource.Stop();
			return;
		}

		if (!engineSource.isPlaying)
		{
			engineSource.Play();
		}
		float speed = Mathf.Abs(physics.chassis.forwardVelocity);
		engineSource.pitch = Mathf.Lerp(minEnginePitch, maxEnginePitch, speed / speedForMaxPitch);

		bool skid = physics.chassis.skidding && physics.chassis.onGround;
		if (skid && !skidSource.isPlaying)
		{
			skidSource.Play();
		}
		else if (!skid && skidSource.isPlaying)
		{
			skidSource.Stop();
		}
	}

	/// <summary>
	/// A horn of the local player's car counts for the statistics.
	/// </summary>
	public void DoHorn()
	{
		if (!SoundOn())
		{
			return;
		}
		hornSource.Play();
		if (GameManager.SP != null && GameManager.SP.GetPlayer() == gameObject && PlayerManager.SP != null)
		{
			PlayerManager.SP.totalHorns++;
			Achievements.SP.CheckAchievement(Achievement.HONK_100_TIMES, PlayerManager.SP.totalHorns >= 100);
		}
	}

	/// <summary>
	/// For display cars: engine, skid and suspension stay silent, the horn still works.
	/// </summary>
	public void MuteAllButHorn()
	{
		onlyHorn = true;
		engineSource.Stop();
		skidSource.Stop();
	}

	public void PlaySuspensionSound()
	{
		if (!onlyHorn && SoundOn() && suspensionClip != null)
		{
			engineSource.PlayOneShot(suspensionClip);
		}
	}
}
