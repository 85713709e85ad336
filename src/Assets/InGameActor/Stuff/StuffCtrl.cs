/*
 * Drives one interactive map object placed on a tile: obstacles, portals, treasure chests, event
 * objects, marbles, buff pickups and traps. The owner calls Init (or InitObstacle) to pick the
 * type and set its Spine idle animation, its sorting order from the tile collider's height and its
 * parent tile's tag. CallAction and CallEvent then react to the player or to a caller monster.
 * Spine animation-complete callbacks move the object on to a later state, and DeactiveStuff hides
 * it. It also observes DataMng so that step events can light the object's meshes.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

/// <summary>
/// Stuff 제어.
/// 
/// Init시 StuffType아이디를 넘겨주면 파싱한다.
/// </summary>
public class StuffCtrl : MonoBehaviour, IAction, IObserver
{
    /// <summary>
    /// 고정 스파인 애니메이션 이름.
    /// </summary>
    public static string SLEEP_ANIMATION = "Sleep";
    /// <summary>
    /// Besides Sleep, Init also accepts an animation named "Sleep2" as the looping start animation.
    /// </summary>
    public static string IDLE_ANIMATION = "Idle";
    public static string ACTIVE_ANIMATION = "Active";
    public static string DESTROY_ANIMATION = "Destroy";
    public static string ON_ANIMATION = "On";
    public static string OFF_ANIMATION = "Off";

    /// <summary>
    /// Stuff 타입
    /// </summary>
    private Constant.StuffType mStuffType;

    /// <summary>
    /// Stuff 보너스 타입
    /// </summary>
    private Constant.StuffEx mStuffEx;

    /// <summary>
    /// stuff 현재 상태.
    /// </summary>
    private Constant.StuffState mCurrentState;

    /// <summary>
    /// 0.2단위 투명화 정보.
    /// </summary>
    private static Color[] mFadeColor = new Color[] { new Color(1, 1, 1, 0f), new Color(1, 1, 1, 0.2f), new Color(1, 1, 1, 0.4f), new Color(1, 1, 1, 0.6f), new Color(1, 1, 1, 0.8f), new Color(1, 1, 1, 1f) };

    /// <summary>
    ///  이펙트
    /// </summary>
    private ParticleSystem[] mParticleSystems;

    /// <summary>
    /// 보상 스트럭처
    /// </summary>
    private static int[][] EventRewardArr = new int[][]{
        new int[] { 2,1,13,3},
        new int[] { 2,1,13,5},
        new int[] { 2,1,13,10},
        new int[] { 2,1,13,11},
        new int[] { 2,1,13,12},
        new int[] { 4,1,13,3},
        new int[] { 4,1,13,5},
        new int[] { 4,1,13,10},
        new int[] { 4,1,13,11},
        new int[] { 4,1,13,12}
    };
    
    /// <summary>
    /// Init draws the spine id from 0 to this value inclusive, and the text id from 0 up to but not
    /// including EventMaxTextId. With the value 1 the text id is therefore always 0.
    /// </summary>
    private static int EventMaxSpineId = 6;
    private static int EventMaxTextId = 1;
    
    /// <summary>
    /// Set by SetCallerObject. While it is non-null, marbles, chests and traps act on this monster
    /// instead of the player. It is cleared after a marble or chest use, or when a trap range check
    /// fails.
    /// </summary>
    private MonCtrl mMonCtrl;

    /// <summary>
    /// 조명 발동 여부.
    /// </summary>
    private bool mIsAdjustEmission;

    /// <summary>
    /// 돌덩이 발동 여부.
    /// </summary>
    private bool mIsTrapSens;

    /// <summary>
    /// 돌덩이 발동 여부.
    /// </summary>
    private bool mIsTrapOn;

    /// <summary>
    /// 장애물 센서
    /// </summary>
    public StuffSens LeftSens, RightSens;

    /// <summary>
    /// Cached by initSpine. spineAnimationState must be set before changeState runs, or
    /// SetAnimation is called on null.
    /// </summary>
    private SkeletonAnimation skeletonAnimation;
    public Spine.AnimationState spineAnimationState;
    public Spine.Skeleton skeleton;

    /// <summary>
    /// 이벤트
    /// </summary>
    private GameObject mEventMark;
    /// <summary>
    /// Picks which event child mesh is shown. It also forms the dialogue id 20000 + spineId * 10 +
    /// textId, so spine 3 with text 0 gives 20030.
    /// </summary>
    private int mEventSpineId;
    private int mEventTextId;

    void Awake()
    {
        // Awake tags the parent tile before Init runs. The object named ObstacleLight_02 leaves
        // its tile tagged Tile, and every other object marks the tile as Block.
        if (transform.parent != null)
        {
            if (isException())
            {
                transform.parent.tag = Constant.Tags.Tile.ToString();
            }
            else
            {
                transform.parent.tag = Constant.Tags.Block.ToString();
            }
        }

        // Default type until Init overrides it. InitObstacle does not change it, so obstacles set
        // up that way keep this value.
        mStuffType = Constant.StuffType.Obstacle;
    }

    void OnDestroy()
    {
        // Mirrors the AddObserver in Init and InitObstacle, so a destroyed object stops receiving
        // step notifications.
        if (DataMng.instance != null)
            DataMng.instance.RemoveObserver(this);
    }

    void Start()
    {
        initSpine();
    }

    void Update()
    {
    }

    #region local
    private void initSpine()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

        // The comparison with the cached state keeps the Complete handler from being subscribed
        // twice when Init's event path calls initSpine again on the same skeleton.
        if (skeletonAnimation != null && skeletonAnimation.AnimationState != spineAnimationState)
        {
            skeleton = skeletonAnimation.Skeleton;
            spineAnimationState = skeletonAnimation.AnimationState;

            // Moves on from a finished one-shot animation. The destroy states hide the object once
            // their animation ends, and On/Off re-arm doInterval to keep a TrapInterval cycling.
            // Active has no case, so a Trap stays visible until sendTrapDamage deactivates it.
            spineAnimationState.Complete += delegate(TrackEntry a)
            {
                switch (mCurrentState)
                {
                    case Constant.StuffState.ActiveDestroy:
                        DeactiveStuff();
                        break;
                    case Constant.StuffState.On:
                        // StartCoroutine throws on an inactive GameObject, hence the activeSelf
                        // guard.
                        if (gameObject.activeSelf)
                            StartCoroutine(doInterval());
                        break;
                    case Constant.StuffState.Off:
                        if (gameObject.activeSelf)
                            StartCoroutine(doInterval());
                        break;
                    case Constant.StuffState.Destroy:
                        DeactiveStuff();
                        break;
                }
            };
        }
    }

    private bool isException()
    {
        if (transform.name.Contains("ObstacleLight_02"))
            return true;
        else
            return false;
    }

    /// <summary>
    /// One step of the TrapInterval cycle. After 0.1 s it flips mIsTrapOn. When the flag becomes
    /// true it plays Off; otherwise it plays On, and if a target stepped in (mIsTrapSens) it runs a
    /// range-checked damage pass. The Complete callback then calls this again, so the loop runs
    /// until the object is deactivated.
    /// </summary>
    private IEnumerator doInterval()
    {
        yield return new WaitForSeconds(0.1f);

        if (gameObject.activeSelf)
        {
            mIsTrapOn = !mIsTrapOn;

            if (mIsTrapOn)
            {
                changeState(Constant.StuffState.Off);
            }
            else
            {
                if (mIsTrapSens)
                    StartCoroutine(sendTrapDamage(false));

                changeState(Constant.StuffState.On);
            }
        }
    }

    /// <summary>
    /// Stuff 초기화.
    /// </summary>
    public void InitObstacle()
    {
        if (DataMng.instance != null)
            DataMng.instance.AddObserver(this);

        mCurrentState = Constant.StuffState.None;

        mIsAdjustEmission = false;

        // mIsAdjustEmission was just set to false, so this always schedules deactiveEmission by
        // name 2 seconds later.
        if (!mIsAdjustEmission)
            Invoke("deactiveEmission", 2);

        if (transform.parent != null)
        {
            if (!transform.gameObject.name.Contains("ObstacleLight_02"))
                transform.parent.gameObject.tag = Constant.Tags.Block.ToString();

            CircleCollider2D collider = transform.parent.GetComponentInChildren<CircleCollider2D>();

            if (collider != null)
            {
                // The sort key is the world y of the tile's collider centre (transform y plus the
                // collider offset).
                adjustOrder(collider.transform.position.y + collider.offset.y);
            }
            else
            {
                Debug.Log("ERROR Tile Collider null");
            }
        }
    }

    /// <summary>
    /// Converts height to sorting order as (int)(posY * -100), so lower objects draw in front. For
    /// example, posY 1.234 gives -123 for meshes and sprites, and -122 for particles so that
    /// effects draw just above their object.
    /// </summary>
    private void adjustOrder(float posY)
    {
        MeshRenderer[] mMeshRenderers = transform.GetComponentsInChildren<MeshRenderer>();

        foreach (var mMeshRenderer in mMeshRenderers)
            mMeshRenderer.sortingOrder = (int)(posY * -100);

        var mSkinRenderers = transform.GetComponentsInChildren<SpriteRenderer>();

        foreach (var mSkinRenderer in mSkinRenderers)
            mSkinRenderer.sortingOrder = (int)(posY * -100);

        var mPartRenderers = gameObject.GetComponentsInChildren<ParticleSystemRenderer>();

        foreach (var mPartRenderer in mPartRenderers)
            mPartRenderer.sortingOrder = (int)(posY * -100) + 1;
    }

    /// <summary>
    /// Stuff 초기화.
    /// </summary>
    public void Init(int stuffId)
    {
        if (DataMng.instance != null)
            DataMng.instance.AddObserver(this);

        // For example, a negative id becomes mStuffType TreasureChest with mStuffEx set to that
        // same negative value. A value of 0 or more is cast straight to StuffType, with no chest
        // variant.
        if (stuffId < 0)
        {
            mStuffType = Constant.StuffType.TreasureChest;
            mStuffEx = (Constant.StuffEx)stuffId;
        }
        else
        {
            mStuffType = (Constant.StuffType)stuffId;
            mStuffEx = Constant.StuffEx.None;
        }

        if (mStuffType.Equals(Constant.StuffType.Event))
        {
            mEventSpineId = Random.Range(0, EventMaxSpineId + 1);
            mEventTextId = Random.Range(0, EventMaxTextId);

            MeshRenderer[] mMeshRenderers = this.GetComponentsInChildren<MeshRenderer>(true);

            foreach(var mMeshRenderer in mMeshRenderers)
            {
                // Event children are chosen by a two-digit suffix: spine id 3 enables the mesh
                // whose name contains "03" and disables the others.
                if (mMeshRenderer.gameObject.name.Contains(mEventSpineId.ToString("D2")))
                {
                    mMeshRenderer.gameObject.SetActive(true);
                    // An event mark is created in the HUD for each matching child. It follows the
                    // first descendant whose name contains "HUD".
                    mEventMark = NGUITools.AddChild(HUDRoot.go, StageMng.instance.EventmarkPrefab);

                    Transform[] childs = mMeshRenderer.gameObject.GetComponentsInChildren<Transform>();

                    foreach (var child in childs)
                    {
                        if (child.gameObject.name.Contains("HUD"))
                        {
                            UIFollowTarget mFollowTarget = mEventMark.AddComponent<UIFollowTarget>();
                            mFollowTarget.target = child;
                            break;
                        }
                    }
                }
                else
                {
                    mMeshRenderer.gameObject.SetActive(false);
                }
            }

            // Called again after the other variants are disabled. GetComponentInChildren skips
            // inactive objects, so this picks up the skeleton of the variant just enabled.
            initSpine();
        }

        mCurrentState = Constant.StuffState.None;

        mIsAdjustEmission = false;

        if (skeleton != null)
        {
            // Every matching name calls SetAnimation on track 0, and each call replaces the last.
            // The matching animation that comes latest in the skeleton's list becomes the looping
            // start animation.
            foreach (var anim in skeleton.data.Animations)
            {
                if (anim.name.Equals(IDLE_ANIMATION))
                {
                    spineAnimationState.SetAnimation(0, IDLE_ANIMATION, true);
                }
                else if (anim.name.Equals(SLEEP_ANIMATION))
                {
                    spineAnimationState.SetAnimation(0, SLEEP_ANIMATION, true);
                }
                else if (anim.name.Equals(SLEEP_ANIMATION + "2"))
                {
                    spineAnimationState.SetAnimation(0, SLEEP_ANIMATION + "2", true);
                }
            }
        }

        if (!mIsAdjustEmission)
            Invoke("deactiveEmission", 2);

        if (transform.parent != null)
        {
            CircleCollider2D collider = transform.parent.GetComponentInChildren<CircleCollider2D>();

            if (collider != null)
            {
                adjustOrder(collider.transform.position.y + collider.offset.y);
            }
            else
            {
                Debug.Log("ERROR Tile Collider null");
            }
        }

        // The parent tile's tag sets how the tile is treated from now on. The Obstacle,
        // TrapInterval and default cases use transform.parent without a null check, so those types
        // need a parent.
        switch (mStuffType)
        {
            case Constant.StuffType.Obstacle:
                if (isException())
                {
                    transform.parent.tag = Constant.Tags.Tile.ToString();
                }
                else
                {
                    transform.parent.tag = Constant.Tags.Block.ToString();
                }
                break;
            case Constant.StuffType.Portal:
                if (transform.parent != null)
                {
                    transform.parent.tag = Constant.Tags.Interaction.ToString();

                    CircleCollider2D collider = transform.parent.GetComponentInChildren<CircleCollider2D>();

                    if (collider != null)
                    {
                        // Portals set their sorting order a second time here, with the same
                        // collider value as above.
                        adjustOrder(collider.transform.position.y + collider.offset.y);
                    }
                    else
                    {
                        Debug.Log("ERROR Tile Collider null");
                    }
                }
                var mPoints = GetComponentsInChildren<Transform>();

                foreach (var mPoint in mPoints)
                {
                    if (mPoint.name.Equals("Circle"))
                    {
                        mPoint.localScale = new Vector3(0, 0, 1);
                        // The portal's "Circle" child grows from zero to full size over 5 seconds
                        // through a DOTween tween.
                        mPoint.DOScale(new Vector3(1, 1, 1), 5);
                    }
                }
                break;
            case Constant.StuffType.TreasureChest:
                if (transform.parent != null)
                {
                    transform.parent.tag = Constant.Tags.Unknown.ToString();
                }
                break;
            case Constant.StuffType.Event:
                if (transform.parent != null)
                {
                    transform.parent.tag = Constant.Tags.Interaction.ToString();
                }

                break;
            case Constant.StuffType.TrapInterval:
                transform.parent.tag = Constant.Tags.Stuff.ToString();
                // Starting true means the first doInterval flips it to false and plays On, so the
                // cycle opens in the state where damage can apply.
                mIsTrapOn = true;

                if (gameObject.activeSelf)
                    StartCoroutine(doInterval());
                break;

            default:
                transform.parent.tag = Constant.Tags.Stuff.ToString();
                break;
        }
    }
    
    /// <summary>
    /// Hides the object and stops its timers, coroutines and notifications. It first puts visuals
    /// back: full skeleton alpha, white sprites and all particle objects (inactive ones too) turned
    /// on. The object then looks untouched if it is enabled again.
    /// </summary>
    public void DeactiveStuff()
    {
        StopAllCoroutines();
        CancelInvoke();

        if (DataMng.instance != null)
            DataMng.instance.RemoveObserver(this);

        if (mEventMark != null)
            Destroy(mEventMark);

        if (skeleton != null)
            skeleton.SetColor(mFadeColor[5]);

        var mPointRenderers = transform.GetComponentsInChildren<SpriteRenderer>();

        foreach (var mPointRenderer in mPointRenderers)
            mPointRenderer.color = Color.white;

        mParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
        foreach (var system in mParticleSystems)
            system.gameObject.SetActive(true);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// idx must be 0 to 5, because it indexes mFadeColor. inout is the step per tick: -1 fades out,
    /// +1 fades in.
    /// </summary>
    public void Fade(int inout, int idx)
    {
        StartCoroutine(fade(inout, idx));
    }

    /// <summary>
    /// Sets one alpha step every 0.15 s and recurses. Starting at idx 5 with inout -1, it applies
    /// alphas 1.0 down to 0, then idx reaches -1 and the object is deactivated. Starting at 0 with
    /// +1, it ends at idx 6 and the object stays shown at full alpha.
    /// </summary>
    IEnumerator fade(int inout, int idx)
    {
        yield return new WaitForSeconds(0.15f);

        if (skeleton != null)
            skeleton.SetColor(mFadeColor[idx]);

        idx += inout;

        if (idx < 6 && idx >= 0)
            StartCoroutine(fade(inout, idx));
        else if (idx == -1)
        {
            DeactiveStuff();
        }
    }

    /// <summary>
    /// Turns on both side sensors and tells each whether it reacts as a monster (true) or as a trap
    /// (false). Either sensor may be unassigned.
    /// </summary>
    private void summon(bool isMonster)
    {
        if (LeftSens != null)
        {
            LeftSens.gameObject.SetActive(true);
            LeftSens.GetComponentInChildren<StuffSens>().SetIsMonster(isMonster);
        }

        if (RightSens != null)
        {
            RightSens.gameObject.SetActive(true);
            RightSens.GetComponentInChildren<StuffSens>().SetIsMonster(isMonster);
        }
    }
    #endregion local

    #region interactive call
    /// <summary>
    /// caller 오브젝트를 지정한다.
    /// </summary>
    public void SetCallerObject(GameObject obj)
    {
        mMonCtrl = obj.GetComponentInChildren<MonCtrl>();
    }

    /// <summary>
    /// Answer handler for the dialogue opened by a Request. A portal either readies the stage clear
    /// on the side the portal lies (Yes) or refreshes the player. For an event, Yes draws reward
    /// column 0 or 1 and No draws column 2 or 3 of a random EventRewardArr row. The result is cast
    /// to a reward type and applied.
    /// </summary>
    public void CallEvent(Constant.DialogueAnswer answer)
    {
        if (mStuffType.Equals(Constant.StuffType.Portal))
        {
            // Mathf.Sign returns 1 for zero, so goto_xpos is 1 when the portal is at or to the
            // right of the player's x, and 0 otherwise.
            int posSign = (int)Mathf.Sign(transform.position.x - StageMng.instance.Player.transform.position.x);
            int goto_xpos = 0;
            if (posSign > 0)
                goto_xpos = 1;

            if (answer == Constant.DialogueAnswer.Yes)
            {
                StageMng.instance.GameClearReady(goto_xpos);
            }
            else
            {
                StageMng.instance.Player.DelayCallAction(0.2f, Constant.ActionType.Refresh, StageMng.instance.ConvertRefreshData(transform.position, 2));
                
            }

            return;
        }

        if (answer != Constant.DialogueAnswer.Cancel)
        {
            Constant.EventRewardType mType;
            int mModArrIndex = 0;
            int mMapArrIndex = Random.Range(0, EventRewardArr.Length);

            if (answer == Constant.DialogueAnswer.Yes)
            {
                mModArrIndex = Random.Range(0, 2);
            }
            else if (answer == Constant.DialogueAnswer.No)
            {
                mModArrIndex = Random.Range(2, 4);
            }

            // For example, row 5 with a No answer drawing column 3 reads EventRewardArr[5][3].
            mType = (Constant.EventRewardType)EventRewardArr[mMapArrIndex][mModArrIndex];

            StageMng.instance.PlayerUI.OnShowToastMessage((int)mType);

            switch (mType)
            {
                case Constant.EventRewardType.None:
                    break;

                case Constant.EventRewardType.TakeHp:
                case Constant.EventRewardType.GiveHp:
                case Constant.EventRewardType.TakeMp:
                case Constant.EventRewardType.GiveMp:
                case Constant.EventRewardType.Bleeding:
                    StageMng.instance.Player.callEventReward(mType);
                    break;

                case Constant.EventRewardType.TakeBuff:
                    break;

                case Constant.EventRewardType.TakePet:
                    break;

                case Constant.EventRewardType.TakeItem:
                    //skip the dungeon
                    if (StageMng.instance.IsDungeonStage() == false)
                    {    
                    SoundMng.instance.PlayEfx(Constant.SoundType.RewardPositive);
                    Constant.ItemRewardType mItemType = Constant.ItemRewardType.Random;
                    StageMng.instance.SpawnItem(mItemType, transform.position);
                    }
                    break;

                case Constant.EventRewardType.GiveBuff:
                    break;

                case Constant.EventRewardType.GivePet:
                    break;

                case Constant.EventRewardType.GiveItem:
                    SoundMng.instance.PlayEfx(Constant.SoundType.RewardNegative);
                    DataMng.instance.AddIngameItem(Constant.ItemRewardType.Random);
                    break;

                case Constant.EventRewardType.SummonMon:
                    SoundMng.instance.PlayEfx(Constant.SoundType.RewardNegative);
                    // Retagging the tile as Stuff switches it from the Interaction handling it had
                    // as an event. The player is locked for 1 s while the sensors appear.
                    transform.parent.tag = Constant.Tags.Stuff.ToString();
                    StageMng.instance.Player.ForceLockByTime(1f);
                    summon(true);
                    
                    break;

                case Constant.EventRewardType.SummonTrap:
                    SoundMng.instance.PlayEfx(Constant.SoundType.RewardNegative);
                    transform.parent.tag = Constant.Tags.Stuff.ToString();
                    StageMng.instance.Player.ForceLockByTime(1f);
                    summon(false);
                    break;
            }
        }

        // Runs for every answer, Cancel included. The event plays its Active animation at double
        // speed, and the Complete handler then deactivates it.
        if (mStuffType.Equals(Constant.StuffType.Event))
        {
            changeState(Constant.StuffState.ActiveDestroy, 2f);

            StageMng.instance.Player.DelayCallAction(0.5f, Constant.ActionType.Refresh, StageMng.instance.ConvertRefreshData(transform.position, 2));
        }
    }
    
    public void CallActionEx(Constant.ActionTypeEx action, int data)
    {
        return;
    }

    /// <summary>
    /// Entry point for UseStuff and Request. It returns false only when the object is destroyed or
    /// inactive, so callers can tell whether the object handled the action. Every other case
    /// returns true, even when nothing happened.
    /// </summary>
    public bool CallAction(Constant.ActionType action, float data)
    {
        if (this != null && gameObject.activeSelf)
        {
            if (action.Equals(Constant.ActionType.UseStuff))
            {
                switch (mStuffType)
                {
                    case Constant.StuffType.MarbleHP:
                    case Constant.StuffType.MarbleMP:
                        if (mMonCtrl != null)
                        {
                            // A marble is consumed by whichever used it: the caller monster if one
                            // is set, otherwise the player. It is then destroyed through its
                            // Active animation.
                            mMonCtrl.CallAction(Constant.ActionType.UseStuff, (int)mStuffType);
                            mMonCtrl = null;

                            changeState(Constant.StuffState.ActiveDestroy);
                        }
                        else
                        {
                            StageMng.instance.Player.CallAction(Constant.ActionType.UseStuff, (int)mStuffType);

                            changeState(Constant.StuffState.ActiveDestroy);
                        }
                        
                        break;
                        
                    case Constant.StuffType.TreasureChest:
                        break;
                    case Constant.StuffType.Trap:
                        // isFirst true skips the range check, so a Trap hits right away and then
                        // deactivates after 0.5 s.
                        StartCoroutine(sendTrapDamage(true));
                        changeState(Constant.StuffState.Active);
                        break;
                    case Constant.StuffType.TrapInterval:
                        mIsTrapSens = true;
                        // mIsTrapSens is set even when the trap is not dealing damage now.
                        // doInterval then deals damage on its next On step, if the target is still
                        // in range.
                        if (!mIsTrapOn)
                            StartCoroutine(sendTrapDamage(true));
                        break;
                    case Constant.StuffType.TrapSummon:
                        StageMng.instance.Player.ForceLockByTime(1f);
                        summon(true);
                        changeState(Constant.StuffState.Active);
                        break;
                    case Constant.StuffType.BuffAttack:
                        if (mMonCtrl != null)
                        {
                        }
                        else
                        {
                            print("stack attack defense");
                            StageMng.instance.Player.CallAction(Constant.ActionType.UseStuff, (int)mStuffType);
                        }

                        // Buff pickups only turn off their active particle objects. They stay on
                        // the map, and DeactiveStuff turns the particles back on.
                        mParticleSystems = GetComponentsInChildren<ParticleSystem>();
                        foreach (var system in mParticleSystems)
                            system.gameObject.SetActive(false);
                        break;
                    case Constant.StuffType.BuffDefense:
                        if (mMonCtrl != null)
                        {
                        }
                        else
                        {
                            print("stack defense buff");
                            StageMng.instance.Player.CallAction(Constant.ActionType.UseStuff, (int)mStuffType);
                        }

                        mParticleSystems = GetComponentsInChildren<ParticleSystem>();
                        foreach (var system in mParticleSystems)
                            system.gameObject.SetActive(false);
                        break;
                }
            }
            else if (action.Equals(Constant.ActionType.Request))
            {
                int posSign = (int)Mathf.Sign(transform.position.x - StageMng.instance.Player.transform.position.x);
                int goto_xpos = 0;
                if (posSign > 0)
                    goto_xpos = 1;

                switch (mStuffType)
                {
                    case Constant.StuffType.Portal:
						// Once the tutorial flag is set, the portal clears the stage directly.
						// Otherwise dialogue 21000 is shown, and the answer comes back through
						// CallEvent.
						if (DataMng.instance.GetTutorial())
						{
                        	StageMng.instance.GameClearReady(goto_xpos);
						}else{
							StageMng.instance.PlayerUI.ShowDialogue(21000, this);
						}

                        break;
                    case Constant.StuffType.Event:
                        // The HUD mark is removed as soon as the dialogue opens, not when the
                        // event object is destroyed.
                        if (mEventMark != null)
                            Destroy(mEventMark.gameObject);

                        // The dialogue id is built from the random variant chosen in Init, for
                        // example 20000 + 4 * 10 + 0 = 20040.
                        StageMng.instance.PlayerUI.ShowDialogue(20000 + mEventSpineId * 10 + mEventTextId, this);

                        break;
                    case Constant.StuffType.TreasureChest:

                        // Order of checks: a caller monster opens the chest without a player
                        // check. Otherwise the player's UseStuff with the chest variant decides if
                        // it opens. If it returns false, the chest shakes and is destroyed with no
                        // reward.
                        if (mMonCtrl != null)
                        {
                            mMonCtrl.CallAction(Constant.ActionType.UseStuff, (int)mStuffType);
                            mMonCtrl = null;
                            changeState(Constant.StuffState.ActiveDestroy);
                        }
                        else if (StageMng.instance.Player.CallAction(Constant.ActionType.UseStuff, (int)mStuffEx))
                        {
                            SoundMng.instance.PlayEfx(Constant.SoundType.StuffChestbox);
                            StageMng.instance.Player.DelayCallAction(1f, Constant.ActionType.Refresh, StageMng.instance.ConvertRefreshData(transform.position, 2));

                            changeState(Constant.StuffState.ActiveDestroy);

                            if (StageMng.instance.IsDungeonStage() == false)
                            {
                                StageMng.instance.SpawnGold(transform.position, goto_xpos); 

                                // Reward quality comes from the chest variant: ChestStone gives
                                // Random, ChestGold gives Best, and any other variant gives Worst.
                                // Gold and items are spawned only outside dungeon stages.
                                Constant.ItemRewardType mItemType = Constant.ItemRewardType.Worst;

                                if (mStuffEx.Equals(Constant.StuffEx.ChestStone))
                                {
                                    mItemType = Constant.ItemRewardType.Random;
                                }
                                else if (mStuffEx.Equals(Constant.StuffEx.ChestGold))
                                {
                                    mItemType = Constant.ItemRewardType.Best;
                                }

                                StageMng.instance.SpawnItem(mItemType, transform.position);
                            }
                        }
                        else
                        {
                            //locked shake
                            transform.DOShakePosition(0.5f, 0.15f, 20, 90, false, true);
                            StageMng.instance.Player.DelayCallAction(1f, Constant.ActionType.Refresh, StageMng.instance.ConvertRefreshData(transform.position, 2));

                            changeState(Constant.StuffState.Destroy);
                        }
                        break;
                }
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Applies trap damage to the caller monster if set, otherwise to the player, then deactivates
    /// the trap after 0.5 s. Repeat passes (isFirst false) first check range and give up, clearing
    /// the sensing flag, unless the target is still near.
    /// </summary>
    private IEnumerator sendTrapDamage(bool isFirst)
    {
        if (!isFirst)
        {
            if (mMonCtrl != null)
            {
                // Distance is scaled by 10 and floored, so only a distance from 0.3 up to but not
                // including 0.4 passes. For example, 0.35 gives 3 and passes, while 0.42 gives 4
                // and cancels.
                int mTrapDistance = Mathf.FloorToInt(Vector2.Distance(transform.parent.position, mMonCtrl.transform.position) * 10);

                if (mTrapDistance != 3)
                {
                    mMonCtrl = null;
                    mIsTrapSens = false;
                    yield break;
                }
            }
            else
            {
                int mTrapDistance = Mathf.FloorToInt(Vector2.Distance(transform.parent.position, StageMng.instance.Player.transform.position) * 10);

                if (mTrapDistance != 3)
                {
                    mIsTrapSens = false;
                    yield break;
                }
            }
        }

        // Damage is 15% of player option 1 plus option 15, truncated. For example, 100 and 5 give
        // (int)(15 + 5) = 20.
        int trapDamage = (int)(DataMng.instance.GetPlayerOptions()[1] * 0.15f + DataMng.instance.GetPlayerOptions()[15]);

        if (mMonCtrl != null)
        {
            mMonCtrl.CallAction(Constant.ActionType.NormalAttack, trapDamage);

            yield return new WaitForSeconds(0.5f);

            DeactiveStuff();
        }
        else
        {
            StageMng.instance.Player.CallAction(Constant.ActionType.NormalAttack, trapDamage);

            yield return new WaitForSeconds(0.5f);

            DeactiveStuff();
        }
    }
#endregion interactive call

#region state

    /// <summary>
    /// Plays the one-shot animation for a new state on track 0. A request for the current state
    /// does nothing, so repeated calls don't restart the animation or fire extra Complete
    /// callbacks. timeScale only affects ActiveDestroy, Active always plays at 1.5x, and None has
    /// no animation.
    /// </summary>
    private void changeState(Constant.StuffState state, float timeScale = 1f)
    {
        if (mCurrentState.Equals(state))
            return;

        mCurrentState = state;

        TrackEntry mTrackEntry = null;

        switch (mCurrentState)
        {
            case Constant.StuffState.Idle:
                spineAnimationState.SetAnimation(0, IDLE_ANIMATION, false);
                break;
            case Constant.StuffState.Active:
                mTrackEntry = spineAnimationState.SetAnimation(0, ACTIVE_ANIMATION, false);
                mTrackEntry.timeScale = 1.5f;
                break;
            case Constant.StuffState.ActiveDestroy:
                mTrackEntry = spineAnimationState.SetAnimation(0, ACTIVE_ANIMATION, false);
                mTrackEntry.timeScale = timeScale;
                break;
            case Constant.StuffState.On:
                mTrackEntry = spineAnimationState.SetAnimation(0, ON_ANIMATION, false);
                break;
            case Constant.StuffState.Off:
                mTrackEntry = spineAnimationState.SetAnimation(0, OFF_ANIMATION, false);
                break;
            case Constant.StuffState.Destroy:
                mTrackEntry = spineAnimationState.SetAnimation(0, DESTROY_ANIMATION, false);
                break;
        }
    }

#endregion state

#region obstacle light
    /// <summary>
    /// Raises _EmissionPower to 0.6 on every child mesh material, once. The flag is set only if at
    /// least one MeshRenderer exists. Renderer.material gives each renderer its own material
    /// instance, so other objects that share the material are not changed.
    /// </summary>
    private void activeEmission()
    {
        if (!mIsAdjustEmission)
        {
            MeshRenderer[] mMesh = transform.GetComponentsInChildren<MeshRenderer>();

            foreach (var m in mMesh)
            {
                mIsAdjustEmission = true;
                m.material.SetFloat("_EmissionPower", 0.6f);
            }
        }
    }

    /// <summary>
    /// Switches emission to 0 on all child meshes. Init schedules this 2 s after setup, so an
    /// object lit earlier goes dark again when re-initialised.
    /// </summary>
    private void deactiveEmission()
    {
        MeshRenderer[] mMesh = transform.GetComponentsInChildren<MeshRenderer>();

        foreach (var m in mMesh)
        {
            mIsAdjustEmission = false;
            m.material.SetFloat("_EmissionPower", 0f);
        }
    }
#endregion obstacle light

    /// <summary>
    /// On each step event, lights the object once the step count plus DataMng.LightSteps[0] reaches
    /// the configured step_count, and only if the object is still alive, active and not already
    /// lit.
    /// </summary>
    public void OnNotify(Constant.DataEvent e)
    {
        switch (e)
        {
            case Constant.DataEvent.Ingame_Step:

					if ((DataMng.instance.GetSteps() + DataMng.LightSteps[0]) < UserdataContainer.instance.InGameSettingInfo.step_count
					   || this == null || gameObject == null
					   || !gameObject.activeSelf
					   || mIsAdjustEmission)
						{
					    return;
					}

					activeEmission();

                break;
        }
    }
}
