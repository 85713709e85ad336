/*
 * Rebuilds the player's Spine skin from the equipped items whenever equipment or user data
 * changes, then tells DataMng the skin is ready. GenerateSkin merges the skin of each equipped
 * item into one new Skin, adds a default skin for each of six slots nothing filled, applies the
 * result to the skeleton, and records two-hand and both-hand flags on DataMng for others to read.
 * GenerateSkin reads skeletonAnimation, which Start caches before its first call.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class PlayerSkinCtrl : MonoBehaviour, IObserver {
    protected SkeletonAnimation skeletonAnimation;
    protected Skin mySkin;
    protected int currentSword;
    protected int currentEyes;


    /// <summary>
    /// One flag per slot: 0 weapon, 1 armor, 2 boots, 3 gloves, 4 right hand, 5 left hand; a slot
    /// left false gets its default skin.
    /// </summary>
    private bool[] mEquipCheck = new bool[6];

    // Use this for initialization
    void Awake () {
        DataMng.instance.AddObserver(this);                 // Observer 등록
    }

    void Start() {
        skeletonAnimation = GetComponent<SkeletonAnimation>();      // 플레이어가 바로 SkeletonAnimation을 참조함.
        GenerateSkin();
    }
	

	void OnDestroy () {
        DataMng.instance.RemoveObserver(this);              // Observer 지움
    }
	

	void Update () {
	}


    void GenerateSkin() {
        mySkin = null;
        // A fresh skin on each call, so attachments from items taken off since the last build do
        // not carry over.
        mySkin = new Skin("My Generated Skin");
        var sd = skeletonAnimation.skeletonDataAsset.GetSkeletonData(false);

        // Slot flags and the DataMng hand flags are cleared first, so an item removed since the
        // last call stops counting.
        for (int i = 0; i < 6; i++) mEquipCheck[i] = false;
        DataMng.instance.SetIsBothhand(false);
        DataMng.instance.SetIsTwohand(false);

        // UserData의 장착아이템 목록을 읽어 Skin에 적용하는 부분.
        foreach (Equipment e in UserdataContainer.instance.Equip) {
            // Only a state below 100 counts as equipped.
            if (e.state < 100) {

                // Slot별 bool값 활성화
                switch (MetadataContainer.instance.EquipMetas[e.id].category) {
                    // Category 4 sets index 2 and category 3 sets index 3; any other category sets
                    // no flag and so never suppresses a default.
                    case 1:     // 무기
                        mEquipCheck[0] = true;
                        break;
                    case 2:     // 방어구
                        mEquipCheck[1] = true;
                        break;
                    case 4:     // 장화
                        mEquipCheck[2] = true;
                        break;
                    case 3:     // 장갑
                        mEquipCheck[3] = true;
                        break;
                    case 8:     // 오른손
                        mEquipCheck[4] = true;
                        break;
                    case 9:     // 왼손
                        mEquipCheck[5] = true;
                        break;
                }


                // 무기의 경우 type이 1 or 2일 수 있어서 비교해봐야 함!
                if (MetadataContainer.instance.EquipMetas[e.id].type.Equals(2)) {
                    // A type-2 item uses its img_name as it is and sets the two-hand flag,
                    // whatever its state.
                    string img_name = MetadataContainer.instance.EquipMetas[e.id].img_name;
                    DataMng.instance.SetIsTwohand(true);
                    AddSkinEntries(sd.FindSkin(img_name), mySkin);
                } else {
                    if (e.state.Equals(8)) {
                        // State 8 takes the Right_ variant of the item's skin.
                        string img_name = "Right_" + MetadataContainer.instance.EquipMetas[e.id].img_name;
                        AddSkinEntries(sd.FindSkin(img_name), mySkin);
                    }
                    else if (e.state.Equals(9)) {
                        // 무기의 type이 1인 경우는 양손일 수 있으니 비교해서 한손에 같은 이미지 2개를 입힘
                        if (MetadataContainer.instance.EquipMetas[e.id].type.Equals(1)) {
                            // For example img_name "Sword" becomes "Left_Sword", and the both-hand
                            // flag is set.
                            string img_name = "Left_" + MetadataContainer.instance.EquipMetas[e.id].img_name;
                            DataMng.instance.SetIsBothhand(true);
                            AddSkinEntries(sd.FindSkin(img_name), mySkin);
                        } else {    // 무기의 type이 1이 아니면 비교없이 넣어도 됨.
                            string img_name = MetadataContainer.instance.EquipMetas[e.id].img_name;
                            AddSkinEntries(sd.FindSkin(img_name), mySkin);
                        }
                    }
                    else
                    {
                        string img_name = MetadataContainer.instance.EquipMetas[e.id].img_name;
                        AddSkinEntries(sd.FindSkin(img_name), mySkin);
                    }
                }
            }
        }

        // Defaults are added after the equipped skins, and only for slots that stayed false;
        // because AddSkinEntries overwrites keys, a default sharing a key with an earlier skin
        // replaces it.
        if (!mEquipCheck[0]) {
            AddSkinEntries(sd.FindSkin("default"), mySkin);         // 무기
        }
        if (!mEquipCheck[1]) {
            AddSkinEntries(sd.FindSkin("Armor_Default"), mySkin);   // 방어구
        }
        if (!mEquipCheck[2]) {
            AddSkinEntries(sd.FindSkin("Boots_Default"), mySkin);   // 장화
        }
        if (!mEquipCheck[3]) {
            AddSkinEntries(sd.FindSkin("Glove_Default"), mySkin);   // 장갑
        }
        if (!mEquipCheck[4]) {
            AddSkinEntries(sd.FindSkin("Fist"), mySkin);            // 오른손
        }
        if (!mEquipCheck[5]) {
            AddSkinEntries(sd.FindSkin("Fist"), mySkin);            // 왼손
        }

        // 만든 Skin을 플레이어에게 입힘
        var skeleton = skeletonAnimation.skeleton;
        skeleton.SetSkin(mySkin);
        // Resetting slots to the setup pose makes them take the new skin's attachments, and Apply
        // then poses the skeleton from the running animation again.
        skeleton.SetSlotsToSetupPose();
        skeletonAnimation.state.Apply(skeleton);

        // This class ignores Item_Equip_Skin_Finish in its OnNotify, so the notice does not start
        // another rebuild here.
        DataMng.instance.Notify(Constant.DataEvent.Item_Equip_Skin_Finish);
    }

    // 참조하는 스킨적용 메소드
    static void AddSkinEntries(Skin source, Skin destination) {
        // FindSkin gives null for a name the skeleton data lacks; that skin is logged and skipped,
        // leaving destination unchanged.
        if (source != null) {
            var sourceAttachments = source.Attachments;
            var destinationAttachments = destination.Attachments;

            // An entry whose key is already in destination is replaced, so the last skin added for
            // a key wins.
            foreach (var entry in sourceAttachments) destinationAttachments[entry.Key] = entry.Value;
        }
        else
            Debug.Log("skin source is null");
    }

    //=========================================================================== IObserver 구현부
    public void OnNotify(Constant.DataEvent e) {
        // The same three events that make PlayerMiniCtrl reload its animations rebuild the skin
        // here.
        switch (e) {
            case Constant.DataEvent.None:
            case Constant.DataEvent.Loading_User_Finish:
            case Constant.DataEvent.Item_Equip_Finish:
                GenerateSkin();
                break;
        }
    }
}
