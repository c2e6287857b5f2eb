/*
 * Handles player actions on inventory entries: selling items and equipment, using items for stat,
 * buff or money effects, opening letters, renaming, and equipping or unequipping gear. A clicked
 * entry's GameObject name holds its index into saveData.Item or saveData.Equip.
 * saveData.Character.Equip stores indices into saveData.Equip, so any removal from saveData.Equip
 * must shift the higher stored indices down by one. Selling takes two steps: sellindex is set when
 * PanelSell opens, and the confirm methods read it back. The paths that change the inventory end
 * with CreateItem(presentpanel) to rebuild the shown list, and random rewards arrive from
 * coroutines one second after the item is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public partial class GameManager : MonoBehaviour {

    /// <summary>
    /// Sells the chosen quantity of saveData.Item[sellindex], taken from the slider under
    /// PanelSell's child 1. A slider value of 0 only shows a prompt and leaves the panel open.
    /// </summary>
    public void ItemSellConfim() {
        if (PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value != 0) {
            // The payout is slider value times Sellprice, truncated to int: a slider at 3 with a
            // Sellprice of 20 adds 60. It is computed before AddItem changes the item list, so the
            // price still comes from the entry being sold.
            AddMoney((int)(PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value * saveData.Item[sellindex].Sellprice));
            // A negative count removes that many units of the item, looked up by name.
            AddItem(saveData.Item[sellindex].Name, -(int)PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value);
            PanelSell.SetActive(false);
            CreateItem(presentpanel);
        }
        else {
            InfoShow("请选择数量！");
        }
    }

    /// <summary>
    /// Sells in one pass every unequipped equipment piece whose Rarity matches the rarity dropdown
    /// exactly and whose Level is at or below the level dropdown's cap. The money is added once,
    /// after the loop.
    /// </summary>
    public void EquipSellAll() {
        int maxlevel = 0;
        string rarity = string.Empty;
        int addmoney = 0;
        // Maps dropdown positions 0–5 to rarity strings. Any other value leaves rarity empty, so
        // nothing matches and nothing is sold.
        switch (equipsellrarity.value) {
            case 0:
                rarity = "white";
                break;
            case 1:
                rarity = "lime";
                break;
            case 2:
                rarity = "cyan";
                break;
            case 3:
                rarity = "purple";
                break;
            case 4:
                rarity = "red";
                break;
            case 5:
                rarity = "orange";
                break;
        }
        // Position 0 means a cap of 100, and positions 1–5 cap at 10, 20, 30, 40 and 50. Any other
        // value leaves the cap at 0.
        switch (equipselllevel.value) {
            case 0:
                maxlevel = 100;
                break;
            case 1:
                maxlevel = 10;
                break;
            case 2:
                maxlevel = 20;
                break;
            case 3:
                maxlevel = 30;
                break;
            case 4:
                maxlevel = 40;
                break;
            case 5:
                maxlevel = 50;
                break;
        }
        for (int a = 0; a < saveData.Equip.Count; a++) {
            bool outequip = true;
            // A piece counts as equipped if any entry of Character.Equip holds its index. That
            // list is renumbered during this loop, so the check stays correct after earlier
            // removals.
            for (int b = 0; b < saveData.Character.Equip.Count; b++) {
                if (saveData.Character.Equip[b] == a) {
                    outequip = false;
                }
            }
            if (outequip && saveData.Equip[a].Rarity == rarity && saveData.Equip[a].Level <= maxlevel) {
                addmoney += saveData.Equip[a].Sellprice;
                // Every equipped index above the removed one drops by one so it keeps pointing at
                // the same piece. For example, equipped {2, 5} becomes {2, 4} when index 3 is
                // sold.
                for (int c = 0; c < saveData.Character.Equip.Count; c++) {
                    if (saveData.Character.Equip[c] > a) {
                        saveData.Character.Equip[c]--;
                    }
                }
                saveData.Equip.RemoveAt(a);
                // RemoveAt shifts the next piece into slot a, so stepping back one re-examines
                // that slot instead of skipping it.
                a--;
            }
        }
        AddMoney(addmoney);
        CreateItem(presentpanel);
    }

    /// <summary>
    /// Opens PanelSell in equipment mode. The quantity section (child 1) is hidden and the price
    /// section (child 2) shows the single piece's Sellprice, and sellindex is stored for
    /// EquipSellConfim.
    /// </summary>
    void EquipSell(GameObject obj) {
        sellindex = int.Parse(obj.name);
        PanelSell.SetActive(true);
        PanelSell.transform.GetChild(1).gameObject.SetActive(false);
        PanelSell.transform.GetChild(2).gameObject.SetActive(true);
        PanelSell.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = "价格：" + saveData.Equip[sellindex].Sellprice;
    }

    /// <summary>
    /// Pays the Sellprice, renumbers equipped indices above sellindex, then removes the piece. The
    /// price must be read before RemoveAt, because after it sellindex refers to the next piece.
    /// </summary>
    public void EquipSellConfim() {
        AddMoney(saveData.Equip[sellindex].Sellprice);
        for (int a = 0; a < saveData.Character.Equip.Count; a++) {
            if (saveData.Character.Equip[a] > sellindex) {
                saveData.Character.Equip[a]--;
            }
        }
        saveData.Equip.RemoveAt(sellindex);
        PanelSell.SetActive(false);
        CreateItem(presentpanel);
    }

    /// <summary>
    /// Chooses behavior by the item's Kind. Only the final branch consumes the item. The other
    /// kinds either open the letter panel or show a message and keep the item.
    /// </summary>
    void ItemUse(GameObject obj) {
        if (saveData.Item[int.Parse(obj.name)].Kind == "书信") {
            PanelLetter.SetActive(true);
            // A placeholder text is shown at once. WatchBook later replaces it with the loaded
            // letter text.
            PanelLetter.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "<size=70>Loading……\n加载中……</size>";
            StartCoroutine(WatchBook(saveData.Item[int.Parse(obj.name)].Name));
        } else if (saveData.Item[int.Parse(obj.name)].Kind == "丹药") {
            InfoShow("只能在战斗中使用！");
        } else if (saveData.Item[int.Parse(obj.name)].Kind == "礼物") {
            InfoShow("只能在送礼中使用！");
        } else if (saveData.Item[int.Parse(obj.name)].Kind == "材料") {
            // Material messages are chosen by substring in Effect, checked in this order. An
            // Effect containing two of these words gets the first matching message.
            if (saveData.Item[int.Parse(obj.name)].Effect.Contains("打造")) {
                InfoShow("打造材料，不可使用！");
            } else if (saveData.Item[int.Parse(obj.name)].Effect.Contains("炼药")) {
                InfoShow("炼药材料，不可使用！");
            } else if (saveData.Item[int.Parse(obj.name)].Effect.Contains("烹饪")) {
                InfoShow("烹饪材料，不可使用！");
            } else {
                InfoShow("不可使用！");
            }
        } else if (saveData.Item[int.Parse(obj.name)].Kind == "事件") {
            InfoShow("不可使用！");
        } else {   //道具
            // Effects are keyed by the exact item name, and a name with no case does nothing here
            // but is still consumed below. Hp and Mp are raised without a cap in this method.
            // Unity's int Random.Range excludes its max, so Random.Range(1, 4) gives 1–3 and
            // Random.Range(1, 1) gives 1.
            switch (saveData.Item[int.Parse(obj.name)].Name) {
                case "吃剩下的包子":
                    saveData.Character.Hp += 500;
                    AddBuff("伤食", 1f, 5);
                    break;
                case "咸鱼干":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.05f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.05f;
                    // Adds 1 to 3 levels of 异味.
                    AddBuff("异味", 1f, Random.Range(1, 4));
                    break;
                case "锅巴":
                    saveData.Character.Hp += 100;
                    AddBuff("饱腹", 0.25f, Random.Range(1, 1));
                    AddBuff("伤食", 0.25f, Random.Range(1, 1));
                    break;
                case "点心":
                    saveData.Character.Mp += 100;
                    AddBuff("暖胃", 0.25f, Random.Range(1, 1));
                    AddBuff("伤食", 0.25f, Random.Range(1, 1));
                    break;
                case "火腿":
                    saveData.Character.Hp += 500;
                    AddBuff("饱腹", 0.5f, Random.Range(1, 3));
                    AddBuff("伤食", 0.5f, Random.Range(1, 3));
                    break;
                case "米粥":
                    saveData.Character.Mp += 500;
                    AddBuff("暖胃", 0.5f, Random.Range(1, 3));
                    AddBuff("伤食", 0.5f, Random.Range(1, 3));
                    break;
                case "酱肉包子":
                    saveData.Character.Hp += 1500;
                    // The inner range gives 2 or 3, and the outer range then gives 1, or 1–2. So 1
                    // level comes with probability 3/4 and 2 levels with 1/4.
                    AddBuff("饱腹", 1f, Random.Range(1, Random.Range(2, 4)));
                    AddBuff("伤食", 1f, Random.Range(1, Random.Range(2, 4)));
                    break;
                case "蛋炒饭":
                    saveData.Character.Mp += 1500;
                    AddBuff("暖胃", 1f, Random.Range(1, Random.Range(2, 4)));
                    AddBuff("伤食", 1f, Random.Range(1, Random.Range(2, 4)));
                    break;
                case "海鲜大杂烩":
                    AddBuff("饱腹", 1f, Random.Range(1, 3));
                    AddBuff("暖胃", 1f, Random.Range(1, 3));
                    AddBuff("焕发", 1f, Random.Range(1, 3));
                    break;
                case "臭豆腐":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.1f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.1f;
                    AddBuff("异味", 1f, Random.Range(2, 6));
                    break;
                case "炒面":
                    saveData.Character.Hp += 5000;
                    AddBuff("饱腹", 1f, Random.Range(2, 4));
                    break;
                case "珍珠翡翠白玉汤":
                    saveData.Character.Mp += 5000;
                    AddBuff("暖胃", 1f, Random.Range(2, 4));
                    break;
                case "狗不理包子":
                    saveData.Character.Hp += 10000;
                    AddBuff("饱腹", 1f, Random.Range(2, 4));
                    AddBuff("焕发", 1f, Random.Range(2, 4));
                    break;
                case "地三鲜":
                    saveData.Character.Mp += 10000;
                    AddBuff("暖胃", 1f, Random.Range(2, 4));
                    AddBuff("焕发", 1f, Random.Range(2, 4));
                    break;
                case "红烧肉":
                    saveData.Character.Hp += 10000;
                    saveData.Character.Mp += 10000;
                    break;
                case "烤腰子":
                    AddBuff("足劲", 1f, Random.Range(3, 6));
                    break;
                case "叫花鸡":
                    AddBuff("饱腹", 1f, 5);
                    AddBuff("暖胃", 1f, 5);
                    break;
                case "麻婆豆腐":
                    AddBuff("焕发", 1f, Random.Range(3, 6));
                    break;
                case "鱼汤":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.15f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.15f;
                    // No layer argument, so AddBuff adds its default of 1 level.
                    AddBuff("异味", 1f);
                    break;
                case "四喜丸子":
                    saveData.Character.Hp += 20000;
                    AddBuff("饱腹", 1f, 3);
                    break;
                case "烤鸭":
                    saveData.Character.Mp += 20000;
                    AddBuff("暖胃", 1f, 3);
                    break;
                case "年年有余":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.25f;
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.25f;
                    AddBuff("饱腹", 1f, 2);
                    AddBuff("暖胃", 1f, 2);
                    AddBuff("足劲", 1f, 2);
                    AddBuff("焕发", 1f, 2);
                    break;
                case "佛跳墙":
                    saveData.Character.Hp += saveData.Character.Hplimit * 0.5f;
                    AddBuff("饱腹", 1f, 3);
                    AddBuff("暖胃", 1f, 3);
                    AddBuff("足劲", 1f, 3);
                    AddBuff("焕发", 1f, 3);
                    break;
                case "玉笛谁家听落梅":
                    saveData.Character.Mp += saveData.Character.Mplimit * 0.5f;
                    AddBuff("饱腹", 1f, 3);
                    AddBuff("暖胃", 1f, 3);
                    AddBuff("足劲", 1f, 3);
                    AddBuff("焕发", 1f, 3);
                    break;
                case "妈妈做的菜":
                    AddBuff("饱腹", 1f, 5);
                    AddBuff("暖胃", 1f, 5);
                    AddBuff("足劲", 1f, 5);
                    AddBuff("焕发", 1f, 5);
                    AddBuff("醒神", 1f, 5);
                    break;
                case "大麦茶":
                    saveData.Character.Hplimit += 1;
                    saveData.Character.Mplimit += 1;
                    AddBuff("醒神", 0.1f, 1);
                    break;
                case "花茶":
                    saveData.Character.Hplimit += 2;
                    AddBuff("醒神", 1f, 1);
                    break;
                case "铁观音":
                    saveData.Character.Mplimit += 2;
                    AddBuff("醒神", 1f, 1);
                    break;
                case "碧螺春":
                    saveData.Character.Hplimit += 3;
                    saveData.Character.Mplimit += 3;
                    AddBuff("醒神", 1f, 2);
                    break;
                case "龙井茶":
                    saveData.Character.Hplimit += 4;
                    saveData.Character.Mplimit += 4;
                    AddBuff("醒神", 1f, 3);
                    break;
                case "毛尖茶":
                    saveData.Character.Hplimit += 5;
                    saveData.Character.Mplimit += 5;
                    AddBuff("醒神", 1f, 4);
                    break;
                case "大红袍":
                    saveData.Character.Hplimit += 10;
                    saveData.Character.Mplimit += 10;
                    AddBuff("醒神", 1f, 5);
                    break;
                case "米酒":
                    AddBuff("醉酒", 1f, Random.Range(1, 3));
                    // A 25% chance of one level of 焕发, on top of 1–2 levels of 醉酒.
                    AddBuff("焕发", 0.25f);
                    break;
                case "汾酒":
                    AddBuff("醉酒", 1f, Random.Range(1, 3));
                    AddBuff("足劲", 0.25f);
                    break;
                case "杜康酒":
                    AddBuff("醉酒", 1f, Random.Range(1, 4));
                    AddBuff("焕发", 0.75f);
                    break;
                case "老白干":
                    AddBuff("醉酒", 1f, Random.Range(3, 5));
                    break;
                case "桃花酿":
                    AddBuff("醉酒", 1f, Random.Range(3, 6));
                    AddBuff("足劲", 1f);
                    AddBuff("焕发", 1f);
                    break;
                case "竹叶青":
                    AddBuff("醉酒", 1f, 4);
                    AddBuff("足劲", 1f, 2);
                    AddBuff("焕发", 1f, 2);
                    break;
                case "茅台酒":
                    AddBuff("醉酒", 1f, 5);
                    AddBuff("足劲", 1f, 3);
                    AddBuff("焕发", 1f, 3);
                    break;
                case "猴儿酒":
                    saveData.Character.Attack += 250;
                    AddBuff("醉酒", 1f, 10);
                    AddBuff("足劲", 1f, 10);
                    break;
                case "地瓜干":
                    saveData.Character.Hplimit += 25;
                    saveData.Character.Mplimit += 25;
                    break;
                case "海参":
                    saveData.Character.Hplimit += 25;
                    break;
                case "鲍鱼":
                    saveData.Character.Mplimit += 25;
                    break;
                case "大蟠桃":
                    saveData.Character.Hplimit += 100;
                    break;
                case "千年人参":
                    saveData.Character.Hplimit += 200;
                    break;
                case "莽牯朱蛤":
                    saveData.Character.Du += 100;
                    break;
                case "千年灵芝":
                    saveData.Character.Hplimit += 500;
                    break;
                case "天山雪莲":
                    saveData.Character.Mplimit += 500;
                    break;
                case "瘪瘪的钱包":
                    // The item is consumed immediately below, while RandomMoney pays out one
                    // second later.
                    OnProcess("翻钱中，勿扰", 1f);
                    StartCoroutine(RandomMoney(0));
                    break;
                case "鼓鼓的钱包":
                    OnProcess("翻钱中，勿扰", 1f);
                    StartCoroutine(RandomMoney(1));
                    break;
                case "瘪瘪的包裹":
                    Instance.OnProcess("翻东西中", 1f);
                    StartCoroutine(RandomItem(0));
                    break;
                case "鼓鼓的包裹":
                    Instance.OnProcess("翻东西中", 1f);
                    StartCoroutine(RandomItem(1));
                    break;
                case "彩票":
                    OnProcess("开奖中，勿扰", 1f);
                    StartCoroutine(RandomMoney(2));
                    break;
                case "刮刮乐":
                    OnProcess("刮奖中，勿扰", 1f);
                    StartCoroutine(RandomMoney(3));
                    break;
                case "改名卡":
                    // Only opens the rename panel. The card is consumed here even if no new name
                    // is confirmed.
                    GaiMingShow();
                    break;
                case "咖啡":
                    saveData.SaveNum[3] += 50;
                    break;
                case "运动饮料":
                    saveData.SaveNum[3] += 100;
                    break;
            }
            // SaveNum[3] is capped at 200 after every consumable use, not only after the two cases
            // that raise it.
            if (saveData.SaveNum[3] > 200) {
                saveData.SaveNum[3] = 200;
            }
            // Removes one unit by name, then rebuilds the list for the current panel.
            AddItem(saveData.Item[int.Parse(obj.name)].Name, -1);
            CreateItem(presentpanel);
        }
    }

    /// <summary>
    /// Toggles the rename panel and clears the input each time, so reopening starts empty.
    /// </summary>
    void GaiMingShow() {
        PanelGaiMing.SetActive(!PanelGaiMing.activeInHierarchy);
        GaiMingText.text = string.Empty;
    }

    /// <summary>
    /// An empty input only prompts. Otherwise the name is set and GaiMingShow is called again,
    /// which closes the open panel.
    /// </summary>
    public void GaiMingConfim() {
        if (GaiMingText.text != string.Empty) {
            saveData.Character.Name = GaiMingText.text;
            GaiMingShow();
        } else {
            InfoShow("请输入名字！");
        }
    }

    /// <summary>
    /// Waits one second, then adds money drawn by kind. 0 and 1 use nested ranges, 2 and 3 use
    /// tiered odds, and any other kind adds 0.
    /// </summary>
    IEnumerator RandomMoney(int kind) {
        yield return new WaitForSeconds(1);
        int addnum = 0;
        switch (kind) {
            case 0:
                // The nested ranges skew low. The innermost value is 500–752 and bounds the middle
                // value of 250 up to that minus 1, which in turn bounds the result of 20 up to
                // that minus 1. If the inner draw is 600 and the middle draw 400, the result is
                // 20–399, and the result never exceeds 750.
                addnum = Random.Range(20, Random.Range(250, Random.Range(500, 753)));
                break;
            case 1:
                addnum = Random.Range(100, Random.Range(500, Random.Range(1000, 2503)));
                break;
            case 2:
                // The thresholds are cumulative, so each tier's odds are the gap to the previous
                // one: 5,000,000 at 0.005%, 500,000 at 0.045%, 50,000 at 0.05%, 5,000 at 4.9%, 100
                // at 30%, and 0 for the remaining 65%.
                float ran1 = Random.Range(0f, 1f);
                if (ran1 < 0.00005f) {
                    addnum = 5000000;
                } else if (ran1 < 0.0005f) {
                    addnum = 500000;
                } else if (ran1 < 0.001f) {
                    addnum = 50000;
                } else if (ran1 < 0.05f) {
                    addnum = 5000;
                } else if (ran1 < 0.35f) {
                    addnum = 100;
                }
                break;
            case 3:
                // Cumulative tiers: 50,000 at 0.1%, 10,000 at 0.9%, 5,000 at 4%, 1,000 at 5%, 500
                // at 10%, 100 at 40%, and nothing for the remaining 40%.
                float ran2 = Random.Range(0f, 1f);
                if (ran2 < 0.001f) {
                    addnum = 50000;
                } else if (ran2 < 0.01f) {
                    addnum = 10000;
                } else if (ran2 < 0.05f) {
                    addnum = 5000;
                } else if (ran2 < 0.1f) {
                    addnum = 1000;
                } else if (ran2 < 0.2f) {
                    addnum = 500;
                } else if (ran2 < 0.6f) {
                    addnum = 100;
                }
                break;
        }
        AddMoney(addnum);
    }

    /// <summary>
    /// After a one-second wait, grants random items from the game catalog (gameData), not from the
    /// save.
    /// </summary>
    IEnumerator RandomItem(int kind) {
        yield return new WaitForSeconds(1);
        int index = 0;
        List<int> tmp = new List<int>();
        for (int a = 0; a < gameData.Item.Count; a++) {
            // The pool holds catalog indices of every item that is not of kind 事件 or 书信 and has a
            // Buyprice of at most 3000.
            if (gameData.Item[a].Kind != "事件" && gameData.Item[a].Kind != "书信" && gameData.Item[a].Buyprice <= 3000) {
                tmp.Add(a);
            }
        }
        int randomnum = 0;
        switch (kind) {
            case 0:
                // Kind 0 gives 0–2 items, so it can come up empty. Kind 1 gives 1–3 items, so it
                // always grants something.
                randomnum = Random.Range(0, 3);
                break;
            case 1:
                randomnum = Random.Range(1, 4);
                break;
        }
        if (randomnum == 0) {
            InfoShow("包裹里空空如也……");
        } else {
            for (int a = 0; a < randomnum; a++) {
                // Each draw picks uniformly from the whole pool with replacement, so the same item
                // can be granted more than once.
                index = tmp[Random.Range(0, tmp.Count)];
                AddItem(gameData.Item[index].Name, 1);
            }
            CreateItem(presentpanel);
        }
    }

    /// <summary>
    /// Rolls once against rate (1 means nearly always, 0.25 means one chance in four). On success
    /// it adds layer to the Level of every state whose Name equals the given name. If the character
    /// has no such state, nothing changes.
    /// </summary>
    void AddBuff(string a, float rate, int layer = 1) {
        if (Random.Range(0f, 1f) < rate) {
            for (int b = 0; b < saveData.Character.State.Count; b++) {
                if (saveData.Character.State[b].Name == a) {
                    saveData.Character.State[b].Level += layer;
                }
            }
        }
    }

    /// <summary>
    /// Loads a text file named after the item from the path folder, yielding until each frame ends
    /// until the request is done. The loaded text then replaces the loading message, and the
    /// request is disposed.
    /// </summary>
    IEnumerator WatchBook(string a) {
        WWW www = new WWW(path + "/" + a + ".txt");
        while (!www.isDone) {
            yield return new WaitForEndOfFrame();
        }
        PanelLetter.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = www.text;
        www.Dispose();
    }

    /// <summary>
    /// Equips the clicked piece only if no equipped piece has a Kind equal to presentpanel. Then it
    /// checks the level and skill limits, and on success adds the piece's stat bonuses to the
    /// character.
    /// </summary>
    void EquipUse(GameObject obj) {
        bool outequip = true;
        for (int b = 0; b < saveData.Character.Equip.Count; b++) {
            if (saveData.Equip[saveData.Character.Equip[b]].Kind == presentpanel) {
                outequip = false;
            }
        }
        if (outequip) {
            // 0 means allowed, 1 means the level is too low, and 2 means a skill requirement
            // failed. The level check wins, because the skill limits are only checked when the
            // level passes.
            int islimit = 0;
            if (saveData.Equip[int.Parse(obj.name)].Level > saveData.Character.Level) {
                islimit = 1;
            } else {
                for (int b = 0; b < saveData.Equip[int.Parse(obj.name)].Limit.Count; b++) {
                    // Each limit name is compared with the matching character skill value, and the
                    // piece fails if the skill is below Num. Limit names not listed here are
                    // ignored.
                    switch (saveData.Equip[int.Parse(obj.name)].Limit[b].Name) {
                        case "拳掌":
                            if (saveData.Character.Quan < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                        case "刀剑":
                            if (saveData.Character.Dao < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                        case "棍棒":
                            if (saveData.Character.Gun < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                        case "暗器":
                            if (saveData.Character.Anqi < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                        case "内功":
                            if (saveData.Character.Nei < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                        case "医术":
                            if (saveData.Character.Yi < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                        case "毒术":
                            if (saveData.Character.Du < saveData.Equip[int.Parse(obj.name)].Limit[b].Num) {
                                islimit = 2;
                            }
                            break;
                    }
                }
            }
            if (islimit == 1) {
                InfoShow("等级不足，无法装备！");
            } else if (islimit == 2) {
                InfoShow("不满足装备要求！");
            } else {
                // The index is recorded before the bonuses are applied. EquipUnUse removes it and
                // subtracts the same bonuses.
                saveData.Character.Equip.Add(int.Parse(obj.name));
                // Inherent[b] is a stat code paired by position with Innum[b]: 0 is Hplimit, 1
                // Mplimit, 2 Attack, 3 Defend, 4 Speed. Other codes are skipped. Addition and
                // Addnum below follow the same pairing.
                for (int b = 0; b < saveData.Equip[int.Parse(obj.name)].Inherent.Count; b++) {
                    switch (saveData.Equip[int.Parse(obj.name)].Inherent[b]) {
                        case 0:
                            saveData.Character.Hplimit += saveData.Equip[int.Parse(obj.name)].Innum[b];
                            break;
                        case 1:
                            saveData.Character.Mplimit += saveData.Equip[int.Parse(obj.name)].Innum[b];
                            break;
                        case 2:
                            saveData.Character.Attack += saveData.Equip[int.Parse(obj.name)].Innum[b];
                            break;
                        case 3:
                            saveData.Character.Defend += saveData.Equip[int.Parse(obj.name)].Innum[b];
                            break;
                        case 4:
                            saveData.Character.Speed += saveData.Equip[int.Parse(obj.name)].Innum[b];
                            break;
                    }
                }
                for (int b = 0; b < saveData.Equip[int.Parse(obj.name)].Addition.Count; b++) {
                    switch (saveData.Equip[int.Parse(obj.name)].Addition[b]) {
                        case 0:
                            saveData.Character.Hplimit += saveData.Equip[int.Parse(obj.name)].Addnum[b];
                            break;
                        case 1:
                            saveData.Character.Mplimit += saveData.Equip[int.Parse(obj.name)].Addnum[b];
                            break;
                        case 2:
                            saveData.Character.Attack += saveData.Equip[int.Parse(obj.name)].Addnum[b];
                            break;
                        case 3:
                            saveData.Character.Defend += saveData.Equip[int.Parse(obj.name)].Addnum[b];
                            break;
                        case 4:
                            saveData.Character.Speed += saveData.Equip[int.Parse(obj.name)].Addnum[b];
                            break;
                    }
                }

                CreateItem(presentpanel);
            }
        } else {
            InfoShow("该栏位已有装备！");
        }
    }

    /// <summary>
    /// Reverses EquipUse. It drops the index from the equipped list and subtracts the same paired
    /// Inherent/Innum and Addition/Addnum amounts, so equipping then unequipping leaves the stats
    /// unchanged. Any change to the code-to-stat mapping must be made in both methods. Hp and Mp
    /// are not adjusted here when their limits drop.
    /// </summary>
    void EquipUnUse(GameObject obj) {
        saveData.Character.Equip.Remove(int.Parse(obj.name));
        for (int b = 0; b < saveData.Equip[int.Parse(obj.name)].Inherent.Count; b++) {
            switch (saveData.Equip[int.Parse(obj.name)].Inherent[b]) {
                case 0:
                    saveData.Character.Hplimit -= saveData.Equip[int.Parse(obj.name)].Innum[b];
                    break;
                case 1:
                    saveData.Character.Mplimit -= saveData.Equip[int.Parse(obj.name)].Innum[b];
                    break;
                case 2:
                    saveData.Character.Attack -= saveData.Equip[int.Parse(obj.name)].Innum[b];
                    break;
                case 3:
                    saveData.Character.Defend -= saveData.Equip[int.Parse(obj.name)].Innum[b];
                    break;
                case 4:
                    saveData.Character.Speed -= saveData.Equip[int.Parse(obj.name)].Innum[b];
                    break;
            }
        }
        for (int b = 0; b < saveData.Equip[int.Parse(obj.name)].Addition.Count; b++) {
            switch (saveData.Equip[int.Parse(obj.name)].Addition[b]) {
                case 0:
                    saveData.Character.Hplimit -= saveData.Equip[int.Parse(obj.name)].Addnum[b];
                    break;
                case 1:
                    saveData.Character.Mplimit -= saveData.Equip[int.Parse(obj.name)].Addnum[b];
                    break;
                case 2:
                    saveData.Character.Attack -= saveData.Equip[int.Parse(obj.name)].Addnum[b];
                    break;
                case 3:
                    saveData.Character.Defend -= saveData.Equip[int.Parse(obj.name)].Addnum[b];
                    break;
                case 4:
                    saveData.Character.Speed -= saveData.Equip[int.Parse(obj.name)].Addnum[b];
                    break;
            }
        }

        CreateItem(presentpanel);
    }
}
