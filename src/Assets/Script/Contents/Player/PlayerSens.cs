/*
 * Forwards whatever a trigger sensor touches to the player through StageMng, with the kind of
 * report chosen by the sensor's Distance. Distance 1 sends adjacent reports through
 * UpdateSituation and also handles map and light triggers, -1 and -2 send only tiles through
 * UpdateBackSituation, and any other value sends tiles, monsters and stuff through
 * UpdateDistSituation together with the Distance value.
 */
using UnityEngine;
using System;

public class PlayerSens : MonoBehaviour {
    /// <summary>
    /// Selects the branch in OnTriggerEnter2D: 1, then -1 or -2, then every other value.
    /// </summary>
    public int Distance;
    public Constant.Direction Direct;
    private Vector3 mDestPos;

    // Player 감지 시작하여 정보값 넘겨주는 부분 PlayerCtrl에서 사용자에 대한 정보값 처리
    void OnTriggerEnter2D(Collider2D col) {

        if (Distance == 1) {
            // The tag text is parsed into Constant.Tags ignoring case; a tag with no matching enum
            // name makes Enum.Parse throw ArgumentException.
            switch ((Constant.Tags)Enum.Parse(typeof(Constant.Tags), col.tag, true)) {

                case Constant.Tags.Tile:
                    // The target position is the collider's transform position plus its offset,
                    // e.g. (3,2,0) with offset (0.5,0) gives (3.5,2,0); the origin is the sensor's
                    // parent, so this sensor sits directly under the player object.
                    StageMng.instance.Player.UpdateSituation(transform.parent.transform.position, Direct, col.tag, col.transform.position + (Vector3)col.offset, col.GetComponentsInChildren<IAction>());
                    break;

                case Constant.Tags.Monster:
                case Constant.Tags.Stuff:
                case Constant.Tags.Block:
                    StageMng.instance.Player.UpdateSituation(transform.parent.transform.position, Direct, col.tag, col.transform.position + (Vector3)col.offset, col.GetComponentsInChildren<IAction>());
                    break;

                case Constant.Tags.Map:
                    StageMng.instance.ChangeCenterPos(col.transform.position);
                    break;

                case Constant.Tags.Light:
                    // Light sets the player's Z layer to 2 on entry, and OnTriggerExit2D sets it
                    // back to 0.
                    StageMng.instance.Player.UpdateZPos(2); // sorting layer change
                    break;

                case Constant.Tags.Unknown:
                case Constant.Tags.Interaction:
                    StageMng.instance.Player.UpdateSituation(transform.parent.transform.position, Direct, col.tag, col.transform.position + (Vector3)col.offset, col.GetComponentsInChildren<IAction>());
                    break;

                // Untagged colliders and other sensors are ignored, so sensors do not report each
                // other.
                case Constant.Tags.Untagged:
                case Constant.Tags.Sens:
                    break;
            }
        } else if (Distance == -1 || Distance == -2) {
            if ((Constant.Tags)Enum.Parse(typeof(Constant.Tags), col.tag, true) == Constant.Tags.Tile) {
                // Only tiles are reported on this side, and no actions are passed.
                StageMng.instance.Player.UpdateBackSituation(transform.parent.transform.position, Direct, col.tag, col.transform.position + (Vector3)col.offset, null);
            }
        } else {
            switch ((Constant.Tags)Enum.Parse(typeof(Constant.Tags), col.tag, true)) {

                case Constant.Tags.Tile:
                    // The origin is the grandparent's position here, one level higher than the
                    // adjacent sensor uses; tile reports carry no actions.
                    StageMng.instance.Player.UpdateDistSituation(transform.parent.parent.transform.position, Direct, col.tag, col.transform.position + (Vector3)col.offset, null, Distance);
                    break;

                case Constant.Tags.Monster:
                case Constant.Tags.Stuff:
                    StageMng.instance.Player.UpdateDistSituation(transform.parent.parent.transform.position, Direct, col.tag, col.transform.position + (Vector3)col.offset, col.GetComponentsInChildren<IAction>(), Distance);
                    break;
            }
        }
    }

    void OnTriggerExit2D(Collider2D col) {
        if (Distance == 1) {
            // Only the adjacent sensor undoes the Light change, matching the only branch that set
            // it.
            switch ((Constant.Tags)Enum.Parse(typeof(Constant.Tags), col.tag, true)) {
                case Constant.Tags.Light:
                    StageMng.instance.Player.UpdateZPos(0);
                    break;
            }
        }
    }
}
