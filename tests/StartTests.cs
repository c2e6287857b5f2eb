/*
 * Covers the title screen and everything around a running save: character creation, the rotating
 * tips, quitting, encrypted save files and loading them, map travel, the day cycle and a few
 * flowchart handlers. Tests that need a running game call NewGame first, and the others drive
 * StartGame and the creation panel themselves. Save files sit under Application.persistentDataPath
 * as MySave plus the save name plus .json. The tests create, corrupt and delete those files
 * directly to see how listing and loading react.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void NewGameFromTheTitleDecryptsTheDataAndOpensCreation()
    {
        Do("call StartGame");
        Assert.True(Manager.PanelStart.activeSelf);
        Assert.Contains(Manager.gameData.Map, m => m.Name == "木屋");
        Assert.Contains("欢迎来到虾米传奇", TextAt("Canvas/HomeScreen/PanelBasic/Message/Image/Content/Message(Clone)"));
    }

    [Fact]
    public void TipsSwitchAndQuitEndsTheProgram()
    {
        var start = Host.Find("StartManager").GetComponent<StartManager>();
        // The private times field counts seconds and wraps at 5: after 4.9 s it is still below 5,
        // and after another 0.1 s it restarts near 0.
        FieldInfo times = typeof(StartManager).GetField("times", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.StartsWith("提示：", TextAt("Canvas/Tips"));
        Do("wait 4.9");
        Assert.InRange((float)times.GetValue(start), 4.9f, 5f);
        Do("wait 0.1");
        Assert.InRange((float)times.GetValue(start), 0f, 0.11f);
        Do("call QuitGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void CreationRefusesAnEmptyNameAndAppliesStatsAndSpecialNames()
    {
        // An empty name is refused, and no map data is created.
        Do("call StartGame", "type Canvas/PanelStart/#4 \"\"", "call StartName", "call StartConfim 0");
        Assert.Equal("请输入姓名！", Info());
        Assert.Empty(Save.Map);
        Do("type Canvas/PanelStart/#4 孙笑川", "call StartName", "call StartConfim 0");
        string hp = Host.Find("Canvas/PanelStart/#5/#1/#0/#1").GetComponent<UnityEngine.UI.InputField>().text;
        Assert.Equal("孙笑川", Save.Character.Name);
        Assert.Equal("孙笑川", Manager.m_player.GetStandardText());
        // This special name gets 80000 on top of the usual starting 1000.
        Assert.Equal(1000 + 80000, Save.Character.Money);
        // The hit points shown on the creation panel become the character's limit.
        Assert.Equal(double.Parse(hp), Save.Character.Hplimit);
        Assert.Equal(6, Save.SaveNum.Count);
        Assert.Equal(Manager.gameData.Npc.Count, Save.Npc.Count);
        Assert.Equal(1, Save.Item.Single(i => i.Name == "任务攻略").Num);
        Assert.False(Manager.PanelStart.activeSelf);
    }

    [Fact]
    public void SavesAreEncryptedListedLoadedAndDeleted()
    {
        NewGame();
        Do("type Canvas/SaveInput \"\"", "call SaveNormal");
        Assert.Equal("请输入存档名！", Info());
        // Saving the same name a second time overwrites the existing file.
        Do("type Canvas/SaveInput 第一章", "call SaveNormal", "call SaveQuick", "call SaveNormal");
        Assert.Equal("已覆盖存档！", Info());
        string file = Path.Combine(Application.persistentDataPath, "MySave第一章.json");
        // The character name does not appear in the raw file, so the contents are not stored as
        // plain text.
        Assert.DoesNotContain("阿飞", File.ReadAllText(file));
        Do("call SaveShow");
        // Sorted ordinally, because only the set of listed saves is checked, not their panel
        // order.
        Assert.Equal(new[] { "快速存档", "第一章", "自动存档" }, Host.Find("Canvas/PanelSave/#1/#0").transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        Do("click Canvas/PanelSave/#1/#0/快速存档/#1", "call LoadDelete");
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "MySave快速存档.json")));
        Do("call BackStart", "call LoadShow", "click Canvas/PanelSave/#1/#0/第一章/#1");
        Assert.Equal("阿飞", Save.Character.Name);
        Assert.Equal("已读取存档！", Info());
        Assert.Equal("木屋", TextAt("Canvas/HomeScreen/PanelBasic/MapName/Text"));
    }

    [Fact]
    public void LoadingRefreshesDataButKeepsProgress()
    {
        NewGame();
        Do("call AddSkill 太祖长拳");
        Npc chief = Save.Npc.Single(n => n.Name == "老村长");
        chief.Feeling = 42;
        chief.Attack = 1;
        Mission first = Save.Mission.Single(m => m.Name == "初来乍到");
        first.Step = 2;
        first.State = "进行中";
        first.Kind = "旧";
        Save.Skill[0].Use = 7;
        Save.Skill[0].Level = 2;
        Save.Skill[0].Effect = "旧";
        Do("call SaveQuick");
        // A file with the save prefix but not ending in .json must not break the listing.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "MySave损坏.txt"), "x");
        Do("call SaveShow", "click Canvas/PanelSave/#1/#0/快速存档/#1", "call LoadConfim");
        // Loading replaces the Save objects, so they are fetched again.
        chief = Save.Npc.Single(n => n.Name == "老村长");
        // Progress fields such as feeling, mission step and state, and skill use and level come
        // from the save. Attack, mission kind and skill effect are refreshed from the game data,
        // overwriting the values edited before saving.
        Assert.Equal(42, chief.Feeling);
        Assert.Equal(30, chief.Attack);
        first = Save.Mission.Single(m => m.Name == "初来乍到");
        Assert.Equal(new[] { "2", "进行中", "主线任务" }, new[] { "" + first.Step, first.State, first.Kind });
        Assert.Equal(new[] { "7", "2", "武功：太祖长拳" }, new[] { "" + Save.Skill[0].Use, "" + Save.Skill[0].Level, Save.Skill[0].Effect });
        string bad = Path.Combine(Application.persistentDataPath, "MySave坏档.json");
        File.WriteAllText(bad, "x");
        // A .json save that fails to parse is loaded anyway, and play continues with HaHa.
        Do("call SaveShow", "click Canvas/PanelSave/#1/#0/坏档/#1", "call LoadConfim", "call HaHa");
        // Neither file read is left open.
        foreach (string read in new[] { bad, Path.Combine(Application.streamingAssetsPath, "GameData.json") })
            using (new FileStream(read, FileMode.Open, FileAccess.Read, FileShare.None)) { }
    }

    [Fact]
    public void TravelKeepsSectRulesAndTheTopMap()
    {
        NewGame();
        // A new game starts inside the cabin, where only one NPC is listed.
        Assert.Equal(new[] { "李游乐" }, SceneEntries());
        Do("call BackScene");
        Assert.Equal(new[] { "木屋", "老村长", "李小渔", "木头人", "赤脚医生" }, SceneEntries().Take(5));
        // Two more steps back reach the top map, where going further up is refused.
        Do("call BackScene", "call BackScene");
        Assert.Equal("已到达最顶层地图！", Info());
        Do("click Canvas/SceneContent/少林寺/#1/#0", "click Canvas/SceneContent/少林外门/#1/#0");
        Assert.Equal("你还未加入此门派，不可进入！", Info());
        // Joining the sect is what lets the player through its gate.
        Save.Character.School = "少林";
        Do("click Canvas/SceneContent/少林外门/#1/#0");
        Assert.Equal("少林外门", TextAt("Canvas/HomeScreen/PanelBasic/MapName/Text"));
        Assert.Equal(12, Save.Time);
        // Moving the first map entry to the end shows that finding the parent map does not depend
        // on list order.
        Save.Map.Add(Save.Map[0]);
        Save.Map.RemoveAt(0);
        Do("call BackScene");
        Assert.Equal("少林寺", TextAt("Canvas/HomeScreen/PanelBasic/MapName/Text"));
    }

    [Fact]
    public void TheOpeningFlowStartsDayOneAndTheDayRollsOver()
    {
        // Creation option 1 runs the opening flowchart; setting its Name to the skip value and
        // calling FlowEnd directly leaves the day at 0.
        Do("call StartGame", "type Canvas/PanelStart/#4 阿飞", "call StartName", "call StartConfim 1");
        Do("var Canvas/MainFlowChart Name 游戏跳过结束", "call FlowEnd");
        Assert.Equal(0, Save.Day);
        Do("flow Canvas/MainFlowChart FlowEnd");
        // Letting the flowchart reach its own FlowEnd starts day 1 at hour 8.
        Assert.Equal(new[] { 1, 8, 1, 10 }, new[] { Save.Day, Save.Time, Save.Saveday, Save.Newsnum });
        Assert.Equal("木屋", TextAt("Canvas/HomeScreen/PanelBasic/MapName/Text"));
        Assert.Equal(5, Save.MarketGoods.Count);
        string autosave = Path.Combine(Application.persistentDataPath, "MySave自动存档.json");
        File.Delete(autosave);
        // Hour 8 + 15 = 23 stays on day 1. Adding 9 more reaches 32, which rolls over to day 2 at
        // hour 8, draws 2 to 4 bounties and writes the autosave again.
        Do("call AddTime 15");
        Assert.Equal(1, Save.Day);
        Do("call AddTime 9");
        Assert.Equal(new[] { 2, 8, 2 }, new[] { Save.Day, Save.Time, Save.Saveday });
        Assert.InRange(Save.Xuanshang.Count, 2, 4);
        Assert.True(File.Exists(autosave));
    }

    [Fact]
    public void AHighLevelDayGivesHardBountiesAndAnAutosave()
    {
        NewGame();
        // At level 50, bounties are drawn only from the harder targets listed below.
        Save.Character.Level = 50;
        File.Delete(Path.Combine(Application.persistentDataPath, "MySave自动存档.json"));
        Do("call AddTime 24");
        Assert.InRange(Save.Xuanshang.Count, 2, 4);
        Assert.All(Save.Xuanshang, m => Assert.Contains(m.Name, new[] { "契丹将军", "契丹骑兵", "田剥光", "飞龙寨主", "契丹步兵" }));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "MySave自动存档.json")));
    }

    [Fact]
    public void SpecialNamesGetTheirSkillAndWeapon()
    {
        NewGame("赵云");
        Do("wait 0.7");
        Assert.Equal("龙啸穿云枪", Save.Skill.Single().Name);
        Assert.Equal(new[] { "龙啸枪", "orange" }, new[] { Save.Equip.Single().Name, Save.Equip.Single().Rarity });
        Do("call BackStart");
        NewGame("萧峰");
        Assert.Equal("降龙十八掌", Save.Skill.Single().Name);
    }

    [Fact]
    public void TheChartsKeepNumberAndNameInTheirSlots()
    {
        NewGame();
        // Name is set before Num, and FlowItem still reads each variable by its key.
        Do("var Canvas/NextFlowChart Name 小还丹", "var Canvas/NextFlowChart Num 3", "call FlowItem");
        Assert.Equal(3, Count("小还丹"));
    }
}
