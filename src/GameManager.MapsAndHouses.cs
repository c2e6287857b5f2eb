/*
 * Rebuilds the scene panel from saveData.Map, and handles map travel, NPC viewing and interaction,
 * and the player's houses. MapConfim draws everything: it clears SceneContent, fires story
 * messages for some map names, and makes one entry per Content string, with buttons that lead to
 * SwitchMap, NpcDescription or NpcInterect. NpcInterect stores the chosen NPC's index in npcname,
 * which HouseMove, HouseCancel and InterectAction read later, so an NPC must be picked first. The
 * house methods edit Map Content lists and MyHouse, then call MapConfim to redraw. SceneName and
 * the MapName title text keep the current map between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;
using LitJson;
using System;
using System.Linq.Expressions;
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Draws the map named a. Unity's Destroy takes effect at the end of the frame, so childCount
    /// stays the same while this loop runs and every old child is reached by index.
    /// </summary>
    void MapConfim(string a)
    {

        for (int i = 0; i < SceneContent.transform.childCount; i++)
        {
            Destroy(SceneContent.transform.GetChild(i).gameObject);
        }
        // Every map whose Name equals a is drawn, so two maps with the same name would put both
        // content lists on screen.
        for (int i = 0; i < saveData.Map.Count; i++)
        {
            if (saveData.Map[i].Name == a)
            {
                // These story checks run on every draw of the map, including redraws of the
                // current scene that the house methods start.
                switch (saveData.Map[i].Name)
                {
                    case "明教总坛":
                        if (IsMissStepOnly("何为正义", 0))
                            Flowchart.BroadcastFungusMessage("160明教总坛");
                        break;
                    case "天龙寺":
                        // Fires from save day 10 onward, and only while BookCheck returns false
                        // for the named manual.
                        if (saveData.Saveday >= 10 && !BookCheck("六脉神剑心法"))
                        {
                            Flowchart.BroadcastFungusMessage("天龙寺冲突");
                        }
                        break;
                    case "襄阳城":
                        // Needs both the quest step check and a Time value of 21 or more; either
                        // one alone does nothing.
                        if (IsMissStepOnly("地字通缉令", 2) && saveData.Time >= 21)
                            Flowchart.BroadcastFungusMessage("272襄阳城");
                        break;
                    case "聚贤庄":
                        if (IsMissStepOnly("丐帮之路", 7))
                            Flowchart.BroadcastFungusMessage("197聚贤庄");
                        break;
                }
                for (int j = 0; j < saveData.Map[i].Content.Count; j++)
                {
                    // The prefab is loaded and cloned once for each content string, so an entry's
                    // child 0 is its label and child 1 holds its buttons.
                    GameObject prefab = (GameObject)Resources.Load("Place", typeof(GameObject));
                    GameObject place = Instantiate(prefab, SceneContent.transform);
                    // The object name keeps the raw content string, because later handlers look it
                    // up with WhatMap(place.name); only the label text below is replaced.
                    place.name = "" + saveData.Map[i].Content[j];
                    // Three content names get a different display label, while place.name above
                    // keeps the raw string used for lookups.
                    if (saveData.Map[i].Content[j] == "赌场")
                    {
                        place.transform.GetChild(0).GetComponent<Text>().text = "罪恶深渊";
                    }
                    else if (saveData.Map[i].Content[j] == "赌场老板")
                    {
                        place.transform.GetChild(0).GetComponent<Text>().text = "罪恶深渊老板";
                    }
                    else if (saveData.Map[i].Content[j] == "赌徒")
                    {
                        place.transform.GetChild(0).GetComponent<Text>().text = "深陷罪恶的人";
                    }
                    else
                    {
                        place.transform.GetChild(0).GetComponent<Text>().text = saveData.Map[i].Content[j];
                    }
                    // The Kind of the Map record that WhatMap gives for this content name picks
                    // the buttons: 地点 gets one enter button, 人物 gets view and interact buttons,
                    // and any other Kind gets none.
                    if (saveData.Map[WhatMap(saveData.Map[i].Content[j])].Kind == "地点")
                    {

                        GameObject obj = (GameObject)Resources.Load("Btn", typeof(GameObject));
                        GameObject ComeIn = Instantiate(obj, place.transform.GetChild(1));
                        ComeIn.transform.GetChild(0).GetComponent<Text>().text = "进入";
                        // place is declared inside the loop body, so each lambda captures its own
                        // entry object rather than the last one.
                        ComeIn.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            SwitchMap(place.gameObject);
                        });
                    }
                    else if (saveData.Map[WhatMap(saveData.Map[i].Content[j])].Kind == "人物")
                    {

                        // The same loaded Btn prefab is cloned twice here, so each NPC entry gets
                        // two separate buttons under child 1.
                        GameObject obj = (GameObject)Resources.Load("Btn", typeof(GameObject));
                        GameObject Look = Instantiate(obj, place.transform.GetChild(1));
                        Look.transform.GetChild(0).GetComponent<Text>().text = "查看";
                        Look.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            NpcDescription(place.gameObject);
                        });
                        GameObject work = Instantiate(obj, place.transform.GetChild(1));
                        work.transform.GetChild(0).GetComponent<Text>().text = "互动";
                        work.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            NpcInterect(place.gameObject);
                        });
                    }
                }
            }


        }
        // The title is set after the rebuild. BackScene reads this text to find the parent map, so
        // it must stay equal to SceneName.
        GameObject.Find("Canvas/HomeScreen/PanelBasic/MapName/Text").GetComponent<Text>().text = "" + a;
        // The arrival message shows only when the map changes, so redraws of the same scene add no
        // log line.
        if (a != SceneName)
        {
            MessageShow("你来到了" + a);
        }
        SceneName = a;
    }
    /// <summary>
    /// Goes up one level: it finds the first map whose Content lists the current map name and
    /// shows that parent. One time unit passes.
    /// </summary>
    public void BackScene()
    {
        bool a = false;
        for (int i = 0; i < saveData.Map.Count; i++)
        {
            for (int j = 0; j < saveData.Map[i].Content.Count; j++)
            {
                // The parent is found through the title text rather than SceneName, by scanning
                // every map's Content in list order.
                if (saveData.Map[i].Content[j] == GameObject.Find("Canvas/HomeScreen/PanelBasic/MapName/Text").GetComponent<Text>().text)
                {
                    // MapConfim changes the title, so the search stops at the first match.
                    MapConfim(saveData.Map[i].Name);
                    // Time passes only when a parent was found and shown.
                    AddTime(1);
                    a = true;
                    return;
                }
            }
        }
        // Reached only when no map lists the current title, which is the top map.
        if (a == false)
        {
            InfoShow("已到达最顶层地图！");
        }
    }

    /// <summary>
    /// Finds the NPC whose Name equals the Name of the Map record for the entry's raw name. The
    /// loop does not break, so the last match wins. With no match, who stays 0 and the first NPC in
    /// the list is shown.
    /// </summary>
    void NpcDescription(GameObject a)
    {
        PanelNpcDescription.SetActive(true);
        int who = 0;
        int i = 0;
        for (i = 0; i < saveData.Npc.Count; i++)
        {
            if (saveData.Npc[i].Name == saveData.Map[WhatMap(a.name)].Name)
            {
                who = i;
            }
        }


        // Panel layout: child 0 is the icon, 1 the name, 2 kind and level, 3 a grid of fifteen
        // stat texts, and 4 to 8 the reputation, equipment, manuals, skills and items. Rarity is
        // put in as the value of a rich text color tag.
        PanelNpcDescription.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load(NpcIcon(saveData.Npc[who].Name), typeof(Sprite));
        PanelNpcDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：<color=" + saveData.Npc[who].Rarity + ">" + saveData.Npc[who].Name + "</color>";
        PanelNpcDescription.transform.GetChild(2).GetComponent<Text>().text = "种类：" + saveData.Npc[who].Kind + "\n" + "等级：" + saveData.Npc[who].Level;

        PanelNpcDescription.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "生命：" + saveData.Npc[who].Hp;
        PanelNpcDescription.transform.GetChild(3).GetChild(1).GetComponent<Text>().text = "内力：" + saveData.Npc[who].Mp;
        PanelNpcDescription.transform.GetChild(3).GetChild(2).GetComponent<Text>().text = "攻击：" + saveData.Npc[who].Attack;
        PanelNpcDescription.transform.GetChild(3).GetChild(3).GetComponent<Text>().text = "防御：" + saveData.Npc[who].Defend;
        PanelNpcDescription.transform.GetChild(3).GetChild(4).GetComponent<Text>().text = "速度：" + saveData.Npc[who].Speed;
        // Crit, Critdemage and Dodge are fractions shown as percentages, so 0.01 shows as 1% and
        // 1.25 as 125%.
        PanelNpcDescription.transform.GetChild(3).GetChild(5).GetComponent<Text>().text = "暴击：" + saveData.Npc[who].Crit*100+"%";
        PanelNpcDescription.transform.GetChild(3).GetChild(6).GetComponent<Text>().text = "暴伤：" + saveData.Npc[who].Critdemage*100 + "%";
        PanelNpcDescription.transform.GetChild(3).GetChild(7).GetComponent<Text>().text = "闪避：" + saveData.Npc[who].Dodge*100 + "%";
        PanelNpcDescription.transform.GetChild(3).GetChild(8).GetComponent<Text>().text = "拳掌：" + saveData.Npc[who].Quan;
        PanelNpcDescription.transform.GetChild(3).GetChild(9).GetComponent<Text>().text = "刀剑：" + saveData.Npc[who].Dao;
        PanelNpcDescription.transform.GetChild(3).GetChild(10).GetComponent<Text>().text = "棍棒：" + saveData.Npc[who].Gun;
        PanelNpcDescription.transform.GetChild(3).GetChild(11).GetComponent<Text>().text = "暗器：" + saveData.Npc[who].An;
        PanelNpcDescription.transform.GetChild(3).GetChild(12).GetComponent<Text>().text = "内功：" + saveData.Npc[who].Nei;
        PanelNpcDescription.transform.GetChild(3).GetChild(13).GetComponent<Text>().text = "医术：" + saveData.Npc[who].Yi;
        PanelNpcDescription.transform.GetChild(3).GetChild(14).GetComponent<Text>().text = "毒术：" + saveData.Npc[who].Du;
        PanelNpcDescription.transform.GetChild(4).GetComponent<Text>().text = "善恶：" + saveData.Npc[who].Good + "\n" + "声望：" + saveData.Npc[who].Fame + "\n" + "好感：" + saveData.Npc[who].Feeling;
        // Each list is joined with a space after every entry. An empty list leaves only the label.
        string has = string.Empty;
        for (i = 0; i < saveData.Npc[who].Equip.Count; i++)
        {
            has = has + saveData.Npc[who].Equip[i]+" ";
        }
        PanelNpcDescription.transform.GetChild(5).GetComponent<Text>().text = "装备：" + has;

        has = string.Empty;
        for (i = 0; i < saveData.Npc[who].Book.Count; i++)
        {
            // Name and level are joined with no separator, so a manual at level 3 shows as its
            // name followed by 3.
            has = has + saveData.Npc[who].Book[i].Name + saveData.Npc[who].Book[i].Level + " ";
        }
        PanelNpcDescription.transform.GetChild(6).GetComponent<Text>().text = "秘籍：" + has;

        has = string.Empty;
        for (i = 0; i < saveData.Npc[who].Skill.Count; i++)
        {
            has = has + saveData.Npc[who].Skill[i].Name + saveData.Npc[who].Skill[i].Level + " ";
        }
        PanelNpcDescription.transform.GetChild(7).GetComponent<Text>().text = "技能：" + has;

        has = string.Empty;
        for (i = 0; i < saveData.Npc[who].Item.Count; i++)
        {
            has = has + saveData.Npc[who].Item[i].Name + "*" + saveData.Npc[who].Item[i].Num + " ";
        }
        PanelNpcDescription.transform.GetChild(8).GetComponent<Text>().text = "可偷窃物品：" + has;
    }
    /// <summary>
    /// Opens the interaction panel and finds the NPC the same way NpcDescription does, with the
    /// last match winning and 0 as the result on no match.
    /// </summary>
    void NpcInterect(GameObject a)
    {
        PanelInterect.SetActive(true);
        int who = 0;
        for (int i = 0; i < saveData.Npc.Count; i++)
        {
            if (saveData.Npc[i].Name == saveData.Map[WhatMap(a.name)].Name)
            {
                who = i;
            }
        }
        // npcname is the shared selection that the move, send back and trade actions act on.
        npcname = who;
    }
    /// <summary>
    /// Adds one line to the message log.
    /// </summary>
    public void MessageShow(string a)
    {
        GameObject prefab = (GameObject)Resources.Load("Message", typeof(GameObject));
        GameObject line = Instantiate(prefab, GameObject.Find("Canvas/HomeScreen/PanelBasic/Message/Image/Content").transform);
        line.GetComponent<Text>().text = a;
        // Once the log holds more than 20 lines, child 0, the oldest line, is destroyed. One call
        // removes at most one line.
        if (GameObject.Find("Canvas/HomeScreen/PanelBasic/Message/Image/Content").transform.childCount > 20)
        {
            Destroy(GameObject.Find("Canvas/HomeScreen/PanelBasic/Message/Image/Content").transform.GetChild(0).gameObject);
        }
    }
    /// <summary>
    /// Checks before naming a house: fewer than 5 houses owned, at least 50000 money and at least
    /// 50 fame.
    /// </summary>
    void HouseOpen()
    {
        if (saveData.MyHouse.Count < 5)
        {
            // The price is paid when the naming panel opens, before HouseBuy runs. With exactly
            // 50000 money and 50 fame, both drop to 0.
            if (saveData.Character.Money >= 50000 && saveData.Character.Fame >= 50)
            {
                AddMoney(-50000);
                AddFame(-50);
                PanelHouse.SetActive(true);
                // Cleared so that HouseBuy rejects the purchase until a name is typed.
                HouseName.text = string.Empty;


            }
            else if (saveData.Character.Money < 50000)
            {
                // When both are short, only the money message shows, because it is checked first.
                InfoShow("带够钱了吗？");
            }
            else if (saveData.Character.Fame < 50)
            {
                InfoShow("声望够了吗？");
            }
        }
        else
        {
            InfoShow("你的房子已经够多啦。");
        }

    }
    public void HouseBuy()
    {
        // The typed name must be non-empty and must not equal any existing Map name.
        if (HouseName.text != string.Empty)
        {
            bool have = false;
            int Location=0;
            string a = HouseName.text;
            // One pass both finds a name clash and finds the parent map named by the HousePlace
            // dropdown. If no map matches the caption, Location stays 0.
            for (int i = 0; i < saveData.Map.Count; i++)
            {
                if (saveData.Map[i].Name == a)
                {
                    have = true;
                }
                if (saveData.Map[i].Name == HousePlace.captionText.text)
                {
                    Location = i;
                }
            }
            if (have)
            {
                InfoShow("已存在相同名字的地点，请重新命名！");
            }
            else
            {
                // Inserted at index 0, so the new house is listed first in its parent map.
                saveData.Map[Location].Content.Insert(0, a);
                List<string> All = new List<string>();
                List<string> All1 = new List<string>();
                List<BattleSkill> skill = new List<BattleSkill>();
                List<BattleSkill> book = new List<BattleSkill>();
                // The steward gets one random starter skill. Range(1, 5) is exclusive at the top,
                // so its level is 1 to 4.
                string[] gungfu = { "野球拳", "花拳绣腿", "下三滥招式", "松风剑法", "江湖棒法" };
                skill.Add(new BattleSkill(gungfu[UnityEngine.Random.Range(0, gungfu.Length)], UnityEngine.Random.Range(1, 5)));
                List<BattleItem> item = new List<BattleItem>();
                // The steward's stealable wallet count is 2 to 4.
                item.Add(new BattleItem("瘪瘪的钱包", UnityEngine.Random.Range(2, 5)));

                // rarityindex is 0 to 5, and Random.Range with int bounds excludes the maximum; tier
                // is 1 to 6. With tier = 3, Hp is 3000±300, attack is 600±60, level is 15, and each skill
                // value is 35.
                int rarityindex = UnityEngine.Random.Range(0, 6);
                int tier = rarityindex + 1;
                
                // The Hp and Mp offsets also use the exclusive upper bound, so with tier = 1 Hp
                // falls in 900 to 1099.
                saveData.Npc.Add(new Npc(a + "总管", "寻常人士", Rarity[rarityindex], 5 * tier, 1000 * tier + UnityEngine.Random.Range(-100 * tier, 100 * tier), 1000 * tier + UnityEngine.Random.Range(-100 * tier, 100 * tier), 200 * tier + UnityEngine.Random.Range(-20 * tier, 20 * tier), 200 * tier + UnityEngine.Random.Range(-20 * tier, 20 * tier), 10 * tier + UnityEngine.Random.Range(0, tier), 0.01, 1.25, 0.01, 25 + 5 * rarityindex, 25 + 5 * rarityindex, 25 + 5 * rarityindex, 25 + 5 * rarityindex, 25 + 5 * rarityindex, 25 + 5 * rarityindex, 25 + 5 * rarityindex, 0, 0, 0, All1, book, skill, item));
                // The steward gets its own 人物 map record, named like its NPC. This lets WhatMap
                // find it, and lets MapConfim give it view and interact buttons.
                saveData.Map.Add(new Map(a + "总管", "人物", All1));
                All.Add(a + "总管");
                // The house itself is a 地点 map whose only content is its steward, so entering it
                // shows the steward.
                saveData.Map.Add(new Map(a, "地点", All));
                // A BattleSkill entry records the house, with Level as the house level starting at
                // 1. HouseMove uses Level * 5 as the house's capacity.
                saveData.MyHouse.Add(new BattleSkill(a, 1));
                PanelHouse.SetActive(false);
                InfoShow("购房成功！");
                MessageShow("获得房产：" + a);
                // Redraws the current scene so the new house appears if the player is standing in
                // its parent map.
                MapConfim(SceneName);
            }

        }
        else
        {
            InfoShow("你的房子还没命名！");
        }
    }
    /// <summary>
    /// Adds half of each limit. For example, Hplimit 1000 adds 500 to Hp. Twelve time units then
    /// pass.
    /// </summary>
    void HouseSleep()
    {
        MessageShow("你在" + SceneName + "睡了一觉");
        saveData.Character.Hp += saveData.Character.Hplimit * 0.5;
        saveData.Character.Mp += saveData.Character.Mplimit * 0.5;
        AddTime(12);
        InfoShow("你休息好了");
    }
    /// <summary>
    /// Moves the NPC selected through npcname into the owned house whose name is typed in MoveName.
    /// </summary>
    public void HouseMove()
    {
        if (MoveName.text != string.Empty)
        {
            bool have = false;
            int location=0;
            // Without a break, the last MyHouse entry with that name sets location.
            for (int i = 0; i < saveData.MyHouse.Count; i++)
            {
                if (saveData.MyHouse[i].Name == MoveName.text)
                {
                    have = true;
                    location = i;
                }
            }
            if (have)
            {
                bool find = false;
                for (int i = 0; i < saveData.Map.Count; i++)
                {
                    // Capacity counts everything in the house's Content, the steward included. A
                    // level 1 house accepts the move while it lists fewer than 5 names.
                    if (saveData.Map[i].Name == saveData.MyHouse[location].Name && saveData.Map[i].Content.Count < saveData.MyHouse[location].Level * 5)
                    {
                        find = true;
                    }
                }
                if (find)
                {
                    // First removes the NPC's name from every map's Content, so it leaves wherever
                    // it was before being added to the house.
                    for (int i = 0; i < saveData.Map.Count; i++)
                    {
                        for (int j = 0; j < saveData.Map[i].Content.Count; j++)
                        {
                            if (saveData.Map[i].Content[j] == saveData.Npc[npcname].Name)
                            {
                                saveData.Map[i].Content.RemoveAt(j);
                            }
                        }
                    }
                    // The name is then added at the end of each map that carries the house's name.
                    for (int i = 0; i < saveData.Map.Count; i++)
                    {
                        if (saveData.Map[i].Name == saveData.MyHouse[location].Name)
                        {
                            saveData.Map[i].Content.Add(saveData.Npc[npcname].Name);
                        }
                    }
                    InfoShow("入住成功!");
                    MessageShow(saveData.Npc[npcname].Name + "入住" + saveData.MyHouse[location].Name);
                    // Redraws before closing the panels, so the NPC leaves the current scene at
                    // once if it lived there.
                    MapConfim(SceneName);
                    PanelMove.SetActive(false);
                    PanelInterect.SetActive(false);
                }
                else
                {
                    InfoShow("这套房子最多住" + saveData.MyHouse[location].Level * 5 + "人！");
                }
            }
            else
            {
                InfoShow("你没有这套房子!");
            }

        }
        else
        {
            InfoShow("请输入名字！");
        }
    }
    /// <summary>
    /// Sells the house that is the current scene. The house can be sold only while its Content
    /// holds at most one name, normally the steward alone.
    /// </summary>
    public void HouseRemove()
    {
        for (int i = 0; i < saveData.MyHouse.Count; i++)
        {
            if (saveData.MyHouse[i].Name == SceneName)
            {
                for (int j = 0; j < saveData.Map.Count; j++)
                {
                    if (saveData.Map[j].Name == SceneName)
                    {
                        if (saveData.Map[j].Content.Count>1)
                        {
                            InfoShow("你的房产里还有其他npc，请先遣返！");
                        }
                        else
                        {
                            // Removes the first listing of the house name from each map's Content,
                            // so no parent map still offers the house.
                            for (int k = 0; k < saveData.Map.Count; k++)
                            {
                                for (int l = 0; l < saveData.Map[k].Content.Count; l++)
                                {
                                    if (saveData.Map[k].Content[l] == SceneName)
                                    {
                                        saveData.Map[k].Content.RemoveAt(l);
                                        break;
                                    }
                                }
                            }
                            // Deletes the house's map record and refunds 25000, half of the 50000
                            // paid in HouseOpen.
                            saveData.Map.RemoveAt(j);
                            AddMoney(25000);
                            InfoShow("房产出售成功！");
                            MessageShow( SceneName + "已出售。");
                            // MapConfim moves SceneName to the top map, and MyHouse is then
                            // removed by index i, so the changed SceneName does not matter for
                            // that step.
                            MapConfim("大地图");
                            saveData.MyHouse.RemoveAt(i);
                            break;
                        }
                    }
                }
                // The search stops at the first owned house that matches, whether or not it was
                // sold.
                break;
            }
        }
    }
    /// <summary>
    /// Sends the selected NPC back to its starting places. gameData.Map holds the starting layout,
    /// and each map that lists the NPC there gets the name back in the saved map of the same name.
    /// </summary>
    public void HouseCancel()
    {
        for(int i = 0; i < gameData.Map.Count; i++)
        {
            for(int j = 0; j < gameData.Map[i].Content.Count; j++)
            {
                // j is the NPC's index in the starting list. For example, a starting position of 4
                // in a saved list that now holds 2 names lands at index 2.
                if (gameData.Map[i].Content[j] == saveData.Npc[npcname].Name)
                {
                    for (int k = 0; k < saveData.Map.Count; k++)
                    {
                        if (saveData.Map[k].Name == gameData.Map[i].Name)
                        {
                            // The index is clamped to the saved list's current count, so a list
                            // that others have left goes on at its end.
                            saveData.Map[k].Content.Insert(Mathf.Clamp(j,0,saveData.Map[k].Content.Count), gameData.Map[i].Content[j]);
                            // After each reinsertion, the NPC is removed from the current scene's
                            // Content. This break leaves only the innermost loop.
                            for (int l = 0; l < saveData.Map.Count; l++)
                            {
                                if (saveData.Map[l].Name == SceneName)
                                {
                                    for (int m = 0; m < saveData.Map[l].Content.Count; m++)
                                    {
                                        if (saveData.Map[l].Content[m] == saveData.Npc[npcname].Name)
                                        {

                                            print(saveData.Map[l].Content[m]);
                                            saveData.Map[l].Content.RemoveAt(m);
                                            InfoShow("遣返成功！");
                                            MessageShow(saveData.Npc[npcname].Name + "已搬出" +SceneName);
                                            MapConfim(SceneName);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Each upgrade costs 100000, up to level 3, which takes capacity from 5 to 10 to 15. Money is
    /// checked before the house is looked for.
    /// </summary>
    public void HouseUpgrade()
    {
        if (saveData.Character.Money >= 100000)
        {
            for (int i = 0; i < saveData.MyHouse.Count; i++)
            {
                // If the current scene is not an owned house, nothing changes and no message is
                // shown.
                if (saveData.MyHouse[i].Name == SceneName)
                {
                    if (saveData.MyHouse[i].Level < 3)
                    {
                        AddMoney(-100000);
                        saveData.MyHouse[i].Level += 1;
                        InfoShow("房产升级成功！");
                        MessageShow(SceneName + "升到了" + saveData.MyHouse[i].Level + "级");
                    }
                    else
                    {
                        InfoShow("房产已达到最大等级！");
                    }
                }
            }
        }
        else
        {
            InfoShow("金钱不足，无法升级房产！");
        }
    }
    /// <summary>
    /// Stores the chosen action in interectname for ShowUI. Any action other than trade goes
    /// straight to ShowUI.
    /// </summary>
    public void InterectAction(string a)
    {
        interectname = a;
        if (a == "trade")
        {
            // Trade is refused only below -40 feeling: -40 may trade, and -41 may not.
            if (saveData.Npc[npcname].Feeling < -40)
            {
                InfoShow("好感度过低，不能交易！");
            }
            else
            {
                // Only NPCs of Kind 商人 trade. The goods list is built again on each call, so it
                // never carries over from another merchant.
                if (saveData.Npc[npcname].Kind == "商人")
                {
                    trades = new List<string>();
                    // Goods depend on the merchant's name. A merchant not listed here gets an
                    // empty trades list.
                    switch (saveData.Npc[npcname].Name)
                    {
                        case "赤脚医生":
                            trades.Add("小还丹");
                            trades.Add("承气饮");
                            trades.Add("黄连解毒丸");
                            trades.Add("三七");
                            trades.Add("山药");
                            break;
                        case "迎福客栈掌柜":
                            trades.Add("咸鱼干");
                            trades.Add("臭豆腐");
                            trades.Add("锅巴");
                            trades.Add("点心");
                            trades.Add("火腿");
                            trades.Add("米粥");
                            trades.Add("米酒");
                            break;
                        case "铁匠铺老板":
                            trades.Add("劣质的生铁");
                            trades.Add("普通的生铁");
                            trades.Add("较好的生铁");
                            break;
                        case "药铺老板":
                            trades.Add("小还丹");
                            trades.Add("承气饮");
                            trades.Add("黄连解毒丸");
                            trades.Add("金疮药");
                            trades.Add("玉真散");
                            trades.Add("三黄宝蜡丸");
                            trades.Add("金牛运功散");
                            trades.Add("牛黄解毒丸");
                            trades.Add("三七");
                            trades.Add("山药");
                            trades.Add("当归");
                            trades.Add("枸杞");
                            break;
                        case "杂货铺老板":
                            trades.Add("菊花");
                            trades.Add("玫瑰");
                            trades.Add("香囊");
                            trades.Add("木头");
                            trades.Add("劣质的布料");
                            trades.Add("普通的布料");
                            trades.Add("较好的布料");
                            trades.Add("鲅鱼");
                            trades.Add("扇贝");
                            trades.Add("海胆");
                            break;
                        case "同福客栈掌柜":
                            trades.Add("火腿");
                            trades.Add("米粥");
                            trades.Add("酱肉包子");
                            trades.Add("蛋炒饭");
                            trades.Add("炒面");
                            trades.Add("珍珠翡翠白玉汤");
                            trades.Add("狗不理包子");
                            trades.Add("地三鲜");
                            trades.Add("红烧肉");
                            trades.Add("叫花鸡");
                            trades.Add("麻婆豆腐");
                            trades.Add("米酒");
                            trades.Add("汾酒");
                            trades.Add("杜康酒");
                            trades.Add("老白干");
                            break;
                        case "韦郎君":
                            trades.Add("木头人挂机卡");
                            trades.Add("李小渔挂机卡");
                            trades.Add("茯苓");
                            trades.Add("虎鞭");
                            trades.Add("彩票");
                            trades.Add("刮刮乐");
                            break;
                        case "百晓生":
                            trades.Add("西游记");
                            trades.Add("水浒传");
                            trades.Add("三国演义");
                            trades.Add("红楼梦");
                            trades.Add("网游天启纵横");
                            break;
                        case "回春堂老板":
                            trades.Add("小还丹");
                            trades.Add("承气饮");
                            trades.Add("黄连解毒丸");
                            trades.Add("金疮药");
                            trades.Add("玉真散");
                            trades.Add("三黄宝蜡丸");
                            trades.Add("金牛运功散");
                            trades.Add("牛黄解毒丸");
                            trades.Add("天香断续胶");
                            trades.Add("白云熊胆丸");
                            trades.Add("九转彤云丹");
                            trades.Add("六阳正气丹");
                            trades.Add("三七");
                            trades.Add("山药");
                            trades.Add("当归");
                            trades.Add("枸杞");
                            trades.Add("牛黄");
                            trades.Add("丹参");
                            break;
                        case "赌场老板":
                            trades.Add("筹码");
                            trades.Add("六味帝皇丸");
                            trades.Add("大麦茶");
                            trades.Add("花茶");
                            trades.Add("铁观音");
                            break;
                        case "老管家":
                            trades.Add("杜康酒");
                            trades.Add("老白干");
                            trades.Add("桃花酿");
                            trades.Add("竹叶青");
                            break;
                    }
                    // ShowUI runs only for merchants who pass both checks. A refusal shows a
                    // message instead.
                    ShowUI();
                }
                else
                {
                    InfoShow("不是商人，无法交易！");
                }

            }
        }
        else
        {
            ShowUI();
        }
    }
}
