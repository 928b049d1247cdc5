// Stand-in for the NGUI UI toolkit (Tasharen): the widgets (UIRect, UIWidget, sprites, labels, textures,
// UIPanel, UIAtlas). Nothing draws: each widget keeps the state the game gives it (serialized as NGUI does,
// so Instantiate copies it).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    // One side of a widget's anchoring: the target transform, a relative point on it (0..1) and a pixel offset.
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void Set(Transform target, float relative, int absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = absolute;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    // Anchors all four sides to the object, so the rect fills it.
    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, 0);
        rightAnchor.Set(t, 1f, 0);
        bottomAnchor.Set(t, 0f, 0);
        topAnchor.Set(t, 1f, 0);
    }
}

public class UIWidget : UIRect
{
    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] Texture mTexture;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor = new Color(mColor.r, mColor.g, mColor.b, value); }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public virtual Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    // Would size the widget to its image's pixels; there are no pixels here.
    public virtual void MakePixelPerfect()
    {
    }
}

public abstract class UIBasicSprite : UIWidget
{
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }
}

// A sprite out of an atlas, named by spriteName.
public class UISprite : UIBasicSprite
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
}

// A widget showing a Unity Sprite.
public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D { get; set; }

    public override Texture mainTexture
    {
        get { return sprite2D != null ? sprite2D.texture : base.mainTexture; }
        set { base.mainTexture = value; }
    }
}

// A widget showing a texture (mainTexture).
public class UITexture : UIBasicSprite
{
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    // Colour of the outline or shadow.
    public Color effectColor = Color.black;
}

// A sprite atlas; the images are not loaded.
public class UIAtlas : MonoBehaviour
{
}

// Holds widgets and clips them to baseClipRegion (centre x, y and size z, w; a zero size = no clipping).
public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;

    public Vector4 baseClipRegion;
    public Vector2 clipOffset { get; set; }

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    // The size of the clip region, or the screen when the panel does not clip.
    public Vector2 GetViewSize()
    {
        if (baseClipRegion.z > 0f && baseClipRegion.w > 0f)
            return new Vector2(baseClipRegion.z, baseClipRegion.w);
        return new Vector2(Screen.width, Screen.height);
    }
}
