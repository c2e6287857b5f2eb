/*
 * Plays the market, casino, herb cards, fishing, sign-in and treasure panels on a new game. Where
 * a result is random, the test reads the outcome back from the UI (dice faces, win tally, card
 * names) and derives the expected chip or item count from it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests : GameTest
{
    public MiniGameTests() { NewGame(); }

    [Fact]
    public void MarketBuysIntoTheDepotSellsAndGrowsIt()
    {
        Save.Character.Money = 100000;
        Do("call OpenMarket", "call MarketDetail");
        Assert.NotEqual("", TextAt("Canvas/PanelMarket/#7/#2"));
        Do("click Canvas/MarketGoods/#0/#0/Market0", "call MarketPurchase");
        Assert.Equal("请选择购买数量！", Info());
        // MarketGoods[].Num holds the unit price, so buying two costs 2 × price.
        int price = Save.MarketGoods[0].Num, money = Save.Character.Money;
        Do("set Canvas/PanelMarket/#9/#1/#0 2", "call MarketShow", "call MarketPurchase");
        Assert.Equal(money - 2 * price, Save.Character.Money);
        Assert.Equal(new[] { Save.MarketGoods[0].Name, "2" }, new[] { Save.DepotGoods[0].Name, "" + Save.DepotGoods[0].Num });
        Do("click Canvas/DepotGoods/#0/#0/Depot" + Save.DepotGoods[0].Name, "call MarketSell");
        Assert.Equal("请选择出售数量！", Info());
        Do("set Canvas/PanelMarket/#10/#1/#0 2", "call MarketSell");
        Assert.Empty(Save.DepotGoods);
        // Selling both back empties the depot and restores the starting money, so here sale and
        // purchase prices match.
        Assert.Equal(money, Save.Character.Money);
        Save.Character.Money = 5000;
        Do("open Canvas/PanelMarket/#8", "call MarketShow", "set Canvas/PanelMarket/#8/#1/#0 1", "call MarketAdd");
        Assert.Equal("这位少侠，你的金钱不足！", Info());
        Save.Character.Money = 10000;
        Do("call MarketAdd");
        // One unit of depot space costs 10000, leaving money at 0 and Depotnum at 151.
        Assert.Equal(new[] { 151, 0 }, new[] { Save.Depotnum, Save.Character.Money });
        Save.Depotnum = 950;
        Do("call MarketShow");
        // A slider maximum of 49 at Depotnum 950 fits a cap of 999.
        Assert.Equal(49, Host.Find("Canvas/PanelMarket/#8/#1/#0").GetComponent<Slider>().maxValue);
        Do("call MarketColose");
        Assert.Equal("请进行完当前交易", Info());
        Do("close Canvas/PanelMarket/#8", "call MarketColose");
        Assert.False(Manager.PanelMarket.activeSelf);
    }

    [Fact]
    public void CasinoRoundsSettleByTheirRules()
    {
        Do("call OpenCasino", "call CasinoGame 0", "call CasinoAdd");
        Assert.Equal("筹码不足！", Info());
        Do("call CasinoDaXiao 大");
        Assert.Equal("你还没有下注！", Info());
        Save.Character.Money = 5000;
        Do("call BackScene", "click Canvas/SceneContent/赌场/#1/#0", "click Canvas/SceneContent/赌场老板/#1/#1", "call InterectAction trade");
        // Buys 10 chips through the casino owner's trade dialog with 5000 money.
        Do("click Canvas/PanelUis/#3/#1/#0/#0", "click Canvas/Box/#1/#1", "set Canvas/tradeslider 10", "call TradeConfim");
        Assert.Equal(10, Count("筹码"));
        Do("call CasinoAdd", "call CasinoAdd", "call CasinoDaXiao 小", "call CloseCasino");
        Assert.Equal("存在进行中的赌局，无法退出赌场！", Info());
        Do("call CasinoDaXiao 大");
        // With a stake of 2 down, leaving or betting again is refused until the round settles.
        Assert.Equal("请完成当前赌局！", Info());
        Do("wait 2");
        int[] dice = Enumerable.Range(0, 3).Select(i => int.Parse(TextAt("Canvas/PanelCasino/#1/#3/#" + i + "/#0"))).ToArray();
        // Small wins when the dice are not a triple and total at most 10; a win adds the 2 staked
        // to the 10 chips (12), a loss takes them (8).
        bool won = dice.Distinct().Count() > 1 && dice.Sum() <= 10;
        Assert.Equal(won ? 12 : 8, Count("筹码"));
        Assert.Equal(won ? "点数为小，你赢了！" : dice.Distinct().Count() == 1 ? "三个点数相同，庄家赢了！" : "点数为大，庄家赢了！", TextAt("Canvas/PanelCasino/#1/#3/#3"));
        int chips = Count("筹码");
        Do("call CasinoGame 1", "call CasinoAdd", "call CasinoAdd");
        Assert.Equal("下注：2", TextAt("Canvas/PanelCasino/#1/#5"));
        // Rounds go on while casinopoint is above 0; the 30-round limit keeps a stuck counter from
        // looping forever.
        for (int round = 0; round < 30 && Field<int>("casinopoint") > 0; round++) Do("call CasinoCaiQuan 石头");
        int wins = int.Parse(System.Text.RegularExpressions.Regex.Match(TextAt("Canvas/PanelCasino/#1/#4/#3"), "你赢了(\\d)局").Groups[1].Value);
        // On a stake of 2, two or more wins pay 4 chips; otherwise 6 are lost.
        Assert.Equal(wins >= 2 ? chips + 4 : chips - 6, Count("筹码"));
        Do("call CloseCasino");
        Assert.False(Manager.PanelCasino.activeSelf);
    }

    [Fact]
    public void HerbCardsPayForSixPairsAndTimeOut()
    {
        Do("call HerbOpenCard", "call HerbPlayCard 0");
        Transform cards = Manager.HerbCard.transform.GetChild(1);
        Assert.Equal(12, cards.childCount);
        int items = Save.Item.Count;
        // other is the first card whose name differs from card 0, so clicking 0 then other is a
        // mismatch; the third click opens other's neighbour, using 10 when other is 11.
        int other = Enumerable.Range(1, 11).First(i => cards.GetChild(i).name != cards.GetChild(0).name);
        Do("click Canvas/HerbCard/#1/#0", "click Canvas/HerbCard/#1/#" + other, "click Canvas/HerbCard/#1/#" + (other == 11 ? 10 : other + 1), "wait 0.3");
        // After 0.3 s the mismatched pair has turned back and only the third card shows its face.
        Assert.Equal(1, cards.Cast<Transform>().Count(c => c.GetChild(0).gameObject.activeSelf));
        // Clicking every card grouped by name matches all six pairs.
        foreach (var pair in Enumerable.Range(0, 12).GroupBy(i => cards.GetChild(i).name))
            foreach (int card in pair) Do("click Canvas/HerbCard/#1/#" + card);
        Assert.Contains(Toasts(), t => t.StartsWith("采药成功！获得"));
        Assert.True(Save.Item.Count > items || Save.Item.Any(i => i.Kind == "药材"));
        Do("call HerbPlayCard 2", "wait 11.1");
        // Round 2 fails within 11.1 s.
        Assert.Equal("采药失败！", Info());
    }

    [Fact]
    public void FishingWaitsForTheLineAndLands()
    {
        Do("call OpenFish", "call FinishFish");
        Assert.EndsWith("<color=red>你还没下杆！</color>", TextAt("Canvas/PanelFishing/#1/#1/#0"));
        Do("call StartFish", "wait 1", "call FinishFish");
        // Reeling in one second after casting gives the too-early message; 3.1 seconds later a
        // catch is logged and isfishing is cleared.
        Assert.EndsWith("<color=blue>刚下杆就想收杆？小伙子你还是太年轻了！</color>", TextAt("Canvas/PanelFishing/#1/#1/#0"));
        Do("wait 3.1", "call FinishFish", "wait 1.1");
        string log = TextAt("Canvas/PanelFishing/#1/#1/#0");
        Assert.Contains("水面", log);
        Assert.Contains("开始收杆……", log);
        Assert.False(Field<bool>("isfishing"));
    }

    [Fact]
    public void SignInPaysOncePerDayInOrder()
    {
        Do("open Canvas/PanelQianDao", "call QianDaoOpen");
        Assert.Equal(7, Manager.PanelQianDao.transform.childCount);
        int money = Save.Character.Money;
        Do("click Canvas/PanelQianDao/0");
        // Day 0 pays 1000 money and 2 木头人挂机卡.
        Assert.Equal(money + 1000, Save.Character.Money);
        Assert.Equal(2, Count("木头人挂机卡"));
        Do("click Canvas/PanelQianDao/1");
        Assert.Equal("今日已签到！", Info());
        Save.Qiandao = DateTime.Now.AddDays(-1);
        // With the last sign-in moved to yesterday, day 3 is refused as not yet due and day 1 is
        // accepted, bringing Qiandaotimes to 2.
        Do("click Canvas/PanelQianDao/3");
        Assert.Equal("未到签到日期！", Info());
        Do("click Canvas/PanelQianDao/1");
        Assert.Equal(2, Save.Qiandaotimes);
    }

    [Fact]
    public void TreasureAndCardsNeedTheirPrice()
    {
        Do("call BuyTreasure 0");
        Assert.Equal("寻宝券不足！", Info());
        Give("寻宝券", 3);
        Do("call BuyTreasure 0", "wait 2.1");
        // Treasure 0 uses all 3 寻宝券 given.
        Assert.Equal(0, Count("寻宝券"));
        Assert.True(Manager.PanelTreasure.activeSelf);
        Transform rewards = Manager.PanelTreasure.transform.GetChild(1).GetChild(2).GetChild(0);
        Assert.Equal("金钱", rewards.GetChild(0).name);
        // The money reward carries its amount as the name of its second child.
        int money = Save.Character.Money + int.Parse(rewards.GetChild(0).GetChild(1).name);
        Do("open Canvas/PanelTreasure/#1", "click Canvas/PanelTreasure/#1/#2/#0/#0");
        Assert.Equal(money, Save.Character.Money);
        Do("call BuyCards 0");
        Assert.Equal("金钱不足！", Info());
        Save.Character.Money = 5000;
        Do("call BuyCards 0", "call RandomCards");
        // BuyCards 0 costs exactly 5000 and draws one piece of equipment that is not a weapon.
        Assert.Equal(0, Save.Character.Money);
        Assert.Single(Save.Equip);
        Assert.NotEqual("武器", Save.Equip[0].Kind);
        Do("call NextCards");
        Assert.True(Manager.RandomCardBack.activeSelf);
    }
}
