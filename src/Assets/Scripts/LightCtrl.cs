/*
 * Fades the Light over 3 seconds to intensity 1.0, 0.8, 0.6, 0.4 or 0.2, chosen by index.
 */
using UnityEngine;
using DG.Tweening;

public class LightCtrl : MonoBehaviour
{
	static float[]							mIntensityArr = { 1f, 0.8f, 0.6f, 0.4f, 0.2f };

	Light									mLight;

	void Awake()
	{
		mLight = GetComponent<Light>();
	}

	public void SetCurrentTime(int timeType)
	{
		mLight.DOIntensity(mIntensityArr[timeType], 3f);
	}
}
