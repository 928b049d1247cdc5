using System;
using System.Linq;
using FenbeNia;
using XMLTable;
using Xunit;

/// <summary>
/// Job 43: the XML tables under Resources and the lookups every scene makes on them.
/// </summary>
public class TableTests
{
    // A misnamed or unreadable table file would load as no rows without any error.
    [Theory]
    [InlineData(Enums.Table.strings, typeof(StringTable))]
    [InlineData(Enums.Table.constants, typeof(ConstantsTable))]
    [InlineData(Enums.Table.item, typeof(ItemTable))]
    [InlineData(Enums.Table.storyInfo, typeof(StoryInfoTable))]
    [InlineData(Enums.Table.chrFace, typeof(ChrFaceTable))]
    [InlineData(Enums.Table.chrPartsPos, typeof(ChrPartsPosTable))]
    [InlineData(Enums.Table.playerItem, typeof(PlayerPartsTable))]
    [InlineData(Enums.Table.boyItem, typeof(BoyItemTable))]
    [InlineData(Enums.Table.boy, typeof(BoyTable))]
    [InlineData(Enums.Table.voice, typeof(VoiceTable))]
    [InlineData(Enums.Table.gacha, typeof(GachaTable))]
    public void EveryTableLoadsItsRowsFromResources(Enums.Table table, Type rowType)
    {
        Assert.NotEmpty(XMLTableManager.table[table]);
        Assert.All(XMLTableManager.table[table], row => Assert.IsType(rowType, row));
    }

    // The n-th row among the rows of that type, whatever rows of other types come before.
    [Theory]
    [InlineData(Enums.StringTableType.wealth, 0, "Draw ticket")]
    [InlineData(Enums.StringTableType.wealth, 2, "Gold")]
    [InlineData(Enums.StringTableType.nameBoy, 0, "Boy 1")]
    [InlineData(Enums.StringTableType.nameBoy, 5, "Boy 6")]
    public void GetMentTakesTheNthRowOfItsType(Enums.StringTableType type, int n, string expected)
    {
        Assert.Equal(expected, StringTable.GetMent(type, n));
    }

    // Constants' static fields read the strings table (Constants.cs:207-212, 260-275); a row
    // missing there would make Constants unusable everywhere.
    [Fact]
    public void ConstantsTakeTheirNamesFromTheStringsTable()
    {
        Assert.Equal(StringTable.GetMent(Enums.StringTableType.locker_item_name, 11), Constants.lockerItems[5, 2]);
        Assert.Equal(StringTable.GetMent(Enums.StringTableType.mission_title, 8), Constants.missionDatas[8, 0]);
        Assert.Equal(StringTable.GetMent(Enums.StringTableType.mission_daily_title, 1), Constants.dailyMissionDatas[1, 0]);
    }

    // constantsTable holds one row per type (the fade time, wallet start values); types with a
    // row per boy (maxFp) are read by position through ConstantsTable.GetTable.
    [Fact]
    public void ConstantsAreKeyedByTypeAndGetTableCountsWithinAType()
    {
        ConstantsTable[] rows = TableBase.GetTable<ConstantsTable>(Enums.Table.constants).ToArray();

        Assert.Equal(rows.Select(r => r.type).Distinct().OrderBy(t => t), XMLTableManager.constantsTable.Keys.OrderBy(t => t));
        Assert.Equal(ConstantsTable.GetTable(ConstantsTable.Type.timeFadeIO).Value,
            XMLTableManager.constantsTable[(int)ConstantsTable.Type.timeFadeIO].Value);

        ConstantsTable[] maxFp = rows.Where(r => r.type == (int)ConstantsTable.Type.maxFp).ToArray();
        Assert.Equal(6, maxFp.Length);
        for (int boy = 0; boy < maxFp.Length; boy++)
            Assert.Same(maxFp[boy], ConstantsTable.GetTable(ConstantsTable.Type.maxFp, boy));
    }

    // Story scripts keep file order, and a column a row leaves out reads "-2", the "nothing here"
    // mark the players test for; a missing script gives no rows.
    [Fact]
    public void StoryScriptsLoadInFileOrderWithAbsentColumnsAsMinusTwo()
    {
        StoryTable[] rows = XMLTableManager.Load<StoryTable>("story/Prologue");

        Assert.NotEmpty(rows);
        Assert.Equal(Enumerable.Range(0, rows.Length), rows.Select(r => r.idx));
        Assert.Equal("bg_prologue_1", rows[0].scene);
        Assert.Equal("-2", rows[0].head);
        Assert.Equal("-2", rows[0].voice);
        Assert.Equal("###", rows[1].name);

        Assert.Empty(XMLTableManager.Load<StoryTable>("story/NoSuchScript"));
        Assert.NotEmpty(XMLTableManager.chargeTable);
        Assert.NotEmpty(XMLTableManager.tutorialTable);
    }
}
