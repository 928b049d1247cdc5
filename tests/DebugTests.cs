/*
 * Checks that the cheat buttons act only when the GAME_DEBUG environment variable is set. The gold
 * button adds to wallet 2, which a linked account then uploads within the 1.5 seconds run, and the
 * affection button raises every boy.
 */
using System;
using System.IO;
using FenbeNia;
using UnityEngine;
using Xunit;

/// <summary>Job 45: the cheat buttons that UIFramework draws in a debug build.</summary>
public class DebugTests
{
    [Theory]
    [InlineData("1", true)]
    [InlineData(null, false)]
    public void CheatButtonsAddGoldWithAnUploadAndAffectionOnlyInADebugBuild(string debug, bool applied)
    {
        Environment.SetEnvironmentVariable("GAME_DEBUG", debug);
        try
        {
            TestWorld.Boot();
            PDataBase.LoginFlag = 1;
            CloudSaveManager.Instance.Login();
            PDataBase.wealth[2].SetValue(50);

            EngineHost.PressButton("50");
            EngineHost.PressButton("호감도+100");
            EngineHost.Run(1.5f);

            // Wallet 50 plus the gold cheat gives 100050, so the cheat adds 100000; without the
            // debug build the wallet keeps 50.
            Assert.Equal(applied ? 100050UL : 50UL, PDataBase.wealth[2].Value);
            Assert.All(PData.boy, b => Assert.Equal(applied ? 100 : 0, b.Fp));
            Assert.Equal(applied, File.Exists(CloudSaveManager.SaveFilePath));
            if (applied)
                Assert.Contains("100050", File.ReadAllText(CloudSaveManager.SaveFilePath));
            TestWorld.NoErrors();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DEBUG", null);
        }
    }
}
