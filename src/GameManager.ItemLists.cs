/*
 * Fills one of the game's list panels from saveData. CreateItem maps its label argument to the
 * panel object in Tmp and, for filtered lists, to the Kind or State values to show; it then
 * activates Tmp and calls DestroyAll. MapName, not the label, chooses the fill. That is either
 * character details or equipment and states, or rows instantiated from Resources prefabs for
 * items, equipment, books, skills, missions, market goods or depot goods. Row button listeners
 * pass the row object to handlers such as ItemUse or EquipSell. Texts are written at fixed child
 * indexes, so the prefabs' child order must match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    public void CreateItem(string a)
    {
        // The label is kept in presentpanel; the market branch reads it to choose between market
        // goods and depot goods.
        presentpanel = a;
        // Kind or State values a row must match to be listed; the labels 详情, 状态, 秘籍, 商品 and 仓库 add
        // none, and their branches do not filter by it.
        List<string> str = new List<string>();
        // A null or unknown label leaves Tmp pointing at whatever panel it held before, and that
        // panel is then activated.
        if (a != null)
        {
            switch (a)
            {
                case "详情":
                    Tmp = Characters[0];
                    break;
                case "状态":
                    Tmp = Characters[1];
                    break;
                case "消耗品":
                    str.Add("食物");
                    str.Add("丹药");
                    str.Add("特殊");
                    Tmp = Items[0];
                    break;
                case "杂项":
                    str.Add("书信");
                    str.Add("事件");
                    str.Add("材料");
                    str.Add("礼物");
                    Tmp = Items[1];
                    break;
                // Equips[0] to Equips[5] follow the same order as the six equipment slots filled
                // below: 武器, 头, 身, 手, 腿, 脚.
                case "武器":
                    str.Add(a);
                    Tmp = Equips[0];
                    break;
                case "头":
                    str.Add(a);
                    Tmp = Equips[1];
                    break;
                case "身":
                    str.Add(a);
                    Tmp = Equips[2];
                    break;
                case "手":
                    str.Add(a);
                    Tmp = Equips[3];
                    break;
                case "腿":
                    str.Add(a);
                    Tmp = Equips[4];
                    break;
                case "脚":
                    str.Add(a);
                    Tmp = Equips[5];
                    break;
                case "秘籍":
                    Tmp = Books[0];
                    break;
                // Skills[0] to Skills[4] match the five skill kinds in this order.
                case "拳掌":
                    str.Add(a);
                    Tmp = Skills[0];
                    break;
                case "刀剑":
                    str.Add(a);
                    Tmp = Skills[1];
                    break;
                case "棍棒":
                    str.Add(a);
                    Tmp = Skills[2];
                    break;
                case "暗器":
                    str.Add(a);
                    Tmp = Skills[3];
                    break;
                case "内功":
                    str.Add(a);
                    Tmp = Skills[4];
                    break;
                // Mission labels are matched later against each mission's State, not its Kind.
                case "进行中":
                    str.Add(a);
                    Tmp = Missions[0];
                    break;
                case "已完成":
                    str.Add(a);
                    Tmp = Missions[1];
                    break;
                case "商品":
                    Tmp = MarketGoods;
                    break;
                case "仓库":
                    Tmp = DepotGoods;
                    break;
            }
        }
        // Tmp is activated on every call, even when MapName matches no branch below.
        Tmp.SetActive(true);
        DestroyAll();
        // The fill depends on MapName alone while the label chose Tmp and str, so both must refer
        // to the same screen. For example, MapName item with label 武器 would list saveData.Item
        // entries of Kind 武器 under Equips[0].
        if (MapName == "character")
        {
            if (a == "详情")
            {
                // Profile is a Resources path; if nothing is found there the as cast gives null
                // and the image stays empty.
                Tmp.transform.GetChild(2).GetComponent<Image>().sprite = Resources.Load(saveData.Character.Profile, typeof(Sprite)) as Sprite;
                // Details go into 24 texts at children 0 to 23 of Tmp's child 1/0, in this fixed
                // order.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = "名字：" + saveData.Character.Name;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Text>().text = "等级：" + saveData.Character.Level;
                // ExpNeed supplies the threshold for the current level, shown after the slash.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Text>().text = "经验：" + saveData.Character.Exp + "/" + ExpNeed(saveData.Character.Level);
                // f2 gives two decimals: Hp 35.5 with Hplimit 100 shows 35.50/100.00.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Text>().text = "生命：" + string.Format("{0:f2}", saveData.Character.Hp) + "/" + string.Format("{0:f2}", saveData.Character.Hplimit);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Text>().text = "内力：" + string.Format("{0:f2}", saveData.Character.Mp) + "/" + string.Format("{0:f2}", saveData.Character.Mplimit);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Text>().text = "攻击：" + string.Format("{0:f2}", saveData.Character.Attack);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(6).GetComponent<Text>().text = "防御：" + string.Format("{0:f2}", saveData.Character.Defend);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(7).GetComponent<Text>().text = "速度：" + string.Format("{0:f2}", saveData.Character.Speed);
                Tmp.transform.GetChild(1).GetChild(0).GetChild(8).GetComponent<Text>().text = "拳掌：" + saveData.Character.Quan;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(9).GetComponent<Text>().text = "刀剑：" + saveData.Character.Dao;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(10).GetComponent<Text>().text = "棍棒：" + saveData.Character.Gun;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(11).GetComponent<Text>().text = "暗器：" + saveData.Character.Anqi;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(12).GetComponent<Text>().text = "内功：" + saveData.Character.Nei;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(13).GetComponent<Text>().text = "医术：" + saveData.Character.Yi;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(14).GetComponent<Text>().text = "毒术：" + saveData.Character.Du;
                // Ratios are stored as fractions and scaled here: Crit 0.25 shows 25%.
                Tmp.transform.GetChild(1).GetChild(0).GetChild(15).GetComponent<Text>().text = "暴击：" + saveData.Character.Crit * 100 + "%";
                Tmp.transform.GetChild(1).GetChild(0).GetChild(16).GetComponent<Text>().text = "暴伤：" + saveData.Character.Critdemage * 100 + "%";
                Tmp.transform.GetChild(1).GetChild(0).GetChild(17).GetComponent<Text>().text = "闪避：" + saveData.Character.Dodge * 100 + "%";
                Tmp.transform.GetChild(1).GetChild(0).GetChild(18).GetComponent<Text>().text = "金钱：" + saveData.Character.Money;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(19).GetComponent<Text>().text = "声望：" + saveData.Character.Fame;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(20).GetComponent<Text>().text = "善恶：" + saveData.Character.Good;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(21).GetComponent<Text>().text = "悟性：" + saveData.Character.Smart;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(22).GetComponent<Text>().text = "技能点：" + saveData.Character.Point;
                Tmp.transform.GetChild(1).GetChild(0).GetChild(23).GetComponent<Text>().text = "门派：" + saveData.Character.School;
            }
            else
            {
                // All six slots are reset first, so a slot with nothing equipped shows the
                // placeholder text with its image turned off.
                for (int i = 0; i < 6; i++)
                {
                    Tmp.transform.GetChild(1).GetChild(0).GetChild(i).GetComponent<Image>().enabled = false;
                    Tmp.transform.GetChild(1).GetChild(0).GetChild(i).GetChild(0).GetComponent<Text>().text = "当前栏位无装备";
                }
                // Character.Equip holds indexes into saveData.Equip, and each equipped piece's
                // Kind picks its slot, from 武器 at 0 to 脚 at 5. If two equipped pieces share a
                // Kind, the later one is shown.
                for (int i = 0; i < saveData.Character.Equip.Count; i++)
                {
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "武器")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().enabled = true;
                        // Equipment sprites are loaded under Equip plus the piece's Name; a
                        // missing one gives a null sprite.
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "武器：" + cename(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "头")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(0).GetComponent<Text>().text = "头：" + cename(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "身")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text = "身：" + cename(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "手")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = "手：" + cename(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "腿")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = "腿：" + cename(saveData.Character.Equip[i]);
                    }
                    if (saveData.Equip[saveData.Character.Equip[i]].Kind == "脚")
                    {
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Image>().enabled = true;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[saveData.Character.Equip[i]].Name, typeof(Sprite)) as Sprite;
                        Tmp.transform.GetChild(1).GetChild(0).GetChild(5).GetChild(0).GetComponent<Text>().text = "脚：" + cename(saveData.Character.Equip[i]);
                    }
                }
                // States fill the texts after child 0 of Tmp's child 1, state i at child 1 + i; a
                // state of Level 3 shows its name, a colon and 3层.
                for (int i = 0; i < saveData.Character.State.Count; i++)
                {
                    Tmp.transform.GetChild(1).GetChild(1 + i).GetComponent<Text>().text = saveData.Character.State[i].Name + ":" + saveData.Character.State[i].Level + "层";
                }
            }
        }
        else if (MapName == "item")
        {
            // Each item is checked against every wanted kind, and items with Num 0 or less are
            // left out. The kinds in str are distinct, so an item matches at most once and gets at
            // most one row.
            for (int i = 0; i < saveData.Item.Count; i++)
            {
                for (int j = 0; j < str.Count; j++)
                {
                    if (saveData.Item[i].Kind == str[j] && saveData.Item[i].Num > 0)
                    {
                        // The prefab is loaded for each row, and rows go under Tmp's child 1/0.
                        GameObject prefab = (GameObject)Resources.Load("Item", typeof(GameObject));
                        GameObject row = Instantiate(prefab, Tmp.transform.GetChild(1).GetChild(0));
                        // The row's name is the item's index in saveData.Item, not its position
                        // among the rows shown; the handlers receive the row object itself.
                        row.name = "" + i;
                        row.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Item" + saveData.Item[i].Name, typeof(Sprite)) as Sprite;
                        // row is declared inside the loop, so each listener captures its own row.
                        row.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate () { ItemDescription(row.gameObject); });
                        row.transform.GetChild(1).GetComponent<Text>().text = ciname(saveData.Item[i].Name);
                        row.transform.GetChild(2).GetComponent<Text>().text = "" + saveData.Item[i].Num;
                        row.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate () { ItemSell(row.gameObject); });
                        row.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(delegate () { ItemUse(row.gameObject); });
                    }
                }
            }
        }
        else if (MapName == "equip")
        {
            // Equipment has no count filter: every piece of a wanted Kind is listed, equipped or
            // not.
            for (int i = 0; i < saveData.Equip.Count; i++)
            {
                for (int j = 0; j < str.Count; j++)
                {
                    if (saveData.Equip[i].Kind == str[j])
                    {
                        GameObject prefab = (GameObject)Resources.Load("Equip", typeof(GameObject));
                        GameObject row = Instantiate(prefab, Tmp.transform.GetChild(1).GetChild(0));
                        row.name = "" + i;
                        row.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Equip" + saveData.Equip[i].Name, typeof(Sprite)) as Sprite;
                        row.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate () { EquipDescription(row.gameObject); });
                        row.transform.GetChild(1).GetComponent<Text>().text = (cename(i));
                        // used records whether index i appears in Character.Equip; it decides the
                        // action button's label, its handler and whether selling is offered.
                        bool used = false;
                        row.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(delegate () { EquipSell(row.gameObject); });
                        for (int x = 0; x < saveData.Character.Equip.Count; x++)
                        {
                            if (saveData.Character.Equip[x] == i)
                            {
                                // An equipped piece hides the sell button at child 2 and turns
                                // child 3 into 卸下, wired to EquipUnUse.
                                row.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "卸下";
                                row.transform.GetChild(2).gameObject.SetActive(false);
                                row.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate () { EquipUnUse(row.gameObject); });
                                used = true;
                            }
                        }
                        // An unequipped piece shows the sell button and gets 装备 wired to EquipUse.
                        if (used == false)
                        {
                            row.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "装备";
                            row.transform.GetChild(2).gameObject.SetActive(true);
                            row.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate () { EquipUse(row.gameObject); });
                        }
                    }
                }
            }
        }
        else if (MapName == "book")
        {
            // Books are not filtered by str: every saved book gets a row, whatever label was
            // passed.
            for (int i = 0; i < saveData.Book.Count; i++)
            {
                GameObject prefab = (GameObject)Resources.Load("Book", typeof(GameObject));
                GameObject row = Instantiate(prefab, Tmp.transform.GetChild(1).GetChild(0));
                row.name = "" + i;
                row.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Book" + saveData.Book[i].Name, typeof(Sprite)) as Sprite;
                row.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate () { BookDescription(row.gameObject); });
                row.transform.GetChild(1).GetComponent<Text>().text = cbname(saveData.Book[i].Name);
                // Use holds one cost per level step. With Level 2 and five entries the row shows
                // 等级：2/5 and the cost Use[2]; at Level 5 no further cost exists, so the max-level
                // line is shown instead.
                if (saveData.Book[i].Level < saveData.Book[i].Use.Length)
                {
                    row.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Book[i].Level + "/" + saveData.Book[i].Use.Length + "\n花费：" + saveData.Book[i].Use[saveData.Book[i].Level];
                }
                else
                {
                    row.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Book[i].Level + "/" + saveData.Book[i].Use.Length + "\n已满级";
                }
                // The upgrade button is wired whether or not the book is at max level.
                row.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "升级";
                row.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate () { BookUse(row.gameObject); });
            }
        }
        else if (MapName == "skill")
        {
            for (int i = 0; i < saveData.Skill.Count; i++)
            {
                for (int j = 0; j < str.Count; j++)
                {
                    if (saveData.Skill[i].Kind == str[j])
                    {
                        GameObject prefab = (GameObject)Resources.Load("Skill", typeof(GameObject));
                        GameObject row = Instantiate(prefab, Tmp.transform.GetChild(1).GetChild(0));
                        row.name = "" + i;
                        row.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Skill" + saveData.Skill[i].Name, typeof(Sprite)) as Sprite;
                        row.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate () { SkillDescription(row.gameObject); });
                        row.transform.GetChild(1).GetComponent<Text>().text = csname(saveData.Skill[i].Name);
                        // The skill's level is shown against the length of Needuse as its maximum.
                        row.transform.GetChild(2).GetComponent<Text>().text = "等级：" + saveData.Skill[i].Level + "/" + saveData.Skill[i].Needuse.Length;
                        bool have = false;
                        // Character.Skill holds indexes into saveData.Skill; a match turns the
                        // button into 卸下 with SkillUnUse, and otherwise it becomes 装备 with
                        // SkillUse.
                        for (int k = 0; k < saveData.Character.Skill.Count; k++)
                        {
                            if (saveData.Character.Skill[k] == i)
                            {
                                row.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "卸下";
                                row.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate () { SkillUnUse(row.gameObject); });
                                have = true;
                            }
                        }
                        if (have == false)
                        {
                            row.transform.GetChild(3).GetChild(0).GetComponent<Text>().text = "装备";
                            row.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(delegate () { SkillUse(row.gameObject); });
                        }
                    }
                }
            }
        }
        else if (MapName == "mission")
        {
            for (int i = 0; i < saveData.Mission.Count; i++)
            {
                for (int j = 0; j < str.Count; j++)
                {
                    // Missions are picked by a State equal to the label, 进行中 or 已完成.
                    if (saveData.Mission[i].State == str[j])
                    {
                        GameObject prefab = (GameObject)Resources.Load("Mission", typeof(GameObject));
                        GameObject row = Instantiate(prefab, Tmp.transform.GetChild(1).GetChild(0));
                        row.name = "" + i;
                        row.transform.GetChild(0).GetComponent<Text>().text = "任务：" + saveData.Mission[i].Name;
                        string color = string.Empty;
                        // Kind picks the rich-text color: 主线任务 orange, 支线任务 green, and any other
                        // kind blue.
                        if (saveData.Mission[i].Kind == "主线任务")
                        {
                            color = "orange";
                        }
                        else if (saveData.Mission[i].Kind == "支线任务")
                        {
                            color = "green";
                        }
                        else
                        {
                            color = "blue";
                        }
                        row.transform.GetChild(1).GetComponent<Text>().text = "<color=" + color + ">" + saveData.Mission[i].Kind + "</color>";
                        // Step indexes Target, so the row shows the goal for the mission's present
                        // step.
                        row.transform.GetChild(2).GetComponent<Text>().text = "当前目标：" + saveData.Mission[i].Target[saveData.Mission[i].Step];
                        string reward = string.Empty;
                        // Rewards are appended with a leading space each. Price acts as a reward
                        // type code from 0 to 7, and any other value adds nothing.
                        for (int k = 0; k < saveData.Mission[i].Reward.Count; k++)
                        {
                            switch (saveData.Mission[i].Reward[k].Price)
                            {
                                case 0:
                                    // Type 0 is an item, colored by its gameData Rarity (looked up
                                    // by name through WhatItem) and shown as name*Num.
                                    reward += " <color=" + gameData.Item[WhatItem(saveData.Mission[i].Reward[k].Name)].Rarity + ">" + saveData.Mission[i].Reward[k].Name + "</color>*" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 1:
                                    // Type 1 uses Num to index the Rarity array for the color
                                    // rather than as a count, and always shows a count of 1.
                                    reward += " <color=" + Rarity[saveData.Mission[i].Reward[k].Num] + ">" + saveData.Mission[i].Reward[k].Name + "</color>*1";
                                    break;
                                case 2:
                                    // Type 2 is a book, colored by its gameData Rarity and looked
                                    // up through WhatBook.
                                    reward += " 秘籍：<color=" + gameData.Book[WhatBook(saveData.Mission[i].Reward[k].Name)].Rarity + ">" + saveData.Mission[i].Reward[k].Name + "</color>";
                                    break;
                                case 3:
                                    reward += " 金钱+" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 4:
                                    reward += " 声望+" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 5:
                                    // The sign goes into the text: Num 3 gives 善恶+3 and Num -2
                                    // gives 善恶-2, while Num 0 takes the else branch and gives
                                    // 善恶-0.
                                    if (saveData.Mission[i].Reward[k].Num > 0)
                                    {
                                        reward += " 善恶+" + saveData.Mission[i].Reward[k].Num;
                                    }
                                    else
                                    {
                                        reward += " 善恶-" + (-saveData.Mission[i].Reward[k].Num);
                                    }
                                    break;
                                case 6:
                                    // Type 6 is goodwill with an NPC taken from saveData, colored
                                    // by that NPC's Rarity.
                                    reward += " <color=" + saveData.Npc[WhatNpc(saveData.Mission[i].Reward[k].Name)].Rarity + ">" + saveData.Mission[i].Reward[k].Name + "</color>好感*" + saveData.Mission[i].Reward[k].Num;
                                    break;
                                case 7:
                                    reward += " 经验+" + saveData.Mission[i].Reward[k].Num;
                                    break;
                            }
                        }
                        row.transform.GetChild(3).GetComponent<Text>().text = "任务奖励：" + reward;
                    }
                }
            }
        }
        else if (MapName == "market")
        {
            // The market panel's content follows presentpanel set at the top: 商品 lists market
            // goods, and any other label lists the depot.
            if (presentpanel == "商品")
            {
                for (int i = 0; i < saveData.MarketGoods.Count; i++)
                {
                    GameObject prefab = (GameObject)Resources.Load("DepotGoods", typeof(GameObject));
                    // Both market lists use the DepotGoods prefab and go under Tmp's child 0/0,
                    // unlike the other lists, which use child 1/0.
                    GameObject goods = Instantiate(prefab, Tmp.transform.GetChild(0).GetChild(0));
                    // Market rows are named Market plus their index in saveData.MarketGoods.
                    goods.name = "Market" + i;
                    goods.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Goods" + saveData.MarketGoods[i].Name, typeof(Sprite)) as Sprite;
                    goods.transform.GetChild(1).GetComponent<Text>().text = "名字：" + saveData.MarketGoods[i].Name;
                    // For market goods Num is the current price; the base price is the Num of the
                    // same-named entry in gameData.Goods.
                    goods.transform.GetChild(2).GetComponent<Text>().text = "价格：" + saveData.MarketGoods[i].Num;
                    // Goods with no same-named entry in gameData keep the prefab's own text at
                    // child 3.
                    for (int j = 0; j < gameData.Goods.Count; j++)
                    {
                        if (saveData.MarketGoods[i].Name == gameData.Goods[j].Name)
                        {
                            if (saveData.MarketGoods[i].Num >= gameData.Goods[j].Num)
                            {
                                // The change is a percentage of the base price. A price of 120 on
                                // a base of 100 gives +20.00 in orange, and a price of 80 gives
                                // -20.00 in red; an equal price takes this branch and shows +0.00.
                                goods.transform.GetChild(3).GetComponent<Text>().text = "+<color=orange>" + string.Format("{0:f2}", ((float)(saveData.MarketGoods[i].Num - gameData.Goods[j].Num) / gameData.Goods[j].Num) * 100) + "</color>%";
                            }
                            else if (saveData.MarketGoods[i].Num < gameData.Goods[j].Num)
                            {
                                goods.transform.GetChild(3).GetComponent<Text>().text = "-<color=red>" + string.Format("{0:f2}", ((float)(gameData.Goods[j].Num - saveData.MarketGoods[i].Num) / gameData.Goods[j].Num) * 100) + "</color>%";
                            }
                        }
                    }
                    // The whole row is the button, and UseAction receives the row object.
                    goods.GetComponent<Button>().onClick.AddListener(delegate () { UseAction(goods.gameObject); });
                }
            }
            else
            {
                for (int i = 0; i < saveData.DepotGoods.Count; i++)
                {
                    GameObject prefab = (GameObject)Resources.Load("DepotGoods", typeof(GameObject));
                    GameObject goods = Instantiate(prefab, Tmp.transform.GetChild(0).GetChild(0));
                    goods.name = "Depot" + saveData.DepotGoods[i].Name;
                    goods.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load("Goods" + saveData.DepotGoods[i].Name, typeof(Sprite)) as Sprite;
                    goods.transform.GetChild(1).GetComponent<Text>().text = "名字：" + saveData.DepotGoods[i].Name;
                    // Depot rows are named Depot plus the goods' name and show Price and Num
                    // separately, while market rows use Num as the price.
                    goods.transform.GetChild(2).GetComponent<Text>().text = "价格：" + saveData.DepotGoods[i].Price;
                    goods.transform.GetChild(3).GetComponent<Text>().text = "数量：" + saveData.DepotGoods[i].Num;
                    goods.GetComponent<Button>().onClick.AddListener(delegate () { UseAction(goods.gameObject); });
                }
            }
        }
    }
}
