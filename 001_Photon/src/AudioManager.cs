/*
 * Plays named sound effects and music by cloning a prefab that carries an AudioSource. Awake
 * indexes both clip arrays by name. The string overloads resolve a clip through GetClip, which
 * also applies the player's SFX and music switches, and hand it to the main PlaySound. One-shot
 * sounds are watched by a coroutine that destroys their object once playback ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	public static AudioManager SP;
	
	public GameObject AudioObject;
	public AudioClip[] audioClips, musicClips;

	//efficient dictionary lookup
	private Dictionary<string, AudioClip> clipDictionary = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> musicDictionary = new Dictionary<string, AudioClip>();	

	void Awake(){
		SP = this;
		//convert array into a dictionary.. fastem up
		foreach (AudioClip clip in audioClips) {
			// Dictionary.Add throws on a duplicate name, so clip names within each array must be
			// distinct.
			clipDictionary.Add(clip.name, clip);
		}
		foreach (AudioClip clip in musicClips) {
			musicDictionary.Add(clip.name, clip);
		}
	}

	/// <summary>
	/// Shared template created from AudioObject on first use and parked at y = -1000; later calls
	/// clone this copy. Unity's null check makes it rebuild if the template has been destroyed.
	/// </summary>
	public static GameObject goFileCache;

	//default plays the sound
	public AudioSource PlaySound(AudioClip clip, Transform parentObj, bool looping, float volume, bool autoDestroy, float pitch){
        if (goFileCache == null)
        {
            goFileCache = Instantiate(AudioObject, new Vector3(0, -1000, 0), Quaternion.identity);
        }
		GameObject go = Object.Instantiate(goFileCache, Vector3.zero, Quaternion.identity);

		// GetClip returns null for unknown names and for disabled sound or music, which gives a
		// Dummy object whose source has no clip.
		if(clip) {
			go.name = "AudioObject: " + clip.name;
		} else {
			go.name = "Dummy";
		}
		if (parentObj != null){
			go.transform.parent = parentObj;
			go.transform.localPosition = Vector3.zero;
		}
		AudioSource source = go.GetComponent<AudioSource>();		
		source.clip = clip;
		source.loop = looping;
		source.volume = volume;
		source.dopplerLevel = 0;
		source.pitch = pitch;
		source.maxDistance = 250;
		source.rolloffMode = AudioRolloffMode.Logarithmic;
		try {
			source.Play();
		} catch (System.Exception e) {
			Debug.LogError("PlaySound cacthed audio error for " + clip + " E=" + e);
		}
		
		// Looping sources, and those with autoDestroy off, stay alive, so the caller owns the
		// returned source and must remove it.
		if (looping == false & autoDestroy == true) {
			StartCoroutine(DestroyMeWhenNotPlaying(go));
		}
		return source;
	}
	public AudioSource PlaySound(string clipName, Transform parentObj, bool looping, float volume, bool autoDestroy, float pitch){
		return PlaySound(GetClip(clipName), parentObj, looping, volume, autoDestroy, pitch);
	}
	public AudioSource PlaySound(string clipName) {
		// Defaults: attached to the main camera, one-shot, full volume, normal pitch, and
		// destroyed when done.
		return PlaySound(GetClip(clipName), Camera.main.transform, false, 1f, true, 1f);
	}
	public AudioSource PlaySound(string clipName, float pitch) {
		return PlaySound(GetClip(clipName), Camera.main.transform, false, 1f, true, pitch);
	}

	public AudioClip GetClip(string clipString) {
		// Effects are checked first, so a name in both arrays always resolves to the effect. A
		// disabled category returns null rather than falling through to the other.
		if (clipDictionary.ContainsKey(clipString)) {
			if (PlayerManager.SP.enableSFX)			
				return clipDictionary[clipString];
		} else if (musicDictionary.ContainsKey(clipString)) {
			if (PlayerManager.SP.enableMusic)
				return musicDictionary[clipString];
		} else {
			Debug.LogError("Cannot find sound " + clipString + "!");
		}

		return null;
	}

	IEnumerator DestroyMeWhenNotPlaying(GameObject go){
		// Polls once per frame. The go check also ends the loop if the object was destroyed
		// elsewhere, e.g. together with its parent.
		while(go && go.GetComponent<AudioSource>().isPlaying){
			yield return 0;
		}
		if(go) {
			Object.Destroy(go);
		}
	}

}
