/*
 * Gacha record that links a type and boy to a voice number, with a lookup that reads rows from the
 * voice table.
 */
using System.Linq;
using FenbeNia;
using UnityEngine;

namespace XMLTable
{
    public class GachaTable : TableBase
    {
        public GachaTable()
        {
            Lumi.InitTableStringProperty<GachaTable>(this);
        }

        public virtual int type { get; set; }
        public virtual int boyIdx { get; set; }
        public virtual int voiceNo { get; set; }
        public virtual string name { get; set; }

        /// <summary>
        /// Returns the first voice-table row whose type and boyIdx match; ElementAt(0) throws
        /// ArgumentOutOfRangeException when no row matches.
        /// </summary>
        public static GachaTable GetTable(int type, int boyIdx)
        {
            return TableBase.GetTable<GachaTable>(Enums.Table.voice).Where(t => t.type == type && t.boyIdx == boyIdx).ElementAt(0);
        }
    }
}
