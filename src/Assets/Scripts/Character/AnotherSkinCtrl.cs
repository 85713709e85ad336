/*
 * Builds one combined Spine skin for the character from its equipment list and picks matching
 * idle, walk and attack animation names. GenerateSkin is the entry point. It merges each
 * qualifying item's skin into a new Skin through AddSkinEntries, then fills every category with no
 * item from a default skin. It then assigns the result to the skeleton, calls ApplyAnimation to
 * set the animation names, and calls changeState to start the idle loop. changeState plays
 * mIdleAnim and mWalkAnim, so GenerateSkin has to run before any state change.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using System.Collections.Generic;


public class AnotherSkinCtrl : MonoBehaviour 
{
    /// <summary>
    /// Last state passed to changeState; a request for the same state again is ignored.
    /// </summary>
    private Constant.CharacterState mCurrentState;
    public const string IDLE = "Idle_";
    public const string WALK = "Walk_";
    public const string SKILL = "Skill";
    public const string ATTACK = "Attack";

    private string[] mSkillAnim = new string[] {string.Empty, string.Empty };
    private bool mAttackToggle;
    private string mIdleAnim;
    private string mWalkAnim;
    private string mDashAnim;
    private string mAttack1Anim;
    private string mAttack2Anim;
    protected SkeletonAnimation skeletonAnimation;
    protected Skin mySkin;
    protected int currentSword;
    protected int currentEyes;

    private bool mBothHand;
    private bool mTwoHand;

    public Spine.AnimationState spineAnimationState;
    /// <summary>
    /// One flag per equipment slot. GenerateSkin sets a slot's flag when it finds an item of that
    /// category; slots left false get a default skin.
    /// </summary>
    private bool[] mEquipCheck = new bool[6];

    private MeshRenderer mMeshRenderer;
    private void Start()
    {
    }   

    /// <summary>
    /// 모든 아이템을 순회하며 착용중인 아이템의 경우에만 skin팩 속성(장비상태, 애니메이션 등)에 추가.
    /// </summary>
    /// <param name="userEquipList"></param>
    public void GenerateSkin(List<Equipment> userEquipList)
    {
        //destroy old skin
        mySkin = null;
        //generating this.mySkin. It will appear eventually at the player.
        mySkin = new Skin("My Generated Skin");
        // The components are looked up on every call, so this object must carry both a
        // MeshRenderer and a SkeletonAnimation.
        mMeshRenderer = GetComponent<MeshRenderer>();
        skeletonAnimation = GetComponent<SkeletonAnimation>();
		spineAnimationState = skeletonAnimation.AnimationState;
       
        // First, get the SkeletonData from the SkeletonDataAsset
        SkeletonData mySkeletonData = skeletonAnimation.skeletonDataAsset.GetSkeletonData(false);

		// The flags are cleared on each call, so an item worn in an earlier call does not block
		// its default this time.
		for (int i = 0; i < 6; i++) {
			mEquipCheck [i] = false;
		}

        foreach (Equipment equip in userEquipList)
        {
			// Only entries with state below 100 add a skin or set a category flag.
			if (equip.state < 100) {

				// Category 1 maps to slot 0, 2 to 1, 4 to 2, 3 to 3, 8 to 4 and 9 to 5; any other
				// category sets no flag.
				switch (MetadataContainer.instance.EquipMetas [equip.id].category) {
				case 4:
					mEquipCheck [2] = true;
					break;
				case 2:
					mEquipCheck [1] = true;
					break;
				case 1:
					mEquipCheck [0] = true;
					break; //not used
				case 3:
					mEquipCheck [3] = true;
					break;
				case 8:
					mEquipCheck [4] = true;
					break;
				case 9:
					mEquipCheck [5] = true;
					break;

				}


				// Type 2 is checked before state, so a type-2 item always uses its bare img_name.
				// Otherwise state 8 adds a Right_ prefix and state 9 a Left_ prefix, and the Left_
				// prefix applies only to type 1.
				if (MetadataContainer.instance.EquipMetas [equip.id].type.Equals (2)) {
					string attachName = MetadataContainer.instance.EquipMetas [equip.id].img_name;
					// attachName -> Two_Sword
					AddSkinEntries (mySkeletonData.FindSkin (attachName), mySkin);


				} else if (equip.state.Equals (8)) {
					string attachName = MetadataContainer.instance.EquipMetas [equip.id].img_name;
                        string fullName = "Right_" + attachName;
					// fullName -> Right_Sword
					AddSkinEntries (mySkeletonData.FindSkin (fullName), mySkin);

				} else if (equip.state.Equals (9)) {
					if (MetadataContainer.instance.EquipMetas [equip.id].type.Equals (1)) {
						string attachName = MetadataContainer.instance.EquipMetas [equip.id].img_name;
						string fullName = "Left_" + attachName;
							// fullName -> Left_Sword
							AddSkinEntries (mySkeletonData.FindSkin (fullName), mySkin);

					} else {
						//temporary solve for shield
						string attachName = MetadataContainer.instance.EquipMetas [equip.id].img_name;
						AddSkinEntries (mySkeletonData.FindSkin (attachName), mySkin);
					}

				}else {
					string attachName = MetadataContainer.instance.EquipMetas [equip.id].img_name;
					AddSkinEntries (mySkeletonData.FindSkin (attachName), mySkin);
				}
			}
        }

		// Defaults are merged after the equipment, and AddSkinEntries overwrites matching keys. A
		// default would therefore replace an item's attachments in the same slot, and these flags
		// limit defaults to empty categories.
		if (!mEquipCheck [0]) {
			AddSkinEntries (mySkeletonData.FindSkin ("default"), mySkin);
		}
		if (!mEquipCheck [1]) {
			AddSkinEntries (mySkeletonData.FindSkin ("Armor_Default"), mySkin);
		}
		if (!mEquipCheck [2]) {
			AddSkinEntries (mySkeletonData.FindSkin ("Boots_Default"), mySkin);
		}
		if (!mEquipCheck [3]) {
			AddSkinEntries (mySkeletonData.FindSkin ("Glove_Default"), mySkin);
		}
		// Slots 4 and 5 both fall back to the Fist skin, so it may be merged twice; the second
		// merge writes the same entries again.
		if (!mEquipCheck [4]) {
			//fist
			AddSkinEntries (mySkeletonData.FindSkin ("Fist"), mySkin);
		}
		if (!mEquipCheck [5]) {
			//fist
			AddSkinEntries (mySkeletonData.FindSkin ("Fist"), mySkin);
		}
        // Then assign the generated skin bundle to the SkeletonAnimation and apply it
        Skeleton skeleton = skeletonAnimation.skeleton;
        // SetSkin followed by SetSlotsToSetupPose makes the slots show the new skin's attachments
        // at once. Apply then poses the skeleton with the current track.
        skeleton.SetSkin(mySkin);
        skeleton.SetSlotsToSetupPose();

        skeletonAnimation.state.Apply(skeleton);

            ApplyAnimation(userEquipList);

            // Resetting to None first makes changeState treat Idle as new. The idle loop therefore
            // restarts with the freshly chosen name even if the character was already idle.
            mCurrentState = Constant.CharacterState.None;
            changeState(Constant.CharacterState.Idle);

    }

    /// <summary> 누적 스킨팩 어태치먼트에 개별 어태치먼트 합성 함수 </summary>
    /// <param name="source"> 장비 아이템 's 스킨팩 </param>
    /// <param name="destination"> 누적 스킨팩 </param> 
    private void AddSkinEntries(Skin source, Skin destination)
    {
        // A null source, such as a name FindSkin did not find, is only logged and adds nothing.
        if(source != null)
        {
            Dictionary<Skin.AttachmentKeyTuple, Attachment> sourceAttachments = source.Attachments;
            Dictionary<Skin.AttachmentKeyTuple, Attachment> destinationAttachments = destination.Attachments;

            foreach (KeyValuePair<Skin.AttachmentKeyTuple, Attachment> entry in sourceAttachments)
            {
                // Indexer assignment overwrites an existing key, so a skin merged later wins for
                // that slot and attachment name.
                destinationAttachments[entry.Key] = entry.Value;
            }
        }
        else
        {
            Debug.Log("skin source is null");
        }
    }
    /// <summary> 아이템 장착 상태에 따른 애니메이션 값 교체 </summary>
    /// <param name="userEquipList"></param>
    private void ApplyAnimation(List<Equipment> userEquipList)
    {
        // Counts each state-8 item plus each state-9 item of type 1; eqRight keeps the last
        // state-8 item found.
        int twoHandCount = 0;
        Equipment eqRight = null;
        foreach (Equipment equip in userEquipList)
        {
			if (equip.state < 100) {
				if (equip.state.Equals (8)) {
					eqRight = equip;
					twoHandCount++;
				} 
				else if (equip.state.Equals (9) && 
					MetadataContainer.instance.EquipMetas [equip.id].type.Equals (1)) {
					twoHandCount++;
				}
			}
                
        }
		// With no state-8 item the Fist set is chosen, even if a state-9 item is present.
		if (eqRight == null) {
			mIdleAnim = "Idle_Fist";
			mWalkAnim = "Walk_Fist";
			mAttack1Anim = "Attack1_Fist";
			mAttack2Anim = "Attack2_Fist";
			Debug.Log ("Changed Anim - " + mIdleAnim + "," + mWalkAnim + "," + mAttack1Anim);
		} else {
			// A count of 2, for example one state-8 item plus one state-9 item of type 1, selects
			// the AllHand set.
			if (twoHandCount == 2) {
				mIdleAnim = "Idle_AllHand";
				mWalkAnim = "Walk_AllHand";
				mAttack1Anim = "Attack1_AllHand";
				mAttack2Anim = "Attack2_AllHand";
				Debug.Log ("Changed Anim - " + mIdleAnim + "," + mWalkAnim + "," + mAttack1Anim);
			} else {
				// The text before the first underscore names the set. For img_name "Sword_Blue"
				// this gives "Idle_Sword", "Walk_Sword", "Attack1_Sword" and "Attack2_Sword". A
				// name with no underscore is used whole.
				string positionSplit = MetadataContainer.instance.EquipMetas [eqRight.id].img_name;
				string[] posName = positionSplit.Split(new char[] {'_'});
				if (posName != null) {
					mIdleAnim = IDLE + posName [0];
					mWalkAnim = WALK + posName [0];
					mAttack1Anim = "Attack1_" + posName [0];
					mAttack2Anim = "Attack2_" + posName [0];
				}
			}
		}
    }

    private void changeState(Constant.CharacterState state)
    {

			// Returning early on the same state keeps a looping animation from restarting on every
			// call.
			if (mCurrentState.Equals (state))
				return;
			mCurrentState = state;

			// Only Idle and Walk set a looping animation on track 0; any other state updates
			// mCurrentState and leaves the animation as it is.
			switch (mCurrentState) {
			case Constant.CharacterState.Idle:
				spineAnimationState.SetAnimation (0, mIdleAnim, true);
				break;
			case Constant.CharacterState.Walk:
				spineAnimationState.SetAnimation (0, mWalkAnim, true);
				break;
			}
    }
}
