/*
 * Script line record holding text, a time string and an int chosen for the boy bust image.
 */
using FenbeNia;
using UnityEngine;

namespace XMLTable
{
    public class ScriptTable : TableBase
    {
        public ScriptTable()
        {
            Lumi.InitTableStringProperty<ScriptTable>(this);
        }
        public virtual string text { get; set; }
        public virtual string time { get; set; }
        public virtual int imgBoyBust { get; set; }
    }
}
