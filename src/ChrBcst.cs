/*
 * Builds a character's broadcast portrait from five stacked UI2DSprites: body, face, eyebrow, hair
 * and accessory. UpdateUi loads each sprite from the character's image folder for the given
 * variant. It then places every part except the body from the position table, snaps all parts
 * pixel-perfect, and fills the face's four-frame animation.
 */
using static Enums;
using System.Linq;
using UnityEngine;
using XMLTable;

public class ChrBcst : MonoBehaviour
{
    public UI2DSprite[] sp2d;

    void Start()
    {
    }

    void Update()
    {
    }

    public void UpdateUi(int chrIdx, int type)
    {
        // Image names come from the character's BoyTable, indexed by the variant; the part
        // positions come from a per-character position table.
        BoyTable chrTbl = PData.boy[chrIdx].tbl;
        var posTbl = ChrPartsPosTable.GetTable(chrIdx);

        //스프라이트 적용
        string path = "image/char/b" + chrIdx + '/';
        sp2d[0].sprite2D = UIManager.LoadAsset<Sprite>(path, chrTbl.ImgBcstBody[type]);
        sp2d[1].sprite2D = UIManager.LoadAsset<Sprite>(path, chrTbl.ImgBcstFace[type]);
        sp2d[2].sprite2D = UIManager.LoadAsset<Sprite>(path, chrTbl.ImgBcstEyebrow[type]);
        sp2d[3].sprite2D = UIManager.LoadAsset<Sprite>(path, chrTbl.ImgBcstHair[type]);
        sp2d[4].sprite2D = UIManager.LoadAsset<Sprite>(path, chrTbl.ImgBcstAcc[type]);

        //위치 이동
        //ㄴ 바디빼고 나머지 적용(여러 방어코드들이 있지만, 구조가 바뀔 수 있으니 유의)
        for (int i = 0; i < sp2d.Length - 1; i++)
        {
            // Part i+1 takes the row whose partsType is i*2+type. For example, with type 1 the
            // face (i=0) uses 1 and the accessory (i=3) uses 7. Single throws unless exactly one
            // row matches, and sp2d needs at least five entries.
            sp2d[i + 1].transform.localPosition = posTbl.Single(
                t => t.partsType == (i * 2 + type)).Value;
        }

        //포지션 확정
        foreach (var c in sp2d)
        {
            // Runs after the positions are set, so each part is sized to its new sprite.
            c.MakePixelPerfect();
        }

        // 애니메이션
        for (int i = 0; i < 3; i++)
        {
            // Frames 0 to 2 reuse the face image name with its last character replaced by 1, 2 and
            // 3. The frames array needs at least four slots.
            sp2d[1].GetComponent<UI2DSpriteAnimation>().frames[i] =
                UIManager.LoadAsset<Sprite>(
                    path, chrTbl.ImgBcstFace[type].Remove(
                        chrTbl.ImgBcstFace[type].Length - 1, 1) + (i + 1));
        }

        // The last frame is the unmodified face sprite.
        sp2d[1].GetComponent<UI2DSpriteAnimation>().frames[3] =
          UIManager.LoadAsset<Sprite>(
              path, chrTbl.ImgBcstFace[type]);
    }
}
