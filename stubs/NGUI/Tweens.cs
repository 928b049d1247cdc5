// Stand-in for the NGUI UI toolkit (Tasharen): tweens (UITweener, TweenAlpha, TweenPosition, TweenRotation)
// and frame animations (TypewriterEffect, UI2DSpriteAnimation, UISpriteAnimation). They advance with the
// engine's game time, one step per Update.
using UnityEngine;

// Plays from its start to its end over `duration` seconds, after `delay` seconds, then disables itself.
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay = 0f;

    float mFactor;
    bool mForward = true;
    bool mStarted;
    float mStartTime;

    // 0 at the start, 1 at the end.
    public float tweenFactor
    {
        get { return mFactor; }
    }

    public void PlayForward()
    {
        mForward = true;
        mStarted = false;
        enabled = true;
    }

    // Goes back to the start of the play direction and samples it.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mForward ? 0f : 1f;
        Sample(mFactor);
    }

    public void Sample(float factor)
    {
        OnUpdate(factor < 0f ? 0f : (factor > 1f ? 1f : factor));
    }

    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.delay = delay;
        comp.mForward = true;
        comp.mFactor = 0f;
        comp.mStarted = false;
        comp.enabled = true;
        return comp;
    }

    protected void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime)
            return;

        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor += mForward ? step : -step;
        bool finished = mForward ? mFactor >= 1f : mFactor <= 0f;
        if (finished)
            mFactor = mForward ? 1f : 0f;
        Sample(mFactor);
        if (finished)
            enabled = false;
    }

    protected static float Lerp(float from, float to, float factor)
    {
        return from + (to - from) * factor;
    }
}

// Tweens the alpha of the widget or panel on its object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float mAlpha = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect.alpha : mAlpha;
        }
        set
        {
            mAlpha = value;
            UIRect rect = GetComponent<UIRect>();
            if (rect != null)
                rect.alpha = value;
        }
    }

    protected override void OnUpdate(float factor)
    {
        value = Lerp(from, to, factor);
    }

    // Fades the object's alpha from its current value to `alpha` over `duration` seconds after `delay`.
    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration, delay);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f);
            comp.enabled = false;
        }
        return comp;
    }
}

// Tweens the object's local position.
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = new Vector3(Lerp(from.x, to.x, factor), Lerp(from.y, to.y, factor), Lerp(from.z, to.z, factor));
    }
}

// Tweens the object's local rotation between two sets of Euler angles.
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = Quaternion.Euler(Lerp(from.x, to.x, factor), Lerp(from.y, to.y, factor), Lerp(from.z, to.z, factor));
    }
}

// Types the text of the label on its object, charsPerSecond characters a second, from the moment it is enabled.
public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;

    string mFullText;
    float mShown;

    public bool isActive
    {
        get { return mFullText != null; }
    }

    protected void OnEnable()
    {
        mFullText = null;
        mShown = 0f;
    }

    protected void Update()
    {
        UILabel label = GetComponent<UILabel>();
        if (label == null)
            return;
        if (mFullText == null)
        {
            mFullText = label.text;
            mShown = 0f;
        }
        else if (label.text != mFullText.Substring(0, (int)mShown))
        {
            // The label was given a new text: type that one.
            mFullText = label.text;
            mShown = 0f;
        }
        mShown = System.Math.Min(mShown + charsPerSecond * Time.deltaTime, mFullText.Length);
        label.text = mFullText.Substring(0, (int)mShown);
        if ((int)mShown >= mFullText.Length)
        {
            mFullText = null;
            enabled = false;
        }
    }
}

// Shows frames one after another on the UI2DSprite of its object, framerate frames a second.
public class UI2DSpriteAnimation : MonoBehaviour
{
    public int framerate = 20;
    public bool loop = true;
    public Sprite[] frames;

    int mIndex;
    float mUpdate;

    public int frameIndex
    {
        get { return mIndex; }
    }

    public void ResetToBeginning()
    {
        mIndex = 0;
        mUpdate = 0f;
        ShowFrame();
    }

    void ShowFrame()
    {
        UI2DSprite sp = GetComponent<UI2DSprite>();
        if (sp != null && frames != null && mIndex < frames.Length)
            sp.sprite2D = frames[mIndex];
    }

    protected void Update()
    {
        if (frames == null || frames.Length == 0 || framerate <= 0)
            return;
        mUpdate += Time.deltaTime;
        float frameTime = 1f / framerate;
        while (mUpdate >= frameTime)
        {
            mUpdate -= frameTime;
            if (mIndex + 1 < frames.Length)
            {
                mIndex++;
            }
            else if (loop)
            {
                mIndex = 0;
            }
            else
            {
                enabled = false;
                break;
            }
        }
        ShowFrame();
    }
}

// Plays the atlas sprites whose names start with namePrefix on the UISprite of its object. The atlas holds
// no sprite list here, so there are no frames to show; ResetToBeginning goes back to frame 0.
public class UISpriteAnimation : MonoBehaviour
{
    public int framerate = 30;
    public bool loop = true;
    public string namePrefix = "";

    int mIndex;

    public int frameIndex
    {
        get { return mIndex; }
    }

    public void ResetToBeginning()
    {
        mIndex = 0;
    }
}
