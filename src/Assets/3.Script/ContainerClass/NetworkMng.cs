using System.Collections;
using UnityEngine;

public class NetworkMng : MonoBehaviour
{
	public static NetworkMng instance;

	public string mVersionCheckUrl;

	string mServerUrl;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		StartCoroutine(VersionCheck());
	}

	IEnumerator VersionCheck()
	{
		WWWForm mWWWForm = new WWWForm();
		mWWWForm.AddField("version", Application.version);

		WWW tWWW = new WWW(mVersionCheckUrl, mWWWForm);
		yield return tWWW;

		if (tWWW.error == null)
		{
			MetadataContainer.instance = MetadataContainer.LoadFromText(tWWW.text);
			DataMng.instance.UpdateLoadingState(Constant.DataEvent.Version_Check_Finish);
		}
		else
		{
			DataMng.instance.UpdateLoadingState(Constant.DataEvent.Loading_Meta_Fail);
		}
	}

	public void SetServerUrl(string url)
	{
		mServerUrl = url;
	}

	public void OnServerRequest(Constant.ServerRequestType mType, WWWForm mWWWForm)
	{
		StartCoroutine(UserdataContainer.ServerRequest(mServerUrl, mWWWForm, mType));
	}
}
