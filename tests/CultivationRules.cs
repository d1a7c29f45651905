using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CultivationRules : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "lifegame-rules-" + Guid.NewGuid().ToString("N"));

    public CultivationRules()
    {
        Directory.CreateDirectory(data);
        Host.Reset();
        Host.PersistentDataPath = data;
        Host.LoadScene();
    }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(data, true);
    }

    static ExperienceMgr NewMgr()
    {
        return new GameObject("ExperienceMgr").AddComponent<ExperienceMgr>();
    }

    [Fact]
    public void LevelCostGrowsWithTheLevel()
    {
        ExperienceMgr mgr = NewMgr();
        Assert.Equal(100, mgr.GetAllExperience(0));
        Assert.Equal(108, mgr.GetAllExperience(1));
        Assert.Equal(126, mgr.GetAllExperience(2));
    }

    [Fact]
    public void ProfileIsWrittenReadBackAndCleared()
    {
        ExperienceMgr mgr = NewMgr();
        Assert.True(File.Exists(Path.Combine(data, "Config.txt")));
        Assert.Null(mgr.Properties);
        mgr.SetExp("30");
        Assert.Equal(12, mgr.Properties.Count);
        Assert.Equal("30", mgr.Properties[5]);
        Assert.Equal("108", mgr.Properties[7]);

        mgr.SetExp("45");
        ExperienceMgr again = NewMgr();
        Assert.Equal("45", again.Properties[5]);
        Assert.Equal(12, again.Properties.Count);

        again.ClearConfig();
        Assert.False(File.Exists(Path.Combine(data, "Config.txt")));
        Assert.Empty(again.Properties);
    }
}
