using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public enum SoundType { UI_Select, UI_WooshIn }

	public static AudioManager instance;
	AudioSource source;

	void Awake()
	{
		instance = this;
		source = GetComponent<AudioSource>();
	}

	// A pausable effect is silent while the listener is paused (game muted).
	public void PlaySoundEffect(SoundType type, bool pausable = true, bool randomPitch = true)
	{
		if (pausable && AudioListener.pause)
			return;
		source.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + type));
	}
}
