/*
 * Plays equipment, books and skills, missions and bounties on a game begun by NewGame in the
 * constructor, issuing host commands and reading SaveData directly. In click paths #n is a child
 * index, so Canvas/PanelReward/#1/#2 is the GetChild(1).GetChild(2) used below, and plain segments
 * are child names.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GearAndMissionTests : GameTest
{
    public GearAndMissionTests() { NewGame(); }

    private static void Flow(string name, string num, string handler)
    {
        Do("var Canvas/NextFlowChart Num " + num, "var Canvas/NextFlowChart Name " + name, "call " + handler);
    }

    [Fact]
    public void EquipmentIsMadeWornTakenOffAndSold()
    {
        Do("call AddEquip 铁剑 orange", "call AddEquip 钢刀 white", "call AddEquip 麻布衣 white", "call AddEquip 麻布鞋 lime", "wait 0.7");
        Assert.Equal(new[] { "铁剑", "钢刀", "麻布衣", "麻布鞋" }, Save.Equip.Select(e => e.Name));
        // An orange item gets two to four extra attributes, a white one none.
        Assert.InRange(Save.Equip[0].Addition.Count, 2, 4);
        Assert.Empty(Save.Equip[1].Addition);
        Assert.True(Manager.ShowCard.activeSelf);
        double attack = Save.Character.Attack;
        // Row 1 (钢刀) is refused with the level-too-low message; row 0 then puts on 铁剑.
        Do("call OpenPanel equip", "click Canvas/Equips0/#1/#0/1/#3");
        Assert.Equal("等级不足，无法装备！", Info());
        Do("click Canvas/Equips0/#1/#0/0/#3");
        // Attack rises by the item's first Innum plus each Addnum whose matching Addition code is
        // 2, compared to six decimals as doubles.
        Assert.Equal(attack + Save.Equip[0].Innum[0] + Save.Equip[0].Addnum.Where((n, i) => Save.Equip[0].Addition[i] == 2).Sum(), Save.Character.Attack, 6);
        Assert.Equal("卸下", TextAt("Canvas/Equips0/#1/#0/0/#3/#0"));
        Do("click Canvas/Equips0/#1/#0/0/#3");
        Assert.Equal(attack, Save.Character.Attack, 6);
        // The third click puts 铁剑 back on; selling at rarity 0 and level 1 then removes 钢刀 and
        // 麻布衣, keeps 铁剑 and 麻布鞋, and leaves Character.Equip as index 0 of the shorter list.
        Do("click Canvas/Equips0/#1/#0/0/#3", "set Canvas/equipsellrarity 0", "set Canvas/equipselllevel 1", "call EquipSellAll");
        Assert.Equal(new[] { "铁剑", "麻布鞋" }, Save.Equip.Select(e => e.Name));
        Assert.Equal(new[] { 0 }, Save.Character.Equip);
        // The price of 麻布鞋, now at index 1, is read before it is sold from the slot list Equips5.
        int money = Save.Character.Money + Save.Equip[1].Sellprice;
        Do("call CreateItem 脚", "click Canvas/Equips5/#1/#0/1/#2", "call EquipSellConfim");
        Assert.Equal(money, Save.Character.Money);
        Assert.Equal(new[] { "铁剑" }, Save.Equip.Select(e => e.Name));
    }

    [Fact]
    public void BooksAreLearnedAndSkillsWorn()
    {
        Flow("基础内功", "0", "FlowBook");
        Flow("毒经", "0", "FlowBook");
        Do("call OpenPanel book", "click Canvas/Books0/#1/#0/0/#3");
        Assert.Equal("技能点不足！", Info());
        Save.Character.Point = 3;
        double hp = Save.Character.Hplimit;
        Do("click Canvas/Books0/#1/#0/1/#3");
        Assert.Equal("不满足学习条件！", Info());
        Do("click Canvas/Books0/#1/#0/0/#3", "click Canvas/Books0/#1/#0/0/#3");
        // Two upgrades from level 0 take the book to 2, add 130 to Hplimit and use all 3 points.
        Assert.Equal(new[] { 2.0, hp + 130 }, new[] { Save.Book[0].Level, Save.Character.Hplimit });
        Assert.Equal(0, Save.Character.Point);
        Assert.Equal("基础剑法", Save.Skill.Single().Name);
        float scale = (149 - Save.Character.Smart) / 100f;
        // Needuse scales with Smart and truncates: Smart 49 gives scale 1.0 and 20, 40, 80, 160;
        // Smart 69 gives 0.8 and 16, 32, 64, 128.
        Assert.Equal(new[] { (int)(20 * scale), (int)(40 * scale), (int)(80 * scale), (int)(160 * scale) }, Save.Skill[0].Needuse);
        Do("click Canvas/Books0/#1/#0/0/#3");
        Assert.Equal("秘籍已达到最高等级！", Info());
        // The same click toggles the skill: worn the first time, taken off the second.
        Do("call OpenPanel skill", "call CreateItem 刀剑", "click Canvas/Skills1/#1/#0/0/#3");
        Assert.Equal(new[] { 0 }, Save.Character.Skill);
        Do("click Canvas/Skills1/#1/#0/0/#3");
        Assert.Empty(Save.Character.Skill);
    }

    [Fact]
    public void MissionsAreAcceptedUpdatedCompletedAndRewarded()
    {
        Flow("初来乍到", "1", "FlowAccept");
        Assert.Equal("进行中", Save.Mission.Single(m => m.Name == "初来乍到").State);
        Flow("初来乍到", "1", "FlowUpdate");
        Assert.Equal(1, Save.Mission.Single(m => m.Name == "初来乍到").Step);
        Do("call OpenPanel mission");
        Assert.Equal("任务：初来乍到", Host.Find("Canvas/Missions0/#1/#0").transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
        Flow("收购药材", "0", "FlowAccept");
        Flow("收购药材", "0", "FlowComplete");
        // Completing 收购药材 with Num 0 returns it to 未接受 instead of finishing it.
        Assert.Equal("未接受", Save.Mission.Single(m => m.Name == "收购药材").State);
        Give("黑虎皮", 8);
        Do("var Canvas/NextFlowChart Name 收购皮毛", "call FlowEnd");
        // Ending 收购皮毛 takes 6 of the 8 skins given.
        Assert.Equal(2, Count("黑虎皮"));
        Flow("初来乍到", "0", "FlowComplete");
        Assert.Equal("已完成", Save.Mission.Single(m => m.Name == "初来乍到").State);
        Transform rewards = Manager.PanelReward.transform.GetChild(1).GetChild(2);
        Assert.Equal(new[] { "金钱", "经验", "物品" }, rewards.Cast<Transform>().Select(t => t.name));
        int money = Save.Character.Money, exp = Save.Character.Exp;
        // The three reward children are clicked by name and pay 100 money, 50 experience and two
        // 小还丹.
        Do("click Canvas/PanelReward/#1/#2/金钱", "click Canvas/PanelReward/#1/#2/经验", "click Canvas/PanelReward/#1/#2/物品");
        Assert.Equal(new[] { money + 100, exp + 50 }, new[] { Save.Character.Money, Save.Character.Exp });
        Assert.Equal(2, Save.Item.Single(i => i.Name == "小还丹").Num);
    }

    [Fact]
    public void BountiesAreTakenCountedAndPaid()
    {
        Do("call AddTime 32", "call XuanShangShow");
        Do("click Canvas/PanelXuanShang/#2/#0/#0/0/#3");
        Assert.Equal("进行中", Save.Xuanshang[0].State);
        Do("call XuanShangDetail");
        Assert.Contains(Save.Xuanshang[0].Name + "  目标数：0/" + Save.Xuanshang[0].Kind, TextAt("Canvas/PanelXuanShangDetail/#1/#0"));
        Do("click Canvas/PanelXuanShang/#2/#0/#0/0/#4");
        Assert.Equal("未达到目标！", Info());
        // Kind holds the target count as text; setting Step to it meets the target, so the next
        // claim pays Reward[0].Num.
        Save.Xuanshang[0].Step = int.Parse(Save.Xuanshang[0].Kind);
        int money = Save.Character.Money;
        Do("click Canvas/PanelXuanShang/#2/#0/#0/0/#4");
        Assert.Equal("已完成", Save.Xuanshang[0].State);
        Assert.Equal(money + Save.Xuanshang[0].Reward[0].Num, Save.Character.Money);
    }
}
