/*
 * Drives the shop's skill panel: it mirrors the user's skill list onto twenty clickable slots,
 * shows remaining skill points, passive progress bars and before/after level-up text, and sends
 * equip and level-up requests through the network manager. Slot buttons call OnClick with their
 * index, which selects a slot and refreshes the explanation text. Each request registers this
 * object as a data observer and turns on the loading screen; OnNotify applies the result and then
 * unregisters. The skill at index i of the user container is always shown by slot i, so the
 * container's order must match the slot order built at start.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopSkillMng : MonoBehaviour, IObserver{

	
	public UIShopMng	mUiShopMng;

	#region LeftSlot
	public GameObject	mActiveTab;
	public GameObject	mPassiveTab;
	public UILabel		mSkillBeforeExplain;		//스킬 설명
    public UILabel      mSkillAfterExplain;
    public GameObject	mSkillExplainImg;			//스킬 아이콘
	#endregion

	#region RightSlot
	#region EquipSlot
	public GameObject	mActiveMainSlot;			//메인 스킬 슬롯
	public GameObject	mActiveSubSlot;				//서브 스킬 슬롯
	public UILabel 		mSkillPointInfo;			//스킬 포인트 정보
	#endregion

	#region ActiveSkills
	public GameObject	mActiveSkill1;				//액티브 스킬 1
	public GameObject	mActiveSkill2;				//액티브 스킬 2
	public GameObject	mActiveSkill3;				//액티브 스킬 3
	public GameObject	mActiveSkill4;				//액티브 스킬 4
	public GameObject	mActiveSkill5;				//액티브 스킬 5
	public GameObject	mActiveSkill6;				//액티브 스킬 6
	public GameObject	mActiveSkill7;				//액티브 스킬 7
	public GameObject	mActiveSkill8;				//액티브 스킬 8
	#endregion

	#region PassiveSkill1
	public GameObject	mPassiveSkill1;				//공격 특화 힘 상승
	public GameObject	mPassiveSkill11;			//근력 강화
	public GameObject	mPassiveSkill12;			//공격력 강화
	public GameObject	mPassiveSkill13;			//완벽한 힘
	public UISprite		mPassiveSkill1Line1;		//스킬 11, 12 연결 선
	public UISprite		mPassiveSkill1Line2;		//스킬 12, 13 연결 선
	public UISprite		mPassiveSkill1Line3;		//스킬 11 진행치를 스킬 12 에 연동시키는 선
	public GameObject	mPassiveSkill1Progress1;	//스킬 11 진행치 
	public GameObject	mPassiveSkill1Progress2;	//스킬 11 진행치 
	public GameObject	mPassiveSkill1Progress3;	//스킬 11 진행치 
	public GameObject	mPassiveSkill1Progress4;	//스킬 11 진행치 
	public GameObject	mPassiveSkill1Progress5;	//스킬 11 진행치 
	#endregion

	#region PassiveSkill2
	public GameObject	mPassiveSkill2;				//공격 특화 생명력 상승
	public GameObject	mPassiveSkill21;			//맷집 강화
	public GameObject	mPassiveSkill22;			//생명력 강화
	public GameObject	mPassiveSkill23;			//완벽한 생명력
	public UISprite		mPassiveSkill2Line1;		//스킬 21, 22 연결 선
	public UISprite		mPassiveSkill2Line2;		//스킬 22, 23 연결 선
	public UISprite		mPassiveSkill2Line3;		//스킬 21 진행치를 스킬 2 에 연동시키는 선
    public GameObject	mPassiveSkill2Progress1;	//스킬 21 진행치 
	public GameObject	mPassiveSkill2Progress2;	//스킬 21 진행치 
	public GameObject	mPassiveSkill2Progress3;	//스킬 21 진행치 
	public GameObject	mPassiveSkill2Progress4;	//스킬 21 진행치 
	public GameObject	mPassiveSkill2Progress5;	//스킬 21 진행치 
	#endregion

	#region PassiveSkill3
	public GameObject	mPassiveSkill3;				//공격 특화 치명타 공격 확률 상승
	public GameObject	mPassiveSkill31;			//숨은 힘
	public GameObject	mPassiveSkill32;			//운명의 인도
	public GameObject	mPassiveSkill33;			//완벽한 감각
	public UISprite		mPassiveSkill3Line1;		//스킬 3, 32 연결 선
	public UISprite		mPassiveSkill3Line2;		//스킬 32, 33 연결 선
	public UISprite		mPassiveSkill3Line3;		//스킬 3 진행치를 스킬 2 에 연동시키는 선
    public GameObject	mPassiveSkill3Progress1;	//스킬 3 진행치 
	public GameObject	mPassiveSkill3Progress2;	//스킬 3 진행치 
	public GameObject	mPassiveSkill3Progress3;	//스킬 3 진행치 
	public GameObject	mPassiveSkill3Progress4;	//스킬 3 진행치 
	public GameObject	mPassiveSkill3Progress5;	//스킬 3 진행치 
	#endregion
	#endregion

	#region ExplainWindow
	public UILabel		mBeforeExplain;		//강화전 스킬 설명
	public UILabel		mAfterExplain;		//강화후 스킬 설명
	public GameObject	mExplainArrow;		//강화전->후 화살표
	#endregion

	#region 인스펙터 에셋매칭
	public UIAtlas		mOutGameAtlas;
	public UIAtlas		mSkillIconAtals;
	public GameObject	mEffectSkill;
	#endregion

	#region MultiLanguage Text
	public UILabel mTab1Text;
	public UILabel mTab2Text;
	public UILabel mLeftBtnSkillText;
	public UILabel mRightBtnSkillText;
	public UILabel mPassiveAttackText;
	public UILabel mPassiveDefenseText;
	public UILabel mPassiveAdventureText;	
	public UILabel mBtnLevelUpText;
	#endregion


	/// <summary>
	/// Sum of all active skill levels; the remaining active points are the player level minus this.
	/// </summary>
	private int							mActiveSkillPoint;		//액티브 스킬포인트
	/// <summary>
	/// Sum of levels of passive skills whose sub group is 1 only; the other skills in a group spend
	/// progress instead of points.
	/// </summary>
	private int							mPassiveSkillPoint;		//패시브 스킬포인트
	/// <summary>
	/// Points left for whichever tab is open, recomputed by ShowSkillPoint; the level-up check
	/// reads it, so it always reflects the open tab's pool.
	/// </summary>
	private int							mSkillPoint;			//남은 스킬 포인트
	/// <summary>
	/// Progress for passive group 8: base-skill level minus five per sub-skill level, so it can go
	/// negative; the next two fields do the same for groups 9 and 10.
	/// </summary>
	private int							mPassiveSkill1ProgressCount;
	private int							mPassiveSkill2ProgressCount;
	private int							mPassiveSkill3ProgressCount;
	/// <summary>
	/// 0 while the active tab is shown, 1 for the passive tab.
	/// </summary>
	private int							mTabActiveFlag;
	/// <summary>
	/// Slot number of the pending equip request, applied to the selected skill when the server
	/// confirms it.
	/// </summary>
	private int							mEquipSlot;
	/// <summary>
	/// Index of the selected slot in both mSlotList and mSkillList, or -1 when nothing is selected.
	/// </summary>
	private int							mSelectSkillArrayId = -1;
	/// <summary>
	/// Index of the skill pushed out of the target equip slot by the pending request, or -1 if that
	/// slot was empty.
	/// </summary>
	private int							mRemoveSkillArrayId = -1;
	/// <summary>
	/// Eight active slots followed by twelve passive slots; a slot's position here is the index
	/// passed to OnClick.
	/// </summary>
	private List<GameObject>			mSlotList = new List<GameObject>();
	private List<SkillSlotInfo> 		mSkillList = new List<SkillSlotInfo>();
	private List<GameObject> 			mPassiveProgreesList1 = new List<GameObject>();
	private List<GameObject> 			mPassiveProgreesList2 = new List<GameObject>();
	private List<GameObject> 			mPassiveProgreesList3 = new List<GameObject>();
	/// <summary>
	/// Indexes of the skills shown in the main and sub equip slots, or -1 when empty; rebuilt by
	/// SkillEquipProc.
	/// </summary>
	private int							mActiveMainSkillArrayId = -1;
	private int							mActiveSubSkillArrayId = -1;

	/// <summary>
	/// Unity runs OnEnable before Start on the first activation, so the first reset happens with an
	/// empty skill list and this call rebuilds everything with data.
	/// </summary>
	void Start () {
		ShopSkillInit();
	}

	/// <summary>
	/// Each time the panel opens it returns to the active tab with no selection.
	/// </summary>
	void OnEnable() 
	{

		ShopSkillReset();
		ObjectSelect(-1);
	}

	//스킬 입력 이벤트
	public void OnNotify(Constant.DataEvent e)	
	{
	
		// Both successes end the pending request, so the loading screen is closed before the local
		// state is updated.
		if(e.Equals(Constant.DataEvent.User_Skill_Manage_Finish) || e.Equals(Constant.DataEvent.User_Skill_Equip_Finish)  )
		{
			mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect,false);

			if(e.Equals(Constant.DataEvent.User_Skill_Manage_Finish))
			{
				OnSkillLevelupEffectOn();
			}
			else if(e.Equals(Constant.DataEvent.User_Skill_Equip_Finish))
			{
			    // The displaced skill's flag is cleared before the new one is marked, then both
			    // equip slot icons are rebuilt from the flags.
			    if(mRemoveSkillArrayId >= 0)
                {
                    mSkillList[mRemoveSkillArrayId].ChangeEquipFlag(0);
                }

				mSkillList[mSelectSkillArrayId].ChangeEquipFlag(mEquipSlot);

				ObjectSelect(-1);

				SkillEquipProc();
			}

			// The observer is added right before each request and removed here, so later data
			// events do not reach this panel.
			DataMng.instance.RemoveObserver(this);
		}
		else if(e.Equals(Constant.DataEvent.User_Skill_Equip_Fail))
		{
			mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect,false);
			//팝업 : 잠시 후 다시 시도해 주세요
			mUiShopMng.mUiMng.OnPopUpOpen(90, Constant.DataEvent.None, Constant.MoneyType.None, 0);
			DataMng.instance.RemoveObserver(this);
		}
	}

	//스킬업 연출
	private void OnSkillLevelupEffectOn()
	{
		// Input stays masked for the one-second effect; OnSkillLevelupComplete reloads the skill
		// data and unmasks it.
		mUiShopMng.NotInputMaskCtrl(true);
		
		// Reparenting to the slot's parent lets the slot's local position place the effect on top
		// of the selected slot.
		mEffectSkill.transform.parent = mSlotList[mSelectSkillArrayId].transform.parent;
		mEffectSkill.transform.localPosition = mSlotList[mSelectSkillArrayId].transform.localPosition;
		mEffectSkill.SetActive(true);
		SoundMng.instance.PlayEfx(Constant.SoundType.UISkillMaster);
		// Invoke finds the method by name, so renaming OnSkillLevelupComplete would leave the
		// effect and the input mask on.
		Invoke("OnSkillLevelupComplete",1.0f);
	}

	//스킬업 연출 완료
	private void OnSkillLevelupComplete()
	{
		SkillDataRefresh();
		ShowSkillExplain();
		mEffectSkill.SetActive(false);
		mUiShopMng.NotInputMaskCtrl(false);
	}

	//스킬 초기세팅
	private void ShopSkillInit()
	{
		//슬롯등록.
		mSlotList.Add(mActiveSkill1);
		mSlotList.Add(mActiveSkill2);
		mSlotList.Add(mActiveSkill3);
		mSlotList.Add(mActiveSkill4);
		mSlotList.Add(mActiveSkill5);
		mSlotList.Add(mActiveSkill6);
		mSlotList.Add(mActiveSkill7);
		mSlotList.Add(mActiveSkill8);
		// Passive slots follow in groups of four, the base skill then its three sub-skills, for
		// each of the three passive groups.
		mSlotList.Add(mPassiveSkill1);
		mSlotList.Add(mPassiveSkill11);
		mSlotList.Add(mPassiveSkill12);
		mSlotList.Add(mPassiveSkill13);
		mSlotList.Add(mPassiveSkill2);
		mSlotList.Add(mPassiveSkill21);
		mSlotList.Add(mPassiveSkill22);
		mSlotList.Add(mPassiveSkill23);
		mSlotList.Add(mPassiveSkill3);
		mSlotList.Add(mPassiveSkill31);
		mSlotList.Add(mPassiveSkill32);
		mSlotList.Add(mPassiveSkill33);

		//스킬1
		mPassiveProgreesList1.Add(mPassiveSkill1Progress1);
		mPassiveProgreesList1.Add(mPassiveSkill1Progress2);
		mPassiveProgreesList1.Add(mPassiveSkill1Progress3);
		mPassiveProgreesList1.Add(mPassiveSkill1Progress4);
		mPassiveProgreesList1.Add(mPassiveSkill1Progress5);

		//스킬2
		mPassiveProgreesList2.Add(mPassiveSkill2Progress1);
		mPassiveProgreesList2.Add(mPassiveSkill2Progress2);
		mPassiveProgreesList2.Add(mPassiveSkill2Progress3);
		mPassiveProgreesList2.Add(mPassiveSkill2Progress4);
		mPassiveProgreesList2.Add(mPassiveSkill2Progress5);

		//스킬3
		mPassiveProgreesList3.Add(mPassiveSkill3Progress1);
		mPassiveProgreesList3.Add(mPassiveSkill3Progress2);
		mPassiveProgreesList3.Add(mPassiveSkill3Progress3);
		mPassiveProgreesList3.Add(mPassiveSkill3Progress4);
		mPassiveProgreesList3.Add(mPassiveSkill3Progress5);

		//슬롯이벤트 세팅
		for(int i = 0; i < mSlotList.Count; i++)
		{
			// Existing handlers are cleared so the only click target is OnClick with the slot's
			// list index bound as its int argument; the slot at position 9 calls OnClick(9).
			mSlotList[i].GetComponent<UIButton>().onClick.Clear();
			EventDelegate tmpDelegate = new EventDelegate(this, "OnClick");
			EventDelegate.Parameter tmpParam = new EventDelegate.Parameter();
			tmpParam.value = i;
			tmpParam.expectedType = typeof(int);
			tmpDelegate.parameters[0] = tmpParam;
			EventDelegate.Add(mSlotList[i].GetComponent<UIButton>().onClick, tmpDelegate);
		}

		// Data is loaded before the reset so the equip slots and point label are built from the
		// user's skills.
		SkillDataRefresh();
		ShopSkillReset();
	}

	//스킬 정보 갱신
	private void SkillDataRefresh()
	{
		// Counters are zeroed only on a refresh; on the first call they still hold their default
		// of zero.
		if(mSkillList.Count > 0)
		{
			mSkillList.Clear();
			mActiveSkillPoint = 0;
			mPassiveSkillPoint = 0;
			mPassiveSkill1ProgressCount = 0;
			mPassiveSkill2ProgressCount = 0;
			mPassiveSkill3ProgressCount = 0;
		}

		// The loop count comes from the user's skill list, so it must not exceed the twenty slots
		// registered at start.
		for( int i = 0; i < UserdataContainer.instance.SkillInfo.Count; i++)
		{
			SkillSlotInfo	tmpSkillSlotInfo = new SkillSlotInfo();
			UserSkillnfo	tmpUserSkillInfo = UserdataContainer.instance.SkillInfo[i];

			mSlotList[i].GetComponent<UIShopSkillSlotMng>().SetSlotInfo(tmpUserSkillInfo);
			tmpSkillSlotInfo.SetObject(mSlotList[i],tmpUserSkillInfo);

			// Category 1 is treated as active; every other category goes through the passive
			// branch.
			if(tmpUserSkillInfo.skill_category == 1)		//액티브일 경우 스킬레벨 총합치를 구해다가
			{
				mActiveSkillPoint += tmpUserSkillInfo.skill_level;
			}
			else							//패시브일 경우
			{
				if(tmpUserSkillInfo.skill_sub_group == 1)
				{
					mPassiveSkillPoint += tmpUserSkillInfo.skill_level;
				}

				switch(tmpUserSkillInfo.skill_group)
				{
				case 8 : 
					// A sub group 1 skill adds its level to its group's progress, and each level
					// of any other skill in the group removes five: base level 7 with one
					// sub-skill level gives 7 - 5 = 2 lit bars.
					mPassiveSkill1ProgressCount += tmpUserSkillInfo.skill_sub_group == 1 ? tmpUserSkillInfo.skill_level : tmpUserSkillInfo.skill_level* (-5);
					break;
				case 9 : 
					mPassiveSkill2ProgressCount += tmpUserSkillInfo.skill_sub_group == 1 ? tmpUserSkillInfo.skill_level : tmpUserSkillInfo.skill_level* (-5);	
					break;
				case 10 : 
					mPassiveSkill3ProgressCount += tmpUserSkillInfo.skill_sub_group == 1 ? tmpUserSkillInfo.skill_level : tmpUserSkillInfo.skill_level* (-5);	
					break;
				}
			}

			mSkillList.Add(tmpSkillSlotInfo);
		}

		ShowSkillPoint();

	}

	//스킬 포인트 표출
	private void ShowSkillPoint()
	{
		// Remaining points depend on the open tab: player level minus the summed active levels, or
		// minus the summed base passive levels; level 10 with active levels totalling 7 shows 3.
		if(mTabActiveFlag == 0)		//ActiveTab
		{
			//액티브 포인트
			mSkillPoint = UserdataContainer.instance.PlayerInfo.level - mActiveSkillPoint;

			//해금되지 않은 액티브 스킬( 표출만 하고 인풋막음 )
			for(int i = 2; i <= 7; i++)
			{
				// Slots 2 to 7 hide their fourth child once the player level reaches the skill's
				// limit level; slots 0 and 1 are not checked, and this loop only ever hides the
				// child.
				if(UserdataContainer.instance.SkillInfo[i].limit_level <= UserdataContainer.instance.PlayerInfo.level )
				{
					// Guards the call made from the first OnEnable, which runs before the slots
					// are registered.
					if(mSlotList.Count > 0)
					{
						mSlotList[i].transform.GetChild(3).gameObject.SetActive(false);
					}
				}
			}
		}
		else						//PassiveTab
		{
			//패시브 포인트
			mSkillPoint = UserdataContainer.instance.PlayerInfo.level -  mPassiveSkillPoint;

			//Passive 스킬1 프로그레스
			for(int i = 0; i < mPassiveProgreesList1.Count; i++)
			{
				// Bar i is lit when progress is at least i+1, so progress 3 lights bars 0 to 2 and
				// zero or negative progress lights none.
				if(mPassiveSkill1ProgressCount >= i+1)
				{
					mPassiveProgreesList1[i].SetActive(true);
				}
				else
				{
					mPassiveProgreesList1[i].SetActive(false);
				}
			}
			// At five or more the group's three connector lines go fully opaque, the same
			// threshold the level-up check uses for sub-skills.
			if(mPassiveSkill1ProgressCount >= 5)		//프로그레스가 채워지면 연출 컬러링
			{
				mPassiveSkill1Line1.alpha = 1.0f;
				mPassiveSkill1Line2.alpha = 1.0f;
				mPassiveSkill1Line3.alpha = 1.0f;
			}
			else
			{
				mPassiveSkill1Line1.alpha = 0.3f;
				mPassiveSkill1Line2.alpha = 0.3f;
				mPassiveSkill1Line3.alpha = 0.3f;
			}

			//Passive 스킬2 프로그레스
			for(int i = 0; i < mPassiveProgreesList2.Count; i++)
			{
				if(mPassiveSkill2ProgressCount >= i+1)
				{
					mPassiveProgreesList2[i].SetActive(true);
				}
				else
				{
					mPassiveProgreesList2[i].SetActive(false);
				}
			}
			if(mPassiveSkill2ProgressCount >= 5)		//프로그레스가 채워지면 연출 컬러링
			{
				mPassiveSkill2Line1.alpha = 1.0f;
				mPassiveSkill2Line2.alpha = 1.0f;
				mPassiveSkill2Line3.alpha = 1.0f;
			}
			else
			{
				mPassiveSkill2Line1.alpha = 0.3f;
				mPassiveSkill2Line2.alpha = 0.3f;
				mPassiveSkill2Line3.alpha = 0.3f;	
			}
			//Passive 스킬3 프로그레스
			for(int i = 0; i < mPassiveProgreesList3.Count; i++)
			{
				if(mPassiveSkill3ProgressCount >= i+1)
				{
					mPassiveProgreesList3[i].SetActive(true);
				}
				else
				{
					mPassiveProgreesList3[i].SetActive(false);
				}
			}
			if(mPassiveSkill3ProgressCount >= 5)		//프로그레스가 채워지면 연출 컬러링
			{
				mPassiveSkill3Line1.alpha = 1.0f;
				mPassiveSkill3Line2.alpha = 1.0f;
				mPassiveSkill3Line3.alpha = 1.0f;
			}
			else
			{
				mPassiveSkill3Line1.alpha = 0.3f;
				mPassiveSkill3Line2.alpha = 0.3f;
				mPassiveSkill3Line3.alpha = 0.3f;
			}
		}

		mSkillPointInfo.text = Constant.LoadLanguageText("UI_Shop_Skill_4") + " : " + mSkillPoint.ToString();
	}

	//스킬 초기화
	public void ShopSkillReset()
	{
		// These are the left panel's labels, separate from mBeforeExplain and mAfterExplain, which
		// ShowSkillExplain fills.
		mSkillBeforeExplain.text = string.Empty;
		mSkillAfterExplain.text = string.Empty;
		mSkillExplainImg.SetActive(false);
		mTabActiveFlag = 0;


		// Equip icons are rebuilt before the tab switch because the deselect inside
		// OnEnableActiveTab reads the equip indexes.
		SkillEquipProc();
		OnEnableActiveTab();

		TextSetting();
	}

	//텍스트 세팅
	private void TextSetting()
	{
		// Each label's current text is used as the language key and replaced by the looked-up
		// string.
		mTab1Text.text = Constant.LoadLanguageText(mTab1Text.text);
		mTab2Text.text = Constant.LoadLanguageText(mTab2Text.text);
		mLeftBtnSkillText.text = Constant.LoadLanguageText(mLeftBtnSkillText.text);
		mRightBtnSkillText.text = Constant.LoadLanguageText(mRightBtnSkillText.text);
		mPassiveAttackText.text = Constant.LoadLanguageText(mPassiveAttackText.text);
		mPassiveDefenseText.text = Constant.LoadLanguageText(mPassiveDefenseText.text);
		mPassiveAdventureText.text = Constant.LoadLanguageText(mPassiveAdventureText.text);
		mBtnLevelUpText.text = Constant.LoadLanguageText(mBtnLevelUpText.text);

	}
	
	//장꺼있는 스킬 표출
	private void SkillEquipProc()
	{
		//일단 장착스킬을 리셋시키고나서 장착상태를 트루로 바꿔
		EquipSlotInit(-1);

		//스킬업데이트 가 끝난 후
		for(int i = 0; i < mSkillList.Count; i++)
		{
			// Any positive equip_slot is passed on, but EquipSlotInit changes an icon only for
			// values 1 and 2.
			if(mSkillList[i].GetSkillInfo().equip_slot > 0)
			{
				EquipSlotInit(i);
			}
		}
	}

	//장착스킬 아이콘 표출
	private void EquipSlotInit(int setArrayId)
	{
		// A negative index clears both equip slots; a valid index shows that skill's icon in the
		// slot named by its equip_slot.
		if(setArrayId >= 0) 
		{
			#region EquipSlots
			if(mSkillList[setArrayId].GetSkillInfo().equip_slot == 1)  // 메인 슬롯일 경우
			{
				mActiveMainSkillArrayId = setArrayId;
				mActiveMainSlot.transform.GetChild(1).gameObject.SetActive(true);
				mActiveMainSlot.transform.GetChild(2).gameObject.SetActive(false);   
				
				UISprite tmpSpriteSkill = mActiveMainSlot.transform.GetChild(1).gameObject.GetComponent<UISprite>();
				tmpSpriteSkill.atlas = mSkillIconAtals;
				// Sprite names are built as active_0 followed by the skill number, so skill_no 3
				// gives active_03 and skill_no 12 gives active_012.
				tmpSpriteSkill.spriteName = "active_0" + mSkillList[setArrayId].GetSkillInfo().skill_no.ToString();
			}
			else if(mSkillList[setArrayId].GetSkillInfo().equip_slot == 2) // 서브 슬롯일 경우
			{
				mActiveSubSkillArrayId = setArrayId;
				mActiveSubSlot.transform.GetChild(1).gameObject.SetActive(true);
				mActiveSubSlot.transform.GetChild(2).gameObject.SetActive(false);  

				UISprite tmpSpriteSkill = mActiveSubSlot.transform.GetChild(1).gameObject.GetComponent<UISprite>();
				tmpSpriteSkill.atlas = mSkillIconAtals;
				tmpSpriteSkill.spriteName = "active_0" + mSkillList[setArrayId].GetSkillInfo().skill_no.ToString();
			}
			#endregion
		}
		else
		{
			mActiveMainSkillArrayId = -1;
			mActiveMainSlot.transform.GetChild(0).gameObject.SetActive(false);		//선택
			mActiveMainSlot.transform.GetChild(1).gameObject.SetActive(false);		//스킬추가
			mActiveMainSlot.transform.GetChild(2).gameObject.SetActive(true);		//스킬없음

			mActiveSubSkillArrayId = -1;
			mActiveSubSlot.transform.GetChild(0).gameObject.SetActive(false);		//선택
			mActiveSubSlot.transform.GetChild(1).gameObject.SetActive(false);		//스킬추가
			mActiveSubSlot.transform.GetChild(2).gameObject.SetActive(true);		//스킬없음
		} 
	}

	// 스킬 탭 활성화
	public void OnEnableActiveTab()
	{
		mActiveTab.SetActive(true);
		mPassiveTab.SetActive(false);
		mTabActiveFlag = 0;
		// Switching tabs drops the selection and recomputes mSkillPoint for the new tab's pool.
		ObjectSelect(-1);
		ShowSkillPoint();
	}
	
	// 패시브 탭 활성화
	public void OnEnablePassiveTab()
	{
		mActiveTab.SetActive(false);
		mPassiveTab.SetActive(true);
		mTabActiveFlag = 1;
		ObjectSelect(-1);
		ShowSkillPoint();
	}

	//슬롯 선택상태 체크
	private void ObjectSelect(int objIndex)
	{
		// Any index outside the list, such as -1, leaves every slot unselected and empties the
		// explanation.
		mSelectSkillArrayId = -1;
		mActiveMainSlot.transform.GetChild(0).gameObject.SetActive(false);
		mActiveSubSlot.transform.GetChild(0).gameObject.SetActive(false);

		for(int i = 0; i < mSkillList.Count; i++)
		{
			if(i == objIndex)
			{
				mSkillList[i].GetSlotInfo().transform.GetChild(0).gameObject.SetActive(true);		//선택하임
				UserSkillnfo tmpUserSkillInfo = mSkillList[i].GetSkillInfo();
				
				// An equip slot is highlighted as a target only when the selected skill has been
				// learned and is not already in that slot.
				if(mActiveMainSkillArrayId != i && tmpUserSkillInfo.skill_level > 0) 
				{
					mActiveMainSlot.transform.GetChild(0).gameObject.SetActive(true);
				}
				if(mActiveSubSkillArrayId != i && tmpUserSkillInfo.skill_level > 0)
				{
					mActiveSubSlot.transform.GetChild(0).gameObject.SetActive(true);
				}
				
				mSelectSkillArrayId = i;
			}
			else
			{
				mSkillList[i].GetSlotInfo().transform.GetChild(0).gameObject.SetActive(false);
			}
		}
		ShowSkillExplain();
	}

	//스킬 설명창 표출
	private void ShowSkillExplain()
	{
		if(mSelectSkillArrayId >= 0 )
		{
			UserSkillnfo 	tmpUserSkillInfo = mSkillList[mSelectSkillArrayId].GetSkillInfo();

			float currentMpCost= 0;
			float currentValue = 0;
			float levelUpMpCost = 0;
			float levelUpValue = 0;

			mExplainArrow.SetActive(true);
		
			// 액티브 스킬
			if(mSelectSkillArrayId < 8 )
			{
				// The first eight indexes are active skills whose tables count from level 1: with
				// MpBase 10 and MpByLv 2 at level 3 the current cost is 10 + 2*2 = 14 and the next
				// level's is 16; values are scaled by 100.
				currentMpCost = Constant.ActiveSkillMetas[mSelectSkillArrayId].MpBase + (Constant.ActiveSkillMetas[mSelectSkillArrayId].MpByLv * (tmpUserSkillInfo.skill_level - 1));
				levelUpMpCost = Constant.ActiveSkillMetas[mSelectSkillArrayId].MpBase + (Constant.ActiveSkillMetas[mSelectSkillArrayId].MpByLv * tmpUserSkillInfo.skill_level);
				
				currentValue = (Constant.ActiveSkillMetas[mSelectSkillArrayId].ValBase * 100.0f) + (Constant.ActiveSkillMetas[mSelectSkillArrayId].ValByLv * (tmpUserSkillInfo.skill_level - 1) * 100);
				levelUpValue = (Constant.ActiveSkillMetas[mSelectSkillArrayId].ValBase * 100.0f) + (Constant.ActiveSkillMetas[mSelectSkillArrayId].ValByLv * tmpUserSkillInfo.skill_level * 100);
			}
			// 패시브 스킬
			else
			{
				// Passive tables are read by slot index 8 to 19 and count from level 0, so level L
				// shows default + growth*L and the preview adds one more growth step.
				currentMpCost = Constant.SKILL_DEFAULT_VALUE1[mSelectSkillArrayId] + (Constant.SKILL_GROWTH_VALUE1[mSelectSkillArrayId] * tmpUserSkillInfo.skill_level);
				currentValue = Constant.SKILL_DEFAULT_VALUE2[mSelectSkillArrayId] + (Constant.SKILL_GROWTH_VALUE2[mSelectSkillArrayId] * tmpUserSkillInfo.skill_level);
				
				levelUpMpCost = Constant.SKILL_DEFAULT_VALUE1[mSelectSkillArrayId] + (Constant.SKILL_GROWTH_VALUE1[mSelectSkillArrayId] * (tmpUserSkillInfo.skill_level + 1));
				levelUpValue = Constant.SKILL_DEFAULT_VALUE2[mSelectSkillArrayId] + (Constant.SKILL_GROWTH_VALUE2[mSelectSkillArrayId] * (tmpUserSkillInfo.skill_level + 1));
			}

			// One text key, UI_Skill_ followed by index+1, serves both panels, with {v1} and {v2}
			// replaced by the cost and the value.
			mBeforeExplain.text = Constant.LoadLanguageText("UI_Skill_" + (mSelectSkillArrayId + 1).ToString()).Replace("{v1}",currentMpCost.ToString()).Replace("{v2}",currentValue.ToString());

			// At or above the maximum level the after-panel shows a fixed message instead of a
			// next-level preview.
			if(tmpUserSkillInfo.skill_level >= tmpUserSkillInfo.skill_max_level)
			{
				mAfterExplain.text = Constant.LoadLanguageText("UI_Shop_Skill_11");
			}
			else
			{
				mAfterExplain.text = Constant.LoadLanguageText("UI_Skill_" + (mSelectSkillArrayId + 1).ToString()).Replace("{v1}",levelUpMpCost.ToString()).Replace("{v2}",levelUpValue.ToString());
			}
		}
		else
		{
			mBeforeExplain.text = string.Empty;
			mAfterExplain.text = string.Empty;
			mExplainArrow.SetActive(false);
		}
	}

	//메인 스킬 장착
	public void OnMainSkillEquip()
	{
		if(mSelectSkillArrayId >= 0 )
		{
			OnSkillEquip(1);
		}
	}

	//서브 스킬 장착
	public void OnSubSkillEquip()
	{
		if(mSelectSkillArrayId >= 0 )
		{
			OnSkillEquip(2);
		}
	}

	//스킬 장착 프로세스
	private void OnSkillEquip(int equipSlot)
	{
		WWWForm localForm = new WWWForm();

		// Both are reset first so an attempt that sends nothing leaves no stale target for
		// OnNotify.
		mEquipSlot = 0;
		mRemoveSkillArrayId = -1;

		if(mSelectSkillArrayId >= 0)
		{
			// Unlearned skills at level 0 cannot be equipped, and nothing is sent for them.
			if(mSkillList[mSelectSkillArrayId].GetSkillInfo().skill_level > 0)
			{
				//서버에서 스킬 담아오기
				localForm.AddField("equip_skill_no", mSkillList[mSelectSkillArrayId].GetSkillInfo().skill_no);
				// The skill now in the target slot is sent as remove_skill_no and remembered so
				// OnNotify can clear its flag; an empty slot sends 0.
				if(equipSlot == 1 && mActiveMainSkillArrayId >= 0)
				{
					localForm.AddField("remove_skill_no", mSkillList[mActiveMainSkillArrayId].GetSkillInfo().skill_no);
					mRemoveSkillArrayId = mActiveMainSkillArrayId;
				}
				else if(equipSlot == 2 && mActiveSubSkillArrayId >= 0)
				{
					localForm.AddField("remove_skill_no", mSkillList[mActiveSubSkillArrayId].GetSkillInfo().skill_no);
					mRemoveSkillArrayId = mActiveSubSkillArrayId;
				}
				else
				{
					localForm.AddField("remove_skill_no",0);
				}

				localForm.AddField("equip_slot", equipSlot);
				mEquipSlot = equipSlot;

				//시트업데이트 Call
				if(mSelectSkillArrayId != mRemoveSkillArrayId)
				{
					// Re-equipping a skill into the slot it already holds sends no request;
					// otherwise the observer is added first so the reply reaches OnNotify.
					DataMng.instance.AddObserver(this);
					mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
					NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserSkillEquip, localForm);
				}
			}
		}
	}

	//오브젝트 클릭 이벤트
	public void OnClick(int objIndex)
	{	
		ObjectSelect(objIndex);
	}

	//스킬 레벨업 프로세스
	public void OnSkillLeveIpProc()
	{
		if (mSelectSkillArrayId == -1)
			return;

		WWWForm localForm = new WWWForm();
		UserSkillnfo tmpUerSkillInfo = mSkillList[mSelectSkillArrayId].GetSkillInfo();

		if(tmpUerSkillInfo.skill_level >= tmpUerSkillInfo.skill_max_level)
		{
			//팝업 : 최대레벨입니다
			mUiShopMng.mUiMng.OnPopUpOpen(47, Constant.DataEvent.None, Constant.MoneyType.None, 0);
			return;
		}
		else
		{
			// Sub group 1 skills spend from mSkillPoint, which belongs to the open tab; other
			// skills of groups 8, 9 and 10 need their group's progress at five or more, and any
			// remaining skills skip both checks.
			if(tmpUerSkillInfo.skill_sub_group == 1)
			{
				//패시브 1,2,3 스킬의 경우엔 진행율을 체크하므로 포인트 체크를 따로 수행하지 않음.
				if(mSkillPoint <= 0)
				{
					//팝업 : 스킬포인트 부족
					mUiShopMng.mUiMng.OnPopUpOpen(6, Constant.DataEvent.None, Constant.MoneyType.None, 0);
					return;
				}
			}
			else 
			{
				if(tmpUerSkillInfo.skill_group == 8)
				{
					// Each sub-skill level removes five progress, so after base level 5 and one
					// sub-skill level the progress is 0 and five more base levels are needed.
					if(mPassiveSkill1ProgressCount < 5)
					{
						//팝업 >> 진행도가 부족함.
						mUiShopMng.mUiMng.OnPopUpOpen(14, Constant.DataEvent.None, Constant.MoneyType.None, 0);
						return;
					}
				}
				else if(tmpUerSkillInfo.skill_group == 9)
				{
					if(mPassiveSkill2ProgressCount < 5)
					{
						//팝업 >> 진행도가 부족함.
						mUiShopMng.mUiMng.OnPopUpOpen(14, Constant.DataEvent.None, Constant.MoneyType.None, 0);
						return;
					}
				}
				else if(tmpUerSkillInfo.skill_group == 10)
				{
					if(mPassiveSkill3ProgressCount < 5)
					{
						//팝업 >> 진행도가 부족함.
						mUiShopMng.mUiMng.OnPopUpOpen(14, Constant.DataEvent.None, Constant.MoneyType.None, 0);
						return;
					}
				}
			}

			// The level requirement is checked last, after the point or progress checks.
			if(tmpUerSkillInfo.limit_level > UserdataContainer.instance.PlayerInfo.level)
			{
				//팝업 : 레벨 갯수만큼 도달해야 스킬오픈
				mUiShopMng.mUiMng.OnPopUpOpen(46, Constant.DataEvent.None, Constant.MoneyType.None, 0);
				return;
			}
		}

		//서버에서 스킬 담아오기
		localForm.AddField("manage_type", 1);
		// manage_type 1 with the skill number is sent; its User_Skill_Manage_Finish reply plays
		// the effect and reloads the data.
		localForm.AddField("skill_no", tmpUerSkillInfo.skill_no);

		//시트업데이트 Call

		DataMng.instance.AddObserver(this);
		mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserSkillManage, localForm);
	}
}
