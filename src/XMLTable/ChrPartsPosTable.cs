/*
 * Stores one character part position per row as text and reads it as a Vector2 by splitting on
 * commas. GetTable selects the rows of the chrPartsPos table that belong to one character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenbeNia;
using System.Linq;

namespace XMLTable {
    public class ChrPartsPosTable : TableBase {

        public enum PartsType {
            face0,
            face1,
            eyebrow0,
            eyebrow1,
            hair0,
            hair1,
            acc0,
            acc1,
        }


        public ChrPartsPosTable() {
            //최초 Prop 값 저장.
            Lumi.InitTableStringProperty<ChrPartsPosTable>(this);
        }


        public virtual int chrType {get;set;}
        public virtual int partsType {get;set;}
        public virtual string value {get;set;}
        public virtual Vector2 Value {
            get {
                return value.StringToVector2(',');
            }
        }


        /// <summary>
        /// The filter is lazy: Where runs each time the result is enumerated, not when GetTable
        /// returns.
        /// </summary>
        public static IEnumerable<ChrPartsPosTable> GetTable(int chrType) { return GetTable<ChrPartsPosTable>(Enums.Table.chrPartsPos).Where(t => t.chrType == chrType); }
    }
}
