/*
 * Online and utility features of the game manager, backed by the Bmob cloud backend and the TGSDK
 * ad SDK. Login checks the client version, loads or creates the player's GameTable row, and resets
 * daily values. Other handlers read the shared ControllerTable to show the notice and the shop,
 * and push the character's summary to the user record. The user and userother objects, isLogin and
 * the saveData counters are shared by every handler here. Bmob calls return at once and report
 * through callbacks, so work placed after a call does not wait for its result. Editor-only helpers
 * list map contents and images that do not match the game data.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Together;
using cn.bmob.api;
using cn.bmob.io;
using cn.bmob.response;
using cn.bmob.http;
using cn.bmob.exception;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Sends the whole current user object back to Bmob with the session token. Only a failure is
    /// reported to the player; a success is silent.
    /// </summary>
    public void BmobTrade()
    {
        Bmob.UpdateUser(user.objectId, user, user.sessionToken, (UpdateCallbackData resp, BmobException updateException) =>
        {
            if (updateException != null)
            {
                print("保存失败, 失败原因为： " + updateException.Message);
                InfoShow("上传失败！");
                return;
            }
        });
    }
    public void BmobTradeSwitch()
    {
        // Below 30 the player is told how many seconds remain, e.g. tradeswitchtime 12 shows a
        // 18-second wait; at 30 or more the method does nothing.
        if (tradeswitchtime < 30)
        {
            InfoShow("请等待" + (30 - tradeswitchtime) + "秒");
        }
    }
    public void NoticeOpen()
    {
        if (isLogin)
        {
            // Opens the waiting panel; both the error path and the success path of the callback
            // hide it again.
            OpenCheck("获取数据中……");
            BmobQuery query1 = new BmobQuery();
            // An empty query returns every ControllerTable row; the first row's notice field
            // carries the announcement text.
            Bmob.Find("ControllerTable", query1, (QueryCallbackData<ControllerTable> resp1, BmobException exception1) =>
            {
                if (exception1 != null)
                {
                    print("查询失败, 失败原因为： " + exception1.Message);
                    PanelCheck.SetActive(false);
                    return;
                }
                // The text component sits at a fixed child path inside the notice panel, so
                // changing the panel's hierarchy breaks this lookup.
                PanelNotice.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text
                = resp1.results[0].notice;
                PanelNotice.SetActive(true);
                PanelCheck.SetActive(false);

            });
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }
    public void BaokuOpen()
    {
        if (isLogin)
        {
            OpenCheck("获取数据中……");
            BmobQuery query1 = new BmobQuery();
            // Every ControllerTable row that has both a baoku item and a baokuprice becomes one
            // shop card, so the shop contents are driven by the server.
            Bmob.Find("ControllerTable", query1, (QueryCallbackData<ControllerTable> resp1, BmobException exception1) =>
            {
                if (exception1 != null)
                {
                    print("查询失败, 失败原因为： " + exception1.Message);
                    PanelCheck.SetActive(false);
                    return;
                }
                // Old cards are cleared first. Unity's Destroy takes effect at the end of the
                // frame, so childCount does not shrink during this loop and every old card is
                // removed.
                for (int i = 0; i < PanelBaoku.transform.GetChild(1).GetChild(0).childCount; i++)
                {
                    Destroy(PanelBaoku.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
                }
                for (int i = 0; i < resp1.results.Count; i++)
                {
                    // A row missing either field is skipped, which lets rows that only carry other
                    // data, such as the notice, share the table.
                    if (resp1.results[i].baokuprice != null && resp1.results[i].baoku != null)
                    {
                        GameObject card = (GameObject)Resources.Load("DuiHuan", typeof(GameObject));
                        GameObject tmp = Instantiate(card, PanelBaoku.transform.GetChild(1).GetChild(0));
                        // A name containing the equipment-points marker is a points bundle that
                        // uses a fixed sprite and shows its raw name. Any other name is an item
                        // whose sprite is "Item" plus the name and whose label goes through
                        // ciname.
                        if (resp1.results[i].baoku.Contains("装备点数"))
                        {
                            tmp.GetComponent<Image>().sprite = (Sprite)Resources.Load("7Close", typeof(Sprite));
                            tmp.transform.GetChild(0).GetComponent<Text>().text = resp1.results[i].baoku;
                        }
                        else
                        {
                            tmp.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item" + resp1.results[i].baoku, typeof(Sprite));
                            tmp.transform.GetChild(0).GetComponent<Text>().text = ciname(resp1.results[i].baoku);
                        }
                        // The raw item string and price string are stored as the child objects'
                        // names, because DuiHuanBaoku reads the purchase back from there rather
                        // than from the response.
                        tmp.transform.GetChild(0).gameObject.name = resp1.results[i].baoku;
                        tmp.transform.GetChild(1).GetComponent<Text>().text = resp1.results[i].baokuprice + "币";
                        tmp.transform.GetChild(1).gameObject.name = resp1.results[i].baokuprice;
                        // tmp is declared inside the loop, so each listener captures its own card.
                        tmp.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                        {
                            DuiHuanBaoku(tmp.gameObject);
                        });
                    }
                }
                // The coin balance comes from userother, which login fills from the player's
                // GameTable row.
                PanelBaoku.transform.GetChild(3).GetComponent<Text>().text = "武林币：" + userother.wulin;
                PanelBaoku.SetActive(true);
                PanelCheck.SetActive(false);
            });
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }

    //兑换宝库物品
    private void DuiHuanBaoku(GameObject a)
    {
        if (IsNetworkReachability())
        {
            // Example: wulin "10" and price name "8" pass, and wulin becomes "2"; price "12" fails
            // and shows the not-enough-coins message.
            if (int.Parse(userother.wulin) >= int.Parse(a.transform.GetChild(1).gameObject.name))
            {
                userother.wulin = string.Empty + (int.Parse(userother.wulin) - int.Parse(a.transform.GetChild(1).gameObject.name));
                UpdateUserOther();
                if (a.transform.GetChild(0).gameObject.name.Contains("装备点数"))
                {
                    // The marker text is stripped from the name and the rest is parsed as the
                    // amount, so a card named with the marker followed by 5 adds 5 to
                    // userother.point.
                    userother.point = string.Empty + (int.Parse(userother.point) + int.Parse(a.transform.GetChild(0).gameObject.name.Replace("装备点数", string.Empty)));
                    InfoShow("装备点数+" + a.transform.GetChild(0).gameObject.name.Replace("装备点数", string.Empty));
                    UpdateUserOther();
                }
                else
                {
                    AddItem(a.transform.GetChild(0).gameObject.name, 1);
                }
                // Refreshes the balance label so it matches the coins left after the purchase.
                PanelBaoku.transform.GetChild(3).GetComponent<Text>().text = "武林币：" + userother.wulin;
            }
            else
            {
                InfoShow("武林币不足！");
            }
        }
    }

    //副本开始
    public void FubenOpen()
    {
        if (isLogin)
        {
            PanelFuben.SetActive(true);
            PanelFuben.transform.GetChild(3).GetComponent<Text>().text = "当前精力：" + saveData.SaveNum[3] + "/200";
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }

    //选择副本
    public void FubenChoose(int a)
    {
        // Example: with 5 energy a run is allowed and 2 is left; with 2 energy the run is refused.
        if (saveData.SaveNum[3] >= 3)
        {
            saveData.SaveNum[3] -= 3;
            // A fresh list is built for every run so enemies from a previous battle never carry
            // over.
            enemys = new List<string>();
            switch (a)
            {
                case 0:
                    enemys.Add("小混混");
                    enemys.Add("小混混");
                    enemys.Add("小喽啰");
                    enemys.Add("小喽啰");
                    break;

                case 1:
                    enemys.Add("武当高手");
                    enemys.Add("少林高手");
                    enemys.Add("华山高手");
                    enemys.Add("丐帮高手");
                    break;

                case 2:
                    enemys.Add("江湖高手");
                    enemys.Add("江湖高手");
                    enemys.Add("武林高手");
                    enemys.Add("武林高手");
                    break;

                case 3:
                    enemys.Add("江洋大盗");
                    enemys.Add("黑白大盗");
                    enemys.Add("盗门老祖");
                    enemys.Add("盗门高手");
                    break;

                case 4:
                    enemys.Add("无恶不作");
                    enemys.Add("无人不杀");
                    enemys.Add("穷凶极恶");
                    enemys.Add("恶贯满盈");
                    break;

                case 5:
                    enemys.Add("带篮子");
                    enemys.Add("孙笑川");
                    enemys.Add("李赣");
                    enemys.Add("冯雪娟");
                    break;

                case 6:
                    enemys.Add("饕餮");
                    enemys.Add("混沌");
                    enemys.Add("梼杌");
                    enemys.Add("穷奇");
                    break;

                case 7:
                    enemys.Add("天照大神");
                    enemys.Add("伊邪那岐");
                    enemys.Add("八岐大蛇");
                    enemys.Add("须佐之男");
                    break;

                case 8:
                    enemys.Add("小虾米");
                    enemys.Add("林远图");
                    enemys.Add("黄裳");
                    enemys.Add("独孤求败");
                    break;
            }
            // isPlot is set to -1 alongside isfuben, and the battle panel opens in the PREPARE
            // state.
            isfuben = a;
            isPlot = -1;
            battlestate = BattleState.PREPARE;
            PanelBattle.SetActive(true);
        }
        else
        {
            InfoShow("精力不足！");
        }
    }

    //副本奖励
    private void FubenReward()
    {
        Tmp = PanelReward.transform.GetChild(1).GetChild(2).gameObject;
        PanelReward.SetActive(true);
        for (int i = 0; i < Tmp.transform.childCount; i++)
        {
            Destroy(Tmp.transform.GetChild(i).gameObject);
        }

        //稀有度
        float rd = UnityEngine.Random.Range(0f, 1f);
        string rarity = string.Empty;
        if (rd < 0.4f)
        {
            rarity = Rarity[0];
        }
        else if (rd >= 0.4f && rd < 0.75f)
        {
            rarity = Rarity[1];
        }
        else if (rd >= 0.75f && rd < 0.85f)
        {
            rarity = Rarity[2];
        }
        else if (rd >= 0.85f && rd < 0.92f)
        {
            rarity = Rarity[3];
        }
        else if (rd >= 0.92f && rd < 0.97f)
        {
            rarity = Rarity[4];
        }
        else
        {
            rarity = Rarity[5];
        }
        // The level window is [maxlevel - 10, maxlevel], both ends included. Example: isfuben 2
        // gives maxlevel 50, so equipment of levels 40 to 50 can drop.
        int maxlevel = isfuben * 5 + 40;
        List<int> randomItem = new List<int>();
        for (int i = 0; i < gameData.Equip.Count; i++)
        {
            if (gameData.Equip[i].Level <= maxlevel && gameData.Equip[i].Level >= maxlevel - 10)
            {
                randomItem.Add(i);
            }
        }

        //装备
        int count = UnityEngine.Random.Range(1, Mathf.Clamp((isfuben + 1) / 2 + 1, 1, 7));
        for (int i = 0; i < count; i++)
        {
            // Each item is drawn on its own from the eligible indices, so the same equipment can
            // appear more than once.
            CreateReward("装备", gameData.Equip[randomItem[UnityEngine.Random.Range(0, randomItem.Count)]].Name, rarity, 0);
        }
    }

    //上传到Bmob
    public void BmobUpdate()
    {
        if (isLogin)
        {
            if (userinput.text != string.Empty)
            {
                user.name = userinput.text;
                user.money = saveData.Character.Money;
                user.booknum = saveData.Book.Count;
                user.skillnum = saveData.Skill.Count;
                // Combat rating: 0.5 per HP and MP cap, 1.3 per attack, 0.9 per defence, 10 per
                // speed, cast to int. Example: 100, 100, 10, 10, 2 gives 50 + 50 + 13 + 9 + 20 =
                // 142. The same formula is used at sign-up.
                user.zhanli = (int)(saveData.Character.Hplimit * 0.5f + saveData.Character.Mplimit * 0.5f +
                    saveData.Character.Attack * 1.3f + saveData.Character.Defend * 0.9f + saveData.Character.Speed * 10f);
                user.leitai = saveData.Arena;
                Bmob.UpdateUser(user.objectId, user, user.sessionToken, (UpdateCallbackData resp, BmobException updateException) =>
                {
                    if (updateException != null)
                    {
                        print("保存失败, 失败原因为： " + updateException.Message);
                        InfoShow("上传失败！");
                        return;
                    }
                    InfoShow("上传成功！");
                    BmobMyUser();
                });
            }
            else
            {
                InfoShow("请输入名字！");
            }
        }
        else
        {
            InfoShow("你还未登录！");
        }
    }

    //重置密码
    public void BmobReset()
    {
        if (emailinput.text != string.Empty)
        {
            // Asks Bmob to send a password reset for the given email. Only a failure gives
            // feedback here.
            Bmob.Reset(emailinput.text, (EmptyCallbackData resp, BmobException exception) =>
            {
                if (exception != null)
                {
                    print("重置密码请求失败, 失败原因为： " + exception.Message);
                    InfoShow("重置密码失败！");
                    return;
                }
            });
        }
        else
        {
            InfoShow("请输入邮箱！");
        }
    }

    //显示登陆面板
    public void BmobShow()
    {
        PanelLogin.SetActive(true);
        // Restores whatever a successful login last saved to PlayerPrefs. Login stores the
        // password as an empty string, so after a login that field comes back empty.
        if (PlayerPrefs.HasKey("account"))
        {
            accinput.text = PlayerPrefs.GetString("account");
            passinput.text = PlayerPrefs.GetString("password");
        }
    }

    //注册
    public void BmobSignUp()
    {
        if (accinput.text != string.Empty && passinput.text != string.Empty && emailinput.text != string.Empty)
        {
            user.username = accinput.text;
            user.password = passinput.text;
            // The default name gets a number from 0 to 999, because int Random.Range excludes
            // 1000.
            user.name = "江湖中人" + UnityEngine.Random.Range(0, 1000);
            user.money = saveData.Character.Money;
            user.booknum = saveData.Book.Count;
            user.skillnum = saveData.Skill.Count;
            user.zhanli = (int)(saveData.Character.Hplimit * 0.5f + saveData.Character.Mplimit * 0.5f +
                    saveData.Character.Attack * 1.3f + saveData.Character.Defend * 0.9f + saveData.Character.Speed * 10f);
            user.leitai = saveData.Arena;
            user.email = emailinput.text;
            Bmob.Signup(user, (GameUser resp, BmobException exception) =>
            {
                if (exception != null)
                {
                    print("注册失败, 失败原因为： " + exception.Message);
                    string a = string.Empty;
                    // The Bmob error code is matched as text inside the exception message. An
                    // unknown code still shows the generic failure text with no reason added.
                    if (exception.Message.Contains("202"))
                    {
                        a = "该账户名已被注册！";
                    }
                    else if (exception.Message.Contains("301"))
                    {
                        a = "邮箱不可用！";
                    }
                    else if (exception.Message.Contains("203"))
                    {
                        a = "该邮箱已被使用！";
                    }
                    InfoShow("注册失败！" + a);
                    return;
                }
                InfoShow("注册成功");
                GongJuDialog("dortaza", "你的账号是" + user.username + "，如果忘记密码可用你注册的邮箱重置密码。");
            });
        }
        else if (accinput.text == string.Empty)
        {
            InfoShow("请输入账号！");
        }
        else if (passinput.text == string.Empty)
        {
            InfoShow("请输入密码！");
        }
        else if (emailinput.text == string.Empty)
        {
            InfoShow("请输入邮箱！");
        }
    }

    //登录
    //创建GameTable表
    public void BmoLogin()
    {
        if (!isLogin)
        {
            if (accinput.text != string.Empty && passinput.text != string.Empty)
            {
                BmobQuery query1 = new BmobQuery();
                // The version check runs only for this login attempt, and a failed query skips the
                // check without telling the player.
                Bmob.Find("ControllerTable", query1, (QueryCallbackData<ControllerTable> resp1, BmobException exception1) =>
                {
                    if (exception1 != null)
                    {
                        print("查询失败, 失败原因为： " + exception1.Message);
                        return;
                    }
                    // The second ControllerTable row's notice holds the required version number as
                    // text. Any mismatch shows the update message and starts WaitQuit.
                    if (int.Parse(resp1.results[1].notice) != versionnumber)
                    {
                        OpenCheck("请更新版本");
                        StartCoroutine(WaitQuit());
                    }
                });
                Bmob.Login(accinput.text, passinput.text, (GameUser resp, BmobException exception) =>
                {
                    if (exception != null)
                    {
                        print("登录失败, 失败原因为： " + exception.Message);
                        string a = string.Empty;
                        if (exception.Message.Contains("101"))
                        {
                            a = "账户名或密码不正确！";
                        }
                        InfoShow("登录失败！" + a);
                        return;
                    }
                    user = BmobUser.CurrentUser as GameUser;
                    PlayerPrefs.SetString("account", accinput.text);
                    // Only the account is remembered; an empty password replaces one kept before.
                    PlayerPrefs.SetString("password", "");
                    if (user.isblock != "1")
                    {
                        if (user.isblock == null)
                        {
                            // Starting values for a new GameTable row: 0 points, 10 wulin coins,
                            // and 20 each for trade and sell. The date is stored as a short date
                            // string for the daily check.
                            userother = new GameTable();
                            userother.username = user.username;
                            userother.dateTime = DateTime.Now.ToShortDateString();
                            userother.point = "0";
                            userother.wulin = "10";
                            userother.trade = "20";
                            userother.sell = "20";
                            Bmob.Create("GameTable", userother, (CreateCallbackData resp1, BmobException exception1) =>
                            {
                                if (exception1 != null)
                                {
                                    print("保存失败, 失败原因为： " + exception1.Message);
                                }
                                else
                                {
                                    print("保存成功, @" + resp1.createdAt);
                                    // Marked only once the row exists, so a failed create is tried
                                    // again at the next login.
                                    user.isblock = "0";
                                }
                            });
                        }
                        else
                        {
                            BmobQuery query2 = new BmobQuery();
                            // Looks up the row by username and takes the first match.
                            query2.WhereEqualTo("username", user.username);
                            Bmob.Find("GameTable", query2, (QueryCallbackData<GameTable> resp1, BmobException exception1) =>
                            {
                                if (exception1 != null)
                                {
                                    print("查询失败, 失败原因为： " + exception1.Message);
                                    return;
                                }
                                userother = resp1.results[0];
                                // Both sides are whole dates, so space counts calendar days.
                                // Example: stored yesterday, login today gives 1, so energy
                                // returns to 200, trade and sell return to 20, and the row is
                                // saved. A second login on the same day gives 0 and changes
                                // nothing.
                                DateTime d1 = Convert.ToDateTime(userother.dateTime);
                                DateTime d2 = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                                int space = d2.Subtract(d1).Days;
                                if (space > 0)
                                {
                                    saveData.SaveNum[3] = 200;
                                    userother.dateTime = DateTime.Now.ToShortDateString();
                                    userother.trade = "20";
                                    userother.sell = "20";
                                    UpdateUserOther();
                                }
                            });
                        }
                        // This code does not wait for the GameTable create or lookup above. The
                        // panel closes and isLogin becomes true while userother may still be
                        // loading.
                        PanelLogin.SetActive(false);
                        InfoShow("登陆成功！");
                        print("登录成功, @" + resp.username + "(" + resp.name + ")");
                        isLogin = true;
                        // Writes the user object back right away with its session token.
                        Bmob.UpdateUser(user.objectId, user, user.sessionToken, (UpdateCallbackData updateResp, BmobException updateException) =>
                        {
                            if (updateException != null)
                            {
                                print("保存失败, 失败原因为： " + updateException.Message);
                                InfoShow("上传失败！");
                                return;
                            }
                        });
                    }
                    else if (user.isblock == "1")
                    {
                        InfoShow("该账号存在异常行为，已被封禁！");
                        // Clearing both the SDK's current user and the local reference leaves the
                        // game logged out, and isLogin stays false.
                        BmobUser.CurrentUser = null;
                        user = null;
                    }
                });
            }
            else if (accinput.text == string.Empty)
            {
                InfoShow("请输入账号！");
            }
            else if (passinput.text == string.Empty)
            {
                InfoShow("请输入密码！");
            }
        }
        else
        {
            InfoShow("你已登录！");
        }
    }

    //关闭交互面板
    public void CloseInterect()
    {
        // The interaction panel closes only when none of the three dialogs is open, so an open
        // dialog blocks closing.
        if (!Dialog1.activeInHierarchy && !Dialog2.activeInHierarchy && !Dialog3.activeInHierarchy)
        {
            PanelInterect.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when the object is created. It sets the shared Instance, starts loading data from
    /// StreamingAssets in a coroutine, then starts the ad SDK, preloads ads and wires the show and
    /// close callbacks to the handlers below.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        path = Application.streamingAssetsPath;
        StartCoroutine(InitializeData(path));
        TGSDK.Initialize("YOUR_TGSDK_APP_ID");
        TGSDK.PreloadAd();
        TGSDK.AdClickCallback = (scene, name) => {};
        TGSDK.AdShowSuccessCallback = OnAdShowSuccess;
        TGSDK.AdShowFailedCallback = OnAdShowFailed;
        TGSDK.AdCloseCallback = OnAdClose;
    }

    /// <summary>
    /// Marks that an ad really showed. OnAdClose grants rewards only when this flag is set.
    /// </summary>
    public void OnAdShowSuccess(string scene, string name)
    {
        isad = true;
    }

    public void OnAdShowFailed(string scene, string name, string error)
    {
    }

    /// <summary>
    /// A completed rewarded view of the first scene gives 500 money and counts against SaveNum[1].
    /// Any other scene counts against SaveNum[2] and gives one treasure-hunt ticket. A close
    /// without the award sets canad false, and Happened then refuses every later ad. isad is reset
    /// so a single show is rewarded at most once.
    /// </summary>
    public void OnAdClose(string scene, string name, bool award)
    {
        if (isad)
        {
            if (award)
            {
                if (scene == "YOUR_AD_SCENE_ID_1")
                {
                    AddMoney(500);
                    saveData.SaveNum[1]++;
                }
                else
                {
                    saveData.SaveNum[2]++;
                    AddItem("寻宝券", 1);
                }
            }
            else
            {
                canad = false;
            }
            isad = false;
        }
        // The counters are refreshed on every close, including when no ad was shown.
        ADNumShow();
    }

    public void ADNumShow()
    {
        // Shows the views left. Example: adlimit 5 with SaveNum[1] 2 shows "3/5".
        ADNum1.text = (adlimit - saveData.SaveNum[1]) + "/" + adlimit;
        ADNum2.text = (adlimit - saveData.SaveNum[2]) + "/" + adlimit;
    }

    //检查网络状态
    public bool IsNetworkReachability()
    {
        // Returns true for mobile data or a local network. NotReachable, or any other value,
        // returns false, and NotReachable also shows a message to the player.
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:       //网络不可用 
                InfoShow("当前没有联网，请您先联网后再进行操作！");
                return false;
            case NetworkReachability.ReachableViaCarrierDataNetwork:     //网络连接方式由移动网络如GPRS, EDGE 或 3G 连接
                return true;
            case NetworkReachability.ReachableViaLocalAreaNetwork:     //网络连接方式由WiFi连接
                return true;
        }
        return false;
    }

    //to ad
    public void Happened(int a)
    {
        if (canad)
        {
            if (IsNetworkReachability())
            {
                switch (a)
                {
                    case 0:
                        if (TGSDK.CouldShowAd("YOUR_AD_SCENE_ID_1"))
                        {
                            if (saveData.SaveNum[1] < adlimit)
                            {
                                TGSDK.ShowAd("YOUR_AD_SCENE_ID_1");
                            }
                            else
                            {
                                InfoShow("每一级最多播放" + adlimit + "次广告，已达到当前等级的上限");
                            }
                        }
                        else
                        {
                            InfoShow("当前无法播放广告，请稍后再试！");
                        }
                        break;
                    case 1:
                        if (TGSDK.CouldShowAd("YOUR_AD_SCENE_ID_2"))
                        {
                            if (saveData.SaveNum[2] < adlimit)
                            {
                                TGSDK.ShowAd("YOUR_AD_SCENE_ID_2");
                            }
                            else
                            {
                                InfoShow("每一级最多播放" + adlimit + "次广告，已达到当前等级的上限");
                            }
                        }
                        else
                        {
                            InfoShow("当前无法播放广告，请稍后再试！");
                        }
                        break;
                }
            }
        }
        else
        {
            InfoShow("无法播放广告！");
        }
    }

    /// <summary>
    /// Debug helper. For each entry in Map[0].Content that is also the name of a map, it logs every
    /// item in that map's Content that is not the name of an NPC in gameData. The check is a plain
    /// nested scan, costing about entries times maps times contents times NPC count comparisons.
    /// </summary>
    private void MapNpc()
    {
        List<string> npcname = new List<string>();
        for (int i = 0; i < saveData.Map[0].Content.Count; i++)
        {
            for (int j = 0; j < saveData.Map.Count; j++)
            {
                if (saveData.Map[0].Content[i] == saveData.Map[j].Name)
                {
                    for (int k = 0; k < saveData.Map[j].Content.Count; k++)
                    {
                        bool t = false;
                        for (int l = 0; l < gameData.Npc.Count; l++)
                        {
                            if (saveData.Map[j].Content[k] == gameData.Npc[l].Name)
                            {
                                t = true;
                            }
                        }
                        if (t == false)
                        {
                            npcname.Add(saveData.Map[j].Content[k]);
                        }
                    }
                }
            }
        }
        for (int i = 0; i < npcname.Count; i++)
        {
            Debug.Log(npcname[i] + " ");
        }
    }
    /// <summary>
    /// Debug helper that scans one fixed directory for image .meta files with "Npc" in the name. It
    /// strips "Npc", the image extension and ".meta" to get a name, then prints every gameData NPC
    /// whose name matched no file.
    /// </summary>
    private void UnUseNpc()
    {
        string fileRoot = @"E:/Resources";
        if (System.IO.Directory.Exists(fileRoot))
        {
            DirectoryInfo direction = new DirectoryInfo(fileRoot);
            FileInfo[] files = direction.GetFiles();
            List<string> haveNpc = new List<string>();
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Name.EndsWith(".meta"))
                {
                    if (files[i].Name.Contains("Npc"))
                    {
                        if (files[i].Name.Contains("png"))
                        {
                            for (int j = 0; j < gameData.Npc.Count; j++)
                            {
                                // Example: a file named Npc + name + ".png.meta" reduces to the
                                // bare name, which is then compared with each NPC name.
                                if (gameData.Npc[j].Name == files[i].Name.Replace("Npc", string.Empty).Replace(".png", string.Empty).Replace(".meta", string.Empty))
                                {
                                    haveNpc.Add(gameData.Npc[j].Name);
                                }
                            }
                        }
                        if (files[i].Name.Contains("jpg"))
                        {
                            for (int j = 0; j < gameData.Npc.Count; j++)
                            {
                                if (gameData.Npc[j].Name == files[i].Name.Replace("Npc", string.Empty).Replace(".jpg", string.Empty).Replace(".meta", string.Empty))
                                {
                                    haveNpc.Add(gameData.Npc[j].Name);
                                }
                            }
                        }
                    }
                }
            }
            // isNpc starts as all NPC names. The loop below removes the ones that have an image,
            // so whatever is printed is the set without one.
            List<string> isNpc = new List<string>();
            for (int i = 0; i < gameData.Npc.Count; i++)
            {
                isNpc.Add(gameData.Npc[i].Name);
            }
            for (int i = 0; i < haveNpc.Count; i++)
            {
                for (int j = 0; j < isNpc.Count; j++)
                {
                    if (isNpc[j] == haveNpc[i])
                    {
                        isNpc.RemoveAt(j);
                    }
                }
            }
            for (int i = 0; i < isNpc.Count; i++)
            {
                print(isNpc[i]);
            }
        }
    }
    /// <summary>
    /// Same scan for "Book" images. Only books whose Add list is non-empty and whose first entry
    /// has a name are considered. Each one with a matching image is also added to the save through
    /// AddBook, and the books left over are printed.
    /// </summary>
    private void UnUseBook()
    {
        string fileRoot = @"E:/Resources";
        if (System.IO.Directory.Exists(fileRoot))
        {
            DirectoryInfo direction = new DirectoryInfo(fileRoot);
            FileInfo[] files = direction.GetFiles();
            List<string> haveBook = new List<string>();
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Name.EndsWith(".meta"))
                {
                    if (files[i].Name.Contains("Book"))
                    {
                        if (files[i].Name.Contains("png"))
                        {
                            for (int j = 0; j < gameData.Book.Count; j++)
                            {
                                if (gameData.Book[j].Name == files[i].Name.Replace("Book", string.Empty).Replace(".png", string.Empty).Replace(".meta", string.Empty))
                                {
                                    haveBook.Add(gameData.Book[j].Name);
                                }
                            }
                        }
                        if (files[i].Name.Contains("jpg"))
                        {
                            for (int j = 0; j < gameData.Book.Count; j++)
                            {
                                if (gameData.Book[j].Name == files[i].Name.Replace("Book", string.Empty).Replace(".jpg", string.Empty).Replace(".meta", string.Empty))
                                {
                                    haveBook.Add(gameData.Book[j].Name);
                                }
                            }
                        }
                    }
                }
            }
            List<string> isBook = new List<string>();
            for (int i = 0; i < gameData.Book.Count; i++)
            {
                if (gameData.Book[i].Add.Count != 0 && gameData.Book[i].Add[0].Name != string.Empty)
                {
                    isBook.Add(gameData.Book[i].Name);
                }
            }
            for (int i = 0; i < haveBook.Count; i++)
            {
                for (int j = 0; j < isBook.Count; j++)
                {
                    if (isBook[j] == haveBook[i])
                    {
                        // AddBook is called once per matching book, and the break stops after the
                        // first match for each image name.
                        AddBook(isBook[j]);
                        isBook.RemoveAt(j);
                        j--;
                        break;
                    }
                }
            }
            for (int i = 0; i < isBook.Count; i++)
            {
                print(isBook[i]);
            }
        }
    }
    /// <summary>
    /// Same scan for "Skill" images, limited to skills with a non-empty Multi array. Each skill
    /// with a matching image is added to the save through AddSkill, and those without an image are
    /// printed.
    /// </summary>
    private void UnUseSkill()
    {
        string fileRoot = @"E:/Resources";
        if (System.IO.Directory.Exists(fileRoot))
        {
            DirectoryInfo direction = new DirectoryInfo(fileRoot);
            FileInfo[] files = direction.GetFiles();
            List<string> haveSkill = new List<string>();
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Name.EndsWith(".meta"))
                {
                    if (files[i].Name.Contains("Skill"))
                    {
                        if (files[i].Name.Contains("png"))
                        {
                            for (int j = 0; j < gameData.Skill.Count; j++)
                            {
                                if (gameData.Skill[j].Name == files[i].Name.Replace("Skill", string.Empty).Replace(".png", string.Empty).Replace(".meta", string.Empty))
                                {
                                    haveSkill.Add(gameData.Skill[j].Name);
                                }
                            }
                        }
                        if (files[i].Name.Contains("jpg"))
                        {
                            for (int j = 0; j < gameData.Skill.Count; j++)
                            {
                                if (gameData.Skill[j].Name == files[i].Name.Replace("Skill", string.Empty).Replace(".jpg", string.Empty).Replace(".meta", string.Empty))
                                {
                                    haveSkill.Add(gameData.Skill[j].Name);
                                }
                            }
                        }
                    }
                }
            }
            List<string> isSkill = new List<string>();
            for (int i = 0; i < gameData.Skill.Count; i++)
            {
                if (gameData.Skill[i].Multi.Length > 0)
                {
                    isSkill.Add(gameData.Skill[i].Name);
                }
            }
            for (int i = 0; i < haveSkill.Count; i++)
            {
                for (int j = 0; j < isSkill.Count; j++)
                {
                    if (isSkill[j] == haveSkill[i])
                    {
                        AddSkill(isSkill[j]);
                        isSkill.RemoveAt(j);
                        j--;
                        break;
                    }
                }
            }
            for (int i = 0; i < isSkill.Count; i++)
            {
                print(isSkill[i]);
            }
        }
    }
}
