/*
 * Contract to bind a caller object, then run typed actions returning bool.
 */
using UnityEngine;

public interface IAction
{
	void SetCallerObject(GameObject obj);
	bool CallAction(Constant.ActionType action, float data);
}
