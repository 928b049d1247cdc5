using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using FenbeNia;

namespace XMLTable {
    /// <summary>
    /// 아이템 테이블.
    /// </summary>
    public class ItemTable : XMLTable.TableBase {

        /// <summary>
        /// 생성자.
        /// </summary>
        public ItemTable() {
            Lumi.InitTableStringProperty<ItemTable>(this);
        }

        /// <summary>
        /// 타입.
        /// </summary>
        public virtual int type { get; set; }
        /// <summary>
        /// 아이템 아이디.
        /// </summary>
        public virtual int id { get; set; }
        /// <summary>
        /// 아이템 에피소드 번호.
        /// </summary>
        public virtual int episodeNo { get; set; }
        /// <summary>
        /// 보이 인덱스.
        /// </summary>
        public virtual int boyIdx { get; set; }
        /// <summary>
        /// 이름.
        /// </summary>
        public virtual string name { get; set; }
        /// <summary>
        /// 가격 타입.
        /// </summary>
        public virtual int priceType { get; set; }
        /// <summary>
        /// 가격.
        /// </summary>
        public virtual string priceValue { get; set; }
        /// <summary>
        /// Built from int.Parse, so 0 loads the saved balance rather than meaning free.
        /// </summary>
        public virtual WealthInfo Price {
            get {
                return new WealthInfo(priceType, int.Parse(priceValue));
            }
        }

        public virtual string priceValueBeforeDown { get; set; }

        /// <summary>
        /// 상세 정보.
        /// </summary>
        public virtual string desc { get; set; }
        /// <summary>
        /// 이미지 리소스 이름.
        /// </summary>
        public virtual string img { get; set; }
        /// <summary>
        /// 에이짓어드바이저 코드.
        /// </summary>
        public virtual string adjustToken { get; set; }

        public int SNSkey { get; set; }

        /// <summary>
        /// 타입별 접근.
        /// </summary>
        /// <param name="type">타입.</param>
        /// <returns>아이템 테이블 리스트.</returns>
        public static IEnumerable<T> GetTableFromType<T>(Enums.Table tbl, int type) where T : ItemTable { return TableBase.GetTable<T>(tbl).Where(t => t.type == type); }

        /// <summary>
        /// 아이디별 접근.
        /// </summary>
        /// <param name="itemId">아이디.</param>
        /// <returns>아이템 테이블 리스트.</returns>
        public static T GetTableFromId<T>(Enums.Table tbl, int itemId) where T : ItemTable { return TableBase.GetTable<T>(tbl).Where(t => t.id == itemId).Single(); }

        public static XMLTable.ItemTable GetItemInfo(Type type, int idx)
        {
            // idx counts only within rows of the given type, in table order.
            return GetTableFromType<XMLTable.ItemTable>(Enums.Table.item, (int)type).ElementAt(idx);
        }

        public static XMLTable.ItemTable GetItemInfo(Type type, int episodeNo, int boyIdx)
        {
            // ElementAt(0) throws when no row matches the episode and boy.
            return GetTableFromType<XMLTable.ItemTable>(Enums.Table.item, (int)type).Where(t => t.episodeNo == episodeNo && t.boyIdx == boyIdx).ElementAt(0);
        }

        public enum Type {
            hint,
            date,
            bcstStory,
            illust,
        }
    }
}
