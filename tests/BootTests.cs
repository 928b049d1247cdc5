/*
 * Boots the test world and checks the result: two scenes stacked, logo on top of start, the first
 * run's starter items 200 and 390 saved, Day7ADLib initialised, and TestWorld.NoErrors passing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootPushesTheLogoSceneOverStartWithFirstRunSaveAndAdsReady()
    {
        TestWorld.Boot();

        // Index 0 is the bottom of the stack, so start sits under logo, and logo is also what
        // BCSceneManager reports as current.
        Assert.Equal(2, BCSceneManager.Instance.SceneCount());
        Assert.Equal("start", SceneManager.GetSceneAt(0).name);
        Assert.Equal("logo", SceneManager.GetSceneAt(1).name);
        Assert.Equal("logo", BCSceneManager.Instance.CurrentScene().scene.name);

        // The starter items of a first run are saved under their hashed key.
        Assert.True(PlayerPrefs.HasKey(PDataBase.DataKey.ES2ID_pDataBase_items));
        HashSet<int> items = ES2.LoadHashSet<int>(PDataBase.DataKey.ES2ID_pDataBase_items);
        Assert.Contains(200, items);
        Assert.Contains(390, items);

        Assert.True(Day7ADLib.Instance.isInitSuccess);
        TestWorld.NoErrors();
    }
}
