/*
 * Runs the market screen and the timed checks that Update drives each frame. MarketDetail,
 * MarketPurchase, MarketSell and MarketAdd read and change saveData (market goods, depot goods,
 * money and depot capacity) through sliders and texts found by child index under PanelMarket. Each
 * of them ends by refreshing labels with MarketShow, and purchase and sale also close their
 * sub-panel and call OpenMarket. InfoShow is the shared message popup used throughout. Update runs
 * several timers: a ten-second cheat check that can start ReportCheat, a 1.5-second network check
 * that starts the GetTime clock check, chat polling, battle clamping, fishing ticks, and the herb
 * card countdown and reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using cn.bmob.io;
using cn.bmob.api;
using cn.bmob.response;
using cn.bmob.http;
using cn.bmob.exception;

public partial class GameManager : MonoBehaviour {
    /// <summary>
    /// Builds one news line for each market good whose current Num has moved far from the base Num
    /// of the same-named entry in gameData.Goods. The text goes into child 2 of PanelMarket child
    /// 7. A name with no matching case adds nothing.
    /// </summary>
    public void MarketDetail()
    {
        string str = string.Empty;
        for (int i = 0; i < saveData.MarketGoods.Count; i++)
        {
            for (int j = 0; j < gameData.Goods.Count; j++)
            {
                if (saveData.MarketGoods[i].Name == gameData.Goods[j].Name)
                {
                    // The rise threshold is 130% of base, compared as a double: base 100 needs 130
                    // or more, and base 7 gives 9.1, so it needs 10 or more. Orange tags mark a
                    // rise.
                    if (saveData.MarketGoods[i].Num >= gameData.Goods[j].Num * 1.3)
                    {
                        switch (saveData.MarketGoods[i].Name)
                        {                            
                            case "米":
                                str += "\n江南地区水灾严重，粮食严重减产，<color=orange>米</color>价水涨船高。\n";
                                break;
                            case "纸张":
                                str += "\n当朝文学大家的作品甫一问世，豪贵之家竞相传写，一时间<color=orange>纸张</color>供不应求，洛阳纸贵。\n";
                                break;
                            case "茶叶":
                                str += "\n阴雨连绵耽误茶农采茶，<color=orange>茶叶</color>产量不足，价格上涨。\n";
                                break;
                            case "胭脂":
                                str += "\n西湖举办洛神大会，吸引无数女子参加，<color=orange>胭脂</color>商人趁机提价。\n";
                                break;
                            case "丝绸":
                                str += "\n能人刺绣，技艺精湛，产品出口名扬海外，<color=orange>丝绸</color>产业蓬勃发展。\n";
                                break;
                            case "名酒":
                                str += "\n借问酒家何处有，牧童遥指杏花村。酒文化深入人心，一壶<color=orange>名酒</color>就能卖出好价。\n";
                                break;
                            case "首饰":
                                str += "\n奢侈之风盛行，女子以披金戴银为美，<color=orange>首饰</color>价格大涨。\n";
                                break;
                            case "古玩":
                                str += "\n当今圣上爱好古董，号令天下收集进贡，大量古董被征收入宫，<color=orange>古玩</color>市价大涨。\n";
                                break;
                        }
                    }                    
                    else if (saveData.MarketGoods[i].Num <= (int)(gameData.Goods[j].Num * 0.8f))
                    {
                        // The fall threshold is 80% of base, truncated to int: base 100 gives 80
                        // or less, and base 7 gives 5.6, truncated to 5. Red tags mark a fall.
                        switch (saveData.MarketGoods[i].Name)
                        {                            
                            case "米":
                                str += "\n新任巡察使上任之初，体恤民情，开闸放粮，<color=red>米</color>价大跌。\n";
                                break;
                            case "纸张":
                                str += "\n黄土高原的树林遭到大肆开发，大量<color=red>纸张</color>涌入市场，供大于求，纸价下跌。\n";
                                break;
                            case "茶叶":
                                str += "\n西方洋人在坊市大量收茶，引得世人投资茶市场，但洋人采购有限，造成<color=red>茶叶</color>大量堆积，价格下跌。\n";
                                break;
                            case "胭脂":
                                str += "\n东施效颦引得众人反感，<color=red>胭脂</color>等化妆品亦被嫌弃，商人纷纷降价处理。\n";
                                break;
                            case "丝绸":
                                str += "\n朴素之风在豪贵之家兴起，大户多穿粗布短褐，<color=red>丝绸</color>需求急剧下降，商人无奈降价。\n";
                                break;
                            case "名酒":
                                str += "\n各地名酒商家竞争激烈，不择手段者往酒里大幅掺水，买家品之如同白水，纷纷改从家庭作坊购买米酒，<color=red>名酒</color>一时无人问津。\n";
                                break;
                            case "首饰":
                                str += "\n南洋运来大量珍珠宝石，寻常金银<color=red>首饰</color>与之相比黯然失色，无力与之竞争，只能降价。\n";
                                break;
                            case "古玩":
                                str += "\n前朝大墓被无意发掘，无数古董流传出来，<color=red>古玩</color>市场受到冲击。\n";
                                break;
                        }
                    }
                }
            }
        }
        // When no good crossed either threshold, a calm-market line is shown instead.
        if (str==string.Empty)
        {
            str = "\n今天市场平稳。";
        }
        PanelMarket.transform.GetChild(7).gameObject.SetActive(true);
        PanelMarket.transform.GetChild(7).GetChild(2).GetComponent<Text>().text = str;
    }
    /// <summary>
    /// Buys the slider quantity of market item goodsindex at its current price (Num holds the price
    /// on market goods). A maxValue of 0 means nothing can be bought.
    /// </summary>
    public void MarketPurchase()
    {
        if (PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().maxValue==0)
        {
            InfoShow("无法购买！");
        }
        else if (PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value == 0)
        {
            InfoShow("请选择购买数量！");
        }
        else
        {
            // isadd records whether the good already has a depot entry. Without one, a new entry
            // is added only while fewer than five kinds are held.
            bool isadd = false;
            for (int i = 0; i < saveData.DepotGoods.Count; i++)
            {
                if (saveData.MarketGoods[goodsindex].Name == saveData.DepotGoods[i].Name)
                {                    
                    isadd = true;
                    // Merges into a quantity-weighted average price: holding 10 at 50 and buying 5
                    // at 80 gives (10*50 + 80*5) / 15 = 60. This must run before Num grows on the
                    // next line, because it uses the old count.
                    saveData.DepotGoods[i].Price = (saveData.DepotGoods[i].Num * saveData.DepotGoods[i].Price + saveData.MarketGoods[goodsindex].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value) / (saveData.DepotGoods[i].Num + (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value);
                    saveData.DepotGoods[i].Num += (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    // Money falls by market price times count; with 5 bought at 80, that is 400.
                    saveData.Character.Money -= saveData.MarketGoods[goodsindex].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    InfoShow("购买成功，花费"+ saveData.MarketGoods[goodsindex].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value + "金钱");
                }
            }
            if (!isadd)
            {
                // The depot holds at most five distinct goods. At five, nothing is bought and no
                // money is taken.
                if (saveData.DepotGoods.Count<5)
                {
                    // The new entry takes the current market price and the slider count.
                    saveData.DepotGoods.Add(new DepotGoods(saveData.MarketGoods[goodsindex].Name, saveData.MarketGoods[goodsindex].Num, (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value));
                    saveData.Character.Money -= saveData.MarketGoods[goodsindex].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    InfoShow("购买成功，花费" + saveData.MarketGoods[goodsindex].Num * (int)PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value + "金钱");
                }
                else
                {
                    InfoShow("仓库只能同时存储最多五种商品！");                    
                }
            }           
            // The buy panel closes and the market refreshes through OpenMarket and MarketShow
            // whether or not the purchase went through.
            PanelMarket.transform.GetChild(9).gameObject.SetActive(false);
            OpenMarket();
            MarketShow();            
        }        
    }
    /// <summary>
    /// Sells the slider quantity of depot item goodsindex at the matching market price. Money is
    /// credited after the entry may have been removed, so the removal must not move before the
    /// price lookup.
    /// </summary>
    public void MarketSell()
    {
        if (PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value > 0)
        {
            for (int i = 0; i < saveData.MarketGoods.Count; i++)
            {
                // The matching market entry supplies the sale price. A depot good with no
                // same-named market entry changes nothing, though the panel still closes.
                if (saveData.DepotGoods[goodsindex].Name == saveData.MarketGoods[i].Name)
                {
                    saveData.DepotGoods[goodsindex].Num -= (int)PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value;                    
                    // An emptied entry is removed from DepotGoods and Tmp is destroyed. After
                    // RemoveAt, goodsindex no longer points at this good, so the credit below
                    // reads only the slider and MarketGoods[i].
                    if (saveData.DepotGoods[goodsindex].Num <= 0)
                    {
                        saveData.DepotGoods.RemoveAt(goodsindex);
                        Destroy(Tmp);
                    }
                    // The credit is count times market price, truncated to int: 4 sold at 50 gives
                    // 200.
                    saveData.Character.Money += (int)(PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value * saveData.MarketGoods[i].Num);
                    break;
                }
            }                 
            PanelMarket.transform.GetChild(10).gameObject.SetActive(false);
            OpenMarket();
            MarketShow();            
        }
        else
        {
            InfoShow("请选择出售数量！");
        }
    }
    /// <summary>
    /// Buys depot capacity at 10000 money per unit. The total is capped so that Depotnum stops at
    /// 999.
    /// </summary>
    public void MarketAdd()
    {
        // A Depotnum of 999 or more blocks expansion outright. Within the cap, the slider maxValue
        // set in MarketShow limits each purchase.
        if (saveData.Depotnum>=999)
        {
            InfoShow("仓库已达最大容量，无法扩容！");
        }
        else
        {
            if (PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value == 0)
            {
                InfoShow("请选择扩容数量！");
            }
            else if (saveData.Character.Money >= PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value * 10000)
            {
                // With the slider at 3, this costs 30000 and raises Depotnum by 3. The slider is
                // zeroed before MarketShow runs, so the label reads 0 and maxValue is recomputed
                // from the new Depotnum.
                int tmp = (int)PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                saveData.Character.Money -= tmp * 10000;
                PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value = 0;
                saveData.Depotnum += tmp;
                InfoShow("扩容成功，仓库容量+" + tmp);
                MarketShow();
            }
            else
            {
                InfoShow("这位少侠，你的金钱不足！");
            }
        }        
    }
    /// <summary>
    /// Refreshes the capacity label and the label of each active sub-panel among expand, buy and
    /// sell. Inactive panels are skipped, so goodsindex is read only for a panel that is open.
    /// </summary>
    public void MarketShow()
    {
        // The label reads used over total, with the used count taken from MarketNum.
        PanelMarket.transform.GetChild(6).GetComponent<Text>().text = "仓库容量：" + MarketNum() + "/" + saveData.Depotnum;
        if (PanelMarket.transform.GetChild(8).gameObject.activeInHierarchy)
        {
            PanelMarket.transform.GetChild(8).GetChild(0).GetComponent<Text>().text = "扩容：" + PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value+ "\n花费：" + PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().value*10000;
            // The expand slider allows at most 100 per purchase and no more than the 999 cap,
            // clamped to 0 or more.
            PanelMarket.transform.GetChild(8).GetChild(1).GetChild(0).GetComponent<Slider>().maxValue = Mathf.Clamp(999-saveData.Depotnum,0,100);
        }
        if (PanelMarket.transform.GetChild(9).gameObject.activeInHierarchy)
        {
            // The buy cost shown is slider count times the market price at goodsindex.
            PanelMarket.transform.GetChild(9).GetChild(0).GetComponent<Text>().text = "购买：" + PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value + "\n花费：" + PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<Slider>().value*saveData.MarketGoods[goodsindex].Num;
        }
        if (PanelMarket.transform.GetChild(10).gameObject.activeInHierarchy)
        {
            for (int i=0;i< saveData.MarketGoods.Count;i++)
            {
                if (saveData.DepotGoods[goodsindex].Name== saveData.MarketGoods[i].Name)
                {
                    // Compares the held average price with the market price. Held at 60 and
                    // selling 4 at 50 shows a gain of 200 and a loss of 40. Equal prices take this
                    // branch and show a loss of 0.
                    if (saveData.DepotGoods[goodsindex].Price>= saveData.MarketGoods[i].Num)
                    {
                        PanelMarket.transform.GetChild(10).GetChild(0).GetComponent<Text>().text = "出售：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value + "\n获得：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value* saveData.MarketGoods[i].Num+ "\n亏损：" + (saveData.DepotGoods[goodsindex].Price - saveData.MarketGoods[i].Num)* PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    }
                    else
                    {
                        PanelMarket.transform.GetChild(10).GetChild(0).GetComponent<Text>().text = "出售：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value + "\n获得：" + PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value* saveData.MarketGoods[i].Num+ "\n盈利：" + (saveData.MarketGoods[i].Num - saveData.DepotGoods[goodsindex].Price)*PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<Slider>().value;
                    }
                }
            }
        }        
    }
    /// <summary>
    /// Loads the Info prefab from Resources and instantiates a fresh copy under
    /// Canvas/HomeScreen/Info on every call. The message goes into the Text on its first child.
    /// </summary>
    public void InfoShow(string str)
    {
        GameObject prefab = (GameObject)Resources.Load("Info", typeof(GameObject));
        GameObject go=Instantiate(prefab, GameObject.Find("Canvas/HomeScreen/Info").transform);
        go.transform.GetChild(0).gameObject.GetComponent<Text>().text = str;
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    public void BackStart()
    {
        SceneManager.LoadScene("StartGame");
    }    
    /// <summary>
    /// Coroutine started by Update when ischeat is set. It shows a warning, records the report
    /// online if logged in, then quits after one second.
    /// </summary>
    IEnumerator ReportCheat()
    {
        InfoShow("检测到异常行为！");
        if (isLogin)
        {
            BmobQuery query1 = new BmobQuery();
            // Looks up the limit record keyed by this device's unique identifier.
            query1.WhereEqualTo("Identity", SystemInfo.deviceUniqueIdentifier);
            Bmob.Find<LimitTable>("LimitTable", query1, (resp, exception) =>
            {
                if (null != exception)
                {
                    print("查询失败, 失败原因为： " + exception.Message);
                }
                else
                {
                    List<LimitTable> results = resp.results;
                    if (results.Count > 0)
                    {
                        // Times is stored as a string, so it is parsed, incremented and written
                        // back as text: "3" becomes "4". int.Parse throws inside the callback if
                        // the stored text is not an integer.
                        results[0].Times = string.Empty + (int.Parse(results[0].Times) + 1);
                        results[0].Account = GetIP();
                        Bmob.Update("LimitTable", results[0].objectId, results[0], (resp1, exception1) =>
                        {
                            if (null != exception1)
                            {
                                print("修改失败, 失败原因为： " + exception1.Message);
                            }
                            else
                            {
                                print("修改成功, @" + resp1.updatedAt);
                            }
                        });
                    }
                    else
                    {
                        // With no record yet for this device, one is created with a count of "1".
                        LimitTable lt = new LimitTable();
                        lt.Account = GetIP();
                        lt.Identity = SystemInfo.deviceUniqueIdentifier;
                        lt.Times = "1";
                        Bmob.Create("LimitTable", lt,(resp1, exception1) => {
                            if (null != exception1)
                            {
                                print("保存失败, 失败原因为： " + exception1.Message);
                            }
                            else
                            {
                                print("保存成功, @" + resp1.createdAt);
                            }
                        });
                    }                    
                }
            }); 
            // These user changes are sent right after the query starts, without waiting for its
            // callback, so the two requests run independently.
            user.isblock="1";
            user.name = "我作弊了";
            user.money = -1;
            user.booknum = -1;
            user.skillnum = -1;
            user.zhanli = -1;
            user.leitai = -1;
            Bmob.UpdateUser(user.objectId, user, user.sessionToken, (resp, updateException) =>
            {
                // Only a failed upload shows a popup; success is silent.
                if (null != updateException)
                {
                    print("保存失败, 失败原因为： " + updateException.Message);
                    InfoShow("上传失败！");
                }
            });
        }        
        // The quit follows a fixed one-second delay, not the completion of the requests above.
        yield return new WaitForSeconds(1.0f);
        QuitGame();
    }    
    /// <summary>
    /// Started on each reachable network check. It fetches a remote time value and sets ischeat
    /// when the local clock is ahead of it by more than ten minutes.
    /// </summary>
    IEnumerator GetTime()
    {
        WWW www = new WWW("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=1");
        // Polls once per frame until the request finishes.
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.text != string.Empty && www.text.Trim() != string.Empty)
        {
            // Skips the first two characters and reads the rest as milliseconds since the Unix
            // epoch. They are added to the epoch converted to local time, so the result compares
            // directly with DateTime.Now.
            string source = www.text.Substring(2);
            DateTime converted = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddMilliseconds(System.Convert.ToDouble(source));
            TimeSpan sp = DateTime.Now - converted;
            // Only a clock that runs ahead is flagged: local 12:15 against remote 12:00 gives 900
            // seconds and sets ischeat, while a clock behind gives a negative span and passes. The
            // flag is acted on at the next ten-second check in Update.
            if (sp.TotalSeconds > 600)
            {
                ischeat = true;
                InfoShow("系统时间异常！");
            }            
        }
        www.Dispose();
    }
    IEnumerator WaitQuit()
    {
        yield return new WaitForSeconds(1.5f);
        QuitGame();
    }
    /// <summary>
    /// Shows PanelCheck with the given message. The network check in Update hides the panel again
    /// whenever the network is reachable.
    /// </summary>
    void OpenCheck(string str)
    {
        PanelCheck.SetActive(true);
        PanelCheck.transform.GetChild(1).GetComponent<Text>().text = str;
    }
    void Update () {
        // While bmobblock stays true, every frame reopens the block message and starts another
        // WaitQuit. The first of these quits the game 1.5 seconds after the flag was first seen.
        if (bmobblock)
        {
            OpenCheck("异常次数过多，设备已被封禁！");
            StartCoroutine(WaitQuit());
        }
        // The cheat check runs once the accumulated time reaches 10 seconds. The timer is then
        // reset to 0, so the check repeats about every ten seconds.
        if (cheatchecktime<10)
        {
            cheatchecktime += Time.deltaTime;
            if (cheatchecktime>= 10)
            {
                CheckCheatApps();
                // Any stat past its ceiling, or a true ItemCheck result, marks cheating.
                if (saveData.Character.Money >= 999999999 || ItemCheck("寻宝券", 999) ||  saveData.Character.Hplimit > 5000000 || saveData.Character.Mplimit > 5000000 || saveData.Character.Attack > 700000 || saveData.Character.Defend > 700000 || saveData.Character.Speed > 25000 || saveData.Character.Fame > 99999)
                {
                    ischeat = true;
                    InfoShow("检测到异常行为！");
                }
                
                // ischeat may also have been set by CheckCheatApps or by GetTime. Once it is set,
                // ReportCheat starts here.
                if (ischeat)
                {
                    StartCoroutine(ReportCheat());
                    OpenCheck("检测到异常行为");
                }
                cheatchecktime = 0;
            }
        }
        // The network check runs every 1.5 seconds. When the network is reachable it hides
        // PanelCheck and starts GetTime, so the clock check repeats at the same rate.
        if (networkchecktime<1.5f)
        {
            networkchecktime += Time.deltaTime;
            if (networkchecktime>=1.5f)
            {
                if (!IsNetworkReachability())
                {
                    OpenCheck("请连接网络");
                }
                else
                {
                    PanelCheck.SetActive(false);
                    StartCoroutine(GetTime());
                }                
                networkchecktime = 0;
            }
        }
        // tradeswitchtime only counts up to 30 here and is never reset in this method.
        if (tradeswitchtime<30)
        {
            tradeswitchtime += Time.deltaTime;
        }
        // Chat timers advance only while the chat panel is visible. Once chatupdate reaches
        // chatupdatelimit, it resets and triggers BmobChatUpdate.
        if (PanelChat.activeInHierarchy)
        {
            if (chattime < chatlimit)
            {
                chattime += Time.deltaTime;
            }
            if (chatupdate<chatupdatelimit)
            {
                chatupdate += Time.deltaTime;
            }
            else
            {
                chatupdate = 0;
                BmobChatUpdate();
            }
        }
        if (PanelBattle.activeInHierarchy)
        {
            // After BattleCommon runs, each unit's Mp and Hp are clamped down to m_mp and m_hp.
            BattleCommon();
            for (int i = 0; i < m_units.Count; i++)
            {
                if (m_units[i].Mp > m_units[i].m_mp)
                {
                    m_units[i].Mp = m_units[i].m_mp;
                }
                if (m_units[i].Hp > m_units[i].m_hp)
                {
                    m_units[i].Hp = m_units[i].m_hp;
                }
            }
        }
        if (PanelFishing.activeInHierarchy && isfishing)
        {
            fishtime += Time.deltaTime;
            // Fishing fires after more than three seconds of accumulated time, then the timer
            // restarts.
            if (fishtime > 3)
            {
                Fishing();
                fishtime = 0;
            }
        }
        if (HerbCard.activeInHierarchy)
        {
            CardTime.text = "时间：" + cardtime + "s";
            // Reaching zero reports failure and resets the card. A cardresult of 6 grants a reward
            // whose pool is chosen by cardaward.
            if (cardtime > 0)
            {
                cardtime -= Time.deltaTime;
                if (cardtime <= 0)
                {
                    InfoShow("采药失败！");
                    HerbResetCard();
                }
                if (cardresult == 6)
                {                    
                    int n = 0;
                    bool havegoods = false;
                    // When cardaward is not 0, 1 or 2, n stays 0 and havegoods stays false, which
                    // yields herbs[0].
                    int[] tmp = new int[0]{};
                    switch (cardaward)
                    {
                        case 0:
                            tmp = new int[6] { 0, 1, 2, 5, 6, 7};
                            // The better pool is chosen with chance Du/500: Du 100 gives 20%, and
                            // Du 500 or more always takes it. Range(3, 6) excludes 6, so n is 5, 6
                            // or 7.
                            if (UnityEngine.Random.Range(0f, 1f) < saveData.Character.Du / 500f)
                            {                                
                                n = tmp[UnityEngine.Random.Range(3, 6)];
                            }
                            else
                            {
                                // Range(0, 5) picks indices 0 to 4, so n is 0, 1, 2, 5 or 6.
                                n = tmp[UnityEngine.Random.Range(0, tmp.Length - 1)];
                            }
                            break;
                        case 1:                           
                            tmp = new int[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                            // A 5% chance of goods comes first. Otherwise a separate roll against
                            // Du/500 picks n from 5 to 9, and failing that n falls from 0 to 8.
                            if (UnityEngine.Random.Range(0f, 1f) < 0.05f)
                            {
                                havegoods = true;
                            }                            
                            else if (UnityEngine.Random.Range(0f, 1f) < saveData.Character.Du / 500f)
                            {                                
                                n = tmp[UnityEngine.Random.Range(5, tmp.Length)];
                            }
                            else
                            {
                                n = tmp[UnityEngine.Random.Range(0, tmp.Length - 1)];
                            }
                            break;
                        case 2:                            
                            tmp = new int[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                            // The goods chance here is 10%, with the same Du roll after it.
                            if (UnityEngine.Random.Range(0f, 1f) < 0.1f)
                            {
                                havegoods = true;
                            }
                            else if (UnityEngine.Random.Range(0f, 1f) < saveData.Character.Du / 500f)
                            {                                
                                n = tmp[UnityEngine.Random.Range(5, tmp.Length)];
                            }
                            else
                            {
                                // The lower bound is itself random, from 0 to 3, and the index
                                // runs from it up to 9, so higher indices come up more often than
                                // in a flat draw.
                                n = tmp[UnityEngine.Random.Range(UnityEngine.Random.Range(0, 4), tmp.Length)];
                            }
                            break;
                    }
                    // Grants one goods item or herbs[n], then resets the card either way.
                    if (havegoods)
                    {
                        InfoShow("采药成功！获得" + ciname("货物"));
                        AddItem("货物",1);
                    }
                    else
                    {
                        InfoShow("采药成功！获得" + ciname(herbs[n]));
                        AddItem(herbs[n],1);
                    }
                    HerbResetCard();
                }
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape toggles PanelQuit open and closed.
            PanelQuit.SetActive(!PanelQuit.activeInHierarchy);
        }
    }    
    /// <summary>
    /// Battle phases, numbered 0 for NULL through 5 for ESCAPE in declaration order.
    /// </summary>
    enum BattleState
    {
        NULL,
        //对战前准备状态
        PREPARE,
        //对战在进行状态
        START,
        //对战胜利状态
        SUCCESS,
        //对战失败状态
        FAIL,
        ESCAPE
    }
}
