/*
 * Forwards NGUI click and press events from this object to a receiver GameObject as named
 * messages, passing itself as the argument. If no receiver is assigned, Start polls by name until
 * one exists and then sends OnCreate. Those message names match the hooks that EventManager
 * declares.
 */
using UnityEngine;
using System.Collections;

public class ClickEventReceiver : MonoBehaviour
{
    // 보낼 오브젝트
    public GameObject Reciver;

    //루트 오브젝트 이름
    private string RootName = string.Empty;

    //수신자가 있을때만 보냄
    private void _SendMessage(string messageName)
    {
        if (Reciver == null)
        {
            Debug.LogWarning("Not Find Reciver:" + name);
            return;
        }

        // SendMessage passes this gameObject, which fits handlers that take a GameObject, such as
        // EventManager's hooks.
        Reciver.SendMessage(messageName, gameObject);
    }

    void Awake()
    {
    }

    IEnumerator Start()
    {
        if (Reciver == null)
        {
            // Retries every 0.03 seconds with no limit, so OnCreate is sent only once an object
            // named "GUI@" plus RootName exists.
            for (; ; )
            {
                Reciver = GameObject.Find("GUI@" + RootName);
                if (Reciver != null)
                {
                    break;
                }
                yield return new WaitForSeconds(0.03f);
            }
        }

        _SendMessage("OnCreate");
    }

    void OnClick()
    {
        _SendMessage("OnClick");
    }

    void OnPress(bool isPressed)
    {
        // A disabled component still forwards OnClick but drops press and release.
        if (enabled)
        {
            if (isPressed)
            {
                _SendMessage("OnPress");
            }
            else
            {
                _SendMessage("OnRelease");
            }
        }
    }

    void OnActivate()
    {
    }
}
