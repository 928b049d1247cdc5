using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace XMLTable
{
    /// <summary>
    /// A row of tracking codes, grouped by Type.
    /// </summary>
    public class AdjustCodeTable
    {
        public AdjustCodeTable()
        {
            //최초 Prop 값 저장.
            FenbeNia.Lumi.InitTableStringProperty<AdjustCodeTable>(this);
        }

        public enum Type
        {
            episode,		//에피소드 클리어
			dressPlayer,	//MC 드레스
			dressBoy,		//호연 의상
			dateItem,		//데이트 선택지
			hint,			//Hint 구매
			specialItem,	//추억의 물건 (SpplItem)
			storyItem,		//이야기의 재료 (ItemStory)
			inapp,			//인앱구매
			ending,			//엔딩 확인
			acc,			//호연 악세서리
        }

		//GetTable.
		public static IEnumerable<AdjustCodeTable> Where(Type type) { return FenbeNia.XMLTableManager.adjustCodeTable.Where(t => t.type == (int)type); }

		//GetToken.
		public static string GetValue(Type type, int idx)
		{
			// ElementAt throws when idx is past the rows of that type; the error is logged and an
			// empty code returned, so callers get a string either way.
			try
			{
				return FenbeNia.XMLTableManager.adjustCodeTable.Where(t => t.type == (int)type).ElementAt(idx).value;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return string.Empty;
			}
		}

		public virtual int idx { get; set; }
		public virtual int type { get; set; }
		public virtual string value { get; set; }
		public virtual string note { get; set; }	//description 비고
    }
}
