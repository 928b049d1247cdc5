/*
 * Drives the room, locker, gacha and album scene scripts by hand. Each test opens a scene through
 * SceneKitE, adds the scene script to a made object, and wires only the fields and named children
 * that the tested path looks up. It then ticks the engine once so the script starts, sends OnClick
 * messages, and checks the player data in PData and PDataBase. OpenRoom and OpenGacha hold the
 * setup that several tests share. TimeServer answers server-time requests from a local HTTP
 * listener and points GAME_SERVER at it; the free-draw test points it back in a finally block.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FenbeNia;
using UnityEngine;
using Xunit;

// Room, locker, gacha and album (jobs 22-25).
public class SideSceneTests
{
    // --- Room (job 22) ---

    Scene_room OpenRoom(int gp, int owned = 0)
    {
        // GP and the optional purchase are set before the tick that ends this helper, so the room
        // script's first update already sees them. An owned value of 0 skips the purchase.
        GameObject root = SceneKitE.Open(UIManager.Scene.room);
        PData.GP = gp;
        if (owned > 0)
            PData.RoomItem.BuyItem(owned, false);
        Scene_room room = SceneKitE.Make(root, "room").AddComponent<Scene_room>();
        room.rewardBtn = SceneKitE.Make(root, "reward");
        SceneKitE.Make(room.rewardBtn, "symbol");
        SceneKitE.Make(room.rewardBtn, "lock");
        room.comment = SceneKitE.Add<UILabel>(root, "comment");
        room.slideGp = SceneKitE.Add<UISlider>(root, "slideGp");
        // The empty special-item array leaves the script nothing to lay out there.
        room.specialRoomItems = new GameObject[0];
        // Eight items named room_item_1 to room_item_8, so array index i is item number i + 1; the
        // tests use roomItems[2] for item 3 and roomItems[itemNo - 1].
        room.roomItems = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            // Child 0, the price tag UpdateSetItem shows once the item is unlocked, is the mark
            // OpenItemData reads.
            room.roomItems[i] = SceneKitE.Make(root, "room_item_" + (i + 1));
            SceneKitE.Add<UILabel>(SceneKitE.Make(room.roomItems[i], "priceTag"), "Label");
        }
        // These are the three popups the room's click paths open; each is registered under the
        // scene root so the script can find it by name.
        SceneKitE.InfoPopup(root, "Panel_puGetRoomItem");
        SceneKitE.InfoPopup(root, "Panel_puBuyItem");
        SceneKitE.InfoPopup(root, "Panel_puItem");
        // One tick runs the script's start-up against the state set above.
        EngineHost.Tick();
        return room;
    }

    [Fact]
    public void ClaimingTheGrowthRewardCountsItAndGrantsTheRoomItem()
    {
        // GP 160 with nothing claimed still leaves a tier, so the reward symbol shows before the
        // click.
        Scene_room room = OpenRoom(160);
        Assert.True(room.rewardBtn.transform.Find("symbol").gameObject.activeSelf);

        // The claim takes three effects at once: RoomFree rises to 1, room item 1 is owned, and
        // the roomItem mission counts 1. The button then swaps its symbol for the lock.
        SceneKitE.Click(room, "item_story1");

        Assert.Equal(1, PData.RoomFree);
        Assert.Contains(1, PDataBase.roomItems);
        Assert.Equal(1, PDataBase.mission[Enums.MissionType.roomItem]);
        Assert.False(room.rewardBtn.transform.Find("symbol").gameObject.activeSelf);
        Assert.True(room.rewardBtn.transform.Find("lock").gameObject.activeSelf);
        TestWorld.NoErrors();
    }

    // GP 100 reaches no tier; GP 500 with all four claimed has none left.
    [Theory]
    [InlineData(100, 0)]
    [InlineData(500, 4)]
    public void TheGrowthRewardButtonOffersNothingWithNoTierLeft(int gp, int claimed)
    {
        Scene_room room = OpenRoom(gp);
        // RoomFree is written after the scene has ticked, so only the reward click reads the
        // claimed count.
        PData.RoomFree = claimed;
        // The choice popup is registered in the current scene so that its activeSelf after the
        // click shows whether anything was offered.
        GameObject choice = SceneKitE.InfoPopup(BCSceneManager.Instance.CurrentScene().scene, "Panel_puChoiceItem");

        SceneKitE.Click(room, "reward");

        Assert.False(choice.activeSelf);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(2500, true)]
    [InlineData(1999, false)]
    public void BuyingAnUnlockedRoomItemCosts2000Gold(int gold, bool bought)
    {
        // Owning item 4 unlocks item 3.
        Scene_room room = OpenRoom(0, 4);
        // wealth[2] holds the gold the price is taken from.
        PDataBase.wealth[2].SetValue((ulong)gold);
        GameObject item = room.roomItems[2];

        // The item object is passed as the OnClick argument, as the script's handler receives it
        // from a real tap.
        room.SendMessage("OnClick", item);
        SceneKitE.Click(room, "buyOk");

        Assert.Equal(bought, PDataBase.roomItems.Contains(3));
        // With 2500 gold, 2500 - 2000 leaves 500 and item 3 is owned. With 1999 nothing is taken,
        // nothing is granted and a popup stays up.
        Assert.Equal(bought ? 500UL : (ulong)gold, PDataBase.wealth[2].Value);
        Assert.Equal(!bought, UIFramework.Instance.isPopup());
        TestWorld.NoErrors();
    }

    // A locked item names the boys of the room story it opens (as the reward popup, the cover
    // and Scene_story.EndRoom pair them).
    [Theory]
    [InlineData(1, "profile_b6")]
    [InlineData(2, "profile_b4")]
    [InlineData(7, "profile_b2,profile_b5,profile_b6")]
    [InlineData(8, "profile_b1,profile_b3,profile_b4")]
    public void ALockedRoomItemShowsTheBoysOfItsStory(int itemNo, string profiles)
    {
        Scene_room room = OpenRoom(0);
        // Child 0 of Panel_puItem is the popup body; the boys' grid sits at its child 1, child 0.
        GameObject pu = GameObject.Find("Panel_puItem").transform.GetChild(0).gameObject;

        room.SendMessage("OnClick", room.roomItems[itemNo - 1]);

        Transform grid = pu.transform.GetChild(1).GetChild(0);
        // The active grid entries' sprite names are joined in child order, so both the set of boys
        // and their order are checked.
        string shown = string.Join(",", Enumerable.Range(0, grid.childCount)
            .Where(i => grid.GetChild(i).gameObject.activeSelf)
            .Select(i => grid.GetChild(i).GetComponent<UISprite>().spriteName));
        Assert.Equal(profiles, shown);
        TestWorld.NoErrors();
    }

    [Fact]
    public void ARoomStoryRewardsItsBoyOnlyTheFirstTime()
    {
        SceneKitE.Open(UIManager.Scene.cover);
        // The reward voice is read from column 0 of this boy's row before any run, so the final
        // check does not depend on the runs.
        int voice = Constants.roomStoryRewardVoice[(int)Enums.ChrList.서아인, 0];

        // The story is played twice. Fp is 10 after both runs and the voice mission counts 1 at
        // the end, so the second run adds nothing.
        for (int run = 0; run < 2; run++)
        {
            // What the room's "room_story_x_1" and the cover's "goRoom" hand to the story scene.
            DialogManager.SetStory(XMLTable.StoryInfoTable.Type.room, new[] { Enums.ChrList.서아인 });
            Scene_story.entryType = Enums.StoryEntryType.none;
            Scene_story.sceneStoryFlagNo = 1;
            Scene_story.roomStoryNo = 1;
            // PushStory, shared with StoryTests, builds the story scene from the type given.
            Scene_story story = StoryTests.PushStory(XMLTable.StoryInfoTable.Type.room);
            // Read to the end of the three-line script.
            for (int line = 0; line < 3; line++)
                SceneKitE.Click(story, "next");
            Assert.Equal(10, PData.boy[(int)Enums.ChrList.서아인].Fp);
            // The story is popped, and the loop waits for the scene count to settle before the
            // next run pushes it again.
            UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_POP);
            EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.sceneCount == 2, 5f);
        }

        Assert.Contains(voice, PDataBase.items);
        Assert.Contains(1, PDataBase.roomStoryReward);
        Assert.Equal(1, PDataBase.mission[Enums.MissionType.voice]);
        TestWorld.NoErrors();
    }

    // --- Locker (job 23) ---

    [Fact]
    public void BuyingTheLockerItemCosts1000GoldAndRaisesTheBoysAffection()
    {
        // LobbyIdx 2 goes with the boy index 2 that the affection check reads; endingBoyIdx is set
        // to -1.
        GameObject root = SceneKitE.Open(UIManager.Scene.locker);
        PData.LobbyIdx = 2;
        Scene_locker.endingBoyIdx = -1;
        PDataBase.wealth[2].SetValue(1500);
        Scene_locker locker = SceneKitE.Make(root, "locker").AddComponent<Scene_locker>();
        locker.leftBoyMenu = SceneKitE.Make(root, "leftBoyMenu");
        locker.ment = SceneKitE.Make(root, "ment");
        locker.nameTag = SceneKitE.Add<UILabel>(root, "nameTag");
        locker.chr = SceneKitE.Chr(root);
        locker.door = SceneKitE.Make(root, "door", typeof(UI2DSprite), typeof(UIButton));
        locker.items = new GameObject[0];
        // Empty arrays leave the script's item, profile and note setup nothing to fill.
        locker.itemImgs = locker.profileImgs = locker.noteImgs = new Sprite[0];
        locker.priceTag = SceneKitE.Make(root, "priceTag");
        SceneKitE.Make(locker.priceTag, "icon");
        SceneKitE.Add<UILabel>(locker.priceTag, "price");
        locker.profile = SceneKitE.Add<UI2DSprite>(root, "profile");
        locker.note = SceneKitE.Add<UI2DSprite>(root, "note");
        // The single lock, lock_1, is the item that the click below buys.
        locker.itemsLock = new[] { SceneKitE.Make(root, "lock_1") };
        SceneKitE.InfoPopup(root, "Panel_puBuyItem");
        SceneKitE.InfoPopup(root, "Panel_puGetFP");
        EngineHost.Tick();

        SceneKitE.Click(locker, "lock_1");
        SceneKitE.Click(locker, "buyOk");

        // 1500 - 1000 leaves 500 gold. Locker item 5 is owned, and boy 2's affection reads 20.
        Assert.Contains(5, PDataBase.lockerItems);
        Assert.Equal(500UL, PDataBase.wealth[2].Value);
        Assert.Equal(20, PData.boy[2].Fp);
        TestWorld.NoErrors();
    }

    // --- Gacha (job 24) ---

    Scene_gacha OpenGacha(int tickets)
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.gacha);
        // wealth[0] holds the draw tickets that the one and five buttons spend.
        PDataBase.wealth[0].SetValue((ulong)tickets);
        Scene_gacha gacha = SceneKitE.Make(root, "gacha").AddComponent<Scene_gacha>();
        gacha.oneText = SceneKitE.Add<UILabel>(root, "oneText");
        gacha.fiveText = SceneKitE.Add<UILabel>(root, "fiveText");
        gacha.slideMileage = SceneKitE.Add<UISlider>(root, "slideMileage");
        gacha.rewardBtn = SceneKitE.Make(root, "reward");
        SceneKitE.Make(gacha.rewardBtn, "symbol");
        SceneKitE.Make(gacha.rewardBtn, "lock");
        gacha.freeGachaBtn = SceneKitE.Make(root, "freeGacha", typeof(UIButton), typeof(BoxCollider));
        SceneKitE.Make(gacha.freeGachaBtn, "icon");
        SceneKitE.Add<UILabel>(gacha.freeGachaBtn, "label");
        // The five-draw result popup starts hidden, with six slots, each holding a frame and a box
        // with a sprite and a name label.
        GameObject result = SceneKitE.Make(SceneKitE.Make(root, "Panel_puGacha5"), "pu", typeof(Animator));
        result.SetActive(false);
        SceneKitE.Make(result, "bg");
        SceneKitE.Make(result, "title");
        GameObject grid = SceneKitE.Make(result, "grid");
        for (int i = 0; i < 6; i++)
        {
            GameObject slot = SceneKitE.Make(grid, "slot" + i);
            SceneKitE.Make(slot, "frame");
            GameObject box = SceneKitE.Make(slot, "box");
            SceneKitE.Add<UISprite>(box, "sprite");
            SceneKitE.Add<UILabel>(box, "name");
        }
        EngineHost.Tick();
        return gacha;
    }

    static int OwnedGachaVoices()
    {
        // Counts gacha table rows whose voice the player owns. A voice listed on two rows counts
        // twice.
        return XMLTable.TableBase.GetTable<XMLTable.GachaTable>(Enums.Table.gacha).Count(t => PDataBase.items.Contains(t.voiceNo));
    }

    [Fact]
    public void ADrawSpendsATicketAndGrantsAnUnownedVoiceOrAListeningTicket()
    {
        Scene_gacha gacha = OpenGacha(1);
        int owned = OwnedGachaVoices();

        SceneKitE.Click(gacha, "one");

        Assert.Equal(0UL, PDataBase.wealth[0].Value);
        // Exactly one prize per draw: a new voice counts 1 + 0 and an already owned voice 0 + 1
        // listening ticket (wealth[1]). One draw adds 3 mileage.
        Assert.Equal(1, OwnedGachaVoices() - owned + (int)PDataBase.wealth[1].Value);
        Assert.Equal(3, PData.Mileage);
        Assert.Equal(1, PDataBase.mission[Enums.MissionType.gacha]);
        TestWorld.NoErrors();
    }

    [Fact]
    public void AFiveDrawWithEveryVoiceOwnedGivesSixListeningTickets()
    {
        Scene_gacha gacha = OpenGacha(5);
        // Every gacha voice is granted first, so no draw can give a new voice.
        foreach (XMLTable.GachaTable row in XMLTable.TableBase.GetTable<XMLTable.GachaTable>(Enums.Table.gacha))
            PData.Item.GetItem(row.voiceNo);

        SceneKitE.Click(gacha, "five");

        Assert.Equal(0UL, PDataBase.wealth[0].Value);
        // Five tickets yield six results, all listening tickets here, and the five draw adds 20
        // mileage.
        Assert.Equal(6UL, PDataBase.wealth[1].Value);
        Assert.Equal(20, PData.Mileage);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(490, "five", 500)]
    [InlineData(500, "one", 500)]
    public void MileageIsCappedAtTheMaximum(int mileage, string draw, int expected)
    {
        Scene_gacha gacha = OpenGacha(5);
        PData.Mileage = mileage;

        SceneKitE.Click(gacha, draw);

        Assert.Equal(expected, PData.Mileage);
        TestWorld.NoErrors();
    }

    // Mileage tiers: 300 opens the first reward (the voices), 500 the second (a room coupon).
    [Theory]
    [InlineData(299, 0, 0)]
    [InlineData(300, 0, 1)]
    [InlineData(500, 2, 2)]
    public void TheMileageRewardIsGrantedOnlyWithinTheReachedTier(int mileage, int claimed, int claimedAfter)
    {
        Scene_gacha gacha = OpenGacha(0);
        PData.Mileage = mileage;
        PData.MileageGacha = claimed;
        // The voice reward shows Panel_puGetVoice, so it must exist in the scene before the claim.
        SceneKitE.InfoPopup(BCSceneManager.Instance.CurrentScene().scene, "Panel_puGetVoice");

        SceneKitE.Click(gacha, "reward");

        Assert.Equal(claimedAfter, PData.MileageGacha);
        // The first mileage voice is owned only in the case where the claimed count rose.
        Assert.Equal(claimedAfter > claimed, PDataBase.items.Contains(Constants.gachaMileageRewardVoice[0]));
        TestWorld.NoErrors();
    }

    /// <summary>
    /// The window is closed one second before 20:00 and one second after 22:00, and open at both
    /// ends. A free draw earlier on the same server day closes it; one on the previous day,
    /// including across a month end, does not.
    /// </summary>
    [Theory]
    [InlineData("2026-03-10 19:59:59", null, false)]
    [InlineData("2026-03-10 20:00:00", null, true)]
    [InlineData("2026-03-10 22:00:00", null, true)]
    [InlineData("2026-03-10 22:00:01", null, false)]
    [InlineData("2026-03-10 21:00:00", "2026-03-10 20:30:00", false)]
    [InlineData("2026-03-10 21:00:00", "2026-03-09 20:30:00", true)]
    [InlineData("2026-04-01 21:00:00", "2026-03-31 20:30:00", true)]
    public void TheFreeDrawOpensFrom20To22OncePerServerDay(string serverTime, string lastFree, bool open)
    {
        // The listener must be up before the scene opens, since the scene asks for the server time
        // during start-up.
        HttpListener timer = TimeServer(serverTime);
        try
        {
            Scene_gacha gacha = OpenGacha(0);
            if (lastFree != null)
            {
                // FreeGacha plus FreeGachaTime record an earlier free draw at the time given.
                PData.FreeGacha = true;
                PDataBase.FreeGachaTime = DateTime.Parse(lastFree);
            }
            // The button is enabled only once the server time has arrived and the window checks
            // pass. In the closed cases this waits the full 10 seconds and the button stays
            // disabled.
            EngineHost.RunUntil(() => gacha.freeGachaBtn.GetComponent<UIButton>().enabled, 10f);
            Assert.Equal(open, gacha.freeGachaBtn.GetComponent<UIButton>().enabled);

            if (open)
            {
                SceneKitE.Click(gacha, "freeGacha");
                Assert.True(PData.FreeGacha);
                // The recorded time is the server's time, not the local clock, and the free draw
                // adds the same 3 mileage as a paid single draw.
                Assert.Equal(DateTime.Parse(serverTime), PDataBase.FreeGachaTime);
                Assert.Equal(3, PData.Mileage);
            }
            TestWorld.NoErrors();
        }
        finally
        {
            // Runs even when an assertion fails, so later tests reach the fixture's server again.
            timer.Close();
            Environment.SetEnvironmentVariable("GAME_SERVER", TestWorld.Server);
        }
    }

    // Answers GetServerTimer with the given time; GAME_SERVER points at it until the test ends.
    static HttpListener TimeServer(string time)
    {
        // Binding port 0 lets the system pick a free port; the probe is stopped so HttpListener
        // can take the same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url);
        http.Start();
        // Every request gets the same body whatever its path: an Item array whose first entry
        // carries servertime.
        byte[] body = Encoding.UTF8.GetBytes("{\"Item\":[{\"servertime\":\"" + time + "\"}]}");
        // The background loop answers one request at a time. Closing the listener makes GetContext
        // throw, which ends the task.
        Task.Run(() =>
        {
            while (http.IsListening)
            {
                try
                {
                    HttpListenerContext c = http.GetContext();
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        });
        // The fixture starts first, so that its start does not point GAME_SERVER back at its own server.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TestWorld).TypeHandle);
        Environment.SetEnvironmentVariable("GAME_SERVER", url);
        return http;
    }

    // --- Album (job 25) ---

    [Fact]
    public void OnlyOwnedIllustrationsCanBeOpenedInTheAlbum()
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.album);
        // Boy 1 owns only illustration index 2, and the album opens on tab 1.
        XMLTable.BoyTable boy1 = PData.boy[1].tbl;
        PDataBase.SetIllust(boy1.Illust[2]);
        Scene_album.tabBoyNo = 1;
        Scene_album album = SceneKitE.Make(root, "album").AddComponent<Scene_album>();
        // The chained assignment gives all five label fields one shared UILabel.
        album.minicutLabel = album.boyName = album.boyNameEn = album.cvName = album.profile = SceneKitE.Add<UILabel>(root, "label");
        album.chr = SceneKitE.Chr(root);
        album.minicutObj = SceneKitE.Make(root, "minicut");
        GameObject page = SceneKitE.Make(album.minicutObj, "page");
        SceneKitE.Make(page, "title");
        SceneKitE.Make(SceneKitE.Make(SceneKitE.Make(page, "scroll"), "panel"), "grid");
        // Five mini illustrations, each with a sprite, a button and a collider. An enabled
        // collider is what makes one open.
        album.miniIllust = Enumerable.Range(0, 5).Select(i => SceneKitE.Make(root, "mini_illust_" + i, typeof(UI2DSprite), typeof(UIButton), typeof(BoxCollider))).ToArray();
        album.normalEndingObj = SceneKitE.Make(root, "normalEnding", typeof(UIButton), typeof(BoxCollider));
        album.unityObj = SceneKitE.Make(root, "unity", typeof(UIButton), typeof(BoxCollider));
        album.tabs = new UIToggle[0];
        EngineHost.Tick();

        bool[] open = album.miniIllust.Select(m => m.GetComponent<BoxCollider>().enabled).ToArray();
        // Only slot 2 is open, matching Illust[2] granted above.
        Assert.Equal(new[] { false, false, true, false, false }, open);

        // Boy 2 owns no illustration, so after switching tabs every collider is off.
        SceneKitE.Click(album, "boy_2");
        Assert.All(album.miniIllust, m => Assert.False(m.GetComponent<BoxCollider>().enabled));
        TestWorld.NoErrors();
    }
}
