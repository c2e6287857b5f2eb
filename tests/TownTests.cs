/*
 * Exercises the town features that start from a fresh game: idle jobs run on cards, crafting,
 * medicine and cooking, the arena, buying and managing a house, gift codes with the test panel,
 * settings, quitting, and the flowchart variable handlers. Each test moves money, fame and items
 * through Save and Give to pass or fail the checks. It reads the refusal through Info or the
 * result through Save. Slots in the idle panel are addressed by child index, so the paths below
 * depend on that layout.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownTests : GameTest
{
    public TownTests() { NewGame(); }

    [Fact]
    public void IdleWorkRunsOnCards()
    {
        Do("call GuajiHelp");
        Assert.Contains("木头人挂机卡", TextAt("Canvas/PanelGuaji/#6/#1"));
        Give("木头人挂机卡", 2);
        // Starting an idle job with a card records 200 experience for that job.
        Do("call GuajiOpen", "click Canvas/PanelGuaji/#1/#0/#0/#8", "click Canvas/PanelGuaji/#3/#1/#0/木头人挂机卡/#1");
        Assert.Equal(200, Save.Guajis.Single().Exp);
        // Collecting before the end time is refused, and finishing early needs a completion card.
        Do("click Canvas/PanelGuaji/#1/#0/#0/#6");
        Assert.Equal("挂机还未完成！", Info());
        Do("click Canvas/PanelGuaji/#1/#0/#0/#5");
        Assert.Equal("你没有<color=purple>挂机完成卡</color>", Info());
        Give("挂机加速卡", 1);
        // The end time is set one day and 30 minutes ahead; the speed-up card then moves it one
        // hour earlier.
        Save.Guajis[0].Endtime = DateTime.Today.AddDays(1).AddMinutes(30);
        DateTime end = Save.Guajis[0].Endtime;
        Do("click Canvas/PanelGuaji/#1/#0/#0/#4");
        Assert.Equal(end.AddHours(-1), Save.Guajis[0].Endtime);
        Give("挂机完成卡", 1);
        int exp = Save.Character.Exp;
        // The completion card ends the job at once, and collecting pays the 200 experience.
        Do("click Canvas/PanelGuaji/#1/#0/#0/#5", "click Canvas/PanelGuaji/#1/#0/#0/#6");
        Assert.Equal(exp + 200, Save.Character.Exp);
        // The job is started again and then cancelled, which empties the list.
        Do("click Canvas/PanelGuaji/#1/#0/#0/#8", "click Canvas/PanelGuaji/#3/#1/#0/木头人挂机卡/#1", "click Canvas/PanelGuaji/#1/#0/#0/#7", "call GuajiCancelConfim");
        Assert.Empty(Save.Guajis);
    }

    [Fact]
    public void CraftingSpendsMaterials()
    {
        Do("call MakeWeaponOpen");
        // A level-1 weapon needs three pieces of wood.
        Assert.Equal("消耗材料：<color=white>木头</color>*3", Manager.MakeUse.text);
        Do("call MakeWeaponConfim");
        Assert.Equal("材料不足！", Info());
        Give("木头", 3);
        Give("劣质的布料", 2);
        // Crafting completes after a delay, hence the wait.
        Do("call MakeWeaponConfim", "call MakeEquipOpen", "call MakeEquipConfim", "wait 2.1");
        Assert.Equal(new[] { "铁剑", "武器" }, new[] { Save.Equip[0].Name, Save.Equip[0].Kind });
        Assert.StartsWith("麻布", Save.Equip[1].Name);
        Assert.Equal(0, Count("木头") + Count("劣质的布料"));
        Give("三七", 5);
        Do("call MedicineOpen", "set Canvas/MedicineKind 0 小还丹", "call MedicineConfim");
        Assert.Equal(0, Count("三七"));
        // Brewing can fail: the herbs are spent either way, and a pill is only counted when the
        // success message appears.
        Assert.Equal(Info() == "获得<color=white>小还丹</color>*1" ? 1 : 0, Count("小还丹"));
        Do("call MedicineConfim");
        Assert.Equal("材料不足，无法炼药！", Info());
        Give("劣质的生铁", 12);
        Give("高级的布料", 2);
        // Level 3 gives a weapon of level 15 to 20 and armour of cyan rarity.
        Do("set Canvas/MakeLevel 3", "call MakeWeaponChange", "call MakeWeaponConfim", "set Canvas/MakeKind1 3", "call MakeEquipChange", "call MakeEquipConfim", "wait 2.1");
        Assert.Equal(new[] { "武器", "cyan" }, new[] { Save.Equip[2].Kind, Save.Equip[3].Rarity });
        Assert.InRange(Save.Equip[2].Level, 15, 20);
        Assert.NotEqual("武器", Save.Equip[3].Kind);
        Assert.Equal(0, Count("劣质的生铁") + Count("高级的布料"));
        Give("鲅鱼", 1);
        Give("黄花鱼", 1);
        Do("call CookOpen", "set Canvas/CookKind 0 鱼汤", "call CookChange");
        Assert.Equal("需要原料： 鲅鱼*1 黄花鱼*1", Manager.CookUse.text);
        Do("call CookConfim");
        Assert.Equal(0, Count("鲅鱼") + Count("黄花鱼"));
        Do("call CookConfim");
        Assert.Equal("材料不足，无法烹饪！", Info());
    }

    [Fact]
    public void ArenaSparringAndExchange()
    {
        Do("call OpenArena");
        Assert.StartsWith("当前胜场：0", Manager.Arenatext.text);
        // Every skill except one gets an MP cost of 1000, and each of the four arena opponents is
        // then expected to carry only that skill.
        foreach (Skill skill in Manager.gameData.Skill.Where(s => s.Name != "大嵩阳神掌"))
            for (int i = 0; i < skill.Mp.Length; i++) skill.Mp[i] = 1000;
        Do("call StartArena", "wait 0.1");
        // Five units in the battle: the player and four opponents.
        Assert.Equal(5, Field<System.Collections.Generic.List<BattleUnit>>("m_units").Count);
        Assert.All(Field<System.Collections.Generic.List<BattleUnit>>("m_units").Skip(1), u => Assert.Equal("大嵩阳神掌", u.m_skill.Single().Name));
        Do("call BattleQuit");
        // Sparring costs 500, so 400 is refused and 600 leaves 100.
        Save.Character.Money = 400;
        Do("call PeiLian");
        Assert.Equal("金钱不足，无法陪练！", Info());
        Save.Character.Money = 600;
        Do("call PeiLian", "wait 0.1");
        Assert.Equal(100, Save.Character.Money);
        Assert.Equal("真木头人", Field<System.Collections.Generic.List<BattleUnit>>("m_units")[1].m_name);
        Do("call BattleQuit", "call DuiHuanBook 强身健体术");
        Assert.Equal("声望不足！", Info());
        // 80 fame is spent on the book and the skill, leaving 0. A second try at the skill is
        // refused, and from 60 the next book leaves 10, so it costs 50.
        Save.Character.Fame = 80;
        Do("call DuiHuanBook 强身健体术", "call DuiHuanSkill 华山剑法", "call DuiHuanSkill 华山剑法");
        Assert.Equal("你已学会此武功，无须兑换！", Info());
        Assert.Equal(new[] { "强身健体术", "华山剑法", "0" }, new[] { Save.Book.Single().Name, Save.Skill.Single().Name, "" + Save.Character.Fame });
        Save.Character.Fame = 60;
        Do("call DuiHuanBook 千金方");
        Assert.Equal(new[] { "千金方", "10" }, new[] { Save.Book[1].Name, "" + Save.Character.Fame });
    }

    [Fact]
    public void AHouseIsBoughtLivedInUpgradedAndSold()
    {
        Do("call HouseOpen");
        // Money is checked before fame.
        Assert.Equal("带够钱了吗？", Info());
        Save.Character.Money = 300000;
        Do("call HouseOpen");
        Assert.Equal("声望够了吗？", Info());
        Save.Character.Fame = 50;
        // Stepping back to the village before buying the house.
        Do("call BackScene", "call HouseOpen", "call HouseBuy");
        Assert.Equal("你的房子还没命名！", Info());
        Do("type Canvas/HouseName 牛家村", "call HouseBuy");
        // A house may not share a name with an existing place.
        Assert.Equal("已存在相同名字的地点，请重新命名！", Info());
        Do("type Canvas/HouseName 小筑", "set Canvas/HousePlace 0 牛家村", "call HouseBuy");
        // 300000 less the 50000 price.
        Assert.Equal(250000, Save.Character.Money);
        Assert.Equal("小筑", SceneEntries()[0]);
        Do("click Canvas/SceneContent/小筑/#1/#0", "click Canvas/SceneContent/小筑总管/#1/#1", "call HouseSleep");
        // Sleeping in the house sets the hour to 22.
        Assert.Equal(22, Save.Time);
        Do("call HouseUpgrade");
        Assert.Equal(2, Save.MyHouse[0].Level);
        // Moving an NPC in needs the name of a house the player owns.
        Do("call BackScene", "click Canvas/SceneContent/李小渔/#1/#1", "type Canvas/MoveName 无名", "call HouseMove");
        Assert.Equal("你没有这套房子!", Info());
        Do("type Canvas/MoveName 小筑", "call HouseMove");
        foreach (string who in new[] { "百晓生", "回春堂老板", "老管家" })
            Do("click Canvas/SceneContent/" + who + "/#1/#1", "call HouseMove");
        Do("click Canvas/SceneContent/小筑/#1/#0");
        Assert.Equal(new[] { "小筑总管", "李小渔", "百晓生", "回春堂老板", "老管家" }, SceneEntries());
        Do("click Canvas/SceneContent/李小渔/#1/#1", "call HouseRemove");
        // The house cannot be sold while residents remain.
        Assert.Equal("你的房产里还有其他npc，请先遣返！", Info());
        foreach (string who in new[] { "老管家", "回春堂老板", "百晓生", "李小渔" })
            Do("click Canvas/SceneContent/" + who + "/#1/#1", "call HouseCancel");
        // Sent-back NPCs return to the village in the order they are sent, so the last one sent is
        // at the end.
        Assert.Equal("老管家", Save.Map.Single(m => m.Name == "牛家村").Content.Last());
        Do("call HouseRemove");
        // 300000, less 50000 to buy and 100000 to upgrade, plus 25000 from the sale.
        Assert.Equal(new[] { 300000 - 50000 - 100000 + 25000 }, new[] { Save.Character.Money });
        Assert.Equal("大地图", TextAt("Canvas/HomeScreen/PanelBasic/MapName/Text"));
        Assert.Contains("李小渔", Save.Map.Single(m => m.Name == "牛家村").Content);
    }

    [Fact]
    public void GiftCodesTestPanelSettingsAndQuitting()
    {
        Do("type Canvas/Libaoinput \"\"", "call LiBaoConfim");
        Assert.Equal("请输入礼包码！", Info());
        // A code works once: 1000 becomes 4000, and a repeat is refused.
        Do("type Canvas/Libaoinput fadacai998", "call LiBaoConfim", "call LiBaoConfim");
        Assert.Equal("礼包码已使用！", Info());
        Assert.Equal(4000, Save.Character.Money);
        Do("type Canvas/Libaoinput hellocheater752", "call LiBaoConfim");
        Assert.Equal("无效的礼包码！", Info());
        // An unknown code is refused, yet the test panel opens.
        Assert.True(Manager.PanelTest.activeSelf);
        Do("type Canvas/PanelTest/#0 寻宝券", "call Test item", "call Test money");
        // The test commands add one ticket and raise the money to 4000 plus 999999.
        Assert.Equal(new[] { 1, 1003999 }, new[] { Count("寻宝券"), Save.Character.Money });
        Do("call AboutOpen");
        Assert.Contains("<color=cyan>0.38</color>", Manager.AboutText.text);
        // The skill toggle's setting survives returning to the title and starting again.
        Do("set Canvas/SkillToggle true", "call ChangeSimpleSkill", "call BackStart", "call StartGame", "wait 0.1");
        Assert.True(Manager.SkillToggle.isOn);
        Assert.False(Manager.BattleToggle.isOn);
        // Escape opens the quit panel, and a second press closes it.
        Do("key Escape", "wait 0.1");
        Assert.True(Manager.PanelQuit.activeSelf);
        Do("key Escape", "wait 0.1");
        Assert.False(Manager.PanelQuit.activeSelf);
        // CloseInterect does nothing while Dialog1 is open.
        Do("open Canvas/PanelInterect", "open Canvas/Dialog1", "call CloseInterect");
        Assert.True(Manager.PanelInterect.activeSelf);
        Do("close Canvas/Dialog1", "call CloseInterect");
        Assert.False(Manager.PanelInterect.activeSelf);
        Do("call QuitGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void FlowHandlersReadTheFlowchartsVariables()
    {
        // Num and Name feed every handler called next.
        Do("var Canvas/NextFlowChart Num 300", "var Canvas/NextFlowChart Name 李小渔");
        Do("call FlowMoney", "call FlowFeeling", "call FlowFame", "call FlowGood", "call FlowMoneyCheck");
        // Feeling, fame and good each reach 300, while the money ends back at 1000.
        Assert.Equal(new[] { 1000, 300, 300, 300 }, new[] { Save.Character.Money, Save.Npc.Single(n => n.Name == "李小渔").Feeling, Save.Character.Fame, Save.Character.Good });
        Assert.Equal("检查可以", Manager.NextFlowChart.Variables.Single(v => v.Key == "Name").Value);
        Do("var Canvas/NextFlowChart Name 炼制五毒粉", "call FlowEnd");
        // Ending the flow with this Name leaves 检查不行 in the second variable.
        Assert.Equal("检查不行", Manager.NextFlowChart.Variables[1].Value);
        Do("var Canvas/NextFlowChart Name 小还丹", "call FlowItem", "call FlowItemCheck");
        // The item check passes once and fails when repeated.
        Assert.Equal("检查可以", Manager.NextFlowChart.Variables[1].Value);
        Do("call FlowItemCheck");
        Assert.Equal("检查不行", Manager.NextFlowChart.Variables[1].Value);
        Do("call FlowMask");
        Assert.True(Manager.PanelMask.activeSelf);
        // With Num 0, FlowBattle opens the battle panel.
        Do("var Canvas/NextFlowChart Num 0", "call FlowBattle", "wait 0.1");
        Assert.True(Manager.PanelBattle.activeSelf);
        Do("call FungusMessage 新手教程");
    }
}
