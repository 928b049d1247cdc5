/*
 * Builds a layered boy character from sprites. The body sprite sits on this object. Face, hair and
 * eyebrow sprites sit under one of two head children, 0 and 1, and only one of the two is active
 * at a time. Init takes part positions from PData.boy[idx].tbl and the worn outfit from
 * PData.ChrItem[idx]. It then looks up the face row in the chrFace table that matches character,
 * dress type and face type.
 */
using UnityEngine;
using System.Linq;

public class UI_Chr : MonoBehaviour, ICharacterUI {
    /// <summary>
    /// Names must match child object names, because SetParts finds children by type.ToString().
    /// SetFace also relies on the numeric values: face 1+head, hair 3+head, eyebrow 5+head.
    /// </summary>
    public enum PartsType {none=-1,body,face0,face1,hair0,hair1,eyebrow0,eyebrow1,acc0,acc1,etc};
    
    public int idx = -1;
	void Start () {
        // -1 means no index was set in the inspector, so Init is left for a caller.
        if (idx != -1)
        {
            Init(idx);
        }
	}
	// Update is called once per frame
	void Update () {
	
	}

    public void Init(int _idx)
    {
        idx = _idx;

        // Children 0, 1 and 2 of each head take the face, hair and eyebrow positions; head 0 uses
        // entry 0 of each position array, head 1 entry 1.
        transform.GetChild(0).GetChild(0).localPosition = PData.boy[idx].tbl.FacePos[0];
        transform.GetChild(0).GetChild(1).localPosition = PData.boy[idx].tbl.HairPos[0];
        transform.GetChild(0).GetChild(2).localPosition = PData.boy[idx].tbl.EyebrowPos[0];

        transform.GetChild(1).GetChild(0).localPosition = PData.boy[idx].tbl.FacePos[1];
        transform.GetChild(1).GetChild(1).localPosition = PData.boy[idx].tbl.HairPos[1];
        transform.GetChild(1).GetChild(2).localPosition = PData.boy[idx].tbl.EyebrowPos[1];
        

        // ChrItem[idx][0] is the worn outfit id; LINQ Single throws unless exactly one item row
        // has that id.
        XMLTable.BoyItemTable tbl = PData.boy[idx].tblItem.Single((t) => t.id == PData.ChrItem[idx][0]);
        SetParts(PartsType.body, tbl.imgBody);
        SetParts(PartsType.hair0, tbl.imgHair);
        // Slot 1 of ChrItem holds an extra item, or -1 for none, in which case the etc sprite is
        // set with a null name.
        if (PData.ChrItem[idx][1] != -1) {
            var tbl2 = PData.boy[idx].tblItem.Single((t) => t.id == PData.ChrItem[idx][1]);
            SetParts(PartsType.etc, tbl2.imgBody);
        }
        else {
            SetParts(PartsType.etc, null);
        }

        XMLTable.ChrFaceTable tblFace = XMLTable.TableBase.GetTable<XMLTable.ChrFaceTable>(Enums.Table.chrFace).Single((t) => t.chrType == idx && t.dressType == tbl.type && t.faceType == 0);
        SetParts(PartsType.face0, tblFace.face0);
        SetParts(PartsType.eyebrow0, tblFace.eyebrow0);

        // Child 3 of both heads is shown only for character index 1.
        transform.GetChild(0).GetChild(3).gameObject.SetActive(idx == 1);
        transform.GetChild(1).GetChild(3).gameObject.SetActive(idx == 1);

        // Runs after the body sprite has been made pixel-perfect, so the width is the body's; a
        // width of 600 moves the character to x = -300.
        transform.localPosition = new Vector2(-GetComponent<UI2DSprite>().width / 2,0);
    }
    public void SetParts(XMLTable.ItemTable tbl) { 
        // Casts tbl to BoyItemTable and uses only its boyIdx: body and hair0 are redrawn from that
        // boy's currently worn outfit, not from tbl itself.
        XMLTable.BoyItemTable tbl2 = XMLTable.ItemTable.GetTableFromId<XMLTable.BoyItemTable>(Enums.Table.boyItem, PData.ChrItem[((XMLTable.BoyItemTable)tbl).boyIdx][0] );
        SetParts(PartsType.body, tbl2.imgBody);
        SetParts(PartsType.hair0, tbl2.imgHair);
    }
    public void SetParts(PartsType type, string nameImg, int head = 0) {
        // Loads from the folder of this character, for example idx 2 and name "x" give
        // "image/char/b2/x".
        Sprite spriteTmp = Resources.Load<Sprite>(string.Format("image/char/b{0}/{1}", idx, nameImg));

        if (type == PartsType.body) {
            GetComponent<UI2DSprite>().sprite2D = spriteTmp;
            GetComponent<UI2DSprite>().MakePixelPerfect();
        }
        else {
            transform.GetChild(head).gameObject.SetActive(true);
            // head ^ 1 turns 0 into 1 and 1 into 0, so drawing any non-body part shows that head
            // and hides the other.
            transform.GetChild(head ^ 1).gameObject.SetActive(false);
            UI2DSprite tmp;
            if (type == PartsType.etc) {
                // The etc sprite sits directly under this object; the other parts are looked up
                // under the active head.
                tmp = transform.Find(type.ToString()).GetComponent<UI2DSprite>();
            }
            else {
                tmp = transform.GetChild(head).Find(type.ToString()).GetComponent<UI2DSprite>();
            }
            tmp.sprite2D = spriteTmp;
            tmp.MakePixelPerfect();
        }

    }

    public void SetFace(int faceIdx) { 
    }
    public void SetFace(int head, int faceIdx) { 
        
        int dressType = PData.boy[idx].tblItem.Single((t) => t.id == PData.ChrItem[idx][0]).type;
        // Picks the face row for this character and face index whose dressType is the worn
        // outfit's type; Single throws on zero or several matches.
        XMLTable.ChrFaceTable tableChar = XMLTable.TableBase.GetTable<XMLTable.ChrFaceTable>(Enums.Table.chrFace).Where((t) => t.chrType == idx && t.faceType == faceIdx).Single((t) => t.dressType == dressType);
        // For head 1 this draws face1, eyebrow1 and hair1 from the row's arrays at index 1 onto
        // head child 1.
        SetParts((PartsType)(1 + head), tableChar.Face[head], head);
        SetParts((PartsType)(5 + head), tableChar.Eyebrow[head], head);
        SetParts((PartsType)(3 + head), tableChar.Hair[head], head);
    }

}
