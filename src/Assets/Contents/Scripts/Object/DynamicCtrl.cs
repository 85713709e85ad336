/*
 * Picks a tile to hold a portal. Activate moves this trigger, clears the candidate slots and
 * enables the collider. For one second, overlapping tiles that have no StuffPointCtrl or
 * MonPointCtrl child are recorded. createDetector then asks StageMng to show the portal on a
 * random candidate, or calls SetPortalRetryStep(5) when there are none.
 */
using UnityEngine;

public class DynamicCtrl : MonoBehaviour {
  private GameObject[] mCandidateTiles;
  private BoxCollider2D mCollider;
  private int mIdx;

  void Awake() {
    mCollider = GetComponent<BoxCollider2D>();
    mCollider.enabled = false;
    mCandidateTiles = new GameObject [15];
  }

  void OnTriggerEnter2D(Collider2D col) {
    Constant.Tags tagValue = (Constant.Tags)System.Enum.Parse(typeof(Constant.Tags), col.tag, true);
    switch (tagValue) {
      case Constant.Tags.Tile:
        if (col.gameObject.GetComponentInChildren<StuffPointCtrl>() == null &&
          col.gameObject.GetComponentInChildren<MonPointCtrl>() == null) {
          // Slots fill from index 0 with no gaps. A sixteenth qualifying tile would go past the
          // 15-slot array.
          mCandidateTiles[mIdx] = col.gameObject;
          ++mIdx;
        }
        break;
      default : break;
    }
  }

  public void Activate(Vector3 position) {
    transform.position = position;
    mIdx = 0;
    for (int i=0; i<15; i++) {
      mCandidateTiles[i] = null;
    }
    mCollider.enabled = true;
    Invoke("createDetector", 1f);
  }

  private void createDetector() {
    if(mCandidateTiles[0] == null) {
      DataMng.instance.SetPortalRetryStep(5);
    } else {
      int count=0;
      // Counting stops at the first empty slot. With 3 recorded tiles, count is 3 and Range(0, 3)
      // returns 0, 1 or 2.
      for (int i=0; i<15; i++) {
        if (mCandidateTiles[i] == null) {
          break;
        }
        ++count;
      }
      int j = UnityEngine.Random.Range(0, count);
      StageMng.instance.ShowPortal(mCandidateTiles[j]);
    }
    mCollider.enabled = false;
  }

}
