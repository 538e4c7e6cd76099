// Stands in for the NGUI widget kit's widgets, panels and layout (UIWidget, UILabel, UISprite, UITexture, UIPanel, UIGrid, UITable, UIAnchor, drag panels).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// Widgets snap to whole pixels.
	public virtual void MakePixelPerfect ()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			if (value == mText) return;
			mText = value;
			// NGUI's label renders the text; this one only prints each change to the host.
			if (!gameObject.isPrefab) Host.Print("label " + Host.PathOf(gameObject) + ": " + value);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	[SerializeField] float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	[SerializeField] Shader mShader;

	public Shader shader
	{
		get { if (mShader == null) mShader = new Shader(); return mShader; }
		set { mShader = value; }
	}
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;
	public bool repositionNow;

	protected void Update ()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	/// <summary>
	/// NGUI's UIGrid follows its arrangement, cell width and per-line limit; this one always stacks
	/// the active children in one column.
	/// </summary>
	public void Reposition ()
	{
		Column(transform, cellHeight);
	}

	// Active children, in order, one under another.
	internal static void Column (Transform root, float height)
	{
		int i = 0;
		foreach (Transform t in root)
		{
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(0f, 0f - height * i++, t.localPosition.z);
		}
	}
}

public class UITable : MonoBehaviour
{
	public float cellHeight = 100f;
	public bool repositionNow;

	protected void Update ()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	public void Reposition ()
	{
		UIGrid.Column(transform, cellHeight);
	}
}

public class UIAnchor : MonoBehaviour { }
public class UIDragPanelContents : MonoBehaviour { }
public class UIDraggablePanel : MonoBehaviour { }
