/*
 * Dresses the player avatar from PDataBase.parts. Each slot holds an item id, or -1 for an empty
 * slot, and the slot index is cast to PartsType (body 0, face 1, hair 2, acc 3, eyebrow 4). Start
 * applies every filled slot. OnEnable applies them again only when SetSnsShareFlag(true) was
 * called, and clears the flag first. Sprites load from "image/char/player/{type}/{name}" under
 * Resources.
 */
using UnityEngine;
using System.Linq;

public class UI_Player : MonoBehaviour, ICharacterUI {
    public enum PartsType { none = -1, body, face, hair, acc, eyebrow, extraHair = 10 }


    private bool snsShareFlag = false;
	// Use this for initialization
	void Start () {
        for (int i = 0; i < PDataBase.parts.Length; ++i) {
            // Empty slots are skipped, so their sprites keep whatever they showed before.
            if (PDataBase.parts[i] == -1) continue;
            XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[i]);
            SetParts((PartsType)i, tbl.imgBody, tbl.extraHair);
        }
	}
    void OnEnable () {
        if (snsShareFlag) {
            snsShareFlag = false;
            for (int i = 0; i < PDataBase.parts.Length; ++i) {
                if (PDataBase.parts[i] == -1) continue;
                XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[i]);
                SetParts((PartsType)i, tbl.imgBody, tbl.extraHair);
            }
        }
	}

    public void SetSnsShareFlag(bool flag) {
        snsShareFlag = flag;
    }
    public void SetParts(int itemId) { 
        // itemId only decides which slot to refresh; the drawn item is the one stored in
        // PDataBase.parts for that slot. A hair item, with parts 2, redraws PDataBase.parts[2].
        int tmpType = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, itemId).parts;
        XMLTable.PlayerPartsTable tbl = XMLTable.ItemTable.GetTableFromId<XMLTable.PlayerPartsTable>(Enums.Table.playerItem, PDataBase.parts[tmpType]);
        SetParts((PartsType)tbl.parts, tbl.imgBody, tbl.extraHair);
    }

    public void SetParts(XMLTable.ItemTable tbl) { 
        
    }
    public void SetParts(XMLTable.PlayerPartsTable tbl) {
        // A "-" in the table means no extra hair and is passed on as null.
        SetParts((PartsType)tbl.parts, tbl.imgBody, tbl.extraHair == "-" ? null : tbl.extraHair);
    }
    public void SetParts(PartsType type, string nameImg, string extraHair = null) {
        Sprite spriteTmp = Resources.Load<Sprite>(string.Format("image/char/player/{0}/{1}", type.ToString(), nameImg));

        if (type == PartsType.body) {
            transform.GetChild(0).GetComponent<UI2DSprite>().sprite2D = spriteTmp;
        }
        else {
            // The acc object is switched on before drawing, so an accessory becomes visible when
            // one is set.
            if (type == PartsType.acc) transform.GetChild(0).Find(type.ToString()).gameObject.SetActive(true);

            UI2DSprite tmp = transform.GetChild(0).Find(type.ToString()).GetComponent<UI2DSprite>();
            tmp.sprite2D = spriteTmp;
            tmp.MakePixelPerfect();

            if (type == PartsType.hair) {
                // The extra hair sprite is the first child of the hair sprite and is drawn only
                // for a real name; null or "-" disables it.
                UI2DSprite hair_ex = tmp.transform.GetChild(0).GetComponent<UI2DSprite>();
                
                if (extraHair != null && extraHair != "-") {
                    hair_ex.enabled = true;
                    hair_ex.sprite2D = Resources.Load<Sprite>(string.Format("image/char/player/{0}/{1}", type.ToString(), extraHair));
                    hair_ex.MakePixelPerfect();
                }
                else {
                    hair_ex.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Draws the face and eyebrow sprites of the chosen face index; Single throws unless exactly
    /// one row matches.
    /// </summary>
    public void SetFace(int idx) {
        // Player rows use chrType -1, and dressType is matched against the makeup item worn in
        // the face slot parts[1].
        XMLTable.ChrFaceTable tbl = XMLTable.TableBase.GetTable<XMLTable.ChrFaceTable>(Enums.Table.chrFace).Where((t) => t.chrType == -1 && t.faceType == idx).Single((t) => t.dressType == PDataBase.parts[1]);
        SetParts(PartsType.face, tbl.face0);
        SetParts(PartsType.eyebrow, tbl.eyebrow0);
    
    }
}
