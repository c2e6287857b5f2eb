/*
 * Drives the game through GameTest's Do command strings to check village encounters and the player
 * panels. It covers trading, gifts, theft and dialogue with NPCs, then item use, selling,
 * levelling and renaming. The constructor starts a new game and steps back once to the scene that
 * lists the village NPCs, so every test begins there. Each test edits Save directly to reach a
 * state, issues clicks and calls, and reads the outcome from Save or from the latest info message.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PeopleAndPanelTests : GameTest
{
    public PeopleAndPanelTests()
    {
        NewGame();
        Do("call BackScene");
    }

    /// <summary>
    /// Opens the interaction panel of an NPC listed in the current scene by clicking the second
    /// button of its entry.
    /// </summary>
    private static void Meet(string npc) { Do("click Canvas/SceneContent/" + npc + "/#1/#1"); }

    [Fact]
    public void TradeBuysFromAMerchantAndRefusesOthers()
    {
        Meet("赤脚医生");
        // Buys three of the first good on offer; a total of 150 means 50 each.
        Do("call InterectAction trade", "click Canvas/PanelUis/#3/#1/#0/#0", "click Canvas/Box/#1/#1", "set Canvas/tradeslider 3", "call TradeChange");
        Assert.Equal("总价：150", Manager.tradeprice.text);
        Do("call TradeConfim");
        // The starting 1000 less the 150 total.
        Assert.Equal(850, Save.Character.Money);
        Assert.Equal(3, Save.Item.Single(i => i.Name == "小还丹").Num);
        // Fifty units would cost 2500, more than the 850 left, so the purchase is refused.
        Do("set Canvas/tradeslider 50", "call TradeConfim");
        Assert.Equal("少侠，你的金钱不足哦", Info());
        Do("set Canvas/tradeslider 0", "call TradeConfim");
        Assert.Equal("请选择数量！", Info());
        // A feeling of -41 is low enough to refuse trade, and the check runs as soon as the trade
        // action opens.
        Save.Npc.Single(n => n.Name == "赤脚医生").Feeling = -41;
        Do("call InterectAction trade");
        Assert.Equal("好感度过低，不能交易！", Info());
        Meet("李小渔");
        Do("call InterectAction trade");
        Assert.Equal("不是商人，无法交易！", Info());
    }

    [Fact]
    public void GiftsStealingAndTalk()
    {
        Give("玫瑰", 2);
        Meet("李小渔");
        // One rose raises this NPC's feeling to 10, while the same gift lifts the chief to 13, so
        // the gain differs per NPC.
        Do("call InterectAction gift", "click Canvas/PanelUis/#3/#1/#0/#0", "click Canvas/Box/#1/#1");
        Assert.Equal(10, Save.Npc.Single(n => n.Name == "李小渔").Feeling);
        Meet("老村长");
        Do("click Canvas/PanelUis/#3/#1/#0/#0", "click Canvas/Box/#1/#1");
        Assert.Equal(13, Save.Npc.Single(n => n.Name == "老村长").Feeling);
        Assert.Equal(0, Count("玫瑰"));
        Do("call InterectAction steal");
        // A theft can fail, so it is retried up to 20 times until the chief has nothing left; the
        // loot comes to two pills and lowers Good below zero.
        for (int i = 0; i < 20 && Save.Npc.Single(n => n.Name == "老村长").Item.Count > 0; i++) Do("click Canvas/PanelUis/#3/#1/#0/#0", "click Canvas/Box/#1/#1");
        Assert.Equal(2, Save.Item.Single(i => i.Name == "小还丹").Num);
        Assert.True(Save.Character.Good < 0);
        // With this mission in progress, the NPC in the cabin offers exactly the options 闲聊 and 0.
        Save.Mission.Single(m => m.Name == "初来乍到").State = "进行中";
        Do("click Canvas/SceneContent/木屋/#1/#0");
        Meet("李游乐");
        Do("call TalkAction");
        Assert.Equal(new[] { "闲聊", "0" }, Host.Find("Canvas/PanelDialogue/#1/#0").transform.Cast<Transform>().Select(t => t.name));
        // A feeling of -21 is below the threshold for talking.
        Save.Npc.Single(n => n.Name == "李游乐").Feeling = -21;
        Do("call TalkAction");
        Assert.Equal("好感度过低，不能对话！", Info());
        Save.Mission.Single(m => m.Name == "金盆洗手").State = "进行中";
        Save.Mission.Single(m => m.Name == "金盆洗手").Step = 1;
        // The character is added both to the cabin's content and as a Map entry of kind 人物, so it
        // shows up after MapConfim reloads the cabin. With the mission at step 1, its dialogue
        // includes option 23.
        Save.Map.Single(m => m.Name == "木屋").Content.Add("左掌门");
        Save.Map.Add(new Map { Name = "左掌门", Kind = "人物" });
        Do("call MapConfim 木屋");
        Meet("左掌门");
        Do("call TalkAction");
        Assert.Single(Host.Find("Canvas/PanelDialogue/#1/#0").transform.Cast<Transform>(), t => t.name == "23");
    }

    [Fact]
    public void FoodRaisesItsStatesHerbsShowAndTheGuideReads()
    {
        Give("叫花鸡", 1);
        Give("三七", 2);
        Do("call OpenPanel item", "call CreateItem 消耗品", "click Canvas/Items0/#1/#0/" + Save.Item.FindIndex(i => i.Name == "叫花鸡") + "/#4");
        // Eating the chicken sets character states 0 and 3 to level 5.
        Assert.Equal(new[] { "饱腹:5", "暖胃:5" }, new[] { 0, 3 }.Select(i => Save.Character.State[i].Name + ":" + Save.Character.State[i].Level));
        Do("call CreateItem 杂项");
        // Entries in the item lists are named by their index in Save.Item, so the herb is found by
        // that index.
        Assert.Contains("" + Save.Item.FindIndex(i => i.Name == "三七"), Manager.Items[1].transform.GetChild(1).GetChild(0).Cast<Transform>().Select(t => t.name));
        Do("click Canvas/Items1/#1/#0/" + Save.Item.FindIndex(i => i.Name == "任务攻略") + "/#4");
        Assert.StartsWith("任务攻略", TextAt("Canvas/PanelLetter/#1/#1/#0"));
    }

    [Fact]
    public void PanelsShowUseAndSell()
    {
        Do("call OpenPanel character");
        // A level-1 character needs 100 experience to level up.
        Assert.Equal("经验：0/100", TextAt("Canvas/Characters0/#1/#0/#2"));
        Do("call CharacterUpgrade");
        Assert.Equal("经验不足！", Info());
        Save.Character.Exp = 150;
        Do("call CharacterUpgrade");
        // With 150 experience, levelling up spends 100: level 2, 50 left, and 3 points granted.
        Assert.Equal(new[] { 2, 50, 3 }, new[] { Save.Character.Level, Save.Character.Exp, Save.Character.Point });
        // Level 80 is the cap, so even a huge experience total is refused.
        Save.Character.Level = 80;
        Save.Character.Exp = 1000000;
        Do("call CharacterUpgrade");
        Assert.Equal("已到达现版本等级上限！", Info());
        Give("小还丹", 5);
        Do("call OpenPanel item", "call CreateItem 杂项");
        // The pills do not appear in the misc list, which keeps only the entry for index 0.
        Assert.Equal(new[] { "0" }, Manager.Items[1].transform.GetChild(1).GetChild(0).Cast<Transform>().Select(t => t.name));
        Do("call CreateItem 消耗品");
        string ticket = "Canvas/Items0/#1/#0/" + Save.Item.FindIndex(i => i.Name == "寻宝券"), pill = "Canvas/Items0/#1/#0/" + Save.Item.FindIndex(i => i.Name == "小还丹");
        // All items but one appear in the consumables list.
        Assert.Equal(Save.Item.Count - 1, Manager.Items[0].transform.GetChild(1).GetChild(0).childCount);
        Assert.Equal("10", TextAt(ticket + "/#2"));
        Do("click " + pill + "/#4");
        Assert.Equal("只能在战斗中使用！", Info());
        Do("click " + ticket + "/#4");
        Assert.Equal(9, Save.Item.Single(i => i.Name == "寻宝券").Num);
        Do("click " + ticket + "/#3", "call ItemSellConfim");
        Assert.Equal("请选择数量！", Info());
        int money = Save.Character.Money;
        // Selling 4 tickets at 100 each; the count drops from 9 (after one use) to 5.
        Do("set Canvas/PanelSell/#1/#3/#0 4", "call ItemSellChange", "call ItemSellConfim");
        Assert.Equal(money + 4 * 100, Save.Character.Money);
        Assert.Equal(5, Save.Item.Single(i => i.Name == "寻宝券").Num);
        // An empty name is refused before anything is changed.
        Do("type Canvas/GaiMingText \"\"", "call GaiMingConfim");
        Assert.Equal("请输入名字！", Info());
        Do("type Canvas/GaiMingText 狐冲", "call GaiMingConfim");
        Assert.Equal("狐冲", Save.Character.Name);
    }
}
