/*
 * A short-lived trigger that counts the tiles it overlaps and destroys itself after one second. On
 * the second tile contact, it deactivates every transform under its parent whose name contains
 * "UnderGround".
 */
using UnityEngine;
using System;

public class TileEditDetectorCtrl : MonoBehaviour {

  private int mCount;

  void OnTriggerEnter2D(Collider2D col) {
    if (col.tag.Equals(Constant.Tags.Tile.ToString())) {
      mCount++;

      // Equality rather than >= means the deactivation runs once, on the second tile only.
      if (mCount == 2) {
        deleteUnderground();
      }
    }
  }

  void Awake() {
    mCount = 0;
    Destroy(gameObject, 1f);
  }

  private void deleteUnderground() {
    // GetComponentsInChildren also returns the parent's own transform, so the parent is matched
    // too if its name qualifies.
    Transform[] children = transform.parent.GetComponentsInChildren<Transform>();
    foreach (Transform child in children) {
      if (child.name.Contains("UnderGround")) {
        child.gameObject.SetActive(false);
      }
    }
  }

}
