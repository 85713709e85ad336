/*
 * Runs each server request as a coroutine on this object, which persists across scenes.
 */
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

	public void SetServerUrl(string url)
	{
		mServerUrl = url;
	}

	public void OnServerRequest(Constant.ServerRequestType mType, WWWForm mWWWForm)
	{
		// GameMetaData uses the version-check URL; other types append the enum name to the server
		// URL.
		StartCoroutine(UserdataContainer.ServerRequest(mType == Constant.ServerRequestType.GameMetaData ? mVersionCheckUrl : mServerUrl + mType, mWWWForm, mType));
	}
}
