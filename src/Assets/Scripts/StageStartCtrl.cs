/*
 * On Awake, builds the stage's pools, two player sensors and a disabled spotlight, then hands them
 * and some loaded prefabs to StageMng.Init.
 */
using UnityEngine;
using EZObjectPools;

public class StageStartCtrl : MonoBehaviour
{
	public UIMng mUiMng;

	/// <summary>
	/// A position with an empty name gets an empty pool array, so pool indexes keep matching these
	/// positions.
	/// </summary>
	static string[] mMapNames = { "Map01_1", "Map01_2", "", "", "Map01_5", "Map01_3", "", "Map01_7" };

	void Awake()
	{
		EZObjectPool[][] mapPools = new EZObjectPool[mMapNames.Length][];
		for (int i = 0; i < mapPools.Length; i++)
		{
			mapPools[i] = mMapNames[i] == "" ? new EZObjectPool[0] : new EZObjectPool[] { createPool(mMapNames[i]) };
		}

		Transform sensorTransform = new GameObject("Sensor").transform;
		for (int i = 0; i < 2; i++)
		{
			GameObject sensor = new GameObject("Sensor" + (Constant.Direction)i);
			sensor.transform.SetParent(sensorTransform);
			// Left sits at x -0.5 and Right at x 0.5, both 0.5 below the parent; each is a
			// 0.1-radius circle named SensorLeft or SensorRight.
			sensor.transform.localPosition = new Vector3(i - 0.5f, -0.5f, 0f);
			sensor.AddComponent<CircleCollider2D>().radius = 0.1f;
			PlayerSens sens = sensor.AddComponent<PlayerSens>();
			sens.Distance = 1;
			sens.Direct = (Constant.Direction)i;
		}

		Light spotlight = new GameObject("Spotlight").AddComponent<Light>();
		spotlight.enabled = false;

		StageMng.instance.Init(createPool("BG"), mUiMng, sensorTransform, spotlight, mapPools, load("Pet").GetComponent<PetCtrl>(), load("StartTiles"), load("TutorialTiles"));
	}

	EZObjectPool createPool(string key)
	{
		return EZObjectPool.CreateObjectPool(Resources.Load(key) as GameObject, key, 6, true, true, false);
	}

	GameObject load(string key)
	{
		return Instantiate(Resources.Load(key)) as GameObject;
	}
}
