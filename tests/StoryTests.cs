/*
 * Plays the story-side scene scripts (prologue, story, lobby, cover and date) inside pushed
 * scenes, then checks the saved data and the scene that follows. The helpers build only the
 * objects each path looks up, using a small path spec read by Build, BuildAt and At. Script<T>
 * sets a script's fields on a hidden object before it wakes. Tests then drive the script with
 * OnClick messages and EngineHost timing. Start boots TestWorld and resets the static scene fields
 * that would otherwise carry over between tests. ToChoice and Choose step through the lines of the
 * shared choice script.
 */
using System;
using System.Linq;
using FenbeNia;
using UnityEngine;
using Xunit;
using Type = XMLTable.StoryInfoTable.Type;

/// <summary>
/// Story jobs 6-14 (prologue, story playback, choices, in-story purchases, episode ends, ending
/// candidates, cover, lobby "next episode", date selection) through the scene scripts, with the
/// few named objects each path looks up.
/// </summary>
public class StoryTests
{

    // ---- Job 6: prologue ----

    [Fact]
    public void PrologueNameFormSavesTheNameAndTheEndClearsThePrologueIntoTheLobby()
    {
        Scene_prologue prologue = OpenPrologue();
        // The two inputs under the name form take the last and the first name; the label shows
        // them joined, "Kim" + "Mina" giving "KimMina".
        Get<UIInput>("Panel_file/form/1/1/1/1").value = "Kim";
        Get<UIInput>("Panel_file/form/1/1/1/2").value = "Mina";
        Click(prologue, "goFileNext");
        // A short run lets the form close and the next row start.
        EngineHost.Run(0.2f);

        // Row 7 is the row after the name form on row 6.
        Assert.Equal(7, prologue.curTable.idx);
        Assert.Equal("KimMina", prologue.lblName.text);
        // Init runs before the read, so the name must have come through the saved data rather than
        // the in-memory value.
        PDataBase.Init();
        Assert.Equal("KimMina", PDataBase.FullName);

        // Jumping to table.Length, one past the last row, ends the prologue.
        prologue.Next(prologue.table.Length);
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == "lobby", 5f));
        PDataBase.Init();
        // A fresh Init again shows that the prologue-cleared flag was saved.
        Assert.True(PDataBase.IsClearProlog);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData("", "Mina")]
    [InlineData("Kim", "")]
    [InlineData("\n", "\n")]
    public void PrologueNameFormWithAnEmptyFieldStaysOpenWithANotice(string last, string first)
    {
        Scene_prologue prologue = OpenPrologue();
        Get<UIInput>("Panel_file/form/1/1/1/1").value = last;
        Get<UIInput>("Panel_file/form/1/1/1/2").value = first;
        Click(prologue, "goFileNext");
        // A tap after the rejected form must not move past row 6.
        Click(prologue, "next");
        EngineHost.Run(0.2f);

        Assert.Equal(6, prologue.curTable.idx);
        Assert.Equal(string.Empty, PDataBase.FullName);
        Assert.True(UIFramework.Instance.notice.activeSelf);
        TestWorld.NoErrors();
    }

    // Row 0, a narration with both character slots empty, moves on by itself once; a tap
    // meanwhile is ignored.
    [Fact]
    public void PrologueNarrationMovesOnByItselfOnceWithItsOwnLine()
    {
        // nameForm false leaves the prologue on row 0.
        Scene_prologue prologue = OpenPrologue(false);
        EngineHost.Run(0.5f);
        // This tap comes 0.5 seconds in, while row 0 is still running by itself; index 1 after the
        // long run shows it did not add a second step.
        Click(prologue, "next");
        EngineHost.Run(4f);

        Assert.Equal(1, prologue.curTable.idx);
        // Row 1's own line is written to the narration label with index 1.
        Assert.Equal("Prologue narration", Get<UILabel>("narration/1/lbl").text);
        TestWorld.NoErrors();
    }

    // ---- Job 7: playback engine ----

    [Theory]
    [InlineData(Type.normal, 2, 0, null, "Episode 3 title", "Episode narration", null)]
    [InlineData(Type.dateN, 5, 2, null, "Episode 6 title", "Date intro line", Enums.PDataIntegerKey.storyDateIdx)]
    [InlineData(Type.dateS, 10, 4, null, "Episode 11 title", "Episode 11 date with Boy 5 line 1", Enums.PDataIntegerKey.storySDateIdx)]
    [InlineData(Type.bcstStoryEnd, 1, 0, null, "Episode 2 title", "Episode narration", null)]
    [InlineData(Type.endingH, 0, 3, null, "Happy ending with Boy 4 title", "Happy ending with Boy 4 line 1", Enums.PDataIntegerKey.storyHEndingIdx)]
    [InlineData(Type.unityN, 15, 0, "Story_4_normal", "Episode 16 title", "Unity normal narration", null)]
    public void StoryStartsTheScriptOfTheRowForItsTypeAndEpisode(Type type, int curEpisode, int chr, string file, string title, string firstLine, Enums.PDataIntegerKey? resumeKey)
    {
        // Each case gives the story type, the episode count, the boy, the script file, then the
        // expected title and first line.
        Scene_story story = OpenStory(curEpisode, type, chr, file);

        Assert.Equal(title, story.storyInfoTable.title);
        // lblBack repeats the title of the row that was found.
        Assert.Equal(title, Get<UILabel>("lblBack").text);
        Assert.Equal(firstLine, story.table[0].line0);
        Assert.Equal(0, story.curTable.idx);
        // Date and happy-ending stories save the boy index under their own key; the other types
        // save none.
        if (resumeKey != null)
            Assert.Equal(chr, PDataBase.GetInteger(resumeKey.Value));
        TestWorld.NoErrors();
    }

    // The key a choice saves resumes only its own kind of story, at the saved line (the line the
    // choice jumped to).
    [Theory]
    [InlineData(Type.normal, null, Enums.PDataIntegerKey.storyStartIdx, 1)]
    [InlineData(Type.unityN, "Story_4_normal", Enums.PDataIntegerKey.unityNStoryStartIdx, 1)]
    [InlineData(Type.unityS, "Story_4_special", Enums.PDataIntegerKey.unityNStoryStartIdx, 0)]
    [InlineData(Type.room, null, Enums.PDataIntegerKey.storyStartIdx, 0)]
    public void StoryResumesAtTheSavedLineOfItsKind(Type type, string file, Enums.PDataIntegerKey key, int expectedLine)
    {
        Scene_story story = OpenStory(15, type, 0, file, () =>
        {
            DialogManager.SetStory(Type.room, new[] { (Enums.ChrList)5 });
            PDataBase.ChangeInteger(key, 1);
        });

        Assert.Equal(expectedLine, story.curTable.idx);
        TestWorld.NoErrors();
    }

    // Only a room story of three boys is looked up by all three; fewer go by the first.
    [Fact]
    public void RoomStoryOfTwoBoysStartsTheFirstBoysStory()
    {
        // Boys 5 and 4 are looked up by boy 5 alone, giving room story 1.
        Scene_story story = OpenStory(0, Type.room, 0, null,
            () => DialogManager.SetStory(Type.room, new[] { (Enums.ChrList)5, (Enums.ChrList)4 }));

        Assert.Equal("Room story 1 title", story.storyInfoTable.title);
        TestWorld.NoErrors();
    }

    // jobs.md 4.1 slip 2: an album replay neither starts at the episode's resume line nor, on
    // leaving, removes it.
    [Fact]
    public void AlbumReplayStartsAtTheTopAndKeepsTheEpisodesResumeLine()
    {
        Scene_story story = OpenStory(2, Type.dateS, 4, null, () =>
        {
            PDataBase.ChangeInteger(Enums.PDataIntegerKey.storyStartIdx, 7);
            Scene_story.entryType = Enums.StoryEntryType.album;
            DialogManager.SetStory(Type.dateS, 11, (Enums.ChrList)4);
        });
        Assert.Equal("Episode 11 date with Boy 5 line 1", story.table[0].line0);
        Assert.Equal(0, story.curTable.idx);

        // Leaving the replay must keep the saved line that a normal story reads.
        Click(story, "home");
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == "logo", 5f));
        // The short run lets the return to the logo finish before the next push.
        EngineHost.Run(0.1f);
        Assert.Equal(7, PushStory(Type.normal).curTable.idx);
        TestWorld.NoErrors();
    }

    // ---- Job 8: choices ----

    [Theory]
    [InlineData(Type.normal, 2, null, Enums.PDataIntegerKey.storyStartIdx)]
    [InlineData(Type.unityN, 15, "Story_4_normal", Enums.PDataIntegerKey.unityNStoryStartIdx)]
    [InlineData(Type.unityS, 15, "Story_4_special", Enums.PDataIntegerKey.unitySStoryStartIdx)]
    public void ChoiceKeepsTheFirstPointsPerBoyAndSavesTheResumeLine(Type type, int curEpisode, string file, Enums.PDataIntegerKey key)
    {
        // Each case pairs a story type with the key its choices write.
        Scene_story story = OpenStory(curEpisode, type, 0, file);
        ToChoice(story);
        Choose(story, 1);

        Assert.Equal(10, PDataBase.storyChoice[0]);
        Assert.Equal(5, PDataBase.GetInteger(key));
        Assert.Equal(5, story.curTable.idx);

        // Back at the same choice, another answer moves the resume line but not the points.
        story.Next(2);
        EngineHost.Run(1.3f);
        Choose(story, 0);
        // The points stay at the first answer's 10, while choice 0 moves the saved line to 3.
        Assert.Equal(10, PDataBase.storyChoice[0]);
        Assert.Equal(3, PDataBase.GetInteger(key));
        // storyStartIdx exists only when it is the key under test, so unity choices leave it
        // unwritten.
        Assert.Equal(key == Enums.PDataIntegerKey.storyStartIdx, PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyStartIdx));
        TestWorld.NoErrors();
    }

    // A choice in an album replay records neither points nor a resume line: the episode played
    // next keeps its own answer.
    [Fact]
    public void AlbumReplayChoiceLeavesTheEpisodesAnswer()
    {
        // The replay runs the special unity script with album entry.
        Scene_story replay = OpenStory(2, Type.unityS, 0, "Story_4_special", () => Scene_story.entryType = Enums.StoryEntryType.album);
        ToChoice(replay);
        Choose(replay, 0);
        Click(replay, "back");
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == "logo", 5f));
        EngineHost.Run(0.1f);

        // Choice 2 in the normal episode gives 5 points. The replay's answer would have kept its
        // own points, since the first answer per boy is kept.
        Scene_story episode = PushStory(Type.normal);
        ToChoice(episode);
        Choose(episode, 2);
        Assert.Equal(5, PDataBase.storyChoice[0]);
        Assert.False(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.unitySStoryStartIdx));
        TestWorld.NoErrors();
    }

    // ---- Job 9: in-story purchases ----

    [Theory]
    [InlineData(600ul, true)]
    [InlineData(400ul, false)]
    public void HintIsBoughtWithGoldAndMarksTheBestChoice(ulong gold, bool bought)
    {
        Scene_story story = OpenStory(2, Type.normal);
        // AddWealth with cash fills the wealth[2] balance that the checks read.
        PDataBase.AddWealth(gold, WealthInfo.Type.cash, false);
        // Six hint slots, each with a box sprite, a lock and a price tag.
        for (int i = 0; i < 6; i++)
        {
            Build("Grid-itemHint/itemHint" + i + "/box:UISprite", "Grid-itemHint/itemHint" + i + "/lock");
            PriceTag("Grid-itemHint/itemHint" + i + "/puBuyHint");
        }
        // The purchase popup is hidden last, after its children exist.
        Build("Panel_puBuyHint/pu:PrinotoLayer", "Panel_puBuyHint/pu/1:UISprite", "Panel_puBuyHint/pu/1/0/0/1:UILabel",
            "Panel_puBuyHint/pu/2/0:UILabel", "Panel_puBuyHint/pu!");
        ToChoice(story);

        story.SendMessage("OnClick", Path("Grid-itemHint/itemHint0/puBuyHint"));
        Click(story, "buyItem");

        // With 600 gold the hint is bought, leaving 100, so it costs 500. With 400 nothing changes
        // and a popup stays up.
        Assert.Equal(bought, PDataBase.items.Contains(600));
        Assert.Equal(bought ? 100ul : gold, PDataBase.wealth[2].Value);
        // The best answer is marked by the [ffffff] colour tag on choice 0's label; choice 1 keeps
        // [000000].
        Assert.Equal(bought, story.lblChoice[0].text.StartsWith("[ffffff]"));
        Assert.StartsWith("[000000]", story.lblChoice[1].text);
        Assert.Equal(!bought, UIFramework.Instance.popup.activeSelf);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(2000ul, "choiceDate0", 500ul, 2, "Episode 6 date with Boy 3 line 1")]
    [InlineData(1000ul, "choiceDate0", 1000ul, 0, "Date intro line")]
    [InlineData(0ul, "choiceDate1", 0ul, 1, "Side story narration")]
    public void DateChoiceBuysThePaidScriptOrPlaysTheFreeOne(ulong gold, string button, ulong goldAfter, int step, string firstLine)
    {
        Scene_story story = OpenStory(5, Type.dateN, 2);
        PDataBase.AddWealth(gold, WealthInfo.Type.cash, false);
        // One tap and a wait reach the date choice.
        Click(story, "next");
        EngineHost.Run(1.3f);
        story.SendMessage("OnClick", Path("choice date/content/" + button));
        // The wait lets the chosen script load before its first line is read.
        EngineHost.Run(1.5f);

        Assert.Equal(goldAfter, PDataBase.wealth[2].Value);
        Assert.Equal(step == 2, PDataBase.items.Contains(611));
        Assert.Equal(step, story.dateStepNo);
        Assert.Equal(firstLine, story.table[0].line0);
        TestWorld.NoErrors();
    }

    // ---- Job 10: episode end ----

    [Fact]
    public void NormalEpisodePlayedToItsEndAdvancesAndMovesChoicePointsToAffection()
    {
        Scene_story story = OpenStory(2, Type.normal);
        ToChoice(story);
        // Choice 2 gives boy 0 five points, the value that later moves into Fp2.
        Choose(story, 2);
        for (int i = 0; i < 2; i++)
        {
            Click(story, "next");
            EngineHost.Run(0.3f);
        }
        Assert.Equal(9, story.curTable.idx);
        EngineHost.Run(2.6f);
        // The minicut shown at the end is tapped, then the last line is tapped and home ends the
        // episode.
        Click(story, "minicut");
        EngineHost.Run(1.5f);
        Click(story, "next");
        Click(story, "home");
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == "logo", 5f));

        // Both stores are reloaded, so the checks read saved state.
        PDataBase.Init();
        PData.InitES2();
        Assert.Equal(3, PData.CurEpisode);
        Assert.Equal(5, PData.boy[0].Fp2);
        Assert.Empty(PDataBase.storyChoice);
        // The episode end clears the choice points and the resume line.
        Assert.False(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyStartIdx));
        Assert.Contains("minicut_episode_1", PDataBase.minicut);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(Type.dateN, 5, 0, null, 0, 5, 0, 0, 0)]
    [InlineData(Type.dateN, 5, 0, null, 1, 6, 0, 0, 0)]
    [InlineData(Type.dateN, 5, 0, null, 2, 6, 0, 2, 15)]
    [InlineData(Type.dateS, 10, 1, null, 0, 11, 0, 0, 20)]
    [InlineData(Type.bcstStoryEnd, 1, 0, null, 0, 2, 20, 0, 0)]
    [InlineData(Type.bcstStoryEnd, 22, 0, null, 0, 23, 30, 0, 0)]
    [InlineData(Type.unityN, 15, 0, "Story_4_normal", 0, 16, 30, 0, 0)]
    [InlineData(Type.unityS, 15, 0, "Story_4_special", 0, 16, 50, 0, 0)]
    [InlineData(Type.bcstStoryStart, 1, 0, null, 0, 1, 0, 0, 0)]
    public void StoryEndAdvancesAndRewardsByStoryType(Type type, int curEpisode, int chr, string file, int dateStep, int episodeAfter, int gp, int gacha, int fp2)
    {
        // The later columns are the date step, the expected episode, GP, draw tickets and the
        // boy's Fp2. A normal date at step 0 stays on episode 5; step 1 advances it; step 2 also
        // gives 2 tickets and 15 Fp2. A broadcast start keeps episode 1 but sets bcstEpisode.
        Scene_story story = OpenStory(curEpisode, type, chr, file);
        story.dateStepNo = dateStep;
        Click(story, "home");
        Click(story, "home"); // a second tap must not end it twice
        // The wait covers the end popups and the scene change.
        EngineHost.Run(3.5f);

        Assert.Equal(episodeAfter, PData.CurEpisode);
        Assert.Equal(gp, PData.GP);
        Assert.Equal((ulong)gacha, PDataBase.wealth[0].Value);
        Assert.Equal(fp2, PData.boy[chr].Fp2);
        if (type == Type.dateS)
            Assert.Contains(Constants.sDateStoryRewardVoice[chr, 0], PDataBase.items);
        if (gacha > 0 || type == Type.dateS)
            Assert.True(PDataBase.ContainsDateClear(episodeAfter, chr));
        Assert.Equal(type == Type.unityN, PDataBase.IsClearUnityN);
        Assert.Equal(type == Type.unityS, PDataBase.IsClearUnityS && PDataBase.IsUnityIllust);
        Assert.Equal(type == Type.bcstStoryStart, PDataBase.boolKey.Contains(Enums.PDataBoolKey.bcstEpisode));
        TestWorld.NoErrors();
    }

    // ---- Job 11: happy-ending candidates ----

    [Fact]
    public void EndingPopupOffersTheHappyEndingOnlyWithBoysAtFullAffection()
    {
        Start(25);
        // Boys 1 and 4 reach 150 in one of their two affection values. Boy 3's 100 and 49 fall
        // short.
        PData.boy[1].Fp = 150;
        PData.boy[3].Fp = 100;
        PData.boy[3].Fp2 = 49;
        PData.boy[4].Fp2 = 150;
        Scene_lobby lobby = OpenLobby();
        // The popup body, its slot grid and each slot's collider, button, toggle, sprite and label
        // are built, then the body is hidden.
        Build("Panel_puEnding/pu:PrinotoLayer", "Panel_puEnding/pu/1/4/1");
        for (int i = 0; i < 6; i++)
            Build("Panel_puEnding/pu/1/5/" + i + ":BoxCollider,UIButton,UIToggle", "Panel_puEnding/pu/1/5/" + i + "/2:UI2DSprite", "Panel_puEnding/pu/1/5/" + i + "/2/0:UILabel");
        Build("Panel_puEnding/pu!");
        Click(lobby, "nextEpisode");

        Transform grid = Path("Panel_puEnding/pu/1/5").transform;
        bool[] open = Enumerable.Range(0, 6).Select(i => grid.GetChild(i).GetComponent<BoxCollider>().enabled).ToArray();
        // Only slots 1 and 4 are open.
        Assert.Equal(new[] { false, true, false, false, true, false }, open);
        lobby.SendMessage("OnClick", grid.GetChild(4).gameObject);
        Click(lobby, "goEndingH");
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == "cover", 5f));
        // The chosen slot's index travels to the cover as endingHBoyNo.
        Assert.Equal(4, Scene_cover.endingHBoyNo);
        TestWorld.NoErrors();
    }

    // ---- Job 12: cover ----

    [Theory]
    [InlineData(0, false, -1, "Panel_main")]
    [InlineData(1, true, -1, "Panel_bcst")]
    [InlineData(1, false, -1, "Panel_main")]
    [InlineData(5, false, -1, "Panel_dateN")]
    [InlineData(10, false, -1, "Panel_dateS")]
    [InlineData(15, false, -1, "Panel_unity")]
    [InlineData(25, false, -1, "Panel_endingN")]
    [InlineData(25, false, 2, "Panel_endingH")]
    public void CoverShowsThePanelForTheNextEpisodesType(int curEpisode, bool onAir, int endingBoy, string panel)
    {
        // Exactly one content panel is shown: 0 is main; 1 is bcst with the flag and main without
        // it; 5 is a normal date; 10 a special date; 15 unity; and 25 the normal ending, or the
        // happy one when endingHBoyNo is set.
        string[] panels = { "Panel_main", "Panel_bcst", "Panel_dateN", "Panel_dateS", "Panel_unity", "Panel_endingN", "Panel_endingH" };
        Start(curEpisode);
        if (onAir)
            PDataBase.AddBoolKey(Enums.PDataBoolKey.bcstEpisode);
        Scene_cover.endingHBoyNo = endingBoy;
        DialogManager.SetStory(Type.dateN, (Enums.ChrList)2);
        Push(UIManager.Scene.cover);
        BuildCharacterPrefabs();
        // Every content panel starts hidden, so the only one shown is the one the cover turns on.
        Build(panels.Select(p => p + "/content!").ToArray());
        Build("lblTitle:UILabel", "lblName:UILabel", "lblMent:UILabel", "Panel_player", "Panel_chr",
            "dateSSprite:UI2DSprite", "endingHappySprite:UI2DSprite", "unitySprite:UI2DSprite");
        // The cover's sprite fields are set while it is hidden, before it wakes.
        Script<Scene_cover>(cover =>
        {
            cover.dateSSprite = Get<UI2DSprite>("dateSSprite");
            cover.endingHappySprite = Get<UI2DSprite>("endingHappySprite");
            cover.unitySprite = Get<UI2DSprite>("unitySprite");
        });

        foreach (string p in panels)
            Assert.True(Path(p + "/content").activeSelf == (p == panel), p);
        if (panel == "Panel_main" || panel == "Panel_bcst")
            Assert.Contains("Episode " + (curEpisode + 1) + " title", Get<UILabel>("lblTitle").text);
        TestWorld.NoErrors();
    }

    // ---- Job 13: lobby "next episode" ----

    [Theory]
    [InlineData(0, null, 0, "cover", Type.normal, 0)]
    [InlineData(1, "bcstEpisode", -1, "cover", Type.normal, 0)]
    [InlineData(1, "bcstEpisode", 3, "bcst", Type.normal, 0)]
    [InlineData(1, "bcstEpisodeEnd", -1, "story", Type.bcstStoryEnd, 0)]
    [InlineData(5, null, 0, "date", Type.normal, 0)]
    [InlineData(5, "storyDateIdx", 2, "cover", Type.dateN, 2)]
    [InlineData(10, null, 0, "date", Type.normal, 0)]
    [InlineData(10, "storySDateIdx", 1, "cover", Type.dateS, 1)]
    [InlineData(25, "storyHEndingIdx", 4, "cover", Type.normal, 0)]
    public void NextEpisodeRoutesByTheNextRowsTypeAndSavedProgress(int curEpisode, string key, int value, string scene, Type storyType, int chr)
    {
        Start(curEpisode);
        DialogManager.SetStory(Type.normal, Enums.ChrList.김해성);
        Scene_bcst.story = false;
        // A negative value marks a bool key to add; otherwise the value is written under an
        // integer key of that name.
        if (key != null && value < 0)
            PDataBase.AddBoolKey((Enums.PDataBoolKey)Enum.Parse(typeof(Enums.PDataBoolKey), key));
        else if (key != null)
            PDataBase.ChangeInteger((Enums.PDataIntegerKey)Enum.Parse(typeof(Enums.PDataIntegerKey), key), value);
        Click(OpenLobby(), "nextEpisode");

        Assert.True(EngineHost.RunUntil(() => CurrentScene() == scene, 5f));
        Assert.Equal(storyType, DialogManager.storyType);
        Assert.Equal((Enums.ChrList)chr, DialogManager.chrIdx);
        // Only the route to bcst sets Scene_bcst.story, with the boy index taken from the saved
        // value.
        Assert.Equal(scene == "bcst", Scene_bcst.story && Scene_bcst.boyIdx == value);
        // At episode 25 the saved boy passes to the cover; otherwise endingHBoyNo keeps the -1 set
        // by Start.
        Assert.Equal(curEpisode == 25 ? value : -1, Scene_cover.endingHBoyNo);
        if (storyType == Type.dateS)
            Assert.Equal(PData.boy[chr].GetItem(Enums.BoyItemType.couple0).id, PData.ChrItem[chr][0]);
        TestWorld.NoErrors();
    }

    // ---- Job 14: date partner ----

    [Theory]
    [InlineData(5, false, new[] { 0, 2, 3 })]
    [InlineData(10, true, new[] { 0, 1, 2, 3, 4, 5 })]
    public void DateShowsACardPerBoyOfTheNextEpisodeAndSkipsOnlySpecialDates(int curEpisode, bool skip, int[] boys)
    {
        Scene_date date = OpenDate(curEpisode);
        Transform grid = Path("GridItemDate").transform;
        // Each occupied slot holds a card in child 1; the number after "itemDate(Clone)" in the
        // card's name is parsed as the boy.
        int[] shown = Enumerable.Range(0, 6).Where(slot => grid.GetChild(slot).GetChild(1).childCount > 0)
            .Select(slot => int.Parse(grid.GetChild(slot).GetChild(1).GetChild(0).name.Substring("itemDate(Clone)".Length))).ToArray();
        Assert.Equal(boys, shown);
        // Only the special date shows the skip popup.
        Assert.Equal(skip, date.puSkip.activeSelf);

        if (skip)
        {
            Click(date, "skip");
            // Skipping returns to the logo and counts the episode as finished.
            Assert.True(EngineHost.RunUntil(() => CurrentScene() == "logo", 5f));
            Assert.Equal(curEpisode + 1, PData.CurEpisode);
        }
        TestWorld.NoErrors();
    }

    [Fact]
    public void SpecialDateSellsTheCoupleOutfitAndGoesOnTheDateWearingIt()
    {
        Scene_date date = OpenDate(10);
        // 3500 - 3000 leaves 500.
        PDataBase.AddWealth(3500, WealthInfo.Type.cash, false);
        GameObject card = Path("GridItemDate/1/1").transform.GetChild(0).gameObject;
        // The first tap on boy 1's card opens the purchase, and the second, once the outfit is
        // owned, opens the go-date popup.
        date.SendMessage("OnClick", card);
        Click(date, "buyItem");
        date.SendMessage("OnClick", card);
        Click(date, "goDate");

        Assert.True(EngineHost.RunUntil(() => CurrentScene() == "cover", 5f));
        Assert.Equal(500ul, PDataBase.wealth[2].Value);
        Assert.Contains(112, PDataBase.items);
        Assert.Equal(112, PData.ChrItem[1][0]);
        // The bought outfit 112 is owned, worn in boy 1's first slot and stored in parts[0].
        Assert.Equal(112, PDataBase.parts[0]);
        Assert.Equal(Type.dateS, DialogManager.storyType);
        Assert.Equal((Enums.ChrList)1, DialogManager.chrIdx);
        // The share popup's body, hidden by OpenDate, is shown after the purchase.
        Assert.True(GameObject.Find("Panel_share").transform.GetChild(0).gameObject.activeSelf);
        TestWorld.NoErrors();
    }

    // ---- helpers ----

    /// <summary>Boot to the logo with the given number of finished episodes.</summary>
    void Start(int curEpisode)
    {
        // The scene statics reset here would otherwise keep values from an earlier test.
        TestWorld.Boot();
        PData.CurEpisode = curEpisode;
        Scene_story.entryType = Enums.StoryEntryType.none;
        Scene_story.sceneStoryFlagNo = 0;
        Scene_cover.coverFlagNo = 0;
        Scene_cover.endingHBoyNo = -1;
    }

    static void Push(UIManager.Scene scene)
    {
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, scene);
        // Fails the test if the scene is not on top within 5 seconds.
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == scene.ToString(), 5f));
    }

    static string CurrentScene()
    {
        return BCSceneManager.Instance.CurrentScene().name;
    }

    /// <summary>
    /// The NGUI and game types are merged so that Build can resolve components by simple name; with
    /// two types of one name, the first wins.
    /// </summary>
    static readonly System.Type[] scriptTypes = typeof(UILabel).Assembly.GetTypes().Concat(typeof(Scene_story).Assembly.GetTypes()).ToArray();

    /// <summary>
    /// The objects a scene file holds, under the current scene root: "path:Component,Component",
    /// ending in "!" for an object that starts hidden.
    /// </summary>
    static void Build(params string[] specs)
    {
        BuildAt(BCSceneManager.Instance.CurrentScene().scene, specs);
    }

    static void BuildAt(GameObject root, params string[] specs)
    {
        foreach (string spec in specs)
        {
            // In "GridBoyFp/0:UISprite!", the path is GridBoyFp/0, UISprite is added and the
            // object is hidden. An empty path, as in ":UI_Player", targets root itself.
            string[] parts = spec.TrimEnd('!').Split(':');
            GameObject go = At(root, parts[0]);
            foreach (string c in parts.Skip(1).SelectMany(p => p.Split(',')))
                go.AddComponent(scriptTypes.First(t => t.Name == c));
            // Hiding comes after the components are added, so they attach while the object is
            // still active.
            if (spec.EndsWith("!"))
                go.SetActive(false);
        }
    }

    /// <summary>
    /// The object at "a/b/c" under root, made where missing, children in the order first named;
    /// a number is a child the scripts reach only by that index.
    /// </summary>
    static GameObject At(GameObject root, string path)
    {
        Transform t = root.transform;
        // Empty entries are dropped, so an empty path returns root.
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            int index;
            // A number is a child index, not a name. Missing children are added, named by their
            // index, until that index exists; asking for "3" under a root with one child adds
            // children 1, 2 and 3.
            if (int.TryParse(part, out index))
            {
                while (t.childCount <= index)
                    new GameObject(t.childCount.ToString()).transform.SetParent(t);
                t = t.GetChild(index);
            }
            else
            {
                // Find looks only at direct children here. A missing one is added after the
                // existing ones, which keeps the order in which names were first used.
                Transform next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t);
                }
                t = next;
            }
        }
        return t.gameObject;
    }

    static GameObject Path(string path)
    {
        return At(BCSceneManager.Instance.CurrentScene().scene, path);
    }

    static T Get<T>(string path) where T : Component
    {
        return Path(path).GetComponent<T>();
    }

    static void PriceTag(string path)
    {
        // The tag, its image and two labels are built, then wired into the UI_PriceTag fields.
        Build(path + ":UI_PriceTag", path + "/img", path + "/lbl0:UILabel", path + "/lbl1:UILabel");
        UI_PriceTag tag = Get<UI_PriceTag>(path);
        tag.img = Path(path + "/img");
        tag.lbl = new[] { Get<UILabel>(path + "/lbl0"), Get<UILabel>(path + "/lbl1") };
    }

    /// <summary>An NGUI click on a button of that name.</summary>
    static void Click(Component target, string button)
    {
        // Buttons live under "buttons/" and are made on demand, so any name reaches the script as
        // an object of that name.
        target.SendMessage("OnClick", Path("buttons/" + button));
    }

    /// <summary>The lobby script; its Start builds the whole lobby, so only its clicks run.</summary>
    static Scene_lobby OpenLobby()
    {
        Push(UIManager.Scene.lobby);
        Build("Scene_lobby:Scene_lobby");
        Scene_lobby lobby = Get<Scene_lobby>("Scene_lobby");
        // Disabled before any frame passes, so Unity never calls its Start; SendMessage still
        // reaches a disabled behaviour.
        lobby.enabled = false;
        return lobby;
    }

    /// <summary>A scene script on a hidden object: its fields are set before it wakes.</summary>
    static T Script<T>(Action<T> fields) where T : MonoBehaviour
    {
        // Adding a script to an inactive object delays its Awake until the object is activated,
        // which happens only after the fields are set.
        Build(typeof(T).Name + "!");
        T script = Path(typeof(T).Name).AddComponent<T>();
        fields(script);
        script.gameObject.SetActive(true);
        EngineHost.Tick();
        return script;
    }

    Scene_date OpenDate(int curEpisode)
    {
        Start(curEpisode);
        Push(UIManager.Scene.date);
        BuildCharacterPrefabs();
        Build("lblBack:UILabel", "tip/lbl:UILabel", "lblGirlMent:UILabel", "sp2dDateS", "puSkip",
            "GridItemDate/0/1", "GridItemDate/1/1", "GridItemDate/2/1", "GridItemDate/3/1", "GridItemDate/4/1", "GridItemDate/5/1",
            "Panel_puBuyCouple/pu:PrinotoLayer", "Panel_puBuyCouple/pu/itemCouple(Clone):UIButton,BoxCollider",
            "Panel_puBuyCouple/pu/itemCouple(Clone)/sp2d:UI2DSprite", "Panel_puBuyCouple/pu/itemCouple(Clone)/lbl:UILabel",
            "Panel_puBuyCouple/pu/puBuyCouple_lbl:UILabel", "Panel_puGoDate/pu:PrinotoLayer", "Panel_puGoDate/pu/puGoDate_sp:UISprite",
            "Panel_puGoDate/pu/puGoDate_lbl:UILabel", "Panel_puGoDate/pu/puGoDate_lblMent:UILabel");
        PriceTag("Panel_puBuyCouple/pu/itemCouple(Clone)/price");
        ItemCouple item = Path("Panel_puBuyCouple/pu/itemCouple(Clone)").AddComponent<ItemCouple>();
        item.sp2d = Get<UI2DSprite>("Panel_puBuyCouple/pu/itemCouple(Clone)/sp2d");
        item.lbl = Get<UILabel>("Panel_puBuyCouple/pu/itemCouple(Clone)/lbl");
        item.pt = Get<UI_PriceTag>("Panel_puBuyCouple/pu/itemCouple(Clone)/price");
        Build("Panel_puBuyCouple/pu!", "Panel_puGoDate/pu!");
        // These calls change the loaded prefab assets in memory, so later loads in the same run
        // see the changes.
        BuildAt(Resources.Load<GameObject>("prefab/itemDate"), "0/0!");
        Resources.Load<GameObject>("prefab/itemDate").AddComponent<UISprite>();

        // The start scene's share popup, as the couple purchase shows it: the player and the boy.
        GameObject start = GameObject.Find("start");
        BuildAt(start, "Panel_share/1/1", "Panel_share/0/2:UILabel", "Panel_share/0/5/1/1/0/0:UILabel");
        NGUITools.AddChild(At(start, "Panel_share/0/4/0"), Resources.Load<GameObject>("prefab/char/player"));
        NGUITools.AddChild(At(start, "Panel_share/0/4/1"), Resources.Load<GameObject>("prefab/char/chr"));
        // The popup body starts hidden so a test can see the couple purchase show it.
        At(start, "Panel_share/0").SetActive(false);

        return Script<Scene_date>(date => date.puSkip = Path("puSkip"));
    }

    /// <summary>The prologue from its first row, then (nameForm) at the name form.</summary>
    Scene_prologue OpenPrologue(bool nameForm = true)
    {
        Start(0);
        Push(UIManager.Scene.prologue);
        BuildCharacterPrefabs();
        Build("lblBack:UILabel", "Panel_char", "flashback/fx!", "Panel_file/form/1/1/1/1:UIInput", "Panel_file/form/1/1/1/2:UIInput",
            "Panel_file/form!", "narration/0/lbl:UILabel", "narration/1/lbl:UILabel", "narration/2/lbl:UILabel", "bg:UI2DSprite",
            "lblName:UILabel", "lblLine:UILabel");
        Scene_prologue prologue = Script<Scene_prologue>(p =>
        {
            p.narration = Path("narration");
            p.doors = new[] { Path("door") };
            p.textBox = Path("textBox");
            p.sp2dScene = Get<UI2DSprite>("bg");
            p.lblName = Get<UILabel>("lblName");
            p.lblLine = Get<UILabel>("lblLine");
            p.goChr = new GameObject[2];
            // Six voice-boy objects and two empty character slots are enough for the prologue's
            // rows.
            p.voiceBoys = Enumerable.Range(0, 6).Select(i => Path("voiceBoy" + i)).ToArray();
        });

        if (!nameForm)
            return prologue;
        // Row 6 is the name form.
        prologue.Next(6);
        EngineHost.Tick();
        Assert.True(Path("Panel_file/form").activeSelf);
        return prologue;
    }

    /// <summary>A fresh game at that episode, then the story scene on the story given.</summary>
    Scene_story OpenStory(int curEpisode, Type type, int chr = 0, string file = null, Action setup = null)
    {
        // The setup runs after Start so its resets cannot undo it, and before the push so the
        // story reads it on start.
        Start(curEpisode);
        if (setup != null)
            setup();
        return PushStory(type, chr, file);
    }

    /// <summary>The story scene as its scene file holds it, started on the story given.</summary>
    internal static Scene_story PushStory(Type type, int chr = 0, string file = null)
    {
        // Internal so that SideSceneTests can push a room story the same way.
        DialogManager.SetStory(type, (Enums.ChrList)chr, 0, file);
        Push(UIManager.Scene.story);
        BuildCharacterPrefabs();
        string choices = "choice episode/content/buttons/choice_";
        // The contents that start hidden carry "!"; the end popups include the affection grid of
        // three boys, the voice reward and the draw-ticket reward.
        Build("lblBack:UILabel", "flashback/fx!", "Panel_char", "Panel_top/content!", "bg:UI2DSprite", "lblName:UILabel", "lblLine:UILabel",
            choices + "0:UISprite", choices + "0/lbl:UILabel", choices + "1:UISprite", choices + "1/lbl:UILabel",
            choices + "2:UISprite", choices + "2/lbl:UILabel", "choice episode/content/fx/plus/lbl:UILabel",
            "choice episode/content/fx/plus!", "choice episode/content!",
            "choice date/content:Animation", "choice date/content/choiceDate0", "choice date/content/choiceDate1",
            "choice date/content/spChoiceTip", "choice date/content/lblChoice0:UILabel", "choice date/content/lblChoice1:UILabel",
            "Panel_illustMini/content/1/0:UI2DSprite", "Panel_illustMini/content/2/0/0:UI2DSprite", "Panel_illustMini/content!",
            // The end popups: affection per boy, voice reward, draw-ticket reward.
            "Panel_puGetFP/content/puGetFP_lbl", "Panel_puGetFP/content!", "GridBoyFp:UIGrid", "GridBoyFp/0:UISprite!",
            "GridBoyFp/1:UISprite!", "GridBoyFp/2:UISprite!", "Panel_puGetVoice/content/1:UISprite", "Panel_puGetVoice/content/3/0",
            "Panel_puGetVoice/content!", "Panel_puGetGacha/pu:PrinotoLayer", "Panel_puGetGacha/pu/puGetGacha_lbl0:UILabel",
            "Panel_puGetGacha/pu/puGetGacha_lbl1:UILabel", "Panel_puGetGacha/pu!");
        PriceTag("choice date/content/price");
        // The date choice is hidden only after its price tag exists.
        Path("choice date/content").SetActive(false);
        // The prefab gets the label that its script writes to.
        BuildAt(Resources.Load<GameObject>("prefab/SpriteMoveUpAni2"), "lbl:UILabel");

        Scene_story story = Script<Scene_story>(s =>
        {
            s.sp2dScene = Get<UI2DSprite>("bg");
            s.lblName = Get<UILabel>("lblName");
            s.lblLine = Get<UILabel>("lblLine");
            s.lblChoice = Enumerable.Range(0, 3).Select(i => Get<UILabel>(choices + i + "/lbl")).ToArray();
            s.goChr = new GameObject[2];
            s.skipBtn = Path("skipBtn");
            s.choiceAnimation = Path("choiceAnimation").AddComponent<Animation>();
            // The click-event component is linked back to the story so that taps reach it.
            s.gameObject.AddComponent<Scene_storyClickEvent>().scene_Story = s;
        });
        return story;
    }

    /// <summary>Plays lines 0 and 1 to the choice on line 2 and waits until it takes taps.</summary>
    static void ToChoice(Scene_story story)
    {
        for (int i = 0; i < 2; i++)
        {
            Click(story, "next");
            EngineHost.Run(0.3f);
        }
        Assert.Equal(2, story.curTable.idx);
        EngineHost.Run(1.3f);
    }

    static void Choose(Scene_story story, int choice)
    {
        story.SendMessage("OnClick", Path("choice episode/content/buttons/choice_" + choice));
        // The wait lets the answer's effects and the jump finish.
        EngineHost.Run(2f);
    }

    /// <summary>The player and boy prefabs with the child sprites UI_Player and UI_Chr draw on.</summary>
    static void BuildCharacterPrefabs()
    {
        GameObject player = Resources.Load<GameObject>("prefab/char/player");
        // Prefab assets stay edited for the rest of the run, so a UI_Player already present means
        // both prefabs are built.
        if (player.GetComponent<UI_Player>() != null)
            return;
        BuildAt(player, ":UI_Player", "body:UI2DSprite", "body/face:UI2DSprite", "body/hair:UI2DSprite",
            "body/hair/extraHair:UI2DSprite", "body/acc:UI2DSprite", "body/eyebrow:UI2DSprite");
        BuildAt(Resources.Load<GameObject>("prefab/char/chr"), "body:UI_Chr,UI2DSprite",
            "body/head0/face0:UI2DSprite", "body/head0/hair0:UI2DSprite", "body/head0/eyebrow0:UI2DSprite", "body/head0/extra",
            "body/head1/face1:UI2DSprite", "body/head1/hair1:UI2DSprite", "body/head1/eyebrow1:UI2DSprite", "body/head1/extra",
            "body/etc:UI2DSprite");
    }
}
