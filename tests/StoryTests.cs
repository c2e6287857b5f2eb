/*
 * Plays the story-level panel, a grid of map cells holding NPCs to talk to or fight, with a target
 * counter and a scrolling log. The constructor starts a new game, enters the trial map and opens
 * the panel. Fight forces a battle's result and quits, so the outcome reaches the story without a
 * real fight. Levels come from the built-in list, pasted JSON or a file picker.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests : GameTest
{
    private const string Panel = "Canvas/StoryPanel";

    public StoryTests()
    {
        NewGame();
        Do("call EnterMap 牛家村试炼");
        // Before the panel opens, the level name is still empty.
        Assert.Equal("", TextAt(Panel + "/mapNameText"));
        Do("open " + Panel);
    }

    private static StoryPanel Story { get { return Host.Find(Panel).GetComponent<StoryPanel>(); } }
    /// <summary>
    /// Returns the text of the newest log line.
    /// </summary>
    private static string Log() { Transform log = Story.contentTrans; return log.GetChild(log.childCount - 1).GetComponent<Text>().text; }

    private static void Fight(bool win)
    {
        Do("click " + Panel + "/npcs0/#2");
        Assert.True(Manager.PanelBattle.activeSelf);
        // The battle's result text is overwritten with a win or loss, and BattleQuit then passes
        // that result back to the story.
        Manager.BattleEnd.transform.GetChild(0).GetComponent<Text>().text = win ? "<color=yellow>胜利</color>" : "<color=red>失败</color>";
        Do("call BattleQuit");
    }

    [Fact]
    public void AStoryLevelIsPlayedToItsRewards()
    {
        // The first choice selects the built-in trial level.
        Do("click " + Panel + "/chooseTrans/#0", "click " + Panel + "/npcs0/#1");
        Assert.Equal("<color=white>李小渔</color>:前面有木头人拦路，小心。", Log());
        Do("click " + Panel + "/mapTrans/Grid5");
        Assert.Equal("当前坐标：(1.0, 0.0)", TextAt(Panel + "/nowPosText"));
        Fight(false);
        Assert.Equal("你被打败了", Log());
        Fight(true);
        Assert.Equal("场景目标：1/2", TextAt(Panel + "/nowTargetText"));
        Assert.Equal("战胜了木头人", Log());
        // A defeated NPC is hidden, and clicking it again does not count the target twice.
        Assert.False(Host.Find(Panel + "/npcs0/#2").activeInHierarchy);
        Do("click " + Panel + "/npcs0/#2");
        Assert.Equal("场景目标：1/2", TextAt(Panel + "/nowTargetText"));
        Do("click " + Panel + "/mapTrans/Grid1");
        int money = Save.Character.Money, exp = Save.Character.Exp;
        Fight(true);
        // The second target completes the level, pays 150 money and 200 experience, and closes the
        // panel.
        Assert.Equal(new[] { money + 150, exp + 200 }, new[] { Save.Character.Money, Save.Character.Exp });
        Assert.False(Story.gameObject.activeSelf);
    }

    [Fact]
    public void OnlySideStepsAreAllowedAndAFighterBlocksTheWay()
    {
        Do("click " + Panel + "/chooseTrans/#0", "click " + Panel + "/mapTrans/Grid2");
        Assert.Equal("不可切换到该位置！", Info());
        Do("click " + Panel + "/mapTrans/Grid5", "click " + Panel + "/mapTrans/Grid1");
        // Stepping past an NPC that can still be fought is blocked, and the position stays where
        // it was.
        Assert.Equal("<color=white>木头人</color>拦住了你的去路！", Log());
        Assert.Equal("当前坐标：(1.0, 0.0)", TextAt(Panel + "/nowPosText"));
        Assert.False(Host.Find(Panel + "/mapTrans/Grid8").activeSelf);
        // Closing and reopening the panel keeps the position reached.
        Do("close " + Panel, "open " + Panel, "click " + Panel + "/chooseTrans/#0", "click " + Panel + "/mapTrans/Grid5");
        Assert.Equal("当前坐标：(1.0, 0.0)", TextAt(Panel + "/nowPosText"));
    }

    [Fact]
    public void AnOrdinaryFightSendsNoStoryResult()
    {
        // A battle started from the town scene does not move the story's target counter.
        Do("click " + Panel + "/chooseTrans/#0", "click " + Panel + "/mapTrans/Grid5", "call BackScene");
        Do("click Canvas/SceneContent/木头人/#1/#1", "call BattleAction", "call BattleQuit");
        Assert.Equal("场景目标：0/2", TextAt(Panel + "/nowTargetText"));
    }

    [Fact]
    public void PastedAndPickedLevelsAreCheckedAndLoaded()
    {
        Do("type " + Panel + "/storyInput \"\"", "call LoadImport");
        Assert.Equal("请输入内容！", Info());
        // Truncated JSON is rejected with a failure message.
        Story.storyInput.text = "[{\"Name\":1";
        Do("call LoadImport");
        Assert.Equal("导入脚本失败！", Info());
        // Choosing twice brings back the built-in level.
        Do("click " + Panel + "/chooseTrans/#0", "click " + Panel + "/chooseTrans/#0");
        Assert.Equal("牛家村试炼", TextAt(Panel + "/mapNameText"));
        Assert.Equal("场景目标：0/2", TextAt(Panel + "/nowTargetText"));
        // A one-cell level with a single fightable NPC, so the target count is 0/1.
        string level = "[{\"Name\":\"自定义\",\"Star\":2,\"MapList\":[{\"Name\":\"空地\",\"X\":0,\"Y\":0,\"Content\":[{\"Name\":\"木头人\",\"CanBattle\":true}]}]}]";
        Story.storyInput.text = level;
        Do("call LoadImport", "click " + Panel + "/chooseTrans/#0");
        Assert.Equal("导入脚本成功！", Info());
        Assert.Equal("场景目标：0/1", TextAt(Panel + "/nowTargetText"));
        int money = Save.Character.Money;
        Fight(true);
        Assert.Equal("完成自定义关卡：自定义", Info());
        Do("open " + Panel);
        string file = Path.Combine(Application.persistentDataPath, "level.txt");
        File.WriteAllText(file, level.Replace("自定义", "拾取"));
        // The file picker takes its path from this variable, which is cleared in finally so later
        // tests see none.
        Environment.SetEnvironmentVariable("NATIVE_FILE_PICKER_PATH", file);
        try { Do("call LoadCustom", "click " + Panel + "/chooseTrans/#0"); }
        finally { Environment.SetEnvironmentVariable("NATIVE_FILE_PICKER_PATH", null); }
        Assert.Equal("拾取", TextAt(Panel + "/mapNameText"));
        Fight(true);
        Assert.Equal("完成自定义关卡：拾取", Info());
        // Finishing either custom level leaves the money unchanged.
        Assert.Equal(money, Save.Character.Money);
    }
}
