/*
 * Follows the player with smoothing and switches zoom and offset by camera mode; each mode change
 * tweens the orthographic size over 0.6 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class PlayCam : MonoBehaviour
{
	const float								FOLLOW_SPEED = 5f;

	Camera									mCamera;
	Constant.IngameCamMode					mMode;
	Vector3									mOffset;

	void Awake()
	{
		mCamera = GetComponent<Camera>();
	}

	void Update()
	{
		if (StageMng.instance == null || StageMng.instance.Player == null)
			return;

		Vector3 pos = StageMng.instance.Player.VTrans.position + mOffset;
		pos.z = transform.position.z;
		// Each frame moves a deltaTime × 5 fraction of the gap, about 8% at 60 fps, while keeping
		// the camera's own z.
		transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * FOLLOW_SPEED);
	}

	public void SetPosition(Vector3 pos)
	{
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
	}

	public void ChangeMode(Constant.IngameCamMode mode)
	{
		// mMode starts as Move, so calling ChangeMode(Move) before any other mode does nothing.
		if (mMode == mode)
			return;

		mMode = mode;
		mOffset = Vector3.zero;
		switch (mode)
		{
			case Constant.IngameCamMode.Battle:
				mCamera.DOOrthoSize(4.5f, 0.6f);
				break;
			case Constant.IngameCamMode.Inven:
				mCamera.DOOrthoSize(3.5f, 0.6f);
				mOffset = new Vector3(-1.25f, -1.2f, 0f);
				break;
			default:
				mCamera.DOOrthoSize(5f, 0.6f);
				break;
		}
	}

	public void CameraShake()
	{
		mCamera.DOShakePosition(0.2f, 0.1f, 20, 90, true);
	}
}
