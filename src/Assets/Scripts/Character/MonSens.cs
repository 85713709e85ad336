/*
 * Forwards each trigger contact with an object-like tag to the parent MonCtrl. It passes the
 * collider's transform, tag, centre (position plus offset) and IAction components; untagged, map,
 * light and sensor contacts are ignored.
 */
using UnityEngine;

public class MonSens : MonoBehaviour 
{
	private void OnTriggerEnter2D(Collider2D col)
	{
		Constant.Tags tagValue = (Constant.Tags)System.Enum.Parse (typeof(Constant.Tags), col.tag, true);

		switch (tagValue) 
		{
        case Constant.Tags.Interaction:
		case Constant.Tags.Tile:
		case Constant.Tags.Monster:
		case Constant.Tags.Stuff:
		case Constant.Tags.Block:
		case Constant.Tags.Unknown:
			//bug fix Tag가 멋대로 바뀜

			GetComponentInParent<MonCtrl>().UpdateMonSituation(col.transform, col.tag, 
				(Vector2)col.transform.position + col.offset, col.GetComponentsInChildren<IAction>());
			break;
		case Constant.Tags.Untagged:
		case Constant.Tags.Undefined:
        case Constant.Tags.Map:
        case Constant.Tags.Light:
        case Constant.Tags.Sens:
			break;
		}
	}
}
