/*
 * Sends the pouch toward the top-right corner of the screen when OnComplete is called, using the
 * same corner-to-world conversion, offset and half-second ease-out tween as the coin.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PouchCtrl : MonoBehaviour
{
    List<Vector3> paths;
	Vector3 invenPosScreen;
	Vector3 invenPos;

	public void OnComplete() {
		invenPosScreen = new Vector3 (Screen.width, Screen.height, 10.0f);
		invenPosScreen += Camera.main.transform.position;
		invenPos = Camera.main.ScreenToWorldPoint (invenPosScreen);
		invenPos = invenPos + new Vector3 (-0.5f, -0.9f, 0.0f);

		transform.DOMove (invenPos, 0.5f).SetEase (Ease.OutCirc);
	}
}
