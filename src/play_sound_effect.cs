using UnityEngine;

// Sits on the "sound_source" prefab, beside its AudioSource.
public class play_sound_effect : MonoBehaviour {

	// Plays the clip once. The source outlives a scene change and removes itself after lifetime seconds.
	public void PlaySound(AudioClip clip, float volume, float lifetime)
	{
		audio.clip = clip;
		audio.volume = volume;
		audio.loop = false;
		audio.Play();

		DontDestroyOnLoad(gameObject);
		Destroy(gameObject, lifetime);
	}

	// Plays the clip on loop until StopSound is called.
	public void LoopSound(AudioClip clip, float volume)
	{
		audio.clip = clip;
		audio.volume = volume;
		audio.loop = true;
		audio.Play();
	}

	public void StopSound()
	{
		audio.Stop();
		Destroy(gameObject);
	}
}
