/*
 * Plays the child particles, then deactivates the object after duration, or one second if duration
 * isn't positive; replaying resets the timer.
 */
using UnityEngine;

public class EFCtrl : MonoBehaviour
{
	const float PLAY_TIME = 1f;

	public void Play(float duration = 0)
	{
		CancelInvoke();

		foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
			p.Play();

		Invoke("deactiveEffect", duration > 0 ? duration : PLAY_TIME);
	}

	void deactiveEffect()
	{
		gameObject.SetActive(false);
	}
}
