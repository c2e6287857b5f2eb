using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    public BattleTests()
    {
        NewGame();
        Do("call BackScene");
        Save.Character.Speed = 2000;
    }

    private static List<BattleUnit> Units { get { return Field<List<BattleUnit>>("m_units"); } }
    private static bool Over { get { return Manager.BattleEnd.activeSelf || Manager.PanelEnd.activeSelf; } }

    private static void Fight(string npc)
    {
        Do("click Canvas/SceneContent/" + npc + "/#1/#1", "call BattleAction");
    }

    /// <summary>Lets time pass until the player's action bar is full.</summary>
    private static void PlayerTurn()
    {
        for (int i = 0; i < 400 && !Over && !(Field<int>("unitnow") == 0 && Units[0].m_kind == "player"); i++) Engine.Frame(0.05f);
        Assert.True(Over || Field<int>("unitnow") == 0);
    }

    private static void Attack()
    {
        PlayerTurn();
        if (Over) return;
        Do("call PlayerAction attack");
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
        Units[1].dodge = 0;
        Do("call PlayerAction skill", "click Canvas/PanelBuis/#3/#0/#0/0", "click Canvas/Box/#1/#1");
        Assert.Contains("施放了<color=white>基础剑法</color>", TextAt("Canvas/BattleMessage/#0/#0"));
        Assert.True(Units[1].Hp < Units[1].m_hp);
        Do("wait 1");
        PlayerTurn();
        Units[0].Hp = 1;
        Do("call PlayerAction item", "click Canvas/PanelBuis/#3/#0/#0/#0", "click Canvas/Box/#1/#1");
        Assert.Equal(System.Math.Min(201, Units[0].m_hp), Units[0].Hp, 3);
        Assert.Equal(2, Save.Item.Single(i => i.Name == "小还丹").Num);
    }

    [Fact]
    public void APlotFightWithItsOwnEnemyIsWon()
    {
        Save.Character.Attack = 100000;
        Do("var Canvas/NextFlowChart Num 0", "call FlowBattle");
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
        Do("call PlayerAction escape");
        Assert.Contains("剧情战斗，无法逃跑！", TextAt("Canvas/BattleMessage/#0/#0"));
        Units[0].Hp = 0;
        Do("wait 0.1");
        Assert.True(Manager.PanelEnd.activeSelf);
        Do("close Canvas/PanelEnd", "call BattleQuit");
        Fight("木头人");
        for (int i = 0; i < 30 && !Over; i++)
        {
            PlayerTurn();
            if (!Over) Do("call PlayerAction escape", "wait 0.6");
        }
        Assert.Equal("<color=cyan>逃跑</color>", TextAt("Canvas/BattleEnd/#0"));
        Do("call BattleQuit");
        Fight("木头人");
        Do("wait 0.1");
        Units[0].Hp = 0;
        Do("wait 0.1");
        Assert.Equal("<color=red>失败</color>", TextAt("Canvas/BattleEnd/#0"));
        Assert.Equal("大侠需要提高实力哦", TextAt("Canvas/BattleEnd/#1"));
    }
}
