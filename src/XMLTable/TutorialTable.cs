/*
 * A tutorial row not derived from TableBase, so it declares its own idx; its constructor fills the
 * columns through Lumi.InitTableStringProperty.
 */
namespace XMLTable {
    using UnityEngine;
    using FenbeNia;

    public class TutorialTable {

        public TutorialTable() {
            Lumi.InitTableStringProperty<TutorialTable>(this);
        }

        virtual public int idx { get; set; }
        virtual public int type { get; set; }
        virtual public string chr_btnName { get; set; }
        virtual public string ment_delay { get; set; }
        virtual public int posY { get; set; }        
    }
}
