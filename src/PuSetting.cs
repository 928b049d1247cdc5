/*
 * Settings popup that edits the player's last and first name and shows the login button matching
 * PDataBase.LoginFlag. On enable it hides both download buttons, loads the stored name and
 * refreshes the login buttons. ClosePopup saves the name and closes only when both fields are
 * filled.
 */
using System;
using UnityEngine;
using static Enums;

using XMLTable;

public class PuSetting : MonoBehaviour 
{
    public GameObject lastName;
    public GameObject firstName;

    public GameObject[] loginBtns;

    public GameObject[] puResDownBtns;

    void OnEnable()
    {
        puResDownBtns[0].SetActive(false);
        puResDownBtns[1].SetActive(false);

        CheckName();

        UpdateLoginBtn();
    }

    void CheckName()
    {
        // If either stored part is empty, placeholder strings 6 and 7 go into the labels and the
        // inputs are left unset.
        if (string.Empty.Equals(PDataBase.name[0]) || string.Empty.Equals(PDataBase.name[1]))
        {
            lastName.GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.main_puSetting, 6);
            firstName.GetComponent<UILabel>().text = StringTable.GetMent(StringTableType.main_puSetting, 7);
        }
        else
        {
            lastName.GetComponent<UIInput>().value = PDataBase.name[0];
            firstName.GetComponent<UIInput>().value = PDataBase.name[1];
        }
    }

    public void ClosePopup()
    {
        if (string.Empty.Equals(lastName.GetComponent<UIInput>().value) || string.Empty.Equals(firstName.GetComponent<UIInput>().value))
        {
            FenbeNia.PrinoToSingletonGameObject<FenbeNia.UIFramework>.Instance.SetToast(StringTable.GetMent(StringTableType.main_puSetting_name_toast));
        }
        else
        {
            // Saves the label text, not the input value, with Environment.NewLine removed from
            // each part.
            PDataBase.SetName(lastName.GetComponent<UILabel>().text.Replace(Environment.NewLine, string.Empty), firstName.GetComponent<UILabel>().text.Replace(Environment.NewLine, string.Empty));
            UIManager.ClosePu();
        }
    }

    public void UpdateLoginBtn()
    {
        // Values other than 1 and 2 leave both buttons as they were.
        if(PDataBase.LoginFlag == 1)     // 게스트일 때
        {
            loginBtns[0].SetActive(true);
            loginBtns[1].SetActive(false);
        }
        else if(PDataBase.LoginFlag == 2)    // sns 연동일 때
        {
            loginBtns[0].SetActive(false);
            loginBtns[1].SetActive(true);
        }
    }
}
