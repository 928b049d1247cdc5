using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using XMLTable;

namespace FenbeNia
{
    /// <summary>
    /// The game's tables, read from the XML text assets under Resources/table. Everything loads on
    /// first use, before any table is read (Constants' fields read the strings table).
    /// </summary>
    public static class XMLTableManager
    {
        public static Dictionary<Enums.Table, IEnumerable<TableBase>> table = new Dictionary<Enums.Table, IEnumerable<TableBase>>();

        /// <summary>
        /// The constants rows again, keyed by their type code.
        /// </summary>
        public static Dictionary<int, ConstantsTable> constantsTable = new Dictionary<int, ConstantsTable>();

        public static ChargeTable[] chargeTable;
        public static TutorialTable[] tutorialTable;
        public static IEnumerable<AdjustCodeTable> adjustCodeTable;

        static XMLTableManager()
        {
            LoadTable<StringTable>(Enums.Table.strings);
            LoadTable<ConstantsTable>(Enums.Table.constants);
            LoadTable<ItemTable>(Enums.Table.item);
            LoadTable<StoryInfoTable>(Enums.Table.storyInfo);
            LoadTable<ChrFaceTable>(Enums.Table.chrFace);
            LoadTable<ChrPartsPosTable>(Enums.Table.chrPartsPos);
            LoadTable<PlayerPartsTable>(Enums.Table.playerItem);
            LoadTable<BoyItemTable>(Enums.Table.boyItem);
            LoadTable<BoyTable>(Enums.Table.boy);
            LoadTable<VoiceTable>(Enums.Table.voice);
            LoadTable<GachaTable>(Enums.Table.gacha);

            foreach (ConstantsTable row in table[Enums.Table.constants].OfType<ConstantsTable>())
                constantsTable[row.type] = row;

            chargeTable = Load<ChargeTable>("table/charge");
            tutorialTable = Load<TutorialTable>("table/tutorial");
            adjustCodeTable = Load<AdjustCodeTable>("table/adjustCode");
        }

        /// <summary>
        /// table/<name>.xml, named after the Enums.Table member.
        /// </summary>
        static void LoadTable<T>(Enums.Table name) where T : TableBase
        {
            table[name] = Load<T>("table/" + name.ToString());
        }

        /// <summary>
        /// The rows of one XML text asset (root ArrayOf&lt;T&gt;), e.g. "story/Prologue". A missing or
        /// empty asset gives no rows.
        /// </summary>
        public static T[] Load<T>(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null || string.IsNullOrEmpty(asset.text))
                return new T[0];

            using (StringReader reader = new StringReader(asset.text))
            {
                return (T[])new XmlSerializer(typeof(T[])).Deserialize(reader);
            }
        }
    }
}
