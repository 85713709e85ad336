/*
 * Plays looping scene music and one-shot effects through two AudioSources on one persistent
 * object, loading clips by name from Resources/Sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundMng : MonoBehaviour
{
	public static SoundMng instance;

	AudioSource mMusic;
	AudioSource mEfx;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		mMusic = gameObject.AddComponent<AudioSource>();
		mMusic.loop = true;
		mEfx = gameObject.AddComponent<AudioSource>();
	}

	public void PlayMusicAfterLoadingScene()
	{
		mMusic.clip = Resources.Load<AudioClip>("Sound/" + SceneManager.GetActiveScene().name);
		mMusic.Play();
	}

	public void PauseMusic()
	{
		mMusic.Pause();
	}

	public void PlayEfx(Constant.SoundType type)
	{
		// There is one effect source, so starting an effect cuts off the one already playing.
		mEfx.clip = Resources.Load<AudioClip>("Sound/" + type.ToString());
		mEfx.Play();
	}

	public void PauseEfx()
	{
		mEfx.Pause();
	}
}
