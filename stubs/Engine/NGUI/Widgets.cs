// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UIAtlas, UIPanel), written from the game's calls.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public int absolute;
	}
	public AnchorPoint bottomAnchor = new AnchorPoint();
}

public class UIWidget : UIRect
{
	[SerializeField] Color mColor = Color.white;
	public int depth, height;
	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UIBasicSprite : UIWidget
{
	/// <summary>
	/// Lacks NGUI's Horizontally and Both, so Vertically equals 1.
	/// </summary>
	public enum Flip { Nothing, Vertically }
	public Flip flip;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName = "";
}

public class UIAtlas : MonoBehaviour { }

public class UIPanel : UIRect
{
	public int depth;
}
