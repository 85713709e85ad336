/*
 * Collects the first three tile colliders, other than its parent, that enter this trigger after
 * each enable, and on the third spawns a MonsterVirtual prefab on each, tied to the parent's
 * MonCtrl; CleanTiles resets those tiles' tags to Tile.
 */
using System;
using UnityEngine;
public class MonBigSens : MonoBehaviour
{
    private int mIdx;
    /// <summary>
    /// OnEnable resets only the count, so old entries remain until overwritten.
    /// </summary>
    private GameObject[] mTargetTiles;

    void Awake()
    {
        mIdx = 0;
        mTargetTiles = new GameObject[3];
    }

    void OnEnable()
    {
        mIdx = 0;
    }


    void OnTriggerEnter2D(Collider2D col)
    {
        // Parsing ignores case; a tag with no Constant.Tags name makes Enum.Parse throw.
        switch ((Constant.Tags)Enum.Parse(typeof(Constant.Tags), col.tag, true))
        {
            case Constant.Tags.Tile:
                if (col.gameObject.Equals(transform.parent.gameObject) != true)
                {
                    if(mIdx < 3)
                        mTargetTiles[mIdx] = col.gameObject;
                    // The count keeps rising past 3, so the spawn fires exactly once per enable.
                    mIdx++;
                    if (mIdx == 3)
                    {
                        spawnVirtualMon();
                    }
                }
                break;
            case Constant.Tags.Monster:
            case Constant.Tags.Stuff:
                break;
            case Constant.Tags.Map:
                break;
        }
    }


    private void spawnVirtualMon()
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject monsterObj = (GameObject)Instantiate(Resources.Load("MonsterVirtual"), mTargetTiles[i].transform.position, new Quaternion(), mTargetTiles[i].transform);
            monsterObj.name = "monVirtual";
            monsterObj.GetComponent<MonVirtualCtrl>().SetMonCtrl(this.transform.parent.GetComponent<MonCtrl>());
        }
    }

    public void CleanTiles()
    {
        for (int i = 0; i < 3; i++)
        {
            if (mTargetTiles != null && mTargetTiles[i] != null)
                mTargetTiles[i].tag = Constant.Tags.Tile.ToString();
        }
    }
}
