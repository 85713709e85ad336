/*
 * Holds what a sensor last registered for one contact: its tag, its positions and the IAction
 * scripts on it, so callers can read it later and trigger those actions.
 */
using UnityEngine;

public class Situation
{
    private string tag;
    private Vector3 parentPosition;
    private Vector3 position;
    private IAction[] scriptList;
    private Vector3 mZeroPos = new Vector3(0f, 0f, 0f);

    public void Regist(Vector2 parentPos, string tag, Vector2 pos, IAction[] scriptList)
    {
        this.tag = tag;
        this.parentPosition = parentPos;
        this.position = pos;
        this.scriptList = scriptList;
    }

    public void Update(string tag)
    {
        this.tag = tag;
    }
	/// <summary>
	/// Clear leaves parentPosition unchanged.
	/// </summary>
	private void Clear()
	{
        this.tag = string.Empty;
        this.position = mZeroPos;
        this.scriptList = null;
    }

	public void ClearOldData(Vector3 playerPos)
	{
		
	}
	public void ClearOldPosition(Vector3 targetPos)
	{
		// Clears only when a non-zero target is at or below the stored height; a zero vector never
		// clears.
		if (!targetPos.Equals (mZeroPos) && targetPos.y <= position.y)
        {
			Clear ();
		}
	}
		public void ForceClear()
		{
			Clear ();
		}
	public string GetTag()
	{
		return tag;
	}
	public Vector3 GetPosition()
	{
		return position;
	}
	public bool CallActions(Constant.ActionType action, float data)
	{
		var resultFlag = true;
		if (scriptList != null && scriptList.Length > 0) {
			// Every script is called even after one fails. The result is true only if all of them
			// return true, and false for a null or empty list.
			for(int i = 0; i < scriptList.Length; i++)
			{
				if (!scriptList [i].CallAction (action, data))
					resultFlag = false;
			}
		} else {
			Debug.Log ("script list is null! player action is " + action.ToString ());
			resultFlag = false;
		}
		return resultFlag;
	}
	public object ShallowCopy()
	{
		// MemberwiseClone copies the fields, so the copy shares the same scriptList array.
		return this.MemberwiseClone ();
	}
}
