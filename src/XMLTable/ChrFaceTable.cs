/*
 * Holds one face-setup row keyed by character, dress and face type, with two variants each of
 * eyebrow, face and hair names. The Eyebrow, Face and Hair properties pack each pair into a new
 * two-element array on every read, with the field ending in 0 at index 0 and the one ending in 1
 * at index 1.
 */
using UnityEngine;
using FenbeNia;

namespace XMLTable {
    public class ChrFaceTable : TableBase {
        public ChrFaceTable() {
            //최초 Prop 값 저장.
            Lumi.InitTableStringProperty<ChrFaceTable>(this);
        }


        public virtual int chrType { get; set; }
        public virtual int dressType { get; set; }
        public virtual int faceType { get; set; }

        public virtual string eyebrow0 { get; set; }
        public virtual string eyebrow1 { get; set; }

        public virtual string[] Eyebrow
        {
            get
            {
                return new string[2] { eyebrow0, eyebrow1 };
            }
        }

        public virtual string face0 { get; set; }
        public virtual string face1 { get; set; }

        public virtual string[] Face
        {
            get
            {
                return new string[2] { face0, face1 };
            }
        }

        public virtual string hair0 { get; set; }
        public virtual string hair1 { get; set; }

        public virtual string[] Hair
        {
            get
            {
                return new string[2] { hair0, hair1 };
            }
        }
    }
}
