/*
 * Item record for a boy, holding fp and gp bonuses as strings with int views parsed on each read,
 * plus colour-tagged bonus text and body and hair image names.
 */
using FenbeNia;
using UnityEngine;

namespace XMLTable
{
    public class BoyItemTable : ItemTable
    {
        public BoyItemTable()
        {
            Lumi.InitTableStringProperty<BoyItemTable>(this);
        }

        public virtual int boyIdx { get; set; }

        public virtual string fp { get; set; }
        public virtual int Fp { get { return int.Parse(fp); } }
        public virtual string gp { get; set; }
        public virtual int Gp { get { return int.Parse(gp); } }

        /// <summary>
        /// With fp "3" and gp "0", only the fp part appears; a gp above zero adds a newline and the
        /// gp part. Gp throws when gp is not an integer.
        /// </summary>
        public virtual string FpGpDisplay { get { return "+[e8a1eb]" + fp + " " + StringTable.GetMent(Enums.StringTableType.fp, 0) + (Gp <= 0 ? string.Empty : "[-]\n[81e6cd]+" + gp + " " + StringTable.GetMent(Enums.StringTableType.gp, 0)); } }

        public virtual string imgBody { get; set; }
        public virtual string imgHair { get; set; }
    }
}
