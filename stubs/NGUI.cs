// Stand-in for the NGUI widgets the game uses. Nothing is drawn: the widgets only hold what the
// game sets on them, and input (OnPress, OnDrag, OnClick) is delivered by the host with
// GameObject.SendMessage, as NGUI's camera would.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
	public int depth;
	public Color color = Color.white;

	// Nothing is drawn, so there is nothing to refresh.
	public void MarkAsChanged()
	{
	}

	// Sizing to the atlas's pixels needs the art, which is not here; the scale stays as set.
	public void MakePixelPerfect()
	{
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}
