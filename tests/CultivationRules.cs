/*
 * Checks the cultivation page and the twelve-field profile that ExperienceMgr keeps in Config.txt
 * under Play.Data. Open writes a chosen profile with WriteConfig and only then opens the page from
 * the start page. Each test therefore begins at a set level, energy, progress, cost, reset count
 * and reset due time. Tests click paths under Play.Exper, advance frames and compare the page's
 * texts. Saved reads a field back from the file after the page is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CultivationRules
{
    const string Title = Play.Exper + "/Title/", Under = Play.Exper + "/UnderButton/", Body = Play.Exper + "/BodyAndAttribute/";

    // The profile as ExperienceUI saves it: four points, level, energy, progress, cost, free points, resets, two times.
    static Play Open(int level, int energy, int progress, int cost, int resets, DateTime due)
    {
        Play p = new Play();
        p.ToStartPage();
        // Indices used below: 4 level, 5 energy, 6 progress, 7 cost, 9 resets and 11 the due time.
        // Field 8 is always written as 0.
        ExperienceMgr.Instance.WriteConfig(new List<string> { "0", "0", "0", "0", level.ToString(), energy.ToString(), progress.ToString(),
            cost.ToString(), "0", resets.ToString(), DateTime.Now.ToString(), due.ToString() });
        p.Click(Play.Start + "/Strengthen");
        p.Frame();
        return p;
    }

    /// <summary>
    /// Reads one comma-separated field of Config.txt, so it sees only what reached the disk; for
    /// example, Saved(9) is the reset count.
    /// </summary>
    static string Saved(int index) => File.ReadAllText(Path.Combine(Play.Data, "Config.txt")).Split(',')[index];

    [Fact]
    public void LevelCostGrowsWithTheLevel()
    {
        using (new Play())
        {
            // Costs for levels 0, 1 and 2. The 108 is also the cost SetExp stores at index 7 for a
            // new profile in the next test.
            Assert.Equal(100, ExperienceMgr.Instance.GetAllExperience(0));
            Assert.Equal(108, ExperienceMgr.Instance.GetAllExperience(1));
            Assert.Equal(126, ExperienceMgr.Instance.GetAllExperience(2));
        }
    }

    [Fact]
    public void ProfileIsWrittenReadBackAndCleared()
    {
        using (new Play())
        {
            ExperienceMgr mgr = ExperienceMgr.Instance;
            // No profile exists until SetExp creates all twelve fields, with index 5 taking the
            // energy passed in.
            Assert.Null(mgr.Properties);
            mgr.SetExp("30");
            Assert.Equal(12, mgr.Properties.Count);
            Assert.Equal("30", mgr.Properties[5]);
            Assert.Equal("108", mgr.Properties[7]);
            mgr.SetExp("45");
            mgr.ReadConfig();
            Assert.Equal("45", mgr.Properties[5]);
            Assert.Equal(12, mgr.Properties.Count);
            // ReadConfig returning 45 shows that SetExp writes the file. ClearConfig then deletes
            // it and empties the list, yet a later SetExp rebuilds all twelve fields.
            mgr.ClearConfig();
            Assert.False(File.Exists(Path.Combine(Play.Data, "Config.txt")));
            Assert.Empty(mgr.Properties);
            mgr.SetExp("50");
            Assert.Equal("50", mgr.Properties[5]);
            Assert.Equal(12, mgr.Properties.Count);
        }
    }

    [Fact]
    public void EnergyLevelsUpWithCarryOverPointsAndResetsAreSaved()
    {
        // The profile is at level 9 with progress 530 of 532. One click spends 5 energy, and 530 +
        // 5 = 535 passes the cost by 3. Progress therefore carries over as 3/630, and one free
        // point appears.
        using (Play p = Open(9, 100, 530, 532, 1, DateTime.Today.AddHours(24)))
        {
            p.Click(Under + "UpgradeExpBtn");
            Assert.Equal("9", p.Text(Body + "BodyImAndAni/Garde/Text"));
            Assert.Equal("3/630", p.Text(Play.Exper + "/ProgressBarAndText/ProgressBar/ShowText"));
            Assert.Equal("灵元：95", p.Text(Title + "UnusedExperience"));
            Assert.Equal("可用属性点：1", p.Text(Title + "UsedAttribute/Text"));
            Assert.True(p.Active(Play.Exper + "/LingYuanIcon(Clone)"));
            p.Frames(1.2f);
            Assert.False(p.Active(Play.Exper + "/LingYuanIcon(Clone)"));

            p.Click(Body + "PowerButton");
            p.Click(Body + "PowerButton");
            Assert.Equal("1", p.Text(Body + "PowerButton/Text"));
            Assert.Equal("可用属性点：0", p.Text(Title + "UsedAttribute/Text"));
            p.Click(Under + "ResetExperience");
            Assert.Equal("0", p.Text(Body + "PowerButton/Text"));
            Assert.Equal("重置次数：0/1", p.Text(Play.Exper + "/ProgressBarAndText/ResetText/Image/Text"));
            // A second reset with nothing spent is expected to show 1/1 again, the same count
            // later saved at index 9.
            p.Click(Under + "ResetExperience");
            Assert.Equal("重置次数：1/1", p.Text(Play.Exper + "/ProgressBarAndText/ResetText/Image/Text"));

            // Holding the button repeats clicks for 1.5 s, and the energy left must land between 5
            // and 65. Substring(3) drops the three-character label before the number.
            Host.PointerDown(p.Find(Under + "UpgradeExpBtn"));
            p.Frames(1.5f);
            Host.PointerUp(p.Find(Under + "UpgradeExpBtn"));
            int left = int.Parse(p.Text(Title + "UnusedExperience").Substring(3));
            Assert.InRange(left, 95 - 6 * 15, 95 - 6 * 5);

            p.Click(Title + "ReturnUpBtn");
            Assert.False(p.Active(Play.Exper));
            Assert.Equal("10", Saved(4));
            Assert.Equal(left.ToString(), Saved(5));
            Assert.Equal("1", Saved(9));
            p.Click(Play.Start + "/Strengthen");
            p.Frame();
            Assert.Equal("灵元：" + left, p.Text(Title + "UnusedExperience"));
        }
    }

    [Fact]
    public void ASpentResetComesBackAtTheNextMidnightOnce()
    {
        // A due time three days back restores the spent reset, so the page opens at 1/1. Spending
        // it saves a count of 0 and a due time of the coming midnight.
        using (Play p = Open(1, 10, 0, 108, 0, DateTime.Today.AddDays(-3)))
        {
            Assert.Equal("重置次数：1/1", p.Text(Play.Exper + "/ProgressBarAndText/ResetText/Image/Text"));
            p.Click(Under + "ResetExperience");
            p.Click(Play.Exper + "/Title/ReturnUpBtn");
            Assert.Equal("0", Saved(9));
            Assert.Equal(DateTime.Today.AddHours(24).ToString(), Saved(11));
            p.Click(Play.Start + "/Strengthen");
            p.Frame();
            Assert.Equal("重置次数：0/1", p.Text(Play.Exper + "/ProgressBarAndText/ResetText/Image/Text"));
        }
        // A reset left unused since an earlier day, once spent, is not back before the coming midnight.
        using (Play p = Open(1, 10, 0, 108, 1, DateTime.Today.AddDays(-3)))
        {
            p.Click(Under + "ResetExperience");
            p.Click(Play.Exper + "/Title/ReturnUpBtn");
            p.Click(Play.Start + "/Strengthen");
            p.Frame();
            Assert.Equal("重置次数：0/1", p.Text(Play.Exper + "/ProgressBarAndText/ResetText/Image/Text"));
        }
    }

    [Fact]
    public void AClickSpawnsTheAbsorbEffectOnlyWithEnergy()
    {
        // With 0 energy a click spawns no absorb effect and progress stays at 0. With 5 energy it
        // spawns one, and progress reads 1/108.
        using (Play p = Open(1, 0, 0, 108, 1, DateTime.Today.AddHours(24)))
        {
            p.Click(Under + "UpgradeExpBtn");
            Assert.False(p.Active(Body + "BodyImAndAni/InstantiateAni/Absorb(Clone)"));
            Assert.Equal("0/108", p.Text(Play.Exper + "/ProgressBarAndText/ProgressBar/ShowText"));
        }
        using (Play p = Open(1, 5, 0, 108, 1, DateTime.Today.AddHours(24)))
        {
            p.Click(Under + "UpgradeExpBtn");
            Assert.True(p.Active(Body + "BodyImAndAni/InstantiateAni/Absorb(Clone)"));
            Assert.Equal("1/108", p.Text(Play.Exper + "/ProgressBarAndText/ProgressBar/ShowText"));
        }
    }
}
