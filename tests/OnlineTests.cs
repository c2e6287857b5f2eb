/*
 * Drives the account, ban, profile, leaderboard, chat, shop, dungeon, upload, cheat-check and ad
 * features against a backend whose rows live in bmob_store.json in the test's own persistent-data
 * directory. EditStore rewrites that file between commands to mimic changes made outside the game.
 * RoundTrip and several callbacks assign locals that are asserted on the next line, so these tests
 * rely on BmobUnity's callbacks having run before its calls return.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using cn.bmob.api;
using cn.bmob.io;
using cn.bmob.response;
using Together;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : GameTest
{
    public OnlineTests() { NewGame(); }

    private static string StorePath { get { return Path.Combine(Application.persistentDataPath, "bmob_store.json"); } }

    /// <summary>Changes the backend's stored rows, as its console would.</summary>
    private static void EditStore(Action<JsonObject> change)
    {
        // Parses the whole store, applies the change in memory and writes it all back.
        var store = (JsonObject)JsonNode.Parse(File.ReadAllText(StorePath));
        change(store);
        File.WriteAllText(StorePath, store.ToJsonString());
    }

    private static JsonObject Row(JsonObject store, string table, string column, string value)
    {
        // First throws when no row matches; ?. skips rows that lack the column.
        return store[table].AsArray().OfType<JsonObject>().First(r => r[column]?.ToString() == value);
    }

    private static void SignUp(string account, string password, string email)
    {
        Do("type Canvas/accinput " + account, "type Canvas/passinput " + password, "type Canvas/emailinput " + email, "call BmobSignUp");
    }

    private static void LogIn(string account = "xiaoxia", string password = "123456")
    {
        Do("type Canvas/accinput " + account, "type Canvas/passinput " + password, "call BmoLogin");
    }

    [Fact]
    public void SignUpAndLoginReportEachRefusal()
    {
        SignUp("xiaoxia", "123456", "\"\"");
        Assert.Equal("请输入邮箱！", Info());
        SignUp("xiaoxia", "123456", "xia@example.com");
        Assert.Equal("注册成功", Info());
        SignUp("xiaoxia", "654321", "new@example.com");
        // A taken name is refused even with a new email, and a taken email even with a new name.
        Assert.Equal("注册失败！该账户名已被注册！", Info());
        SignUp("other", "654321", "xia@example.com");
        Assert.Equal("注册失败！该邮箱已被使用！", Info());
        LogIn(password: "wrong");
        Assert.Equal("登录失败！账户名或密码不正确！", Info());
        LogIn();
        Assert.Equal("登陆成功！", Info());
        Assert.Equal("xiaoxia", PlayerPrefs.GetString("account"));
        // A successful login stores the account in PlayerPrefs but leaves the password empty; a
        // second login is then refused.
        Assert.Equal("", PlayerPrefs.GetString("password"));
        LogIn();
        Assert.Equal("你已登录！", Info());
        var store = (JsonObject)JsonNode.Parse(File.ReadAllText(StorePath));
        // After login the user's GameTable row holds wulin 10.
        Assert.Equal("10", Row(store, "GameTable", "username", "xiaoxia")["wulin"].ToString());
    }

    [Fact]
    public void AnOldVersionIsSentToQuitAndABannedAccountIsRefused()
    {
        SignUp("xiaoxia", "123456", "xia@example.com");
        // Sets notice on the second ControllerTable row and marks the user with isblock 1; login
        // then reports the ban, the check panel shows the update message, and the game asks to
        // quit after 1.6 s.
        EditStore(s => { s["ControllerTable"][1]["notice"] = "101"; Row(s, "_User", "username", "xiaoxia")["isblock"] = "1"; });
        LogIn();
        Assert.Equal("该账号存在异常行为，已被封禁！", Info());
        Assert.Equal("请更新版本", TextAt("Canvas/PanelCheck/#1"));
        Do("wait 1.6");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ProfileUpdateChartAndNotice()
    {
        SignUp("xiaoxia", "123456", "xia@example.com");
        SignUp("other", "654321", "other@example.com");
        LogIn();
        Do("type Canvas/userinput \"\"", "call BmobUpdate");
        Assert.Equal("请输入名字！", Info());
        Save.Character.Money = 5000;
        Do("type Canvas/userinput 大侠", "call BmobUpdate");
        Assert.Equal("姓名（用于排行榜）：\n大侠", TextAt("Canvas/PanelUser/#3/#0/#2"));
        Do("call BmobChart money");
        Transform rows = Host.Find("Canvas/PanelChart/#2/#0").transform;
        Assert.Equal("1 大侠 金钱：5000", rows.GetChild(0).GetComponent<Text>().text);
        Assert.StartsWith("2 江湖中人", rows.GetChild(1).GetComponent<Text>().text);
        // The money chart puts 大侠 with 5000 first and the other account under its default name,
        // then pads to 150 rows with placeholder text.
        Assert.Equal("150 暂无数据", rows.GetChild(149).GetComponent<Text>().text);
        Assert.Equal(150, rows.childCount);
        Do("call NoticeOpen");
        Assert.StartsWith("欢迎来到江湖", TextAt("Canvas/PanelNotice/#1/#1/#0"));
    }

    [Fact]
    public void ChatKeepsItsCooldownAndMute()
    {
        SignUp("xiaoxia", "123456", "xia@example.com");
        LogIn();
        Do("call BmobChat", "type Canvas/chatinput \"\"", "call BmobChatConfim");
        Assert.Equal("请输入聊天内容！", Info());
        // A message right after BmobChat is refused, so the cooldown is already running once chat
        // opens.
        Do("type Canvas/chatinput 大家好", "call BmobChatConfim");
        Assert.StartsWith("聊天时间冷却中，还有", Info());
        Do("wait 10", "call BmobChatConfim", "type Canvas/chatinput 再会", "wait 10", "call BmobChatConfim");
        Do("type Canvas/chatinput 第三句", "call BmobChatConfim");
        // Just after the second message is sent, the text shows 9.9 s left.
        Assert.StartsWith("聊天时间冷却中，还有9.9", Info());
        Transform list = Host.Find("Canvas/PanelChat/#3/#0/#0").transform;
        Assert.Equal(new[] { "大家好", "再会" }, list.Cast<Transform>().Select(t => t.GetComponent<Text>().text.Split('：')[1]));
        for (int i = 3; i <= 12; i++) Do("type Canvas/chatinput 第" + i + "句", "wait 10", "call BmobChatConfim");
        Assert.Equal(10, list.childCount);
        // Twelve messages in all leave a list of 10: 大家好 and 再会 have dropped off, so 第3句 is first
        // and 第12句 last.
        Assert.Equal(new[] { "第3句", "第12句" }, new[] { list.GetChild(0), list.GetChild(9) }.Select(t => t.GetComponent<Text>().text.Split('：')[1]));
        EditStore(s => Row(s, "_User", "username", "xiaoxia")["isblock"] = "2");
        Do("call BackStart", "call StartGame", "call SaveQuick");
        LogIn();
        // isblock 2 refuses chat with the mute message once the account logs in again.
        Do("call BmobChat", "wait 10", "type Canvas/chatinput 禁言中", "call BmobChatConfim");
        Assert.Equal("该账号已被禁言！", Info());
    }

    [Fact]
    public void TreasureShopFubenTradeAndUpload()
    {
        SignUp("xiaoxia", "123456", "xia@example.com");
        LogIn();
        Do("call BaokuOpen", "click Canvas/PanelBaoku/#1/#0/#0/#2");
        // Item 0 in the treasure shop takes 武林币 from 10 to 5 and gives one 寻宝券; item 2 is then
        // refused.
        Assert.Equal("武林币：5", TextAt("Canvas/PanelBaoku/#3"));
        Assert.Equal(1, Save.Item.Single(i => i.Name == "寻宝券").Num);
        Do("click Canvas/PanelBaoku/#1/#0/#2/#2");
        Assert.Equal("武林币不足！", Info());
        Do("call FubenOpen", "call FubenChoose 0");
        Assert.Equal(197, Save.SaveNum[3]);
        Assert.True(Manager.PanelBattle.activeSelf);
        // Dungeon 0 leaves 精力 in SaveNum[3] at 197 and starts a battle; with 2 left it is refused.
        Save.SaveNum[3] = 2;
        Do("call FubenChoose 0");
        Assert.Equal("精力不足！", Info());
        Do("call BmobTradeOpen", "call BmobTradeSwitch");
        Assert.StartsWith("请等待", Info());
        Do("call BmobSave");
        Assert.Equal("上传失败！", Info());
        // Upload fails until a save is selected; a quick save picked in the save panel uploads to
        // bmob_files/MySave快速存档.json.
        Do("call SaveQuick", "call SaveShow", "click Canvas/PanelSave/#1/#0/快速存档/#1", "call BmobSave");
        Assert.Equal("上传成功！", Info());
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "bmob_files", "MySave快速存档.json")));
    }

    [Fact]
    public void DungeonsOpenWithTheirEnemiesAndAWinPays()
    {
        SignUp("xiaoxia", "123456", "xia@example.com");
        LogIn();
        Do("call FubenOpen", "call FubenChoose 1", "wait 0.1");
        var units = Field<System.Collections.Generic.List<BattleUnit>>("m_units");
        // Unit 0 is the player; dungeon 1 brings the four enemies in this order.
        Assert.Equal(new[] { "武当高手", "少林高手", "华山高手", "丐帮高手" }, units.Skip(1).Select(u => u.m_name));
        Do("call BattleQuit");
        Save.Character.Attack = 1000000;
        Save.Character.Speed = 2000;
        int money = Save.Character.Money;
        Do("call FubenChoose 0");
        for (int i = 0; i < 400 && !Manager.BattleEnd.activeSelf; i++)
        {
            Engine.Frame(0.05f);
            // Acts only on the player's turn, when unitnow is 0, and picks the first target if the
            // target panel opens; 400 frames bound the loop.
            if (Field<int>("unitnow") != 0) continue;
            Do("call PlayerAction attack");
            if (Manager.BattleTarget.activeSelf) Do("click Canvas/BattleTarget/#2/#0");
        }
        Assert.Equal("<color=yellow>胜利</color>", TextAt("Canvas/BattleEnd/#0"));
        Assert.True(Save.Character.Money > money);
        Assert.True(Manager.PanelReward.activeSelf);
        Assert.NotEqual(0, Manager.PanelReward.transform.GetChild(1).GetChild(2).childCount);
        // isfuben is set to 8 and the private FubenReward is invoked directly, counting 装备 entries
        // after each frame.
        typeof(GameManager).GetField("isfuben", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Manager, 8);
        MethodInfo reward = typeof(GameManager).GetMethod("FubenReward", BindingFlags.NonPublic | BindingFlags.Instance);
        int equips = 0;
        // A uniform draw of 1 to 4 has variance 1.25, so the mean of 2000 draws has a standard
        // deviation near 0.025 and the ±0.14 window is over five of them.
        for (int i = 0; i < 2000; i++)
        {
            reward.Invoke(Manager, null);
            Engine.Frame(0.05f);
            equips += Manager.PanelReward.transform.GetChild(1).GetChild(2).Cast<Transform>().Count(t => t.name == "装备");
        }
        // One to four pieces, evenly: 2.5 on average.
        Assert.InRange(equips / 2000.0, 2.36, 2.64);
    }

    [Fact]
    public void ABlockedDeviceAndACheatAreSentToQuit()
    {
        Do("wait 5.5");
        // No check fires in 5.5 s of normal play; after a LimitTable row with Times 4 for this
        // device and a restart, the device-ban message appears within 5.5 s and quit follows 1.6 s
        // later.
        Assert.False(Engine.QuitRequested);
        var limit = new LimitTable { Account = "x", Identity = SystemInfo.deviceUniqueIdentifier, Times = "4" };
        Manager.MainCamera.GetComponent<BmobUnity>().Create("LimitTable", limit, (r, e) => { });
        Do("call BackStart", "call StartGame", "wait 5.5");
        Assert.Equal("异常次数过多，设备已被封禁！", TextAt("Canvas/PanelCheck/#1"));
        Do("wait 1.6");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void CheatingMarksTheAccountAndCountsTheDevice()
    {
        SignUp("xiaoxia", "123456", "xia@example.com");
        LogIn();
        Save.Character.Money = 999999999;
        Do("wait 10");
        // Money of 999999999 is caught within 10 s; the account is marked isblock 1 and this
        // device's LimitTable row counts 1.
        Assert.Equal("检测到异常行为", TextAt("Canvas/PanelCheck/#1"));
        Do("wait 1.1");
        Assert.True(Engine.QuitRequested);
        var store = (JsonObject)JsonNode.Parse(File.ReadAllText(StorePath));
        Assert.Equal("1", Row(store, "_User", "username", "xiaoxia")["isblock"].ToString());
        Assert.Equal("1", Row(store, "LimitTable", "Identity", SystemInfo.deviceUniqueIdentifier)["Times"].ToString());
    }

    [Fact]
    public void NoAdPlaysAndTheCallbacksPayOnlyWhenCalled()
    {
        Do("call Happened 0");
        Assert.Equal("当前无法播放广告，请稍后再试！", Info());
        int money = Save.Character.Money;
        // A show followed by a true close on each scene id pays 500 money and one 寻宝券 in all, and
        // the repeated close pays nothing more.
        TGSDK.AdShowSuccessCallback("YOUR_AD_SCENE_ID_1", "ad");
        TGSDK.AdCloseCallback("YOUR_AD_SCENE_ID_1", "ad", true);
        TGSDK.AdShowSuccessCallback("YOUR_AD_SCENE_ID_2", "ad");
        TGSDK.AdCloseCallback("YOUR_AD_SCENE_ID_2", "ad", true);
        TGSDK.AdCloseCallback("YOUR_AD_SCENE_ID_2", "ad", true);
        Assert.Equal(money + 500, Save.Character.Money);
        Assert.Equal(1, Save.Item.Single(i => i.Name == "寻宝券").Num);
        Assert.Equal("3/4", Manager.ADNum2.text);
        TGSDK.AdShowSuccessCallback("YOUR_AD_SCENE_ID_1", "ad");
        // A close with false pays nothing, and the next request is refused.
        TGSDK.AdCloseCallback("YOUR_AD_SCENE_ID_1", "ad", false);
        Do("call Happened 0");
        Assert.Equal("无法播放广告！", Info());
    }

    private static T RoundTrip<T>(T row) where T : BmobTable, new()
    {
        BmobUnity bmob = Manager.MainCamera.GetComponent<BmobUnity>();
        // The create callback copies the new objectId onto the row so Find can query it; Single
        // requires exactly one match.
        bmob.Create(typeof(T).Name, row, (r, e) => row.objectId = r.objectId);
        T read = null;
        bmob.Find<T>(typeof(T).Name, new BmobQuery().WhereEqualTo("objectId", row.objectId), (r, e) => read = r.results.Single());
        // Only properties declared on T itself are compared, so inherited BmobTable members are
        // left out.
        foreach (var p in typeof(T).GetProperties().Where(p => p.DeclaringType == typeof(T)))
            Assert.Equal(p.GetValue(row), p.GetValue(read));
        return read;
    }

    [Fact]
    public void EveryTableRoundTripsThroughTheStore()
    {
        RoundTrip(new GameTable { username = "u", dateTime = "d", point = "1", wulin = "2", trade = "3", sell = "4" });
        RoundTrip(new MyGameTable { Account = "a", Message = "p", ZhangHao = "z" });
        RoundTrip(new LimitTable { Account = "a", Identity = "i", Times = "3" });
        RoundTrip(new ControllerTable { notice = "n", baoku = "b", baokuprice = "9" });
        var mail = new EmailTable { isnew = "1", account = "a", time = "t", title = "标题", content = "内容" };
        mail.itemname.Add("寻宝券");
        mail.itemnum.Add("2");
        EmailTable readMail = RoundTrip(mail);
        Assert.Equal(new[] { "寻宝券", "2" }, readMail.itemname.Concat(readMail.itemnum));
        SignUp("xiaoxia", "123456", "xia@example.com");
        LogIn();
        Do("type Canvas/userinput 大侠", "call BmobUpdate");
        GameUser user = null;
        Manager.MainCamera.GetComponent<BmobUnity>().Login<GameUser>("xiaoxia", "123456", (r, e) => user = r);
        // Logging in as GameUser after the rename reads name 大侠, money 1000, no mima and isblock
        // 0.
        Assert.Equal(new object[] { "大侠", "1000", null, "0" }, new object[] { user.name, user.money.ToString(), user.mima, user.isblock });
    }
}
