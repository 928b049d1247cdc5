/*
 * Drives the charge popup. A static accessor finds the popup in the scene. UpdateUI marks the
 * package tabs of bought SKUs. OnClick selects the second tab, or runs a charge. A charge picks a
 * chargeTable row from the button name, checks its price with WealthInfo, adds the charged wealth
 * to PDataBase and shows a notice popup.
 */
using UnityEngine;
using FenbeNia;

public partial class UI_puCharge : MonoBehaviour
{
    private static UI_puCharge instance;

    private State state = State.init;

    private int _idx;
    public GameObject go;
    // Use this for initialization

    public static UI_puCharge Instance
    {
        get
        {
            // The scene is searched only while the cached reference is null; a destroyed object
            // also compares equal to null in Unity, which triggers a new search.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UI_puCharge)) as UI_puCharge;
                if (instance != null)
                {
                    Debug.Log(instance.name + "(GameObject) instance found.");
                }
                else
                {
                    Debug.LogError(typeof(UI_puCharge) + "(GameObject) instance not found.");
                }
            }
            return instance;
        }
    }

    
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
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Loops over the bought SKUs; the tab of SKU n is "puChargeTab0Pkg" + n.
        foreach (int i in PDataBase.buyPkg.Keys) {
            if (PDataBase.buyPkg.ContainsKey((Enums.SKU)i)) {
                GameObject found = GameObject.Find("puChargeTab0Pkg" + i);
                // GameObject.Find only returns active objects, so tabs that are inactive or not in
                // the scene are skipped.
                if (!found) continue;
                Transform tmp = found.transform;
                // A bought package's tab shows child 0 and hides child 1.
                tmp.GetChild(0).gameObject.SetActive(true);
                tmp.GetChild(1).gameObject.SetActive(false);
            }
        }
    }
    void OnClick(GameObject gui)
    {
        if (gui.name == "")
        {
            return;
        }
        else if (gui.name == "tab2")
        {
            foreach (UIToggle item in UIToggle.list)
            {
                // Selects the first toggle in group 10 named "tab2", then refreshes the package
                // tabs.
                if (item.group == 10 && item.name == "tab2")
                {
                    item.value = true;
                    break;
                }
            }
            UpdateUI();
        }
        else
        {
            if (gui.name == "")
            {
            }
            else
            {
                if (gui.name.Contains("charge"))
                {
                    // The index Lumi.StringRemove0UptoWord returns for the button name and
                    // "charge" selects the chargeTable row.
                    XMLTable.ChargeTable tmp = XMLTableManager.chargeTable[Lumi.StringRemove0UptoWord(gui.name, "charge")];
                    if (WealthInfo.CheckWealth(tmp.PriceInfo, true, null) == WealthInfo.ErrorCode.S_OK)
                    {
                        // Only when the price check returns S_OK is ChargeInfo added and the
                        // success popup shown; any other code shows the text35 notice.
                        PDataBase.AddWealth(tmp.ChargeInfo);
                        // chargeValue must parse as an integer; "n0" adds group separators, so
                        // 12000 shows as "12,000" in an English culture, followed by the text37
                        // string.
                        PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(int.Parse(tmp.chargeValue).ToString("n0") + Localization.Get("text37"), "NOTICE", UIFramework.ButtonType.one, null, null, 0, null, false);
                        UIManager.isClickBtn = true;
                    }
                    else
                    {
                        PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(Localization.Get("text35"), "NOTICE", UIFramework.ButtonType.one, null, null, 0, null, false);
                    }
                    return;
                }
                else if (gui.name.Contains("asdf"))
                {
                    return;
                }
            }
        }

    }

    void StartRequest_Name()
    {

    }
}
