/*
 * Per-boy record read through TableBase: names, date settings, image names for several screens,
 * illustrations, profile text and layout positions. Numbered fields such as dateType0 to dateType3
 * are set one by one, and matching getters such as DateType group them into arrays in index order.
 * Position fields are comma-separated strings that are turned into Vector2 values only when read.
 */
using FenbeNia;
using UnityEngine;

namespace XMLTable
{
    public class BoyTable : TableBase
    {
        public BoyTable()
        {
            Lumi.InitTableStringProperty<BoyTable>(this);
        }

        public virtual string nameKo { get; set; }
        public virtual string nameEn { get; set; }
        public virtual string freq { get; set; }

        public virtual int dateType0 { get; set; }
        public virtual int dateType1 { get; set; }
        public virtual int dateType2 { get; set; }
        public virtual int dateType3 { get; set; }
        /// <summary>
        /// Each read builds a new array, so writing into the result leaves the fields unchanged;
        /// element i is dateTypei.
        /// </summary>
        public virtual int[] DateType { get { return new int[] { dateType0, dateType1, dateType2, dateType3 }; } }

        public virtual int dateIdx0 { get; set; }
        public virtual int dateIdx1 { get; set; }
        public virtual int dateIdx2 { get; set; }
        public virtual int dateIdx3 { get; set; }
        /// <summary>
        /// Same layout as DateType: four slots, where slot i holds dateIdxi.
        /// </summary>
        public virtual int[] DateIdx { get { return new int[] { dateIdx0, dateIdx1, dateIdx2, dateIdx3 }; } }

        public virtual string dateMent0 { get; set; }
        public virtual string dateMent1 { get; set; }
        public virtual string dateMent2 { get; set; }
        public virtual string dateMent3 { get; set; }
        /// <summary>
        /// Returns the four date texts in slot order; unset slots stay null in the array.
        /// </summary>
        public virtual string[] DateMent { get { return new string[] { dateMent0, dateMent1, dateMent2, dateMent3 }; } }

        public virtual int sDatePreviewStart0 { get; set; }
        public virtual int sDatePreviewStart1 { get; set; }
        /// <summary>
        /// The two start values pair by index with SDatePreviewEnd, so element 0 of each belongs
        /// together.
        /// </summary>
        public virtual int[] SDatePreviewStart { get { return new int[] { sDatePreviewStart0, sDatePreviewStart1 }; } }

        public virtual int sDatePreviewEnd0 { get; set; }
        public virtual int sDatePreviewEnd1 { get; set; }
        /// <summary>
        /// End values for the same two preview slots that SDatePreviewStart opens.
        /// </summary>
        public virtual int[] SDatePreviewEnd { get { return new int[] { sDatePreviewEnd0, sDatePreviewEnd1 }; } }

        public virtual string imgBustLobby { get; set; }
        public virtual string imgBustBcst { get; set; }
        public virtual string imgBustHint { get; set; }
        public virtual string imgBustDate { get; set; }

        public virtual string imgBcstBody0 { get; set; }
        public virtual string imgBcstBody1 { get; set; }
        /// <summary>
        /// Broadcast layer arrays (body, face, eyebrow, hair, accessory) each have two variants,
        /// and index 0 or 1 picks the same variant in every array.
        /// </summary>
        public virtual string[] ImgBcstBody { get { return new string[] { imgBcstBody0, imgBcstBody1 }; } }

        public virtual string imgBcstFace0 { get; set; }
        public virtual string imgBcstFace1 { get; set; }
        public virtual string[] ImgBcstFace { get { return new string[] { imgBcstFace0, imgBcstFace1 }; } }

        public virtual string imgBcstEyebrow0 { get; set; }
        public virtual string imgBcstEyebrow1 { get; set; }
        public virtual string[] ImgBcstEyebrow { get { return new string[] { imgBcstEyebrow0, imgBcstEyebrow1 }; } }

        public virtual string imgBcstHair0 { get; set; }
        public virtual string imgBcstHair1 { get; set; }
        public virtual string[] ImgBcstHair { get { return new string[] { imgBcstHair0, imgBcstHair1 }; } }

        public virtual string imgBcstAcc0 { get; set; }
        public virtual string imgBcstAcc1 { get; set; }
        public virtual string[] ImgBcstAcc { get { return new string[] { imgBcstAcc0, imgBcstAcc1 }; } }

        /// <summary>
        /// Unlike the broadcast images, the locker images have no array getter and are read by
        /// field.
        /// </summary>
        public virtual string imgLocker0 { get; set; }
        public virtual string imgLocker1 { get; set; }

        public virtual string imgLockerItem0 { get; set; }
        public virtual string imgLockerItem1 { get; set; }

        public virtual string imgProfile { get; set; }
        public virtual string imgSd { get; set; }

        public virtual string illust0 { get; set; }
        public virtual string illust1 { get; set; }
        public virtual string illust2 { get; set; }
        public virtual string illust3 { get; set; }
        public virtual string illust4 { get; set; }
        /// <summary>
        /// Five illustration names in index order, built fresh on every access.
        /// </summary>
        public virtual string[] Illust { get { return new string[] { illust0, illust1, illust2, illust3, illust4 }; } }

        public virtual string cvName { get; set; }
        public virtual string profile { get; set; }

        public virtual string mainIllustPos { get; set; }
        /// <summary>
        /// Parsed from a comma-separated string on every access; the result is not cached.
        /// </summary>
        public virtual Vector2 MainIllustPos { get { return Lumi.StringToVector2(mainIllustPos, ',', false); } }

        public virtual string eyebrowPos0 { get; set; }
        public virtual string eyebrowPos1 { get; set; }
        /// <summary>
        /// Both eyebrow strings are parsed on each read, and index i matches variant i of
        /// ImgBcstEyebrow.
        /// </summary>
        public virtual Vector2[] EyebrowPos { get { return new Vector2[] { Lumi.StringToVector2(eyebrowPos0, ',', false), Lumi.StringToVector2(eyebrowPos1, ',', false) }; } }

        public virtual string facePos0 { get; set; }
        public virtual string facePos1 { get; set; }
        /// <summary>
        /// Face offsets pair by index with ImgBcstFace.
        /// </summary>
        public virtual Vector2[] FacePos { get { return new Vector2[] { Lumi.StringToVector2(facePos0, ',', false), Lumi.StringToVector2(facePos1, ',', false) }; } }

        public virtual string hairPos0 { get; set; }
        public virtual string hairPos1 { get; set; }
        /// <summary>
        /// Hair offsets pair by index with ImgBcstHair.
        /// </summary>
        public virtual Vector2[] HairPos { get { return new Vector2[] { Lumi.StringToVector2(hairPos0, ',', false), Lumi.StringToVector2(hairPos1, ',', false) }; } }

        public virtual string accPos { get; set; }
        /// <summary>
        /// Only a single accessory position exists, shared by both ImgBcstAcc variants.
        /// </summary>
        public virtual Vector2 AccPos { get { return Lumi.StringToVector2(accPos, ',', false); } }
    }
}
