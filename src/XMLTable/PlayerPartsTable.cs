/*
 * Player part item with cp and gp bonuses kept as strings, int views parsed on each read, and a
 * colour-tagged two-line display.
 */
using FenbeNia;
using UnityEngine;

namespace XMLTable
{
    public class PlayerPartsTable : ItemTable
    {
        public PlayerPartsTable()
        {
            Lumi.InitTableStringProperty<PlayerPartsTable>(this);
        }

        public virtual string cp { get; set; }
        /// <summary>
        /// int.Parse throws when cp is null or not an integer.
        /// </summary>
        public virtual int Cp { get { return int.Parse(cp); } }

        public virtual string gp { get; set; }
        public virtual int Gp { get { return int.Parse(gp); } }

        /// <summary>
        /// Unlike BoyItemTable, gp always shows here, even at zero: cp "5" and gp "0" still print
        /// both lines.
        /// </summary>
        public virtual string CpGpDisplay { get { return string.Format("+[fbde90]{0} {1}[-]\n[81e6cd]+{2} {3}", cp, StringTable.GetMent(Enums.StringTableType.cp, 0), gp, StringTable.GetMent(Enums.StringTableType.gp, 0)); } }

        public virtual int setId { get; set; }
        public virtual int parts { get; set; }

        public virtual string imgBody { get; set; }
        public virtual string extraHair { get; set; }
    }
}
