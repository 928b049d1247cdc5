/*
 * Voice line records and three lookups that filter the voice table by type and boy, then pick a
 * row by position, by id or at random.
 */
using System;
using System.Linq;
using FenbeNia;
using UnityEngine;

namespace XMLTable
{
    public class VoiceTable : TableBase
    {
        /// <summary>
        /// Stored as an int in type, so declaration order sets the value: logo is 0 and ending is
        /// 9.
        /// </summary>
        public enum Type
        {
            logo,
            intro,
            line,
            locker,
            bcstStory,
            bcstSpecial,
            uniform,
            dateN,
            dateS,
            ending
        }

        public VoiceTable()
        {
            Lumi.InitTableStringProperty<VoiceTable>(this);
        }

        public virtual int type { get; set; }
        public virtual int boyIdx { get; set; }
        public virtual int id { get; set; }
        public virtual string text { get; set; }
        public virtual string fName { get; set; }
        public virtual string length { get; set; }

        public virtual string imgBcstSpecial { get; set; }
        public virtual string cond { get; set; }

        /// <summary>
        /// idx is a position among matching rows in table order, not the id field; it throws when
        /// out of range.
        /// </summary>
        public static VoiceTable GetTable(VoiceTable.Type type, int boyIdx, int idx)
        {
            return TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)type && t.boyIdx == boyIdx).ElementAt(idx);
        }

        /// <summary>
        /// Matches on the id field; ElementAt(0) throws when no row has that voiceNo.
        /// </summary>
        public static VoiceTable GetTableVoice(VoiceTable.Type type, int boyIdx, int voiceNo)
        {
            return TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)type && t.boyIdx == boyIdx && t.id == voiceNo).ElementAt(0);
        }

        public static VoiceTable GetRandom(VoiceTable.Type type, int boyIdx)
        {
            var list = TableBase.GetTable<VoiceTable>(Enums.Table.voice).Where(t => t.type == (int)type && t.boyIdx == boyIdx);
            // Range with int arguments excludes the upper bound, so any index is valid; with no
            // matches it gives 0 and ElementAt throws.
            return list.ElementAt(UnityEngine.Random.Range(0, list.Count()));
        }
    }
}
