using UnityEngine;

public class IAPMng : MonoBehaviour
{
	public GameObject mLoadingPanel;

	bool mIsLoading;

	public bool GetIsLoading()
	{
		return mIsLoading;
	}

	public void HideLoadingPanel()
	{
		mIsLoading = false;
		mLoadingPanel.SetActive(false);
	}

	public void BuyProductID(string productId)
	{
		mIsLoading = true;
		mLoadingPanel.SetActive(true);
	}
}
