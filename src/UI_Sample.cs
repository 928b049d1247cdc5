/*
 * Provides a lazily found static Instance, a Start that calls Init and then InitUI, and an OnClick
 * that takes the clicked GameObject in the form ClickEventReceiver delivers it.
 */
using UnityEngine;

public class UI_Sample : MonoBehaviour
{
    private static UI_Sample instance;
    /// <summary>
    /// The first access searches the scene and caches the result. If nothing is found, it logs an
    /// error and returns null, and the next access searches again.
    /// </summary>
    public static UI_Sample Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UI_Sample)) as UI_Sample;

                if (instance != null)
                {
                    Debug.Log(instance.name + "(GameObject) instance found.");
                }
                else
                {
                    Debug.LogError(typeof(UI_Sample) + "(GameObject) instance not found.");
                }
            }
            return instance;
        }
    }

    enum State
    {
    }

    State state;

    int _idx;

    // Use this for initialization
    void Start()
    {
        Init();
        InitUI();
    }

    void Init()
    {
    }

    void InitUI()
    {
    }

    void OnClick(GameObject gui)
    {
        // Clicks from objects with an empty name return here, before the name checks below.
        if (gui.name == string.Empty)
        {
            return;
        }

        if (gui.name == string.Empty)
        {
        }
        else if (gui.name.Contains("asdf"))
        {
        }
    }

    void StartRequest_Name()
    {
    }

    public GameObject go;
}
