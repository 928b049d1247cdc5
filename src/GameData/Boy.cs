/*
 * Holds one character's saved state: affection points, unlocked stories, selected voices and two
 * equipped item slots. Its static data is read from the boy and boyItem tables by idx. The point
 * setters save the data and play a sound on every assignment.
 */
namespace GameData
{
    using System.Collections.Generic;
    using System.Linq;
    using static Enums;
    using XMLTable;
    using GameData;
    using FenbeNia;

    public class Boy
    {
        /// <summary>
        /// Leaves story, selectedVoice and item null, so only the idx constructor gives usable
        /// collections.
        /// </summary>
        public Boy()
        {
        }

        public Boy(int idx)
        {
            this.idx = idx;
            story = new HashSet<int>();
            selectedVoice = new HashSet<int>();
            // Both item slots start at -1; InitItem then fills slot 0.
            item = new int[] { -1, -1 };
        }

        public virtual int idx { get; set; }

        /// <summary>
        /// The points are stored as strings, and every read goes through int.Parse, so a
        /// non-numeric value throws.
        /// </summary>
        public string fp = "0";
        public string fp2 = "0";

        public virtual int Fp
        {
            get
            {
                return int.Parse(fp);
            }
            set
            {
                fp = value.ToString();
                // Saves and plays the sound on each set, even when the value is unchanged.
                PData.SaveBoy();
                PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay("se_fp_get");
            }
        }

        public virtual int Fp2
        {
            get
            {
                return int.Parse(fp2);
            }
            set
            {
                fp2 = value.ToString();
                PData.SaveBoy();
                PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay("se_fp_get");
            }
        }

        /// <summary>
        /// Parses both strings each time. For example, fp "3" and fp2 "5" give 8.
        /// </summary>
        public virtual int TotalFp { get { return int.Parse(fp) + int.Parse(fp2); } }

        public virtual bool isRndVoice { get; set; }

        public virtual HashSet<int> story { get; set; } // 개봉한 스토리

        public virtual HashSet<int> selectedVoice { get; set; } // 개봉한 목소리

        public virtual int[] item { get; set; } // 아이템[upper(0), lower(1)]

        // 캐릭터 스펙
        public virtual XMLTable.BoyTable tbl { get { return TableBase.GetTable<BoyTable>(Table.boy, idx); } }

        public virtual IEnumerable<BoyItemTable> tblItem
        {
            get
            {
                // Filters the whole boyItem table on every access, so callers that use it
                // repeatedly filter each time.
                return TableBase.GetTable<BoyItemTable>(Table.boyItem).Where(
                    t => t.boyIdx == this.idx);
            }
        }

        //옷1벌은 무조건 들고 시작하므로 지우지 말것.
        public void InitItem()
        {
            // Single throws unless this character has exactly one basic item.
            item[0] = tblItem.Single(
                t => t.type == (int)BoyItemType.basic).id;
        }

        public BoyItemTable GetItem(BoyItemType type)
        {
            // Throws if the character has none or several items of the given type.
            return tblItem.Single(t => t.type == (int)type);
        }
    }
}
