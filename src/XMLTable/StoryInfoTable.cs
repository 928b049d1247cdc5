using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace XMLTable {
    public class StoryInfoTable : TableBase {
        /// <summary>
        /// Placeholder strings are set after initialization; rows overwrite them when loaded.
        /// </summary>
        public StoryInfoTable() {
            FenbeNia.Lumi.InitTableStringProperty<StoryInfoTable>(this);
            filePath = "폴더명/파일명";
            SNSimg = "파일명(SNS)";
            SNSment = "SNS 공유 멘트";
            adjustToken = "Adjust Token";
            note = "누구 무슨 스토리(기획자참고용)";
        }

        /// <summary>
        /// 타입. /SC 스토리, /DN 일상 데이트 스토리, /DS 스페셜 데이트 스토리
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 일상 or 스페셜 인덱스.
        /// </summary>
        public int typeIdx { get; set; }

        /// <summary>
        /// 에피소드 번호. /SC 스토리, /DN 일상 데이트 스토리, /DS 스페셜 데이트 스토리
        /// </summary>
        public int episode { get; set; }

        public int chr0 { get; set; }
        public int chr1 { get; set; }
        public int chr2 { get; set; }

        /// <summary>
        /// Leaves out slots equal to -1 (no boy), so the array holds 0 to 3 entries.
        /// </summary>
        public int[] Chr
        {
            get
            {
                List<int> ret = new List<int>();
                if (chr0 != -1)
                {
                    ret.Add(chr0);
                }
                if (chr1 != -1)
                {
                    ret.Add(chr1);
                }
                if (chr2 != -1)
                {
                    ret.Add(chr2);
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// 제목.
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 구릉.
        /// </summary>
        public string ment0 { get; set; }
        public string ment1 { get; set; }

        /// <summary>
        /// 폴더명/파일명.
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// 파일명(SNS).
        /// </summary>
        public string SNSimg { get; set; }

        /// <summary>
        /// SNS 공유 멘트.
        /// </summary>
        public string SNSment { get; set; }

        /// <summary>
        /// SNS 공유 히든 보상 코드.
        /// </summary>
        public int SNSkey { get; set; }

        /// <summary>
        /// 보상 아이템.
        /// </summary>
        public int rewardItem { get; set; }

        /// <summary>
        /// Adjust Token.
        /// </summary>
        public string adjustToken { get; set; }

        /// <summary>
        /// 누구 무슨 스토리(기획자참고용).
        /// </summary>
        public string note { get; set; }

        /// <summary>
        /// Values are stored as ints in data rows, so entries must keep their positions; new ones
        /// go at the end, which is why unityN comes last.
        /// </summary>
        public enum Type
        {
            //스토리 폴더의 하위 폴더 명.
            normal,	            //스토리

            dateN,	            //일상 데이트
            dateS,	            //스페셜 데이트

            endingH,            //호연엔딩
            endingN,            //루앙나엔딩

            locker,	            //캐릭터 스토리 해금
            room,	            //데이트 상점 미공개 의상
            gacha,	            //뽑기 결과
            mission,	            //미션 완료 시 보상 스토리

            //adv_BofStory: 스토리
            bcstStory,             //영상/이미지 스토리
            bcstSpecial,           //영상/이미지 스토리(스토리 시작 1화 선택지)
            bcstStoryEnd,          //영상/이미지 스토리(스토리 마지막)

            unityS,             //유니티 미니게임(s의 경우)

            bcstStoryStart,        //영상/이미지 스토리(스토리 시작 2화 선택지)
            unityN,	                //유니티 미니게임(n의 경우)
        }

        public static IEnumerable<StoryInfoTable> GetTable(Type type) { return GetTable<StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.type == (int)type); }
        public static IEnumerable<StoryInfoTable> GetTable(int episode) { return GetTable<StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.episode == episode); }
        public static IEnumerable<StoryInfoTable> GetTable(int episode, Type type) { return GetTable<StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.episode == episode && t.type == (int)type); }
        /// <summary>
        /// Matches only on chr0, the first character slot.
        /// </summary>
        public static IEnumerable<StoryInfoTable> GetTable(int episode, Enums.ChrList chrIdx) { return GetTable<StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.episode == episode && t.chr0 == (int)chrIdx); }

        public static IEnumerable<StoryInfoTable> GetTable(Type type, Enums.ChrList chr0)
        {
            return GetTable<StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.type == (int)type && t.chr0 == (int)chr0);
        }

        /// <summary>
        /// All three slots must match exactly, none included.
        /// </summary>
        public static IEnumerable<StoryInfoTable> GetTable(Type type, Enums.ChrList chr0, Enums.ChrList chr1, Enums.ChrList chr2)
        {
            return GetTable<StoryInfoTable>(Enums.Table.storyInfo).Where(t => t.type == (int)type && t.chr0 == (int)chr0 && t.chr1 == (int)chr1 && t.chr2 == (int)chr2);
        }
    }


}
