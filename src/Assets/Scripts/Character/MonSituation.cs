/*
 * Holds one recorded collision between Regist and Clear: its tag, position, collider transform and
 * action scripts. It forwards caller objects and action calls to every script in the stored array.
 */
using UnityEngine;
public class MonSituation
{
    private string tag;
    private Vector3 position;
    private Transform colliderTrans;
    private IAction[] scriptList;

    private Vector3 mZeroPos = new Vector3(0f,0f,0f);
    public void Regist(Transform collisionTrans, string tag, Vector2 pos, IAction[] scriptList)
    {
        this.tag = tag;
        // The Vector2 widens to Vector3 with z set to 0.
        position = pos;
        colliderTrans = collisionTrans;
        this.scriptList = scriptList;        
    }

    public string GetTag()
    {
        return tag;
    }

    public void Clear()
    {
        tag = string.Empty;
        position = mZeroPos;
        colliderTrans = null;
        scriptList = null;
    }

    public Transform GetColliderTrans()
    {
        return colliderTrans;
    }

    public Vector3 GetPosition()
    {
        return position;
    }

    public void SetCallerObject(GameObject obj)
    {
        // With a null array, as after Clear, this and CallActions do nothing.
        if (scriptList != null)
        {
            for (int i = 0; i < scriptList.Length; i++)
                scriptList[i].SetCallerObject(obj);
        }
    }

    public void CallActions(Constant.ActionType action, float data)
    {
        if (scriptList != null)
        {
            for (int i = 0; i < scriptList.Length; i++)
                scriptList[i].CallAction(action, data);
        }
    }
}
