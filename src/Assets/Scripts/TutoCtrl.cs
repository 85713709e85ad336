/*
 * Destroys its own GameObject when the dialogue close handler runs.
 */
using UnityEngine;

public class TutoCtrl : MonoBehaviour
{
	public void OnCloseDialogue()
	{
		Destroy(gameObject);
	}
}
