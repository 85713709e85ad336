/*
 * Runs one play session: it builds the object pools, lays out the background and map tiles around
 * the player, tracks step-based difficulty and portal progress, and plays the scripted tutorial
 * and lighting changes. Init must run before Start, because GameStart, which Start calls, uses the
 * sensor transform, start tiles, map pools and UI that Init stores. GameStart resets the DataMng
 * counters, spawns the player and calls prepareStage. After that the DataMng step and battle
 * events reach OnNotify, which drives checkDifficulty, the lighting and the tutorial. Map and
 * background tiles are tracked by floored grid keys so that no position is filled twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EZObjectPools;

/// <summary>
/// Registered as a DataMng observer, so most per-step logic runs from OnNotify instead of Update.
/// </summary>
public class StageMng : MonoBehaviour, IObserver
{
    /// <summary>
    /// Set by the first instance to wake; other classes and this one reach the manager through it.
    /// </summary>
    public static StageMng instance;

    [HideInInspector]
    public PlayerCtrl						Player;

    [HideInInspector]
    public EZObjectPool						BGPool;

    /// <summary>
    /// Map tile pools indexed by map type and then by variant; pickMapFromPool picks one variant at
    /// random within a type.
    /// </summary>
    private EZObjectPool[][]				MapPools;

    [HideInInspector]
    public EZObjectPool[][]					MonsterPools;

    [HideInInspector]
    public EZObjectPool[]					ExMonsterPools;

    [HideInInspector]
    public EZObjectPool[]					ExStuffPools;

    [HideInInspector]
    public EZObjectPool[]					StuffPools;

    [HideInInspector]
    public EZObjectPool[]					EffectPools;

    [HideInInspector]
    public UIMng							PlayerUI;

    public GameObject						HPprefab;

    public GameObject						BossDieWhite;

    [HideInInspector]
    public Transform						SensorTransform;

    [HideInInspector]
    public Collider2D[]							Sensors;

    public GameObject						EventmarkPrefab;

    [HideInInspector]
    public Light							Spotlight;

    /// <summary>
    /// Steps per portal segment: checkDifficulty divides the step count by this to get the current
    /// segment, and the progress bar shows the remainder out of 50.
    /// </summary>
    public static int						STEP_TO_PORTAL = 50;
    public static float						STEP_INCREASE_HP = 0.15f;
    public static float						STEP_INCREASE_DMG = 0.05f;
    public static float						STEP_INCREASE_SPD = 0.05f;
    public static float						BIG_INCREASE_HP	= 0.5f;
    public static float						BIG_INCREASE_DMG = 0.2f;
    public static float						STAGEBOSS_INCREASE_HP = 2f;
    public static float						STAGEBOSS_INCREASE_DMG = 0.5f;
    public static float						STAGEBOSS_INCREASE_SPD = 0.3f;
    public static int						STEP_REWARD_TRYCOUNT = 1;
    public static int						CYCLE_BASE_HP = 4000;
    public static int						CYCLE_BASE_DMG = 500;
    public static int						CYCLE_BASE_MDMG = 400;
    public static int						CYCLE_BASE_ARMOR = 220;

    Quaternion								mZeroQuar;
    Vector3									mZeroPos = new Vector3(0f, 0f, 0f);

    PlayCam                                  mPlayCam;

    const float								BG_OFFSET_X = 9.21f;
    const float								BG_OFFSET_Y = 12.7f;
    const float								MAP_OFFSET_X = 8.31f;
    const float								MAP_OFFSET_Y = 7.68f;

    PetCtrl									mPetCtrl;
    GameObject								mTutoTiles;
    GameObject                              mStartTiles;
    GameObject								mTutoPanel;
    bool									mIsBackstepTuto = false;

    /// <summary>
    /// Background neighbour offsets in the order left, down-left, down, down-right, right; showBg
    /// uses them around the closest background tile.
    /// </summary>
    Vector3[]                               mBgOffsetArr = { new Vector2(-BG_OFFSET_X, 0f), new Vector2(-BG_OFFSET_X, -BG_OFFSET_Y), new Vector2(0f, -BG_OFFSET_Y), new Vector2(BG_OFFSET_X, -BG_OFFSET_Y), new Vector2(BG_OFFSET_X, 0f) };
    /// <summary>
    /// Map neighbour offsets in the same order; spawnMap passes each index to pickMapFromPool,
    /// which treats 0 (left) and 4 (right) differently from the rest.
    /// </summary>
    Vector2[]                               mOffsetArr = { new Vector2(-MAP_OFFSET_X, 0f), new Vector2(-MAP_OFFSET_X, -MAP_OFFSET_Y), new Vector2(0f, -MAP_OFFSET_Y), new Vector2(MAP_OFFSET_X, -MAP_OFFSET_Y), new Vector2(MAP_OFFSET_X, 0f) };
    /// <summary>
    /// Particle start colours for reward glows, indexed by the item type that AddIngameItem
    /// returns, so that value must be 0 to 3.
    /// </summary>
    Color[]                                  mGlowColor = { Color.white, new Color(0.9725f, 0.9137f, 0.3803f, 1f), new Color(0.9607f, 0.3529f, 0.8392f, 1f), new Color(0.8509f, 0.4666f, 0.247f, 1f) };

    GameObject								mUpsideFog;

    //bg관련
    List<Vector2>							mExistBgPos;
    /// <summary>
    /// Position of the active background tile nearest the player; checkBg refreshes the neighbours
    /// only when this changes.
    /// </summary>
    Vector2									mClosedBgPos;

    /// <summary>
    /// Two rows of five gold objects, one row per direction, reused by SpawnGold.
    /// </summary>
    GameObject[][]							mGold;
    /// <summary>
    /// Hide timer per gold object, kept so that a respawned gold can cancel its earlier timer.
    /// </summary>
    Coroutine[,]							mGoldCoroutine = new Coroutine[2, 5];

    /// <summary>
    /// Floored positions of every map tile placed so far, used to avoid spawning twice at one spot.
    /// </summary>
    List<Vector2>							mExistPos;
    /// <summary>
    /// Placed map tiles grouped by vertical row, where the row is the distance below zero divided
    /// by MAP_OFFSET_Y; there are 30 rows.
    /// </summary>
    List<GameObject>[]						mExistMap;

    Vector2									mCurrentCenterPos;

    LightCtrl								mLightCtrl;

    DynamicCtrl								mDynamicDetector;

    GameObject								mPortal;


    /// <summary>
    /// Stages per cycle; the stage number relative to its cycle picks the block of eight monster
    /// ids.
    /// </summary>
    int										mOneCycle = 40;

    bool									mIsBoss;
    bool									mIsDungeon;
    int										mStageNum;
    int										mStageCycle;
    /// <summary>
    /// Portals the player must pass in this run, from 1 to 4; it sets the last difficulty level and
    /// how many grade icons the UI shows.
    /// </summary>
    int										mTotalPortalCnt = 1;

    GameObject								mPrologueObj;
    GameObject								mArrowTopObj;
    GameObject								mArrowLeftObj;
    GameObject								mArrowRightObj;

    [HideInInspector]
    public int								MonsterMinId;
    /// <summary>
    /// mMonsterDifficulty indexes the rows of mMonsterPoten and is raised only when the player
    /// drops below an active portal. mMonsterReadyDifficulty is the level already earned by steps
    /// but not yet entered.
    /// </summary>
    int										mMonsterMaxId;
    int										mMonsterDifficulty;
    int										mMonsterReadyDifficulty;

    //튜토리얼 강제해제 UI 목록
    GameObject								tutoUI01;
    GameObject								tutoUI02;
    GameObject								tutoUI03;
    GameObject								tutoUI11;
    GameObject								tutoUI12;
    GameObject								tutoUI21;
    GameObject								tutoUI22;

    /// <summary>
    /// Prefab numbers for dungeon draws; pickSmallMonster and pickBigMonster zero an entry once it
    /// is used.
    /// </summary>
    int[]									mSmallMonsters;
    int[]									mBigMonsters;

    /// <summary>
    /// Steps counted in dungeon mode, passed on to UserdataContainer as its difficulty.
    /// </summary>
    int										mDungeonSteps;

    void Awake()
    {
        //Singleton을 패턴을 이용한 예제
        if (null == instance)
        {
            // The first instance becomes the singleton, and any later copy destroys its own
            // GameObject.
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // Every instance subscribes here, and OnDestroy unsubscribes the same instance.
        DataMng.instance.AddObserver(this);
    }

    void OnDestroy()
    {
        DataMng.instance.RemoveObserver(this);
    }

    void initDifficulty()
    {
        // Maps the stage to eight consecutive monster ids. For example, stage 45 in cycle 1 gives
        // (45 - 40 - 1) * 8 + 1 = 33, so ids run 33 to 40; stage 1 gives 1 to 8.
        MonsterMinId = (mStageNum - (mStageCycle * mOneCycle) - 1) * 8 + 1;

        mMonsterMaxId = MonsterMinId + 7;

        // Both levels start at zero, so the first row of mMonsterPoten is used until a portal is
        // entered.
        mMonsterDifficulty = 0;
        mMonsterReadyDifficulty = 0;

        UserdataContainer.instance.SetDiffculty(mMonsterDifficulty);
    }

    public void AddDungeonSteps()
    {
        // Dungeon difficulty follows the raw step count and not the portal levels.
        mDungeonSteps++;
        UserdataContainer.instance.SetDiffculty(mDungeonSteps);
    }

    public int GetDungeonSteps()
    {
        return mDungeonSteps;
    }

    int pickSmallMonster()
    {
        // Draws random indexes until one holds a nonzero entry, then zeroes it so the same prefab
        // is not drawn twice. Init draws 8 of the 24 entries, and the array is rebuilt each time
        // Init runs.
        int index = Random.Range(0, mSmallMonsters.Length);
        while (mSmallMonsters[index] == 0)
            index = Random.Range(0, mSmallMonsters.Length);
        int retval = mSmallMonsters[index];
        mSmallMonsters[index] = 0;
        return retval;
    }

    int pickBigMonster()
    {
        // Works like pickSmallMonster over the 18 big-monster entries, of which Init draws 8.
        int index = Random.Range(0, mBigMonsters.Length);
        while (mBigMonsters[index] == 0)
            index = Random.Range(0, mBigMonsters.Length);
        int retval = mBigMonsters[index];
        mBigMonsters[index] = 0;
        return retval;
    }

    public int GetStageNum()
    {
        return mStageNum;
    }

    public int GetStageCycle()
    {
        return mStageCycle;
    }

    public int GetTotalPortal()
    {
        return mTotalPortalCnt;
    }

    void checkDifficulty()
    {
        // Number of completed 50-step segments; for example, 73 steps gives 1.
        int stepCount = DataMng.instance.GetSteps() / STEP_TO_PORTAL;

        // While a portal retry countdown is running it uses up one step per call, and the detector
        // is reactivated when it reaches zero. Only when no countdown is running does a new
        // segment arm the detector.
        if (DataMng.instance.GetPortalRetryStep() > 0)
        {
            DataMng.instance.AddPortalRetryStep(-1);
            if (DataMng.instance.GetPortalRetryStep() == 0)
            {
                activeDynamicDetactor();
            }
        }
        else if (stepCount > mMonsterReadyDifficulty && stepCount != (mTotalPortalCnt + 1) )
        {
            activeDynamicDetactor();
            mMonsterReadyDifficulty = stepCount;
        }
   

        //다이나믹포탈에 들어가있는지 확인
        if (mMonsterDifficulty == mTotalPortalCnt)
        {
            PlayerUI.mInGameMng.SetPlayerProgress(1f);
        }
        else if(mMonsterReadyDifficulty > mMonsterDifficulty)
        {
            if (mPortal.activeSelf == true)
            {
                 // While the portal is waiting, the bar shows the progress inside the current
                 // segment.
                 PlayerUI.mInGameMng.SetPlayerProgress((DataMng.instance.GetSteps() - (STEP_TO_PORTAL * stepCount)) * 1f / STEP_TO_PORTAL);

                // Dropping below the portal's height counts as entering it: the earned level
                // becomes the active difficulty, the progress resets and a reward toast shows for
                // that segment.
                if (Player.transform.position.y < mPortal.transform.position.y)
                {
                    mMonsterDifficulty = mMonsterReadyDifficulty;
                    UserdataContainer.instance.SetDiffculty(mMonsterDifficulty);

                    PlayerUI.mInGameMng.ResetProgress(stepCount);
                    PlayerUI.mInGameMng.ShowToastMessage(Constant.ToastMessageType.Reward, stepCount);
                }
            }
            else
            {
                // A level has been earned but the portal is not shown, so the bar holds at full
                // until it appears.
                PlayerUI.mInGameMng.SetPlayerProgress(1f);
            }
        }
        else if (PlayerUI != null && PlayerUI.mInGameMng != null)
        {
            // Normal progress within the segment: for 73 steps, (73 - 50) / 50 = 0.46.
            PlayerUI.mInGameMng.SetPlayerProgress((DataMng.instance.GetSteps() - (STEP_TO_PORTAL * stepCount)) * 1f / STEP_TO_PORTAL);
        }
    }

    public int GetDifficulty()
    {
        return mMonsterDifficulty;
    }

    /// <summary>
    /// One row per difficulty level, 0 to 4. Column 0 is the big-monster chance returned by
    /// GetBigMonPoten, and columns 1 to 8 are weights that each add up to 1, one per monster id
    /// from MonsterMinId upward.
    /// </summary>
    float[,]								mMonsterPoten = new float[,] {
                                                                            {0.10f, 0.235f, 0.225f, 0.205f, 0.155f, 0.095f, 0.045f, 0.025f, 0.015f},
                                                                            {0.20f, 0.155f, 0.205f, 0.235f, 0.225f, 0.095f, 0.045f, 0.025f, 0.015f},
                                                                            {0.30f, 0.015f, 0.045f, 0.205f, 0.235f, 0.225f, 0.155f, 0.095f, 0.025f},
                                                                            {0.40f, 0.015f, 0.025f, 0.045f, 0.095f, 0.225f, 0.235f, 0.205f, 0.155f},
                                                                            {0.50f, 0.015f, 0.025f, 0.045f, 0.095f, 0.155f, 0.205f, 0.225f, 0.235f}
                                                                        };

    public float GetBigMonPoten()
    {
        return mMonsterPoten[mMonsterDifficulty, 0];
    }

    public int GetRandomMonId()
    {
        if (UserdataContainer.instance.InGameSettingInfo.game_mode == (int)Constant.IGGameMode.dungeon)
        {
            // Dungeon mode ignores the weight table and picks evenly from the dungeon monster
            // range; the upper bound gets +1 because the int Random.Range excludes its maximum.
            return Random.Range((int)Constant.DungeonMonsterIndex.bee, (int)Constant.DungeonMonsterIndex.kamikaze + 1);
        }

        float percent = Random.Range(0f, 1f);
        float weight = 0f;

        //몬스터 결정
        for (int i = 1; i < 9; i++)
        {
            weight += mMonsterPoten[mMonsterDifficulty, i];
            if (percent < weight)
            {
                return MonsterMinId + i - 1;
            }
        }

        // Reached only if percent is not below the final running total, for example through float
        // rounding; the highest id is returned.
        return mMonsterMaxId;
    }

    public float ConvertRefreshData(Vector3 selfPosition, int tagInt)
    {
        // Mathf.Sign returns 1 for zero, so an object at the player's exact x counts as being on
        // the right.
        int direction = (int)Mathf.Sign(selfPosition.x - Player.transform.position.x);
        int newData = direction > 0 ? 1 : 0;

        // Packs side, tag and height into one float as side * 100 + tag + (y - 10) * -0.00001. For
        // example, right side, tag 3 and y = -40 gives 103.0005. The tag must be below 100 for the
        // decoders to split it back out.
        return (newData * 100) + tagInt + (selfPosition.y - 10f) * -0.00001f;
    }

    public int GetDirectionRefreshData(float data)
    {
        // Integer part divided by 100 gives back the side: 103.0005 gives 1.
        return (int)(data / 100f);
    }
    public string GetTagRefreshData(float data)
    {
        // The integer remainder mod 100 is the tag, returned as its Constant.Tags name: 103.0005
        // gives tag 3.
        return ((Constant.Tags)(((int)data) % 100)).ToString();
    }
    public bool GetValidRefreshData(float data)
    {
        // The fraction holds the packed height. It beats the player's own encoded height only when
        // the packed object was lower than the player.
        float validPoint = data - (int)data;

        if (validPoint > (Player.transform.position.y - 10) * -0.00001f)
        {
            return true;
        }

        return false;
    }

    void activeDynamicDetactor()
    {
        // Places the detector 5 units below the player.
        mDynamicDetector.Activate(Player.transform.position + new Vector3(0f, -5f, 0f));
    }

    public void ShowPortal(GameObject targetTile)
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.StuffPortal);

        if (mPortal == null)
        {
            // The portal is created lazily here in case prepareStage has not run yet; it is
            // created above the play area at y = 10.
            mPortal = (GameObject)Instantiate(Resources.Load("Stuff_Portal"), new Vector3(0f, 10f, 0f), mZeroQuar);
        }

        mPortal.transform.position = targetTile.transform.position + new Vector3(0f, 0.5f, 0f);
        // Parenting to the tile makes the portal move and deactivate together with the tile.
        mPortal.transform.parent = targetTile.transform;
        mPortal.SetActive(true);
        mPortal.GetComponent<StuffCtrl>().Init(7);

        PlayerUI.mInGameMng.ShowToastMessage(Constant.ToastMessageType.Portal, 0);
    }

    public void ShowPortal(Vector3 pos)
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.StuffPortal);
        if (mPortal == null)
        {
            mPortal = (GameObject)Instantiate(Resources.Load("Stuff_Portal"), new Vector3(0f, 10f, 0f), mZeroQuar);
        }

        // Unlike the tile overload, this one leaves the portal unparented and shows no toast.
        mPortal.transform.position = pos + new Vector3(0f, 0.1f, 0f);
        mPortal.SetActive(true);
        mPortal.GetComponent<StuffCtrl>().Init(7);
    }

    public void TutorialStart()
    {
        // The first tutorial arrow is stored in mArrowTopObj and hidden in OnNotify at step 1.
        mArrowTopObj = Instantiate(Resources.Load("TutorialDialogue00"), StageMng.instance.PlayerUI.gameObject.transform) as GameObject;
        mArrowTopObj.GetComponentInChildren<UnityEngine.UI.Text>().text = Constant.LoadLanguageText("Tuto_01");
    }

    public void Init(EZObjectPool mBGPool, UIMng mPlayUI, Transform mSensorTransform, Light mSpotlight, EZObjectPool[][] mMapPools, PetCtrl petCtrl, GameObject startTiles, GameObject tutorialTiles)
    {
        BGPool = mBGPool;
        PlayerUI = mPlayUI;
        SensorTransform = mSensorTransform;
        // Collected once here, so colliders added under the sensor later are not in Sensors.
        Sensors = mSensorTransform.GetComponentsInChildren<Collider2D>();
        Spotlight = mSpotlight;
        MapPools = mMapPools;
        mPetCtrl = petCtrl;
        mStartTiles = startTiles;
        mTutoTiles = tutorialTiles;
        mStageCycle = 0;

        // The tutorial always plays stage 1 with a single portal. UI buttons are hidden after 0.5
        // s so the in-game UI has time to exist.
        if (DataMng.instance.GetTutorial())
        {
            mPrologueObj = Instantiate(Resources.Load("UIPrologue"), StageMng.instance.PlayerUI.gameObject.transform) as GameObject;
            mStageNum = 1;
            Invoke("hideUIForTutorial", 0.5f);
            mTotalPortalCnt = 1;
        }
        else
        {
            mStageNum = UserdataContainer.instance.InGameSettingInfo.stage_no;

            // Stages up to 40 stay in cycle 0. Otherwise the cycle is (stage - 1) / 40 with
            // integer division, so stage 81 gives cycle 2.
            if (mStageNum > mOneCycle)
            {
                mStageCycle = Mathf.FloorToInt((mStageNum - 1) / mOneCycle);
            }

            // The portal count is the cycle + 1, capped at 4.
            switch(mStageCycle)
            {
                case 0:
                    mTotalPortalCnt = 1;
                    break;
                case 1:
                    mTotalPortalCnt = 2;
                    break;
                case 2:
                    mTotalPortalCnt = 3;
                    break;
                case 3:
                    mTotalPortalCnt = 4;
                    break;
                        
                default :
                    mTotalPortalCnt = 4;
                    break;
            }

            // Every fifth stage adds one more portal, up to the cap of 4. For example, stage 45 is
            // in cycle 1, so 2 portals plus 1 gives 3.
            if(mStageNum % 5 == 0)
            {
                if (mTotalPortalCnt < 4)
                {
                    mTotalPortalCnt++;
                }
            }
        }

        // Deferred for the same UI timing reason; hideUIForGrade uses mTotalPortalCnt, which is
        // final by then.
        Invoke("hideUIForGrade", 0.5f);
        // Must run after mStageNum and mStageCycle are set, since it derives the monster id range
        // from them.
        initDifficulty();

        MonsterPools = new EZObjectPool[5][];


        // The fill loops below write to slots 0 and 1 directly.
        MonsterPools[(int)Constant.MapType.m1 - 1] = new EZObjectPool[8];
        MonsterPools[(int)Constant.MapType.m2 - 1] = new EZObjectPool[8];
        mIsDungeon = false;
        if (UserdataContainer.instance.InGameSettingInfo.game_mode == (int)Constant.IGGameMode.dungeon)        
        {
            mIsDungeon = true;
            // Dungeon mode widens the id range to the whole dungeon range, replacing the values
            // initDifficulty set.
            mMonsterMaxId = (int)Constant.DungeonMonsterIndex.kamikaze;
            MonsterMinId = (int)Constant.DungeonMonsterIndex.bee;
            print("game start dungeon2");

        }
        // Refilled on every Init, so each session can draw prefabs again.
        mSmallMonsters = new int[] { 1, 2, 3, 5, 6, 7, 8, 9, 11, 12, 14, 15, 17, 18, 20, 21, 23, 24, 25, 26, 28, 29, 31, 32 };
        mBigMonsters = new int[] { 4, 10, 13, 16, 19, 22, 27, 30, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42 };
        mDungeonSteps = 0;
        // The dungeon path builds 8 small pools of 4 objects and 8 big pools of 2 objects from
        // randomly drawn two-digit prefab numbers.
        if (StageMng.instance.mIsDungeon)
        {
            for (int i = 0; i < 8; i++)
            {
                string poolkey = "Monster01" + pickSmallMonster().ToString("D2");
                MonsterPools[0][i] = EZObjectPool.CreateObjectPool(Resources.Load(poolkey) as GameObject, poolkey, 4, true, true, true);

                poolkey = "Monster02" + pickBigMonster().ToString("D2");
                MonsterPools[1][i] = EZObjectPool.CreateObjectPool(Resources.Load(poolkey) as GameObject, poolkey, 2, true, true, true);
            }
        }
        else
        {
            // One small and one big pool per monster id in the stage range. The big prefab number
            // is the small one minus 100, padded to two digits.
            for (int monsterId = MonsterMinId; monsterId < mMonsterMaxId + 1; monsterId++)
            {
                string poolkey = "Monster0" + MetadataContainer.instance.MonsterMetas.Find(x => x.id == monsterId && x.type == (int)Constant.MonsterType.nomal).prefab;
                MonsterPools[0][monsterId - MonsterMinId] = EZObjectPool.CreateObjectPool(Resources.Load(poolkey) as GameObject, poolkey, 4, true, true, true);

                poolkey = "Monster02" + (MetadataContainer.instance.MonsterMetas.Find(x => x.id == monsterId && x.type == (int)Constant.MonsterType.nomal).prefab - 100).ToString("D2");
                MonsterPools[1][monsterId - MonsterMinId] = EZObjectPool.CreateObjectPool(Resources.Load(poolkey) as GameObject, poolkey, 2, true, true, true);
            }
        }

        //보스
        if (UserdataContainer.instance.InGameSettingInfo.b_monster_count == (int)Constant.IGMonModeType.boss)
        {
            // The boss pool is keyed by the two-digit stage number and holds one object.
            int intmap = (int)Constant.MapType.m5;
            MonsterPools[intmap - 1] = new EZObjectPool[1];
            string poolkey = "Monster05" + mStageNum.ToString("D2");
            MonsterPools[intmap - 1][0] = EZObjectPool.CreateObjectPool(Resources.Load(poolkey) as GameObject, poolkey, 1, true, true, true);
        }

        //예외 몬스터
        ExMonsterPools = new EZObjectPool[3];
        for(int i=0; i<ExMonsterPools.Length; i++)
        {
			// Resource keys are the Constant.MonsterEx names starting at bomber, so those names
			// must match the prefab names.
			string key = ((Constant.MonsterEx)(i + (int)Constant.MonsterEx.bomber)).ToString();
            ExMonsterPools[i] = EZObjectPool.CreateObjectPool(Resources.Load(key) as GameObject, key, 2, true, true, true);
        }

        //스터프
        StuffPools = new EZObjectPool[8];
        for (int i = 0; i < StuffPools.Length; i++)
        {
			// Slot 2 stays null; the portal is instantiated on its own in prepareStage and
			// ShowPortal.
			if(i == 2)//dynamic
			{
				continue;
			}


			string key = "Stuff_" + ((Constant.StuffType)i).ToString();
            StuffPools[i] = EZObjectPool.CreateObjectPool(Resources.Load(key) as GameObject, key, 2, true, true, true);
        }

        //예외 아이템
        ExStuffPools = new EZObjectPool[3];
        for (int i = 0; i < ExStuffPools.Length; i++)
        {
			string key = ((Constant.StuffEx)(i + (int)Constant.StuffEx.stuff_battle_01)).ToString();
            ExStuffPools[i] = EZObjectPool.CreateObjectPool(Resources.Load(key) as GameObject, key, 2, true, true, true);
        }
      

        //이펙트
		EffectPools = new EZObjectPool[23];
        for (int i = 0; i < EffectPools.Length; i++)
        {
            // There are 23 effect pools, one per Constant.EffectList value from 0 upward, each
            // loaded from "EF_" plus the enum name.
            string key = "EF_" + ((Constant.EffectList)i).ToString();
            EffectPools[i] = EZObjectPool.CreateObjectPool(Resources.Load(key) as GameObject, key, 1, true, true, true);
        }
    }

    void prepareStage()
    {
        //dynamicdetector 생성
        mDynamicDetector = ((GameObject)Instantiate(Resources.Load("DynamicDetector"), mZeroPos, mZeroQuar)).GetComponent<DynamicCtrl>();

        // Created fresh and hidden on every prepareStage; ShowPortal moves it into place when a
        // portal is due.
        mPortal = (GameObject)Instantiate(Resources.Load("Stuff_Portal"), new Vector3(0f, 10f, 0f), mZeroQuar);
        mPortal.SetActive(false);
        mPortal.GetComponent<StuffCtrl>().Init(7);

        //bg
        Vector2 mPos = new Vector2(0f, 0f);
        // The first background always sits at the origin and becomes the closest tile, so showBg
        // can fill its neighbours.
        BGPool.TryGetNextObject(mPos, mZeroQuar);

        // Lists are reused between sessions: they are cleared if they exist and created otherwise.
        if (mExistBgPos != null)
        {
            mExistBgPos.Clear();
        }
        else
        {
            mExistBgPos = new List<Vector2>();
        }
        mExistBgPos.Add(mPos);
        mClosedBgPos = mPos;

        showBg();

		//gold
		mGold = new GameObject[2][];
		mGold[0] = new GameObject[5];
		mGold[1] = new GameObject[5];
		for(int i = 0; i < 2; i ++)
		{
			for(int j = 0; j < 5; j ++)
			{
				// Prefabs Gold0 and Gold1 match the two direction rows that SpawnGold indexes.
				mGold[i][j] = Instantiate(Resources.Load("Gold" + i), mZeroPos, mZeroQuar) as GameObject;
				mGold[i][j].SetActive(false);
			}
		}

        //map
        if (mExistPos != null)
        {
            mExistPos.Clear();
        }
        else
        {
            mExistPos = new List<Vector2>();
        }

        if (mExistMap != null)
        {
            for (int i = 0; i < mExistMap.Length; i++)
            {
                if(mExistMap[i] != null)
                {
                    mExistMap[i].Clear();
                }
            }
        }
        else
        {
            // 30 rows cover about 30 * 7.68 = 230 units downward for storeMap.
            mExistMap = new List<GameObject>[30];
        }
        
        if (!DataMng.instance.GetTutorial())
        {
            //안개
            mUpsideFog = Instantiate(Resources.Load("EF_Fog"), new Vector3(0f, 5.5f, 0f), mZeroQuar, Camera.main.transform) as GameObject;
        }
    }

    void Start()
    {
        // Init must already have run, because GameStart uses the sensor, tiles and pools it
        // stored.
        GameStart();
    }
		
    void Update()
    {
    }

    public void ActivatePetRandom()
    {
        mPetCtrl.ActivatePetRandom();
    }

    public void DeactivatePetRandom()
    {
        mPetCtrl.DeactivatePetRandom();
    }

    public void ActivatePet(Constant.MonsterType monType)
    {
        mPetCtrl.ActivatePet(monType);
    }

    public void PetBattleStart(int monInstanceId, Vector3 monsterPosition)
    {
        mPetCtrl.BattleStart(monInstanceId, monsterPosition);
    }

    public void PetBattleFinish(int monInstanceId)
    {
        mPetCtrl.BattleFinish(monInstanceId);
    }
   
    public void PetBattleFinishForce()
    {
        mPetCtrl.BattleFinish(0, true);
    }

    public bool IsBossStage()
    {
        return mIsBoss;
    }

    public bool IsDungeonStage()
    {
        return mIsDungeon;
    }

    public void GameStart()
    {
        // Caps the frame rate at 30.
        Application.targetFrameRate = 30;
        print("game mode is " + UserdataContainer.instance.InGameSettingInfo.game_mode);
        // Boss mode takes precedence over dungeon mode.
        if (UserdataContainer.instance.InGameSettingInfo.b_monster_count == (int)Constant.IGMonModeType.boss)
        {
            mIsBoss = true;
        }
        else if (UserdataContainer.instance.InGameSettingInfo.game_mode == (int)Constant.IGGameMode.dungeon)
        {
            mIsDungeon = true;
            print("game start dungeon");
        }
        else
        {
            mIsBoss = false;
        }

        // The player is spawned at y = 3.05 and the sensors sit 0.2 below it.
        Player = (Instantiate(Resources.Load("Player"), new Vector3(0f, 3.05f, 0f), mZeroQuar) as GameObject).GetComponent<PlayerCtrl>();
        SensorTransform.position = Player.transform.position - new Vector3(0f, 0.2f, 0f);
        SensorTransform.gameObject.SetActive(true);

        mPlayCam = Camera.main.GetComponent<PlayCam>();
        mPlayCam.SetPosition(Player.VTrans.position);
        mPlayCam.ChangeMode(Constant.IngameCamMode.Move);

        // The run counters are reset before prepareStage and before any step events arrive.
        DataMng.instance.TutoStep = 0;
        DataMng.instance.SetSteps(0);
        DataMng.instance.SetIngameItem(0);
        DataMng.instance.ChangeGameState(Constant.PlayState.Playing);
        DataMng.instance.SetPortalRetryStep(0);

        prepareStage();

        //Light
        if (mLightCtrl == null)
        {
            GameObject mLight = Instantiate(Resources.Load("IngameLight")) as GameObject;
            mLightCtrl = mLight.GetComponent<LightCtrl>();
            mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.day);
        }

        //시작 판넬홀 활성화
        if (DataMng.instance.GetTutorial())
        {
            mStartTiles.SetActive(false);
        }
        else
        {
            mStartTiles.SetActive(true);
            mTutoTiles.SetActive(false);
            mIsBackstepTuto = false;

            // The first map tile goes at a fixed spot using neighbour index 2. Its key is (-9,
            // -5), and it is stored in row 0 directly, since storeMap would also give 0 for y =
            // -4.19.
            Vector2 mPos = new Vector2(-8.16f, -4.19f);
            Vector2 addPos = new Vector2(Mathf.FloorToInt(mPos.x), Mathf.FloorToInt(mPos.y));

            mExistMap[0] = new List<GameObject>();
            mExistMap[0].Add(pickMapFromPool(2, mPos));
            mExistPos.Add(addPos);

            mCurrentCenterPos = mPos;
            // Fills the neighbours around that first tile.
            spawnMap();
        }
    }

    public void GamePause()
    {
        Time.timeScale = 0f;
    }

    public void GameClear(float delay = 0f)
    {
        // An immediate clear plays the GameClear sound and locks the player for a fixed 6 s.
        if (delay == 0f)
        {
            SoundMng.instance.PauseMusic();
            SoundMng.instance.PlayEfx(Constant.SoundType.GameClear);
            Player.ForceLockByTime(6f);
            DataMng.instance.ChangeGameState(Constant.PlayState.Gameclear);
        }
        else
        {
            SoundMng.instance.PauseMusic();

            // A delayed clear pauses the music right away and finishes in GameClearDelay.
            StartCoroutine(GameClearDelay(delay));
        }
    }

    IEnumerator GameClearDelay(float delay)
    {
        // The player stays locked for the whole wait, so nothing changes before the Gameclear
        // state is set.
        Player.ForceLockByTime(delay);

        yield return new WaitForSeconds(delay);

        SoundMng.instance.PlayEfx(Constant.SoundType.BossClear);
        DataMng.instance.ChangeGameState(Constant.PlayState.Gameclear);
    }

    public void GameClearReady(int direction)
    {
        // Runs only once per clear; a tutorial clear also ends tutorial mode and drops the
        // tutorial items.
        if (!Player.IsGameclear())
        {
            if (DataMng.instance.GetTutorial())
            {
                DataMng.instance.SetTutorial(false);
                DataMng.instance.ClearIngameItem();
            }
            Player.DoGameclear(direction);
        }
    }

    void checkBg()
    {
        // Finds the active background nearest a point 3.3 above the player, ignoring anything 100
        // or more units away.
        float lastDist = 100f;
        Vector2 newPos = new Vector2(0f, 0f);
        foreach(GameObject obj in BGPool.ObjectList)
        {
            if(obj.activeSelf)
            {
                float dist = Vector2.Distance((Vector2)(Player.transform.position + new Vector3(0f, 3.3f, 0f)), obj.transform.position);
                if (lastDist > dist)
                {
                    lastDist = dist;
                    newPos = (Vector2)obj.transform.position;
                }
            }
        }

        if (newPos != mClosedBgPos)
        {
            mClosedBgPos = newPos;
            showBg();
            // Background tiles more than 5 units above the new closest one are switched off. Their
            // keys stay in mExistBgPos, so showBg does not refill those spots.
            hideBg(mClosedBgPos.y);
        }
    }

    void showBg()
    {
        for (int i = 0; i < 5; i ++)
        {
            // The key is floored so that float drift in the positions still matches. For a closest
            // tile at (0, 0), the down neighbour (0, -12.7) has key (0, -13).
            Vector2 mPos = new Vector2(mClosedBgPos.x + mBgOffsetArr[i].x, mClosedBgPos.y + mBgOffsetArr[i].y);
            Vector2 addPos = new Vector2(Mathf.FloorToInt(mPos.x), Mathf.FloorToInt(mPos.y));

            if (!mExistBgPos.Contains(addPos))
            {
                BGPool.TryGetNextObject(mPos, mZeroQuar);
                mExistBgPos.Add(addPos);
            }
        }
    }

    void hideBg(float posY)
    {
        foreach (GameObject obj in BGPool.ObjectList)
        {
            if(obj.activeSelf)
            {
                if (obj.transform.position.y > posY + 5f)
                {
                    obj.SetActive(false);
                }
            }
        }
    }

	public void MoveBg(int direction, float time)
	{
        checkBg();
        foreach (GameObject obj in BGPool.ObjectList)
        {
            if (obj.activeSelf)
            {
                // A direction of 1 shifts the backgrounds 0.05 left and a direction of 0 shifts
                // them 0.05 right; both shift them 0.05 up.
                obj.transform.DOMove(obj.transform.position + new Vector3(-0.05f * (direction * 2 - 1), 0.05f, 0f), time);
            }
        }
	}

    public void SetBgColor(Color color)
    {
        // Inactive pooled tiles are tinted too, so the tiles that appear later already have the
        // colour.
        foreach (GameObject obj in BGPool.ObjectList)
        {
            obj.GetComponentInChildren<SpriteRenderer>().DOColor(color, 3f);
        }
    }

    public void ChangeCenterPos(Vector2 centerPos)
    {
        mCurrentCenterPos = centerPos;
        // Moving the centre places any missing neighbours of the new centre.
        spawnMap();
    }

    void spawnMap()
    {
        // In the tutorial the fixed tutorial tiles are used, and no map is generated.
        if (!DataMng.instance.GetTutorial())
        {
            for (int i = 0; i < 5; i++)
            {
                Vector2 mPos = new Vector2(mCurrentCenterPos.x + mOffsetArr[i].x, mCurrentCenterPos.y + mOffsetArr[i].y);
                Vector2 addPos = new Vector2(Mathf.FloorToInt(mPos.x), Mathf.FloorToInt(mPos.y));

                if (!mExistPos.Contains(addPos))
                {
                    storeMap(pickMapFromPool(i, mPos), mPos.y);
                    mExistPos.Add(addPos);
                }
            }
        }
    }

    void storeMap(GameObject map, float posY)
    {
        // Row index is how many MAP_OFFSET_Y steps below zero the tile sits: y = -11.87 gives
        // 1.545, truncated to 1.
        int index = (int)(posY / MAP_OFFSET_Y * -1);
        if (mExistMap[index] == null)
        {
            mExistMap[index] = new List<GameObject>();
        }
        mExistMap[index].Add(map);
    }

    GameObject pickMapFromPool(int mapPos, Vector2 spawnPos)
	{
        int mapType = 0;
        if (mIsBoss)
        {
            // Boss and dungeon stages always use a single map type, whatever the neighbour
            // position.
            mapType = (int)Constant.MapType.m5 - 1;
        }
        else if (mIsDungeon)
        {
            mapType = (int)Constant.MapType.dungeon;
        }
        else
        {
            if (mapPos == 0)
            {
                // The left neighbour takes index m1-1 or m2-1 at random.
                mapType = Random.Range((int)Constant.MapType.m1, (int)Constant.MapType.m2 + 1) - 1;
            }
            else if (mapPos == 4)
            {
                // The right neighbour rolls m1 or m2; m1 becomes m1-1, while m2 is kept as the
                // index.
                mapType = Random.Range((int)Constant.MapType.m1, (int)Constant.MapType.m2 + 1);
                if (mapType == (int)Constant.MapType.m1)
                {
                    mapType = (int)Constant.MapType.m1 - 1;
                }
            }
            else
            {
                // Down-left, down and down-right always use the m1-1 maps.
                mapType = (int)Constant.MapType.m1 - 1;
            }

            // A type with no variants falls back to m1-1.
            if (MapPools[mapType].Length == 0)
            {
                mapType = (int)Constant.MapType.m1 - 1;
            }

            // Near the end of the run the light maps replace everything else. For example, with 1
            // portal this happens from 50 * 2 - 20 = 80 steps.
            if (DataMng.instance.GetSteps() >= (STEP_TO_PORTAL * (mTotalPortalCnt + 1)) - 20)
            {
                mapType = (int)Constant.MapType.light - 1;
            }
        }
	
        GameObject retmap;
        MapPools[mapType][Random.Range(0, MapPools[mapType].Length)].TryGetNextObject(spawnPos, mZeroQuar, out retmap);
        // InitMap resets each pooled tile as it is reused.
        retmap.GetComponent<MapCtrl>().InitMap();

        return retmap;
	}

    public void SpawnGold(Vector3 pos, int direct)
    {
		int idx = 0;
		// Takes the first inactive gold of that direction. If all five are active, index 0 is
		// reused and moved to the new spot.
		for(int i = 0; i < 5; i ++)
		{
			if(mGold[direct][i].gameObject.activeSelf == false)
			{
				idx = i;
				break;
			}
		}


		mGold[direct][idx].transform.position = pos;
		mGold[direct][idx].gameObject.SetActive(true);

        // Cancels the earlier hide timer so the reused gold gets a full 3.5 s.
        if (mGoldCoroutine[direct, idx] != null)
            StopCoroutine(mGoldCoroutine[direct, idx]);
        mGoldCoroutine[direct, idx] = StartCoroutine(deactiveGold(direct, idx));
    }

    IEnumerator deactiveGold(int direct, int idx)
    {
        yield return new WaitForSeconds(3.5f);

        mGold[direct][idx].gameObject.SetActive(false);
    }

    public void SpawnItem(Constant.ItemRewardType rewardType, Vector3 pos, bool isRandomDelay = false)
    {
        // Only an item that AddIngameItem accepts, shown by a type of 0 or more, makes a glow;
        // that type also picks the colour.
        int itemType = DataMng.instance.AddIngameItem(rewardType, 1);
        if(itemType >= 0)
        {
            GameObject obj;
            if(isRandomDelay)
            {
                // Scatters the start point by up to 0.3 units so that several items do not
                // overlap.
                pos = new Vector3(pos.x + UnityEngine.Random.Range(-0.3f, 0.3f), pos.y + UnityEngine.Random.Range(-0.3f, 0.3f), pos.z);
            }

            EffectPools[(int)Constant.ParticleAtt.type_comp].TryGetNextObject(pos, mZeroQuar, out obj);

            // Target point taken from the top-right screen corner and then moved by a fixed world
            // offset.
            Vector3 destination = new Vector3(Screen.width, Screen.height, 10f);
            destination += Camera.main.transform.position;
            destination = Camera.main.ScreenToWorldPoint(destination);
            destination += new Vector3(-5.1f, -7.7f, 0f);
            obj.transform.DOMove(destination, 1.5f).SetEase(Ease.InOutQuint);
            ParticleSystem[] parts = obj.GetComponentsInChildren<ParticleSystem>();
            foreach(var part in parts)
            {
                var main = part.main;
                main.startColor = mGlowColor[itemType];
            }

            if (isRandomDelay)
            {
				// The random 0.8–1.5 s duration spreads the arrival times out. On completion the
				// glow object is deactivated, which returns it to its pool.
				DG.Tweening.Sequence s = DOTween.Sequence().Append(obj.transform.DOMove(destination, UnityEngine.Random.Range(0.8f, 1.5f)).SetEase(Ease.InQuint)).OnComplete(() => deactiveGlowobj(obj));
            }
            else
            {
				DG.Tweening.Sequence s = DOTween.Sequence().Append(obj.transform.DOMove(destination, 1.5f).SetEase(Ease.InQuint)).OnComplete(() => deactiveGlowobj(obj));
            }
              
        }
    }

    void hideUIForGrade()
    {
        // Sets up one grade icon per portal in this run.
        PlayerUI.mInGameMng.InitGradeIcon(mTotalPortalCnt);
    }

    void hideUIForTutorial()
    {
        //UI조작버튼 초기화
        tutoUI21 = PlayerUI.mInGameMng.mBattleSkillButton[0];
        tutoUI21.SetActive(false);
        tutoUI22 = PlayerUI.mInGameMng.mBattleSkillButton[1];
        tutoUI22.SetActive(false);

        foreach (Transform t in PlayerUI.mInGameMng.GetComponentsInChildren<Transform>())
        {
            // Buttons are found by a substring of their names, so renaming those objects would
            // leave them visible.
            if (t.name.Contains("Btn_AdHear"))
            {
                t.gameObject.SetActive(false);
            }
            else if (t.name.Contains("BtnTempInventory"))
            {
                tutoUI01 = t.gameObject;
                t.gameObject.SetActive(false);
            }
            else if (t.name.Contains("GetItemInfo"))
            {
                tutoUI02 = t.gameObject;
                t.gameObject.SetActive(false);
            }
        }
        //UI조작버튼 초기화
        foreach (Transform t in PlayerUI.mUiTopInfo.GetComponentsInChildren<Transform>())
        {
            if (t.name.Contains("BtnInventory"))
            {
                tutoUI03 = t.gameObject;
                t.gameObject.SetActive(false);
            }
            else if (t.name.Contains("InGameKeyUI"))
            {
                tutoUI11 = t.gameObject;
                t.gameObject.SetActive(false);
            }
            else if (t.name.Contains("BtnPosion"))
            {
                tutoUI12 = t.gameObject;
                t.gameObject.SetActive(false);
            }

        }
    }

    void deactiveGlowobj(GameObject obj)
    {
        
        obj.SetActive(false);
    }

    public void ReactiveBackSkill()
    {
        if (PlayerUI != null && PlayerUI.mInGameMng != null)
        {
            PlayerUI.mInGameMng.ReactiveBackSkill();
        }
    }

    void doMoveFog()
    {
        // Slides the fog to local y 4.1 over 3 s; it is called at step 3 outside the tutorial.
        mUpsideFog.transform.DOLocalMoveY(4.1f, 3f);
    }

    public void OnNotify(Constant.DataEvent e)
    {
        if(e == Constant.DataEvent.Ingame_Battle)
        {
            // The battle camera is used only while DataMng reports a battle; any step switches
            // back to the move camera.
            if (DataMng.instance.IsBattle())
            {
                mPlayCam.ChangeMode(Constant.IngameCamMode.Battle);
            }
        }
        else if(e == Constant.DataEvent.Ingame_Step)
        {
            mPlayCam.ChangeMode(Constant.IngameCamMode.Move);
            if (DataMng.instance.GetTutorial())
            {
                // Each tutorial step either opens a dialogue or closes the last one. Opening one
                // locks the player for 1 s and releases both inputs, so no held input goes on
                // during it.
                if (DataMng.instance.GetSteps() == 1)
                {
                    mArrowTopObj.SetActive(false);
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);

                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue01"), new Vector3(0f, 0f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;

                    // Restores the buttons that hideUIForTutorial hid.
                    tutoUI01.SetActive(true);
                    tutoUI02.SetActive(true);
                    tutoUI03.SetActive(true);
                }
                else if (DataMng.instance.GetSteps() == 2)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();

                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue02"), new Vector3(0f, 0f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;

                    tutoUI11.SetActive(true);
                    tutoUI12.SetActive(true);
                }
                else if (DataMng.instance.GetSteps() == 3)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();

                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue03"), new Vector3(0f, 0f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;

                    tutoUI11.SetActive(true);
                    tutoUI12.SetActive(true);
                }
                else if (DataMng.instance.GetSteps() == 4)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                    //튜토 다리 포탈 생성
                    mTutoTiles.SetActive(true);
                    foreach (MapCtrl ctrl in mTutoTiles.GetComponentsInChildren<MapCtrl>())
                    {
                        ctrl.InitMap();
                    }
                }
                else if (DataMng.instance.GetSteps() == 5)
                {
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue04"), new Vector3(0f, 0f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;
                }
                else if (DataMng.instance.GetSteps() == 6)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                }
                ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
                else if (DataMng.instance.GetSteps() == 16)
                {
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue"), new Vector3(0f, -0.7f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;
                }
                else if (DataMng.instance.GetSteps() == 17)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                }
                else if (DataMng.instance.GetSteps() == 22)
                {
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue05"), new Vector3(0f, 0f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;

                    tutoUI21.SetActive(true);
                    tutoUI22.SetActive(true);
                }
                else if(DataMng.instance.GetSteps() == 23)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                }

                ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
                else if (DataMng.instance.GetSteps() == 24 && mIsBackstepTuto)
                {
                    if (mTutoPanel != null)
                    {
                        Player.ForceLockByTime(0.01f);
                        mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                        // Cleared so a later close at step 26 is skipped.
                        mTutoPanel = null;
                    }
                }
                else if (DataMng.instance.GetSteps() == 25 && !mIsBackstepTuto)
                {
                    mIsBackstepTuto = true;
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue"), new Vector3(0f, -0.7f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;
                }
                else if (DataMng.instance.GetSteps() == 26 && mIsBackstepTuto)
                {
                    if (mTutoPanel != null)
                    {
                        Player.ForceLockByTime(0.01f);
                        mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                    }
                }
                ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////
                else if (DataMng.instance.GetSteps() == 32)
                {
                    // Steps 32 to 35 darken the light in stages and switch on the spotlight at 34.
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonUp);
                }
                else if (DataMng.instance.GetSteps() == 33)
                {
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonDown);
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue"), new Vector3(0f, -0.7f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;
                }
                else if (DataMng.instance.GetSteps() == 34)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();

                    //스포트라이트 활성화
                    Spotlight.enabled = true;
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonNight);
                }
                else if (DataMng.instance.GetSteps() == 35)
                {
                    PlayerUI.OnShowToastMessage((int)Constant.ToastMessageType.Dungeon);
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.Darkest);
                }
                else if (DataMng.instance.GetSteps() == 36)
                {
                    Player.ForceLockByTime(1f);
                    Player.InputUp(0);
                    Player.InputUp(1);
                    mTutoPanel = Instantiate(Resources.Load("TutorialDialogue"), new Vector3(0f, -0.7f, 0f), mZeroQuar, PlayerUI.mUiInGame.transform) as GameObject;
                }
                else if (DataMng.instance.GetSteps() == 37)
                {
                    mTutoPanel.GetComponentInChildren<TutoCtrl>().OnCloseDialogue();
                }
 
            }
            else if (mIsBoss || mIsDungeon)
            {
                // Boss and dungeon stages darken the light on a fixed schedule at steps 3, 6, 9
                // and 12, without portal tracking.
                if (DataMng.instance.GetSteps() == 3)
                {
                    doMoveFog();
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonUp);
                    PlayerUI.ActivateBackskill(true);
                }
                else if (DataMng.instance.GetSteps() == 6)
                {
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonDown);
                }
                else if (DataMng.instance.GetSteps() == 9)
                {
                    Spotlight.enabled = true;
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonNight);
                }
                else if (DataMng.instance.GetSteps() == 12)
                {
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.Darkest);
                }
            }
            else
            {
                // Normal stages update portal progress on every step before the lighting checks.
                checkDifficulty();

                if (DataMng.instance.GetSteps() == 3)
                {
                    doMoveFog();
                    PlayerUI.ActivateBackskill(true);
                }

                // Lighting changes happen after the first 50-step segment, at the offsets in
                // DataMng.LightSteps.
                if (DataMng.instance.GetSteps() == STEP_TO_PORTAL + DataMng.LightSteps[0])
                {
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonUp);
                }
                else if (DataMng.instance.GetSteps() == STEP_TO_PORTAL + DataMng.LightSteps[1])
                {
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonDown);

                }
                else if (DataMng.instance.GetSteps() == STEP_TO_PORTAL + DataMng.LightSteps[2])
                {
                    Spotlight.enabled = true;
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.DungeonNight);
                }
                else if (DataMng.instance.GetSteps() == STEP_TO_PORTAL + DataMng.LightSteps[3])
                {
                    mLightCtrl.SetCurrentTime((int)Constant.IngameLightTimeType.Darkest);
                }
            }
            
        }
    }

}
