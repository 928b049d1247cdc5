/*
 * Describes one charge offer row: the currency and amount granted, what it costs, and its display
 * text, SKU and image name. The constructor hands the instance to Lumi.InitTableStringProperty
 * before any property is set. ChargeInfo and PriceInfo turn the stored strings into a new
 * WealthInfo on every read.
 */
using UnityEngine;
using FenbeNia;
using System;

namespace XMLTable {
    public class ChargeTable {
        public ChargeTable() {
            //최초 Prop 값 저장.
            Lumi.InitTableStringProperty<ChargeTable>(this);
        }

        /// <summary>
        /// 인덱스.
        /// </summary>
        public virtual int idx { get; set; }

        /// <summary>
        /// 충전타입(WealthInfo.Type).
        /// </summary>
        public virtual int chargeType { get; set; }

        /// <summary>
        /// 충전값.
        /// </summary>
        public virtual string chargeValue { get; set; }

        public virtual FenbeNia.WealthInfo ChargeInfo
        {
            get
            {
                // int.Parse throws on non-numeric text, and an amount of 0 makes WealthInfo load
                // the saved balance of that type instead.
                return new FenbeNia.WealthInfo(chargeType, int.Parse(chargeValue));
            }
        }

        /// <summary>
        /// 충전 표시값.
        /// </summary>
        public virtual string chargeDisplay { get; set; }

        /// <summary>
        /// 지불타입(WealthInfo.Type).
        /// </summary>
        public virtual int priceType { get; set; }

        /// <summary>
        /// 지불금액.
        /// </summary>
        public virtual string priceValue { get; set; }

        public virtual FenbeNia.WealthInfo PriceInfo
        {
            get
            {
                // Same conversion for the price: a priceValue of 0 likewise loads the saved
                // balance of priceType.
                return new FenbeNia.WealthInfo(priceType, int.Parse(priceValue));
            }
        }


        /// <summary>
        /// 값 표시 텍스트.
        /// </summary>
        public virtual string priceDisplay { get; set; }

        public virtual string SKU { get; set; }

        public virtual string desc0 { get; set; }
        public virtual string desc1 { get; set; }

        public virtual string[] Desc
        {
            get
            {
                // Builds a new two-element array on every read, with desc0 at index 0.
                return new string[] { desc0, desc1 };
            }
        }

        public virtual string puMent { get; set; }

        public virtual string imgName { get; set; }
    }
}
