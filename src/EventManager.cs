/*
 * Declares empty virtual handlers for the messages that ClickEventReceiver sends (OnCreate,
 * OnClick, OnPress, OnRelease, OnActivate), for screens to override.
 */
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public virtual void OnCreate(GameObject gui)
    {
    }

    public virtual void OnClick(GameObject gui)
    {
    }

    public virtual void OnPress(GameObject gui)
    {
    }

    public virtual void OnRelease(GameObject gui)
    {
    }

    public virtual void OnActivate(GameObject gui)
    {
    }
}

/// <summary>
/// Repeats the same empty hooks on the iGoSingleTone base, so a singleton screen can receive those
/// messages too.
/// </summary>
public class EventManagerSingleTone<T> : iGoSingleTone<T> where T : iGoSingleTone<T>
{
    #region EventManager
    public virtual void OnCreate(GameObject gui)
    {
    }

    public virtual void OnClick(GameObject gui)
    {
    }

    public virtual void OnPress(GameObject gui)
    {
    }

    public virtual void OnRelease(GameObject gui)
    {
    }

    public virtual void OnActivate(GameObject gui)
    {
    }
    #endregion
}
