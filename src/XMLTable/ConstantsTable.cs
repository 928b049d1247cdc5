using UnityEngine;
using FenbeNia;
using System.Linq;
using System;

namespace XMLTable {
    public class ConstantsTable : TableBase {
        public ConstantsTable() {
            //최초 Prop 값 저장.
            Lumi.InitTableStringProperty<ConstantsTable>(this);
        }

        public virtual int type { get; set; }
        public virtual string value { get; set; }
        public virtual int Value {
            get {
                // Parses on every read; a non-numeric value throws.
                return int.Parse(value);
            }
        }
        public virtual string valueDisplay { get; set; }
        public virtual string note { get; set; }

        /// <summary>
        /// Values fall into hundreds-based ranges so each group can grow without shifting the
        /// others.
        /// </summary>
        public enum Type {
            timeFadeIO,

			rewardDaily = 100,						//일일 로그인 보상 재화 수량
			rewardEvent,							//접속 이벤트 보상 재화 수량
			rewardVideo,							//동영상 시청 보상 재화 수량
			rewardSnsImgShare,						//SNS 공유 보상 재화 수량 (SV - 에피소드 시작, 동경 스토리 시작)
			rewardSnsImgShareIllust,				//SNS 공유 보상 재화 수량 (일러스트)
            rewardAlbum,                            //추억 열람권 지급 보상 재화 수량
            rewardTutorial,                         //튜토리얼 클리어 보상 재화 수량
			rewardDateN,							//일상 데이트 갤러리 구매 보상 재화 수량
			rewardDateS,							//스페셜 데이트 갤러리 구매 보상 재화 수량

			fpBasic = 200,							//루앙나 기본 호감도 지급량
			fpBuff,									//캐릭터 보유 시 지급 호감도 추가량
			fpStoryChoiceMax,						//스토리 선택지 최대 지급량
			fpDateNormal,							//일상 데이트 호감도
			fpDateNormalbuyItem,					//일상 데이트 구매 후 호감도
			fpDateSpecial,							//스페셜 데이트 호감도
            fpSpecialDress,                         //스페셜 데이트 의상 획득

			priceStoryItem = 300,					//이야기의 재료 판매 금액
			//추억열람권 판매 금액 AlbumTable.cs 에서 관리한다.
			//데이트 갤러리 판매 금액 ItemTable.cs 에서 관리한다.
			pricePkg0,								//추억 꾸러미 정상가
			priceSalePkg0,							//추억 꾸러미 할인가
			pricePkg1,								//데이트 꾸러미 정상가
			priceSalePkg1,							//데이트 꾸러미 할인가
			pricePkg2,								//이야기 꾸러미 정상가
			priceSalePkg2,							//이야기 꾸러미 할인가
			pricePkg3,								//예약 꾸러미 정상가
			priceSalePkg3,							//예약 꾸러미 할인가

			bcstStoryGp1 = 400,						//특별 방송 선택지 성장포인트 지급량 (에피소드 > 사건)
			bcstStoryGp2,							//특별 방송 선택지 성장포인트 지급량 (사건 > 에피소드)

			unitySGp,								//유니티 미니게임 보상 성장포인트 지급량 (S)
			unityNGp,								//유니티 미니게임 보상 성장포인트 지급량 (N)

			//스탯 제한
			maxCp = 900,							//최대 캐럿
			maxGp,									//최대 성장 포인트
			maxFp,									//최대 호감도
			maxMileage,								//최대 마일리지
            roomItemPrice = 1000,                   //데이트 상점 구매 가격
        }

		//GetTable.
		public static ConstantsTable GetTable(Type type, int idx = 0) { return XMLTableManager.table[Enums.Table.constants].OfType<ConstantsTable>().Where(t => t.type == (int)type).ElementAt(idx); }
    }
}
