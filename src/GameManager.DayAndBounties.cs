/*
 * Handles skill-book levelling, choosing which martial skills go into battle, the market buy and
 * sell dialogs and daily price rolls, the in-game clock and new-day routine, the bounty board, and
 * rumours that drop random items onto NPCs. Mutable progress lives in saveData, while gameData
 * supplies the definitions (NPCs, items, goods, skills) that the code reads from. Click handlers
 * find their target by parsing the clicked GameObject's name back into an index, change saveData,
 * then redraw through CreateItem(presentpanel) or XuanShangShow. NewDay runs the daily chain in a
 * fixed order: reset counters and pay arena income, regenerate bounties and market, autosave, then
 * start the delayed story check in NewDayMission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    #region 秘籍技能
    /// <summary>
    /// Raises a skill book by one level. Level indexes both Use, the point cost per level, and each
    /// Add entry's Num array, the gain per level, so Use.Length is the highest level and every Num
    /// array needs at least that many entries. The local flag records the outcome: 0 applies the
    /// level, 1 means too few skill points, 2 means a stat limit failed.
    /// </summary>
    private void BookUse(GameObject Tmp)
    {
        // The book index comes from the button name, and int.Parse throws if the name is not a
        // plain integer.
        int num = int.Parse(Tmp.name);
        if (saveData.Book[num].Level < saveData.Book[num].Use.Length)
        {
            int right = 0;
            // The cost check runs first and the limits are read only when points suffice, so a
            // player short on both sees only the points message.
            if (saveData.Book[num].Use[saveData.Book[num].Level] > saveData.Character.Point)
            {
                right = 1;
            }
            else
            {
                for (int i = 0; i < saveData.Book[num].Limit.Count; i++)
                {
                    switch (saveData.Book[num].Limit[i].Name)
                    {
                        case ("善恶"):
                            // For this limit kind the stat is a ceiling, where exceeding Num
                            // fails; the two kinds below are floors, where falling short of Num
                            // fails. Limit names not listed here impose no condition.
                            if (saveData.Character.Good > saveData.Book[num].Limit[i].Num)
                            {
                                right = 2;
                            }
                            break;

                        case ("医术"):
                            if (saveData.Character.Yi < saveData.Book[num].Limit[i].Num)
                            {
                                right = 2;
                            }
                            break;

                        case ("毒术"):
                            if (saveData.Character.Du < saveData.Book[num].Limit[i].Num)
                            {
                                right = 2;
                            }
                            break;
                    }
                }
            }
            if (right == 0)
            {
                // The cost and every gain use the same Level before it is incremented, so a book
                // at Level 0 charges Use[0] and grants Num[0] from each Add entry.
                saveData.Character.Point -= saveData.Book[num].Use[saveData.Book[num].Level];
                for (int i = 0; i < saveData.Book[num].Add.Count; i++)
                {
                    switch (saveData.Book[num].Add[i].Name)
                    {
                        case ("生命"):
                            saveData.Character.Hplimit += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("内力"):
                            saveData.Character.Mplimit += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("攻击"):
                            saveData.Character.Attack += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("防御"):
                            saveData.Character.Defend += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("速度"):
                            saveData.Character.Speed += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("拳掌"):
                            // The stats from here through the morality entry receive the gain cut
                            // to an int by the cast, while the stats above and the last three
                            // receive it unconverted.
                            saveData.Character.Quan += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("刀剑"):
                            saveData.Character.Dao += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("棍棒"):
                            saveData.Character.Gun += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("暗器"):
                            saveData.Character.Anqi += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("内功"):
                            saveData.Character.Nei += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("医术"):
                            saveData.Character.Yi += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("毒术"):
                            saveData.Character.Du += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("善恶"):
                            saveData.Character.Good += (int)saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("暴击"):
                            saveData.Character.Crit += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("暴伤"):
                            saveData.Character.Critdemage += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;

                        case ("闪避"):
                            saveData.Character.Dodge += saveData.Book[num].Add[i].Num[saveData.Book[num].Level];
                            break;
                    }
                }
                // The learning step runs only on the final level, when Level equals Use.Length - 1
                // before the increment, and only if Learn is non-empty.
                if (saveData.Book[num].Level == saveData.Book[num].Use.Length - 1 && saveData.Book[num].Learn != string.Empty)
                {
                    bool AlreadyHave = false;
                    // If Learn matches a skill definition in gameData.Skill, AddSkill grants that
                    // skill; otherwise Learn is handled below as a special case by name.
                    for (int i = 0; i < gameData.Skill.Count; i++)
                    {
                        if (gameData.Skill[i].Name == saveData.Book[num].Learn)
                        {
                            AlreadyHave = true;
                        }
                    }
                    if (AlreadyHave)
                    {
                        AddSkill(saveData.Book[num].Learn);
                    }
                    else
                    {
                        if (saveData.Book[num].Name == "先天功")
                        {
                            // This overwrites the book's Learn text in saveData itself, so the
                            // replaced text is what gets saved.
                            saveData.Book[num].Learn = "战斗中生命为0时有15%几率生命回复25%";
                        }
                        switch (saveData.Book[num].Learn)
                        {
                            // The only special Learn value handled here; it changes the
                            // character's portrait and name instead of granting a skill.
                            case ("挥刀自宫"):
                                {
                                    saveData.Character.Profile = "Character10";
                                    saveData.Character.Name = "东方不败";
                                }
                                break;
                        }
                    }
                }
                // Incrementing after the gains means the next call charges the next level's cost,
                // and once Level reaches Use.Length the outer check shows the max-level message
                // instead.
                saveData.Book[num].Level = saveData.Book[num].Level + 1;
                CreateItem(presentpanel);
            }
            else if (right == 1)
            {
                InfoShow("技能点不足！");
            }
            else if (right == 2)
            {
                InfoShow("不满足学习条件！");
            }
        }
        else
        {
            InfoShow("秘籍已达到最高等级！");
        }
    }
    /// <summary>
    /// Adds the skill index parsed from the button name to the battle list, which holds at most 20
    /// entries, then redraws the current panel.
    /// </summary>
    private void SkillUse(GameObject Tmp)
    {
        if (saveData.Character.Skill.Count < 20)
        {
            saveData.Character.Skill.Add(int.Parse(Tmp.name));
            CreateItem(presentpanel);
        }
        else
        {
            InfoShow("最多只能同时出战20个武功！");
        }
    }
    private void SkillUnUse(GameObject Tmp)
    {
        // List.Remove deletes only the first equal entry and does nothing if the index is absent.
        saveData.Character.Skill.Remove(int.Parse(Tmp.name));
        CreateItem(presentpanel);
    }

    #endregion

    #region 市场
    /// <summary>
    /// One handler serves two modes, chosen by the clicked button's name: a Market button opens the
    /// buy dialog (child 9 of PanelMarket) and any other button opens the sell dialog (child 10).
    /// </summary>
    private void UseAction(GameObject Tmp)
    {
        if (Tmp.name.Contains("Market"))//购买界面
        {
            string tmp = Tmp.name;
            // In buy mode the button is named "Market" + index, and goodsindex keeps that
            // MarketGoods index for the confirm dialog.
            goodsindex = int.Parse(tmp.Replace("Market", string.Empty));
            PanelMarket.transform.GetChild(9).gameObject.SetActive(true);
            // The slider is reset to 0 and the label set to zero before each opening, so the
            // amount chosen in an earlier trade does not carry over.
            PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Slider>().value = 0;
            int num = 0;
            // The slider maximum is the smaller of what the money buys and the free depot space.
            // Example: Money 1000 at price 30 buys 33 units by integer division; with 40 units
            // held and Depotnum 50 only 10 fit, so the maximum is 10.
            if (saveData.Character.Money / saveData.MarketGoods[goodsindex].Num + MarketNum() > saveData.Depotnum)
            {
                num = saveData.Depotnum - MarketNum();
            }
            else
            {
                num = saveData.Character.Money / saveData.MarketGoods[goodsindex].Num;
            }
            PanelMarket.transform.GetChild(9).GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Slider>().maxValue = num;
            PanelMarket.transform.GetChild(9).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "购买：0\n花费：0";
        }
        else//出售界面
        {
            // Keeps the clicked object in the Tmp field so the sell confirmation can reach it
            // after this method returns.
            this.Tmp = Tmp.gameObject;
            bool right = false;
            string tmp = Tmp.name;

            // In sell mode the button is named "Depot" + goods name. The last depot entry with
            // that name wins. With no match, goodsindex keeps whatever value it already had.
            for (int i = 0; i < saveData.DepotGoods.Count; i++)
            {
                if (saveData.DepotGoods[i].Name == tmp.Replace("Depot", string.Empty))
                {
                    goodsindex = i;
                }
            }
            // Goods can be sold only if today's market lists the same name. The dialog's slider
            // then runs from 0 up to the units held in the depot.
            for (int i = 0; i < saveData.MarketGoods.Count; i++)
            {
                if (saveData.DepotGoods[goodsindex].Name == saveData.MarketGoods[i].Name)
                {
                    right = true;

                    PanelMarket.transform.GetChild(10).gameObject.SetActive(true);
                    PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Slider>().value = 0;
                    PanelMarket.transform.GetChild(10).GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Slider>().maxValue = saveData.DepotGoods[goodsindex].Num;
                    PanelMarket.transform.GetChild(10).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "出售：0\n获得：0";
                }
            }
            if (!right)
            {
                InfoShow("没有此商品的需求！");
            }

        }
    }
    /// <summary>
    /// Returns true if any mission with this name has a state other than the not-accepted value, so
    /// completed missions count as accepted too; an unknown name returns false.
    /// </summary>
    public bool IsMissAccept(string Name)//接受任务
    {
        bool right = false;
        for (int i = 0; i < saveData.Mission.Count; i++)
        {
            if (saveData.Mission[i].Name == Name && saveData.Mission[i].State != "未接受")
            {
                right = true;
            }
        }
        return right;
    }
    #endregion  
    #region 传闻
    /// <summary>
    /// Moves the 0–23 hour clock forward and rolls into the next Day when it passes 23. Example:
    /// Time 22 plus 5 gives 27, so Day rises by one and Time becomes 5 - (24 - 22) = 3. NewDay is
    /// not called from here.
    /// </summary>
    public void AddTime(int time)
    {
        if (time + saveData.Time <= 23)
        {
            saveData.Time += time;
        }
        else
        {
            saveData.Day += 1;
            saveData.Time = time - (24 - saveData.Time);
        }
    }
    public void NewDay()
    {
        PanelEvery.SetActive(true);
        PanelEvery.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "<size=100>第" + saveData.Day + "天</size>\n已进行自动存档\n市场货物已更新\n公告栏悬赏已更新\n传闻数量已刷新\n赌场下注数已刷新";
        // Saveday records which day the autosave belongs to, Newsnum gives NewsNew ten rumours for
        // the day, and the three SaveNum counters start again from zero.
        saveData.Saveday = saveData.Day;
        saveData.Newsnum = 10;
        for (int i = 0; i < 3; i++)
        {
            saveData.SaveNum[i] = 0;
        }
        if (saveData.Arena > 0)
        {
            // Arena income is 50 money per unit of Arena, paid once per new day.
            AddMoney(saveData.Arena * 50);
        }
        MessageShow("你来到了第" + saveData.Day + "天，已自动存档");
        // Bounties and market are regenerated before SaveGame, so the autosave already contains
        // the new day's lists.
        XuanShangNew();
        MarketNew();
        SaveGame("自动存档");
        // The coroutine reaches its first wait at once and does its work 1.5 seconds later, after
        // the save, so its mission changes are not in this autosave.
        StartCoroutine(NewDayMission());
    }
    IEnumerator NewDayMission()
    {
        // WaitForSeconds counts scaled game time, so the delay stretches if Time.timeScale is
        // lowered.
        yield return new WaitForSeconds(1.5f);
        // Completes this mission once it is accepted, not yet complete, and ItemCheck passes for 5
        // of the named item.
        if (IsMissAccept("五岳和鸣") && !IsMissComplete("五岳和鸣"))
        {
            if (ItemCheck("五岳剑法心得", 5))
            {
                MissionComplete("五岳和鸣");
            }
        }
        // Story prompts are gated by day: after day 5 the first mission is broadcast to the Fungus
        // flowcharts until it is accepted, and after day 10, once the first is accepted, the
        // second is broadcast the same way. Each new day repeats the broadcast while the mission
        // is still not accepted.
        if (saveData.Day > 5)
        {
            if (!IsMissAccept("地字通缉令"))
            {
                Fungus.Flowchart.BroadcastFungusMessage("27-9地字通缉令");
            }
            else if (saveData.Day > 10)
            {
                if (!IsMissAccept("五岳和鸣"))
                {
                    Fungus.Flowchart.BroadcastFungusMessage("28-9五岳和鸣");
                }
                else if (saveData.Day > 15)
                {

                }
            }
        }
    }
    #endregion
    #region 公告栏悬赏
    /// <summary>
    /// Shows every in-progress bounty with its progress. The text is reset to the header first, and
    /// the panel opens only if the flag finds at least one bounty in progress; otherwise only a
    /// notice appears.
    /// </summary>
    public void XuanShangDetail()
    {
        PanelXuanShangDetail.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "你的当前悬赏：";
        bool AlreadyComplete = false;
        for (int i = 0; i < saveData.Xuanshang.Count; i++)
        {
            if (saveData.Xuanshang[i].State == "进行中")
            {
                AlreadyComplete = true;
            }
        }
        if (AlreadyComplete)
        {
            PanelXuanShangDetail.SetActive(true);
            for (int i = 0; i < saveData.Xuanshang.Count; i++)
            {
                if (saveData.Xuanshang[i].State == "进行中")
                {
                    string tmp = PanelXuanShangDetail.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Text>().text;
                    // Each bounty adds a line to the existing text in the form name, target count,
                    // Step/Kind.
                    PanelXuanShangDetail.transform.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = tmp + "\n\n" + saveData.Xuanshang[i].Name + "  目标数：" + saveData.Xuanshang[i].Step + "/" + saveData.Xuanshang[i].Kind;
                }
            }
        }
        else
        {
            InfoShow("当前没有进行中的悬赏！");
        }
    }
    /// <summary>
    /// Rebuilds the bounty list from saveData.Xuanshang. Destroy takes effect only at the end of
    /// the frame, so childCount stays the same during the loop and every old row is removed.
    /// </summary>
    private void XuanShangShow()
    {
        PanelXuanShang.SetActive(true);
        for (int i = 0; i < PanelXuanShang.transform.GetChild(2).GetChild(0).GetChild(0).childCount; i++)
        {
            Destroy(PanelXuanShang.transform.GetChild(2).GetChild(0).GetChild(0).GetChild(i).gameObject);
        }
        for (int i = 0; i < saveData.Xuanshang.Count; i++)
        {
            GameObject Node = (GameObject)Resources.Load("XuanShang", typeof(GameObject));
            GameObject TmpNode = Instantiate(Node, PanelXuanShang.transform.GetChild(2).GetChild(0).GetChild(0));
            // The row's name is its index in saveData.Xuanshang, which XuanShangReceive and
            // XuanShangComplete parse back. It stays valid only until the list is replaced.
            TmpNode.name = string.Empty + i;
            string reward = string.Empty;
            for (int j = 0; j < saveData.Xuanshang[i].Reward.Count; j++)
            {
                // Price is reused as a reward type code: 3 is money, 4 fame and 7 experience,
                // matching what XuanShangNew creates and XuanShangComplete pays. Other codes are
                // left out of the text.
                switch (saveData.Xuanshang[i].Reward[j].Price)
                {
                    case (3):
                        reward += " 金钱+" + saveData.Xuanshang[i].Reward[j].Num;
                        break;
                    case (4):
                        reward += " 声望+" + saveData.Xuanshang[i].Reward[j].Num;
                        break;
                    case (7):
                        reward += " 经验+" + saveData.Xuanshang[i].Reward[j].Num;
                        break;
                }
            }
            TmpNode.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "悬赏：" + saveData.Xuanshang[i].Name;
            TmpNode.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = "目标数：" + saveData.Xuanshang[i].Step + "/" + saveData.Xuanshang[i].Kind;
            TmpNode.transform.GetChild(2).GetComponent<UnityEngine.UI.Text>().text = "奖励：" + reward;
            // Child 3 is the accept button and child 4 the complete button. An in-progress row
            // keeps only complete, a not-accepted row keeps only accept, and any other state hides
            // both and replaces the target text.
            if (saveData.Xuanshang[i].State == "进行中")
            {
                // TmpNode is declared inside the loop, so each listener captures its own row
                // rather than the last one created.
                TmpNode.transform.GetChild(4).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate ()
                {
                   XuanShangComplete(TmpNode.gameObject);
                });
                TmpNode.transform.GetChild(3).gameObject.SetActive(false);
            }
            else if (saveData.Xuanshang[i].State == "未接受")
            {
                TmpNode.transform.GetChild(3).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate ()
                {
                    XuanShangReceive(TmpNode.gameObject);
                });
                TmpNode.transform.GetChild(4).gameObject.SetActive(false);
            }
            else
            {
                TmpNode.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = "目标数：已完成悬赏";
                TmpNode.transform.GetChild(3).gameObject.SetActive(false);
                TmpNode.transform.GetChild(4).gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Marks the bounty as in progress and redraws, which swaps the row's accept button for the
    /// complete button.
    /// </summary>
    private void XuanShangReceive(GameObject tmp)
    {
        saveData.Xuanshang[int.Parse(tmp.name)].State = "进行中";
        XuanShangShow();
    }
    private void XuanShangComplete(GameObject tmp)
    {
        // Kind stores the target kill count as a string, which is the kills value chosen in
        // XuanShangNew. Step is the current progress.
        if (saveData.Xuanshang[int.Parse(tmp.name)].Step >= int.Parse(saveData.Xuanshang[int.Parse(tmp.name)].Kind))
        {
            // Pays each reward through AddMoney, AddFame or AddExp by its type code, then marks
            // the bounty completed so the redraw shows it as finished with no buttons.
            for (int j = 0; j < saveData.Xuanshang[int.Parse(tmp.name)].Reward.Count; j++)
            {
                switch (saveData.Xuanshang[int.Parse(tmp.name)].Reward[j].Price)
                {
                    case (3):
                        AddMoney(saveData.Xuanshang[int.Parse(tmp.name)].Reward[j].Num);
                        break;
                    case (4):
                        AddFame(saveData.Xuanshang[int.Parse(tmp.name)].Reward[j].Num);
                        break;
                    case (7):
                        AddExp(saveData.Xuanshang[int.Parse(tmp.name)].Reward[j].Num);
                        break;
                }
            }
            saveData.Xuanshang[int.Parse(tmp.name)].State = "已完成";
            XuanShangShow();
        }
        else
        {
            InfoShow("未达到目标！");
        }
    }
    /// <summary>
    /// Returns the index of the last gameData.Npc entry with this name. It returns 0 when nothing
    /// matches, the same value as a match at index 0.
    /// </summary>
    private int GameNpc(string name)
    {
        int num = 0;
        for (int i = 0; i < gameData.Npc.Count; i++)
        {
            if (gameData.Npc[i].Name == name)
            {
                num = i;
            }
        }
        return num;
    }
    /// <summary>
    /// Builds the day's bounty list. Each bounty still in progress first costs 5 fame, and then the
    /// list is replaced whole, so nothing carries over from the previous day.
    /// </summary>
    private void XuanShangNew()
    {
        for (int i = 0; i < saveData.Xuanshang.Count; i++)
        {
            if (saveData.Xuanshang[i].State == "进行中")
            {
                AddFame(-5);
            }
        }
        saveData.Xuanshang = new List<Mission>();
        string[] all;
        all = new string[] { "木头人", "蜘蛛", "黑虎", "黑虎王", "强盗", "强盗王", "飞龙寨帮众", "飞龙寨主", "幼年野猪", "成年野猪", "野猪王", "田剥光", "契丹步兵", "契丹骑兵", "契丹将军" };
        //从可行范围中挑选
        List<int> wait = new List<int>();
        for (int i = 0; i < all.Length; i++)
        {
            for (int j = 0; j < gameData.Npc.Count; j++)
            {
                // Below level 45 a listed NPC qualifies when its level is within 10 of the
                // character's. Example: at character level 20, NPCs from level 10 to 30 qualify. A
                // name defined twice in gameData.Npc is added twice.
                if (gameData.Npc[j].Name == all[i] && saveData.Character.Level < 45 && gameData.Npc[j].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Npc[j].Level + 10)
                {
                    wait.Add(WhatNpc(all[i]));
                }
            }
        }
        //45级后加入困难悬赏
        if (saveData.Character.Level >= 45)
        {
            wait.Add(WhatNpc("契丹将军"));
            wait.Add(WhatNpc("契丹骑兵"));
            wait.Add(WhatNpc("田剥光"));
            wait.Add(WhatNpc("飞龙寨主"));
            wait.Add(WhatNpc("契丹步兵"));
        }

        string[] none = new string[] { };
        // Random.Range with int arguments excludes the maximum, so each day has 2 to 4 bounties
        // and each asks for 5 to 10 kills.
        int num = Random.Range(2, 5);
        for (int i = 0; i < num; i++)
        {
            int pool = Random.Range(0, wait.Count);
            int which = wait[pool];
            int kills = Random.Range(5, 11);
            List<DepotGoods> reward = new List<DepotGoods>();
            // Example for an NPC at level 20 with kills 8: money is 21*15*8 = 2520 plus 0 to 4; fame
            // is (int)(25/10*4 + 1 or 2) = 11 or 12; experience is 21*35*8 = 5880.
            reward.Add(new DepotGoods(string.Empty, 3, (gameData.Npc[which].Level + 1) * 15 * kills + Random.Range(0, 5)));
            reward.Add(new DepotGoods(string.Empty, 4, (int)((gameData.Npc[which].Level + 5) / 10f * (kills / 2f) + Random.Range(1, 3))));
            reward.Add(new DepotGoods(string.Empty, 7, (gameData.Npc[which].Level + 1) * 35 * kills));
            // The NPC name becomes the bounty name, Kind holds the kill target as text, and Step
            // starts at 0 in the not-accepted state.
            saveData.Xuanshang.Add(new Mission(gameData.Npc[which].Name, string.Empty + kills, "未接受", 0, none, reward));
            // Drawn candidates are removed so bounties do not repeat while more than one remains;
            // the last candidate is kept and may be drawn again.
            if (wait.Count > 1)
            {
                wait.RemoveAt(pool);
            }
        }
    }
    /// <summary>
    /// Returns the index of the last saveData.Npc entry with this name, or -1 if none matches.
    /// </summary>
    private int HasNpc(string name)//得到sav中的npc
    {
        int num = -1;
        for (int i = 0; i < saveData.Npc.Count; i++)
        {
            if (saveData.Npc[i].Name == name)
            {
                num = i;
            }
        }

        return num;
    }

    /// <summary>
    /// Tells one rumour per call while Newsnum is above zero. It gives a random item to a random
    /// eligible NPC placed on the map, announces it through the current NPC's dialog, and uses up
    /// one rumour.
    /// </summary>
    private void NewsNew()
    {


        if (saveData.Newsnum <= 0)
        {
            InfoShow("现在没有什么传闻……");
        }
        else
        {
            List<int> AtNpc = new List<int>();
            string[] NoGet = new string[] { "张师祖", "宋师叔", "宋师兄", "张无鸡", "俞岱岩", "玄慈", "玄难", "玄渡", "虚竹", "火工和尚", "小黄狗", "岳掌门", "宁师娘", "令狐师兄", "岳师姐", "陆大有", "劳德诺", "山猫", "小野猫", "风清扬", "郭大侠", "黄女侠", "洪七公", "郭芙", "东方教主", "铁手无常", "铁无心", "铁手修罗" };
            // The exclusion list depends on the character's sect, and each sect's list leaves out
            // that sect's own members, so only they can receive items. Any other sect uses the
            // full default list.
            if (saveData.Character.School == "武当")
            {
                NoGet = new string[] { "玄慈", "玄难", "玄渡", "虚竹", "火工和尚", "小黄狗", "岳掌门", "宁师娘", "令狐师兄", "岳师姐", "陆大有", "劳德诺", "山猫", "小野猫", "风清扬", "郭大侠", "黄女侠", "洪七公", "郭芙", "东方教主", "铁手无常", "铁无心", "铁手修罗" };
            }
            else if (saveData.Character.School == "少林")
            {
                NoGet = new string[] { "张师祖", "宋师叔", "宋师兄", "张无鸡", "俞岱岩", "岳掌门", "宁师娘", "令狐师兄", "岳师姐", "陆大有", "劳德诺", "山猫", "小野猫", "风清扬", "郭大侠", "黄女侠", "洪七公", "郭芙", "东方教主", "铁手无常", "铁无心", "铁手修罗" };
            }
            else if (saveData.Character.School == "丐帮")
            {
                NoGet = new string[] { "张师祖", "宋师叔", "宋师兄", "张无鸡", "俞岱岩", "玄慈", "玄难", "玄渡", "虚竹", "火工和尚", "小黄狗", "岳掌门", "宁师娘", "令狐师兄", "岳师姐", "陆大有", "劳德诺", "山猫", "小野猫", "风清扬", "东方教主", "铁手无常", "铁无心", "铁手修罗" };
            }
            if (saveData.Character.School == "华山")
            {
                NoGet = new string[] { "张师祖", "宋师叔", "宋师兄", "张无鸡", "俞岱岩", "玄慈", "玄难", "玄渡", "虚竹", "火工和尚", "小黄狗", "郭大侠", "黄女侠", "洪七公", "郭芙", "东方教主", "铁手无常", "铁无心", "铁手修罗" };
            }
            if (saveData.Character.School == "魔教")
            {
                NoGet = new string[] { "东方教主", "铁手无常", "铁无心", "铁手修罗" };
            }
            for (int i = 0; i < saveData.Map.Count; i++)
            {
                for (int j = 0; j < saveData.Map[i].Content.Count; j++)
                {
                    bool right = true;
                    for (int k = 0; k < NoGet.Length; k++)
                    {
                        if (saveData.Map[i].Content[j] == NoGet[k])
                        {
                            right = false;
                        }
                    }
                    // An NPC qualifies when it is not excluded, exists in saveData.Npc, has no 总管
                    // in its name, and is not of the 物体 kind. Each map placement adds the index
                    // again, so an NPC placed on several maps is more likely to be chosen.
                    if (right && HasNpc(saveData.Map[i].Content[j]) != -1 && !saveData.Npc[HasNpc(saveData.Map[i].Content[j])].Name.Contains("总管") && saveData.Npc[HasNpc(saveData.Map[i].Content[j])].Kind != "物体")
                    {
                        AtNpc.Add(HasNpc(saveData.Map[i].Content[j]));
                    }
                }
            }

            List<int> white = new List<int>();
            List<int> lime = new List<int>();
            List<int> cyan = new List<int>();
            List<int> purple = new List<int>();
            List<int> red = new List<int>();
            List<int> orange = new List<int>();
            // Items with these names are never rolled as rumour rewards.
            string[] WrongItem = new string[] { "玉簪", "与魔教来往的证据", "五岳令", "作弊神器", "改名卡", "任务攻略" };
            for (int i = 0; i < gameData.Item.Count; i++)
            {
                bool AlreadyChecked = true;
                for (int j = 0; j < WrongItem.Length; j++)
                {
                    if (gameData.Item[i].Name == WrongItem[j])
                    {
                        AlreadyChecked = false;
                    }
                }
                if (AlreadyChecked)
                {
                    switch (gameData.Item[i].Rarity)
                    {
                        case ("white"):
                            white.Add(i);
                            break;
                        case ("lime"):
                            lime.Add(i);
                            break;
                        case ("cyan"):
                            cyan.Add(i);
                            break;
                        case ("purple"):
                            purple.Add(i);
                            break;
                        case ("red"):
                            red.Add(i);
                            break;
                        case ("orange"):
                            orange.Add(i);
                            break;

                    }
                }
            }

            // The roll gives these rarity chances: orange 4%, red 6%, purple 8%, cyan 10%, lime
            // 27% and white 45%.
            float roll = Random.Range(0f, 1f);
            int Item = 0;
            int Num = 0;
            if (roll < 0.04f)
            {
                Item = orange[Random.Range(0, orange.Count)];
                // Orange and red items come as 2 only on a second roll, 2% for orange and 5% for
                // red; otherwise 1.
                if (Random.Range(0f, 1f) < 0.02f)
                {
                    Num = 2;
                }
                else
                {
                    Num = 1;
                }
            }
            else if (roll < 0.1f)
            {

                Item = red[Random.Range(0, red.Count)];
                if (Random.Range(0f, 1f) < 0.05f)
                {
                    Num = 2;
                }
                else
                {
                    Num = 1;
                }
            }
            else if (roll < 0.18f)
            {
                Item = purple[Random.Range(0, purple.Count)];
                // Nested int Random.Range calls push the count down, and Unity returns min when
                // min equals max. Here the innermost gives 1–4, the middle 1–3, and the outer 1 or
                // 2. Cyan likewise gives 1 or 2.
                Num = Random.Range(1, Random.Range(1, Random.Range(1, 5)));
            }
            else if (roll < 0.28f)
            {
                Item = cyan[Random.Range(0, cyan.Count)];
                Num = Random.Range(1, Random.Range(1, 4));
            }
            else if (roll < 0.55f)
            {
                Item = lime[Random.Range(0, lime.Count)];
                // Lime: innermost 2–5, middle 2–4, outer 1–3. White below: 4–7, then 3–6, then
                // 2–5, then 1–4.
                Num = Random.Range(1, Random.Range(2, Random.Range(2, 6)));
            }
            else
            {
                Item = white[Random.Range(0, white.Count)];
                Num = Random.Range(1, Random.Range(2, Random.Range(3, Random.Range(4, 8))));
            }
            int NpcTheWho = AtNpc[Random.Range(0, AtNpc.Count)];
            bool AlreadyHave = false;
            // If the NPC already holds an item with the same name, the amount is added to that
            // entry; otherwise a new BattleItem entry is created.
            for (int i = 0; i < saveData.Npc[NpcTheWho].Item.Count; i++)
            {
                if (saveData.Npc[NpcTheWho].Item[i].Name == gameData.Item[Item].Name)
                {
                    AlreadyHave = true;
                    saveData.Npc[NpcTheWho].Item[i].Num += Num;
                    break;
                }
            }
            if (!AlreadyHave)
            {
                saveData.Npc[NpcTheWho].Item.Add(new BattleItem(gameData.Item[Item].Name, Num));
            }
            string GetName = saveData.Npc[NpcTheWho].Name;
            // Two NPC names are replaced by aliases in the rumour text only; the item still goes
            // to the real NPC entry.
            if (saveData.Npc[NpcTheWho].Name == "赌徒")
            {
                GetName = "深陷罪恶的人";
            }
            else if (saveData.Npc[NpcTheWho].Name == "赌场老板")
            {
                GetName = "罪恶深渊老板";
            }
            // The speaker is saveData.Npc[npcname], and the item name is wrapped in a color tag
            // using its Rarity string.
            GongJuDialog(saveData.Npc[npcname].Name, "听说" + GetName + "获得了" + Num + "个{color=" + gameData.Item[Item].Rarity + "}" + gameData.Item[Item].Name + " {/color}");
            saveData.Newsnum -= 1;
        }
    }
    #endregion

    #region 市场
    /// <summary>
    /// Refuses to close the market while child 8, 9 or 10 is open; children 9 and 10 are the buy
    /// and sell dialogs opened in UseAction.
    /// </summary>
    public void MarketColose()
    {
        if (PanelMarket.transform.GetChild(8).gameObject.activeInHierarchy || PanelMarket.transform.GetChild(9).gameObject.activeInHierarchy || PanelMarket.transform.GetChild(10).gameObject.activeInHierarchy)
        {
            InfoShow("请进行完当前交易");
        }
        else
        {
            PanelMarket.SetActive(false);
        }
    }
    /// <summary>
    /// Picks 5 different goods from the first 8 gameData.Goods entries and prices each. At most 4
    /// of the 5 (the punish budget) can be high or low; once it is spent, the rest get a near-base
    /// price of 0.95 to 1.05 times Num.
    /// </summary>
    private void MarketNew()
    {
        List<int> everyone = new List<int>();
        int punish = 4;
        for(int i=0; i<8; i++)
        {
            everyone.Add(i);
        }
        saveData.MarketGoods = new List<LimitNum>();
        for (int i = 0; i < 5; i++)
        {
            int which = everyone[Random.Range(0, everyone.Count)];
            float tmp = Random.Range(0f, 1f);
            int price = 0;
            float good = 0;
            float bad = 0;
            // good and bad are cumulative thresholds on tmp: below good gives a high price, from
            // good up to bad a low one. Example: with thresholds 0.25 and 0.5, tmp 0.2 is high,
            // 0.4 low and 0.7 normal. A name not listed keeps both at 0, so it always gets a
            // normal price.
            switch (gameData.Goods[which].Name)
            {
                case ("米"):
                    good = 0.3f;
                    bad = 0.6f;
                    break;
                case ("纸张"):
                    good = 0.15f;
                    bad = 0.45f;
                    break;
                case ("茶叶"):
                    good = 0.25f;
                    bad = 0.5f;
                    break;
                case ("胭脂"):
                    good = 0.3f;
                    bad = 0.45f;
                    break;
                case ("丝绸"):
                    good = 0.15f;
                    bad = 0.4f;
                    break;
                case ("名酒"):
                    good = 0.3f;
                    bad = 0.6f;
                    break;
                case ("首饰"):
                    good = 0.15f;
                    bad = 0.4f;
                    break;
                case ("古玩"):
                    good = 0.03f;
                    bad = 0.5f;
                    break;
            }
            if (punish > 0 && tmp < good)
            {
                switch (gameData.Goods[which].Name)
                {
                    case ("米"):
                        // High prices multiply the base Num by a range set for each good; the int
                        // cast truncates, so base 10 times 1.87 gives 18.
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.5f, 2f));
                        break;
                    case ("纸张"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.8f, 2.4f));
                        break;
                    case ("茶叶"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.3f, 1.75f));
                        break;
                    case ("胭脂"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.3f, 1.6f));
                        break;
                    case ("丝绸"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.45f, 1.9f));
                        break;
                    case ("名酒"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.35f, 1.65f));
                        break;
                    case ("首饰"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.3f, 2f));
                        break;
                    case ("古玩"):
                        price = (int)(gameData.Goods[which].Num * Random.Range(1.5f, 2.6f));
                        break;
                }
                punish -= 1;
            }
            else if (punish > 0 && tmp < bad)
            {
                // Every good shares the same low range of 0.4 to 0.8 times base.
                price = (int)(gameData.Goods[which].Num * Random.Range(0.4f, 0.8f));
                punish -= 1;
            }
            else
            {
                price = (int)(gameData.Goods[which].Num * Random.Range(0.95f, 1.05f));
            }
            saveData.MarketGoods.Add(new LimitNum(gameData.Goods[which].Name, price));
            // Removing the drawn index stops the same good appearing twice in one day.
            everyone.Remove(which);
        }
    }
    /// <summary>
    /// Totals the units of all goods in the depot. The buy dialog compares this with Depotnum to
    /// limit purchases.
    /// </summary>
    private int MarketNum()
    {
        int num = 0;
        for (int j = 0; j < saveData.DepotGoods.Count; j++)
        {
            num += saveData.DepotGoods[j].Num;
        }
        return num;
    }
    #endregion
}
