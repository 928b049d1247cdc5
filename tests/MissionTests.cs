/*
 * Tests for daily rewards, the premium popup tick, gold missions, daily missions and the first-run
 * tutorial, each driven through the static PDataBase state. Most tests start from TestWorld.Boot
 * or TestWorld.Fresh, set server time or wallet values directly, call the game entry points, and
 * assert on wallet, flags and UI. Many then call PDataBase.Init to reload from the save and check
 * that the result persisted. Each test ends with TestWorld.NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenbeNia;
using UnityEngine;
using Xunit;

public class MissionTests
{
    [Fact]
    public void DailyRewardIsOfferedOnceServerTimeArrivesAndPaysOncePerDay()
    {
        TestWorld.Boot();
        // DateTime.MinValue stands for "no server time yet", so the reward must stay hidden until
        // the timer call below fills it in.
        PDataBase.serverTime = DateTime.MinValue;
        PDataBase.wealth[2].SetValue(0);
        Assert.False(PDataBase.IsDailyReward);

        UIManager.Instance.GetServerTimer();
        // RunUntil polls the engine for up to 5 seconds; asserting its result makes the test fail
        // here, not later, if server time never arrives.
        Assert.True(EngineHost.RunUntil(() => PDataBase.serverTime != DateTime.MinValue, 5f));
        Assert.True(PDataBase.IsDailyReward);

        GameObject claim = new GameObject("getDailyReward");
        // The second click on the same button must not pay again, so the wallet ends at one reward
        // of 300, not 600.
        UIManager.Instance.OnClick(claim);
        UIManager.Instance.OnClick(claim);

        Assert.Equal(300UL, PDataBase.wealth[2].Value);
        Assert.True(UIFramework.Instance.toast.activeSelf);
        // The claimed day survives a restart.
        PDataBase.Init();
        Assert.False(PDataBase.IsDailyReward);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData("2024-05-20 08:00", "2024-05-20 23:59", false)]
    [InlineData("2024-05-20 23:59", "2024-05-21 00:01", true)]
    [InlineData("2024-01-31 12:00", "2024-02-01 09:00", true)]
    [InlineData("2023-12-31 12:00", "2024-01-01 09:00", true)]
    public void DailyRewardComesBackOnTheNextServerDay(string claimed, string now, bool offered)
    {
        // A restart with the claimed day in the save.
        TestWorld.Fresh();
        // Writes the claimed day straight into the save as the DateTime's string form, so Init
        // reads it back the same way a real earlier session would have left it.
        ES2.Save(Parse(claimed).ToString(), PDataBase.DataKey.ES2ID_pDataBase_dailyReward);
        PDataBase.Init();

        PDataBase.serverTime = Parse(now);

        // Trace: a claim at 08:00 and now at 23:59 on the same date give false; a claim at 23:59
        // and now at 00:01 the next day give true, as do the month and year rollovers, so only the
        // calendar date counts, not 24 elapsed hours.
        Assert.Equal(offered, PDataBase.IsDailyReward);
        TestWorld.NoErrors();
    }

    // The premium popup's "not today" tick is stamped in server time, so a device clock a day
    // behind the server does not bring the popup back on the same server day.
    [Fact]
    public void DailyPackageTickHidesThePopupForTheRestOfTheServerDay()
    {
        TestWorld.Fresh();
        // Server time is set one day ahead of the device clock, which is the case the comment
        // above describes.
        PDataBase.serverTime = DateTime.Now.AddDays(1);
        Assert.True(PDataBase.activeDailyPackage);

        // Ticking "not today" must hide the popup immediately and, after the Init reload, still
        // hide it.
        PDataBase.SetDailyPackage(true);

        Assert.False(PDataBase.activeDailyPackage);
        PDataBase.Init();
        Assert.False(PDataBase.activeDailyPackage);
        TestWorld.NoErrors();
    }

    [Fact]
    public void MissionPaysItsGoldOnceWhenItReachesTheTarget()
    {
        TestWorld.Boot();
        PDataBase.wealth[2].SetValue(0);

        // dress: 5 steps for 150 gold.
        for (int i = 0; i < 4; i++)
            PDataBase.UpdateMission(Enums.MissionType.dress);
        // Four of the five steps pay nothing; gold arrives only when the count reaches the target.
        Assert.Equal(0UL, PDataBase.wealth[2].Value);

        PDataBase.UpdateMission(Enums.MissionType.dress);
        // The sixth update is past the target; the wallet staying at 150 and the reloaded count
        // staying at 5 show that the count stops at the target and pays once.
        PDataBase.UpdateMission(Enums.MissionType.dress);

        Assert.Equal(150UL, PDataBase.wealth[2].Value);
        Assert.True(UIFramework.Instance.toast.activeSelf);
        PDataBase.Init();
        Assert.Equal(5, PDataBase.mission[Enums.MissionType.dress]);
        TestWorld.NoErrors();
    }

    [Fact]
    public void ASaveWithoutANewerMissionTypeStillCountsAndPays()
    {
        // A restart on a save written before the gacha mission existed.
        TestWorld.Boot();
        PDataBase.wealth[2].SetValue(0);
        // The older save is built from every mission type except gacha, so Init has to cope with a
        // dictionary missing one key.
        var older = new Dictionary<Enums.MissionType, int>();
        foreach (Enums.MissionType type in Enum.GetValues(typeof(Enums.MissionType)))
            if (type != Enums.MissionType.gacha)
                older.Add(type, 0);
        ES2.Save(older, PDataBase.DataKey.ES2ID_pData_mission);
        PDataBase.Init();

        for (int i = 0; i < 5; i++)
            PDataBase.UpdateMission(Enums.MissionType.dress);
        PDataBase.UpdateMission(Enums.MissionType.gacha);

        Assert.Equal(150UL, PDataBase.wealth[2].Value);
        // A count of 1 for gacha shows that Init added the missing key at zero instead of failing
        // on the first update.
        Assert.Equal(1, PDataBase.mission[Enums.MissionType.gacha]);
        TestWorld.NoErrors();
    }

    [Fact]
    public void CompletingAllNineMissionsGrantsRoomItemTen()
    {
        TestWorld.Boot();
        PDataBase.wealth[2].SetValue(0);

        foreach (Enums.MissionType type in Enum.GetValues(typeof(Enums.MissionType)))
        {
            // Each type's target comes from column 1 of Constants.missionDatas, so the loop stays
            // right if the table changes.
            int target = int.Parse(Constants.missionDatas[(int)type, 1]);
            if (type != Enums.MissionType.gacha)
                for (int i = 0; i < target; i++)
                    PDataBase.UpdateMission(type);
        }
        Assert.False(PData.RoomItem.Contains(10));

        // Gacha is left for last so the room item can be checked as absent before the ninth
        // mission completes.
        for (int i = 0; i < 10; i++)
            PDataBase.UpdateMission(Enums.MissionType.gacha);
        // One update more than ten; the gold total below only matches if no mission paid twice.
        PDataBase.UpdateMission(Enums.MissionType.gacha);

        Assert.True(PData.RoomItem.Contains(10));
        // The nine mission payouts add up to 4300 gold.
        Assert.Equal(150UL + 300 + 300 + 1500 + 500 + 150 + 200 + 200 + 1000, PDataBase.wealth[2].Value);
        TestWorld.NoErrors();
    }

    [Fact]
    public void DailyMissionStopsAtItsLimitAndResetsOnTheNextServerDay()
    {
        TestWorld.Fresh();
        DateTime day = Parse("2024-05-20 10:00");
        PDataBase.serverTime = day;

        // video: at most 5 a day.
        for (int i = 0; i < 7; i++)
            PDataBase.UpdateDailyMission(Enums.DailyMissionType.video);

        // Seven calls against a limit of 5 leave the count at 5, and the time stamp is the server
        // time of the capped day.
        Assert.Equal(5, PDataBase.dailyMission[Enums.DailyMissionType.video]);
        Assert.Equal(day, DateTime.Parse(PDataBase.dailyMissionTime[Enums.DailyMissionType.video]));

        PDataBase.serverTime = day.AddHours(13);
        PDataBase.CheckDailyMission();
        // 10:00 plus 13 hours is 23:00 on the same date, so the count is kept.
        Assert.Equal(5, PDataBase.dailyMission[Enums.DailyMissionType.video]);

        PDataBase.serverTime = day.AddHours(14);
        PDataBase.CheckDailyMission();
        // Plus 14 hours is 00:00 the next day, so CheckDailyMission resets the count to 0, and the
        // reload shows the reset was saved.
        Assert.Equal(0, PDataBase.dailyMission[Enums.DailyMissionType.video]);
        PDataBase.Init();
        Assert.Equal(0, PDataBase.dailyMission[Enums.DailyMissionType.video]);
        TestWorld.NoErrors();
    }

    [Fact]
    public void TutorialOpensOnlyTheFirstTime()
    {
        TestWorld.Boot();
        // The panel, page and image hierarchy is built under the current scene so OpenPuTutorial
        // can find the page and its UI2DSprite by name.
        GameObject panel = new GameObject("Panel_puTutorial");
        panel.transform.SetParent(BCSceneManager.Instance.CurrentScene().scene.transform);
        GameObject page = new GameObject("page");
        page.transform.SetParent(panel.transform);
        GameObject image = new GameObject("image");
        image.transform.SetParent(page.transform);
        UI2DSprite sprite = image.AddComponent<UI2DSprite>();
        page.SetActive(false);

        UIManager.OpenPuTutorial(2);

        Assert.True(page.activeSelf);
        // Tutorial index 2 shows the sprite named Tuto_3, so sprite names count from 1.
        Assert.Equal("Tuto_3", sprite.sprite2D.name);
        PDataBase.Init();
        // Opening the tutorial marks it cleared in the save, which the reload confirms.
        Assert.True(PDataBase.isClearTutorial[2]);

        UIManager.Instance.OnClick(new GameObject("closeTutorial"));
        Assert.False(page.activeSelf);
        UIManager.OpenPuTutorial(2);
        // After closing, a second open of a cleared tutorial leaves the page hidden.
        Assert.False(page.activeSelf);
        TestWorld.NoErrors();
    }

    static DateTime Parse(string s)
    {
        // ParseExact with the invariant culture keeps the test data independent of the machine's
        // date format.
        return DateTime.ParseExact(s, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
    }
}
