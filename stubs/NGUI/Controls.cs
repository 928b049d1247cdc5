// Stand-in for the NGUI UI toolkit (Tasharen): the controls (buttons, progress bars and sliders,
// toggles, input fields) and the EventDelegate / BetterList helpers they use.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// NGUI's list type; enumeration goes by index, so the list may change while it is walked.
public class BetterList<T>
{
    readonly List<T> mList = new List<T>();

    public int size
    {
        get { return mList.Count; }
    }

    public T this[int i]
    {
        get { return mList[i]; }
        set { mList[i] = value; }
    }

    public void Add(T item)
    {
        mList.Add(item);
    }

    public bool Remove(T item)
    {
        return mList.Remove(item);
    }

    public bool Contains(T item)
    {
        return mList.Contains(item);
    }

    public void Clear()
    {
        mList.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < mList.Count; ++i)
            yield return mList[i];
    }
}

// A call of a method by name on a MonoBehaviour, with stored parameter values (set up in the inspector in NGUI).
public class EventDelegate
{
    public class Parameter
    {
        public Object obj;

        public Parameter()
        {
        }

        public Parameter(Object obj)
        {
            this.obj = obj;
        }

        public object value
        {
            get { return obj; }
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters = new Parameter[0];
    MethodInfo mMethod;

    public EventDelegate()
    {
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        mMethod = FindMethod(target, methodName);
        mParameters = new Parameter[mMethod != null ? mMethod.GetParameters().Length : 0];
    }

    public MonoBehaviour target
    {
        get { return mTarget; }
    }

    public string methodName
    {
        get { return mMethodName; }
    }

    public Parameter[] parameters
    {
        get { return mParameters; }
    }

    static MethodInfo FindMethod(MonoBehaviour target, string methodName)
    {
        if ((object)target == null || string.IsNullOrEmpty(methodName))
            return null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name == methodName)
                    return m;
            }
        }
        return null;
    }

    // Calls the method with the parameter values; false if the target is gone or has no such method.
    public bool Execute()
    {
        if (mTarget == null)
            return false;
        if (mMethod == null)
            mMethod = FindMethod(mTarget, mMethodName);
        if (mMethod == null)
            return false;
        object[] args = new object[mMethod.GetParameters().Length];
        for (int i = 0; i < args.Length && i < mParameters.Length; ++i)
            args[i] = mParameters[i] != null ? mParameters[i].value : null;
        mMethod.Invoke(mTarget, BindingFlags.DoNotWrapExceptions, null, args, null);
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
            return;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null)
                list[i].Execute();
        }
    }
}

public class UIWidgetContainer : MonoBehaviour
{
}

// Tints the widget on its object by state.
public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.gray;

    bool mHasDefault;
    Color mDefaultColor;
    State mState = State.Normal;

    public State state
    {
        get { return mState; }
    }

    // The widget's colour in the normal state; at first the colour the widget has.
    public Color defaultColor
    {
        get
        {
            if (!mHasDefault)
            {
                UIWidget w = GetComponent<UIWidget>();
                mDefaultColor = w != null ? w.color : Color.white;
                mHasDefault = true;
            }
            return mDefaultColor;
        }
        set
        {
            mDefaultColor = value;
            mHasDefault = true;
            if (mState == State.Normal)
                ApplyColor();
        }
    }

    public virtual void SetState(State state, bool instant)
    {
        mState = state;
        ApplyColor();
    }

    void ApplyColor()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w == null)
            return;
        switch (mState)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = defaultColor; break;
        }
    }
}

// A button: its normal sprite (atlas name or Unity Sprite) is shown on the sprite of its object.
public class UIButton : UIButtonColor
{
    string mNormalSprite;
    Sprite mNormalSprite2D;

    public string normalSprite
    {
        get
        {
            if (mNormalSprite == null)
            {
                UISprite sp = GetComponent<UISprite>();
                if (sp != null)
                    return sp.spriteName;
            }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            UISprite sp = GetComponent<UISprite>();
            if (sp != null)
                sp.spriteName = value;
        }
    }

    public Sprite normalSprite2D
    {
        get
        {
            if (mNormalSprite2D == null)
            {
                UI2DSprite sp = GetComponent<UI2DSprite>();
                if (sp != null)
                    return sp.sprite2D;
            }
            return mNormalSprite2D;
        }
        set
        {
            mNormalSprite2D = value;
            UI2DSprite sp = GetComponent<UI2DSprite>();
            if (sp != null)
                sp.sprite2D = value;
        }
    }
}

// A bar with a value from 0 to 1. A change of value calls onChange with UIProgressBar.current set to the bar.
public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = value < 0f ? 0f : (value > 1f ? 1f : value);
            if (v == mValue)
                return;
            mValue = v;
            UIProgressBar previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}

// A check box or tab. Toggles of the same group (other than 0) are exclusive: turning one on turns the others off.
public class UIToggle : UIWidgetContainer
{
    // The enabled toggles.
    public static BetterList<UIToggle> list = new BetterList<UIToggle>();
    // The toggle whose onChange is running.
    public static UIToggle current;

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set { Set(value, true); }
    }

    public static UIToggle GetActiveToggle(int group)
    {
        for (int i = 0; i < list.size; ++i)
        {
            UIToggle t = list[i];
            if (t != null && t.group == group && t.mIsActive)
                return t;
        }
        return null;
    }

    // Sets the state; with notify, onChange runs with UIToggle.current set to this toggle.
    public void Set(bool state, bool notify = true)
    {
        if (mIsActive == state)
            return;
        if (state && group != 0)
        {
            for (int i = 0; i < list.size; ++i)
            {
                UIToggle t = list[i];
                if (t != null && t != this && t.group == group && t.mIsActive)
                    t.Set(false, notify);
            }
        }
        mIsActive = state;
        if (!notify)
            return;
        UIToggle previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }

    protected void OnEnable()
    {
        for (int i = list.size - 1; i >= 0; --i)
        {
            if (list[i] == null)
                list.Remove(list[i]);
        }
        if (!list.Contains(this))
            list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }
}

// A text field. Its value is shown on its label (the UILabel on the object or below it); an empty value shows
// the label's first text.
public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] string mValue = "";
    [SerializeField] string mDefaultText;

    public bool isSelected { get; set; }

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label == null)
                label = GetComponent<UILabel>() ?? GetComponentInChildren<UILabel>();
            if (label == null)
                return;
            if (mDefaultText == null)
                mDefaultText = label.text;
            label.text = mValue.Length > 0 ? mValue : mDefaultText;
        }
    }

    public void RemoveFocus()
    {
        isSelected = false;
    }
}
