/*
 * Drives battles end to end through the base class's Do script commands, then reads and changes
 * the GameManager's private battle state by reflection to force hard cases such as near-immortal
 * units, zero speed or zero dodge. Assertions check the battle UI text and the saved character,
 * items and NPCs. Units index 0 is the player in every fight, and the other indices are enemies.
 * Attack, PlayerTurn and Over together step frames until the player can act or the fight has
 * ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts from this fresh game.
    /// </summary>
    public BattleTests()
    {
        NewGame();
        Do("call BackScene");
        Save.Character.Speed = 2000;
    }

    /// <summary>
    /// The list is read again by reflection on each access, so it always reflects the current
    /// fight.
    /// </summary>
    private static List<BattleUnit> Units { get { return Field<List<BattleUnit>>("m_units"); } }
    /// <summary>
    /// BattleEnd shows the result of an ordinary fight. PanelEnd appears when a plot fight is lost,
    /// as FleeingIsRefusedInPlotsAndLosingDependsOnTheFight shows.
    /// </summary>
    private static bool Over { get { return Manager.BattleEnd.activeSelf || Manager.PanelEnd.activeSelf; } }

    private static void SetField(string name, object value)
    {
        // GetField gives null for an unknown name, so a misspelt field throws a
        // NullReferenceException here rather than failing quietly.
        typeof(GameManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Manager, value);
    }

    /// <summary>Four 少林铜人, everyone too slow to take a turn soon and the player out of reach of harm.</summary>
    private static void SlowFourFight()
    {
        Do("call BattlePlot 30", "wait 0.1");
        // The tests treat m_hp as the cap on Hp, so both values are raised.
        Units[0].m_hp = 1e9;
        Units[0].Hp = 1e9;
        foreach (BattleUnit u in Units) u.speed = 0;
    }

    private static void Fight(string npc)
    {
        Do("click Canvas/SceneContent/" + npc + "/#1/#1", "call BattleAction");
    }

    /// <summary>Lets time pass until the player's action bar is full.</summary>
    private static void PlayerTurn()
    {
        // The loop is capped at 400 frames of 0.05 s, which is 20 s of game time. The assert after
        // it fails if that cap is reached before the player's turn comes or the fight ends.
        for (int i = 0; i < 400 && !Over && !(Field<int>("unitnow") == 0 && Units[0].m_kind == "player"); i++) Engine.Frame(0.05f);
        Assert.True(Over || Field<int>("unitnow") == 0);
    }

    private static void Attack()
    {
        PlayerTurn();
        if (Over) return;
        Do("call PlayerAction attack");
        // A target is picked only when the game opens its target panel.
        if (Manager.BattleTarget.activeSelf) Do("click Canvas/BattleTarget/#2/#0");
    }

    [Fact]
    public void AWonFightPaysAndQuittingUndoesTheBoosts()
    {
        Save.Character.Attack = 100000;
        int money = Save.Character.Money, exp = Save.Character.Exp;
        Fight("木头人");
        Assert.InRange(Units.Count, 2, 5);
        for (int i = 0; i < 10 && !Over; i++) Attack();
        Do("wait 0.1");
        Assert.Equal("<color=yellow>胜利</color>", TextAt("Canvas/BattleEnd/#0"));
        Assert.StartsWith("获得", TextAt("Canvas/BattleEnd/#1"));
        Assert.True(Save.Character.Money > money && Save.Character.Exp > exp);
        Save.Character.State[0].Level = Save.Character.State[7].Level = 5;
        Do("call BattleQuit");
        // The two levels raised to 5 are expected back at 3 and 4 once the battle is quit.
        Assert.Equal(new[] { 3, 4 }, new[] { Save.Character.State[0].Level, Save.Character.State[7].Level });
        Assert.False(Manager.PanelBattle.activeSelf);
        Assert.Equal(0, Manager.BattleEnemy.transform.childCount);
    }

    [Fact]
    public void SkillsAndPillsAreUsedInBattle()
    {
        Give("小还丹", 3);
        Do("var Canvas/NextFlowChart Name 基础剑法", "call FlowSkill");
        Save.Character.Skill.Add(0);
        Fight("老村长");
        Assert.Equal(5, Save.Npc.Single(n => n.Name == "老村长").Feeling);
        PlayerTurn();
        // With zero dodge, the skill is sure to land, so the Hp drop below m_hp can be asserted.
        Units[1].dodge = 0;
        Do("call PlayerAction skill", "click Canvas/PanelBuis/#3/#0/#0/0", "click Canvas/Box/#1/#1");
        Assert.Contains("施放了<color=white>基础剑法</color>", TextAt("Canvas/BattleMessage/#0/#0"));
        Assert.True(Units[1].Hp < Units[1].m_hp);
        Do("wait 1");
        PlayerTurn();
        Units[0].Hp = 1;
        Do("call PlayerAction item", "click Canvas/PanelBuis/#3/#0/#0/#0", "click Canvas/Box/#1/#1");
        // The pill restores Hp from 1 to 201, or to m_hp if that is lower. The last argument is
        // the precision in decimal places.
        Assert.Equal(System.Math.Min(201, Units[0].m_hp), Units[0].Hp, 3);
        Assert.Equal(2, Save.Item.Single(i => i.Name == "小还丹").Num);
        Do("wait 1");
        PlayerTurn();
        Skill blood = Manager.gameData.Skill.Single(s => s.Name == "基础剑法");
        blood.Special[0] = "嗜血";
        Units[0].Mp = 0;
        double hp = Units[0].Hp;
        Do("call PlayerAction skill", "click Canvas/PanelBuis/#3/#0/#0/0", "click Canvas/Box/#1/#1");
        // With Mp at 0 and the 嗜血 special set, the skill's Mp cost for the saved level is taken
        // from Hp instead.
        Assert.Equal(hp - blood.Mp[Save.Skill[0].Level], Units[0].Hp, 3);
        // The blood skill costs 13 of the 10 Hp left; the ordinary one, 8, is paid from Mp.
        Units[1].m_skill = new List<BattleSkill> { new BattleSkill("基础剑法", 4), new BattleSkill("绵掌", 0) };
        Units[1].m_hp = 20;
        Units[1].Hp = 10;
        Units[1].m_mp = 1000;
        Units[1].Mp = 1000;
        for (int i = 0; i < 3; i++) Do("call EnemyAction 1");
        Assert.Equal(10, Units[1].Hp);
    }

    [Fact]
    public void AFallenEnemyRollsItsRevivalOnceAndARisenOneShowsItsTurnIcon()
    {
        SlowFourFight();
        // A unit at 0 Hp hides its turn icon, which is child 4 for the fifth unit. Bringing it
        // back to 1 Hp shows the icon again.
        Units[4].Hp = 0;
        Do("wait 0.3");
        Assert.False(Manager.BattleTurn.transform.GetChild(4).gameObject.activeSelf);
        Units[4].Hp = 1;
        Do("wait 0.3");
        Assert.True(Manager.BattleTurn.transform.GetChild(4).gameObject.activeSelf);
        // The four share one book list.
        Units[1].m_book.Add(new BattleSkill("先天功", 5));
        int risen = 0;
        for (int round = 0; round < 4; round++)
        {
            // Each of the four rounds fells all three of the first enemies, giving 12 falls, yet
            // at most 5 revivals are allowed in total.
            for (int i = 1; i <= 3; i++) Units[i].Hp = 0;
            Do("wait 1");
            risen += Units.Skip(1).Take(3).Count(u => u.Hp > 0);
        }
        Assert.InRange(risen, 0, 5);
    }

    [Fact]
    public void AConfusedTurnEndsOnceAndACounterLeavesTheOtherHitsOnTheirTargets()
    {
        SlowFourFight();
        // Only this enemy gets speed, so it is the one whose turns come.
        Units[1].speed = 2000;
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // The stub's Debug.Log writes through Console, so anything logged during the confused
        // turns lands in the log. The finally block restores the console even if the loop throws.
        Console.SetOut(log);
        try
        {
            // 40 layers, the most, confuse 40% of the turns. The player's gauge is held back.
            for (int turn = 0; turn < 20 && !TextAt("Canvas/BattleMessage/#0/#0").Contains("触发了迷惑状态！"); turn++)
            {
                Units[1].m_buff.First(b => b.Name == "confuse").Layer = 40;
                Field<List<float>>("turnx")[0] = 460;
                Do("wait 1.5");
            }
        }
        finally { Console.SetOut(console); }
        Assert.Contains("触发了迷惑状态！", TextAt("Canvas/BattleMessage/#0/#0"));
        Assert.DoesNotContain("Exception", log.ToString());
        // No crit, dodge or defense, plus huge Hp, keeps the damage dealt to unit 2 plain and
        // measurable.
        Units[0].crit = 0;
        for (int i = 1; i <= 2; i++)
        {
            Units[i].m_hp = 1e9;
            Units[i].Hp = 1e9;
            Units[i].dodge = Units[i].defense = 0;
        }
        Units[1].m_skill.Add(new BattleSkill("独孤九剑", 0));
        Units[1].m_book.Add(new BattleSkill("离合参商", 20));
        SetField("target", new[] { 1, 2 });
        // The target and the acting unit are set directly, so the damage call runs outside the
        // normal turn order.
        SetField("unitnow", 0);
        Do("call CalculateDemage 0 100 2");
        Assert.True(Units[2].m_hp - Units[2].Hp > 150);
    }

    [Fact]
    public void APlotFightWithItsOwnEnemyIsWon()
    {
        Save.Character.Attack = 100000;
        Do("var Canvas/NextFlowChart Num 0", "call FlowBattle");
        // Every enemy in this plot fight is the plot's own foe, not a default one.
        Assert.All(Units.Skip(1), u => Assert.Equal("幼年野猪", u.m_name));
        for (int i = 0; i < 10 && !Over; i++) Attack();
        Do("wait 0.1");
        Assert.Equal("<color=yellow>胜利</color>", TextAt("Canvas/BattleEnd/#0"));
    }

    [Fact]
    public void FleeingIsRefusedInPlotsAndLosingDependsOnTheFight()
    {
        Do("call BattlePlot 1");
        Do("wait 0.1");
        PlayerTurn();
        // Plot fights refuse escape and post this message instead.
        Do("call PlayerAction escape");
        Assert.Contains("剧情战斗，无法逃跑！", TextAt("Canvas/BattleMessage/#0/#0"));
        // Losing a plot fight opens PanelEnd rather than the BattleEnd result text.
        Units[0].Hp = 0;
        Do("wait 0.1");
        Assert.True(Manager.PanelEnd.activeSelf);
        Do("close Canvas/PanelEnd", "call BattleQuit");
        Fight("木头人");
        // An escape attempt can fail, so it is retried on each player turn, up to 30 times, until
        // the fight ends.
        for (int i = 0; i < 30 && !Over; i++)
        {
            PlayerTurn();
            if (!Over) Do("call PlayerAction escape", "wait 0.6");
        }
        Assert.Equal("<color=cyan>逃跑</color>", TextAt("Canvas/BattleEnd/#0"));
        Do("call BattleQuit");
        Fight("木头人");
        Do("wait 0.1");
        // In an ordinary fight, a loss shows 失败 and the advice line on BattleEnd, unlike the plot
        // fight above.
        Units[0].Hp = 0;
        Do("wait 0.1");
        Assert.Equal("<color=red>失败</color>", TextAt("Canvas/BattleEnd/#0"));
        Assert.Equal("大侠需要提高实力哦", TextAt("Canvas/BattleEnd/#1"));
    }
}
