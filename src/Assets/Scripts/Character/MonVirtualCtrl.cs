using UnityEngine;

public class MonVirtualCtrl : MonoBehaviour, IAction 
{
	MonCtrl mMonCtrl;
	void Awake () 
	{
	}

	void Start () 
	{
		
	}
	
	void Update () 
	{
	
	}

	public void SetMonCtrl(MonCtrl monCtrl)
	{
		//monster는 physics calculation을 위해 awake시 tag값이 monster이다. 하지만 map 이동시 tag값을 모두 지우게되므로 
		// 큰 몬스터에서 영역에 들어왔을때 action이 실행이 안되는 버그 발생
		this.transform.parent.tag = Constant.Tags.Monster.ToString ();
		mMonCtrl = monCtrl;
	}
	public void SetCallerObject(GameObject obj)
	{
	}
	public bool CallAction(Constant.ActionType action, float data)
	{
		// Forwards to the MonCtrl given in SetMonCtrl. Before that call mMonCtrl is null.
		return mMonCtrl.CallAction (action, data);

	}
	public void CallActionEx(Constant.ActionTypeEx action, int data)
	{}

}
