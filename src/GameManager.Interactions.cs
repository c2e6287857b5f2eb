/*
 * Builds the interaction panels for battle skills, battle items, trading, gifting and stealing,
 * and sends clicks on their grid cells through a small pop-up box to the matching action. ShowUI
 * reads the shared interectname field to pick a panel, then fills it with ItemGrid prefabs whose
 * GameObject name holds a list index. ShowBox, InterectDescription and the trade, gift and steal
 * actions parse that name back to look up an entry. After inventory changes, those actions call
 * ShowUI again to rebuild the grid. The battle methods fill enemys, set candie and isPlot, set
 * battlestate to PREPARE and open PanelBattle; gift, steal and battle read npcname, so it must
 * already name the current NPC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Fungus;


public partial class GameManager : MonoBehaviour
{
    #region 界面类
    /// <summary>
    /// 显示背景界面
    /// </summary>
    void ShowUI()
    {
        // The two battle modes share PanelBuis, while every other mode uses PanelUis. Unity's
        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // walks the old cells and clears them before new ones are added.
        if(interectname=="battleskill"|| interectname == "battleitem") {
            for (int i = 0; i < PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0).childCount; i++) {
                Destroy(PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(i).gameObject);
            }
            PanelBuis.SetActive(true);//显示战斗界面
            if(interectname == "battleskill") {//战斗技能
                PanelBuis.transform.GetChild(1).GetComponent<Text>().text = "技能";
                // saveData.Character.Skill holds indices into saveData.Skill, as the lookups below
                // show.
                for (int i = 0; i < saveData.Character.Skill.Count; i++) {
                    GameObject res = (GameObject)Resources.Load("ItemGrid", typeof(GameObject));
                    GameObject Point = Instantiate(res, PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0));

                    // k ends as the last index in saveData.Skill whose Name matches this skill's
                    // name. The entry itself always matches, so k is never left at its start value
                    // unless that is the index. If names are unique, k equals Character.Skill[i];
                    // for example, Character.Skill[i] = 2 gives k = 2, and that becomes the cell
                    // name.
                    int k = 0;
                    for (int j = 0; j < saveData.Skill.Count; j++) {
                        if (saveData.Skill[j].Name == saveData.Skill[saveData.Character.Skill[i]].Name) {
                            k = j;
                        }
                    }
                    Point.name = "" + k;
                    Point.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = (Sprite)Resources.Load("Skill" + saveData.Skill[saveData.Character.Skill[i]].Name, typeof(Sprite));
                    Point.transform.GetChild(1).GetComponent<Text>().text = csname(saveData.Skill[saveData.Character.Skill[i]].Name);
                    Point.transform.GetChild(2).GetComponent<Text>().text = string.Empty;
                    // With SkillToggle on, one click casts the skill straight away. With it off,
                    // the click opens the view/cast box instead.
                    if (SkillToggle.isOn) {
                        Point.gameObject.GetComponent<Button>().onClick.AddListener(() => { BattleUseSkill(Point.gameObject); });
                    }
                    else {
                        Point.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(Point.gameObject); });
                    }
                }
            }
            else if (interectname == "battleitem") {
                PanelBuis.transform.GetChild(1).GetComponent<Text>().text = "物品";
                // Only healing items (Kind 丹药) with a positive count are listed. The cell name
                // here is the index i into saveData.Item, not into gameData.Item.
                for (int i = 0; i < saveData.Item.Count; i++) {
                    if (saveData.Item[i].Kind == "丹药"&&saveData.Item[i].Num>0) {
                        GameObject res = (GameObject)Resources.Load("ItemGrid", typeof(GameObject));
                        GameObject Point = Instantiate(res, PanelBuis.transform.GetChild(3).GetChild(0).GetChild(0));

                        Point.name = "" + i;
                        Point.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item" + saveData.Item[i].Name, typeof(Sprite));
                        Point.transform.GetChild(1).GetComponent<Text>().text = ciname(saveData.Item[i].Name);
                        Point.transform.GetChild(2).GetComponent<Text>().text = "" + saveData.Item[i].Num;

                        Point.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(Point.gameObject); });
                    }
                }
            }
        }
        else {
            // Clears the previous cells of the shared PanelUis grid before a trade, gift or steal
            // list is drawn.
            for (int i = 0; i < PanelUis.transform.GetChild(3).GetChild(1).GetChild(0).childCount; i++) {
                Destroy(PanelUis.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(i).gameObject);
            }
            PanelUis.SetActive(true);
            if(interectname == "trade") {
                PanelUis.transform.GetChild(1).GetComponent<Text>().text = "交易栏";
                PanelUis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "商品";
                // trades holds item names. WhatItem turns each name into the gameData.Item index
                // used for the cell name and for the lookups below.
                for (int i = 0; i < trades.Count; i++) {
                    {
                        GameObject res = (GameObject)Resources.Load("ItemGrid", typeof(GameObject));
                        GameObject Point = Instantiate(res, PanelUis.transform.GetChild(3).GetChild(1).GetChild(0));
                        Point.name = "" + WhatItem(trades[i]);
                        Point.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item" + trades[i], typeof(Sprite));
                        // Rarity is put into a rich-text color tag, so the item name is drawn in
                        // its rarity colour.
                        Point.transform.GetChild(1).GetComponent<Text>().text = "<color=" + gameData.Item[WhatItem(trades[i])].Rarity + ">" + gameData.Item[WhatItem(trades[i])].Name + "</color>";
                        Point.transform.GetChild(2).GetComponent<Text>().text = string.Empty;

                        Point.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(Point.gameObject); });
                    }
                }
            }
            else if (interectname == "gift") {
                PanelUis.transform.GetChild(1).GetComponent<Text>().text = "送礼栏";
                PanelUis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "礼品";
                for(int i = 0; i < saveData.Item.Count; i++) {
                    // The list is filtered on the player's own gift items (Kind 礼物, Num > 0), but
                    // the cell name is the gameData.Item index from WhatItem. This lets GiftAction
                    // and InterectDescription read the catalogue entry.
                    if (saveData.Item[i].Kind == "礼物" && saveData.Item[i].Num > 0) {
                        GameObject res = (GameObject)Resources.Load("ItemGrid", typeof(GameObject));
                        GameObject Point = Instantiate(res, PanelUis.transform.GetChild(3).GetChild(1).GetChild(0));
                        Point.name = "" + WhatItem(saveData.Item[i].Name);
                        Point.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item" + saveData.Item[i].Name, typeof(Sprite));
                        Point.transform.GetChild(1).GetComponent<Text>().text = ciname(saveData.Item[i].Name);
                        Point.transform.GetChild(2).GetComponent<Text>().text = "" + saveData.Item[i].Num;

                        Point.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(Point.gameObject); });
                    }
                }
            }
            else if (interectname == "steal") {
                PanelUis.transform.GetChild(1).GetComponent<Text>().text = "偷窃栏";
                PanelUis.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = "物品";
                // Lists every entry in the current NPC's own item list, with no check on Num. Each
                // cell is named by its gameData.Item index.
                for (int i = 0; i < saveData.Npc[npcname].Item.Count; i++) {
                    GameObject res = (GameObject)Resources.Load("ItemGrid", typeof(GameObject));
                    GameObject Point = Instantiate(res, PanelUis.transform.GetChild(3).GetChild(1).GetChild(0));
                    Point.name = "" + WhatItem(saveData.Npc[npcname].Item[i].Name);
                    Point.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = (Sprite)Resources.Load("Item" + saveData.Npc[npcname].Item[i].Name, typeof(Sprite));
                    Point.transform.GetChild(1).GetComponent<Text>().text = ciname(saveData.Npc[npcname].Item[i].Name);
                    Point.transform.GetChild(2).GetComponent<Text>().text = "" + saveData.Npc[npcname].Item[i].Num;

                    Point.gameObject.GetComponent<Button>().onClick.AddListener(() => { ShowBox(Point.gameObject); });
                    
                }
            }

        }
    }
    /// <summary>
    /// 显示交互箱
    /// </summary>
    /// <param name="a"></param>
    void ShowBox(GameObject a)
    {
        /*
        0 查看 描述界面
        1 交互 交互
        */
        Vector3 pos = new Vector3();
        // The box offsets are set only for screen widths of 1440 and 1080. At any other width both
        // stay 0, and the box opens right at the mouse.
        int x= 0;
        int y = 0;
        if (Screen.width == 1440) {
            x = 400;  y = 260;
        }else if(Screen.width == 1080) {
            x = 300;  y = 160;
    }

        Vector3 res = a.transform.position;


        // Cells on the left half of the screen open the box to the right of the mouse, and the
        // rest open it to the left; both shift it down by y. For example, at width 1440 with the
        // mouse at (300, 500) over a left-side cell, the box is placed at (700, 240).
        if (res.x <= Screen.width / 2) {
            pos = new Vector3(Input.mousePosition.x + x, Input.mousePosition.y - y, Input.mousePosition.z);
        }
        else if (a.transform.position.x > Screen.width / 2) {
            pos = new Vector3(Input.mousePosition.x - x, Input.mousePosition.y - y, Input.mousePosition.z);
        }

        Box.SetActive(true);
        // Removes the buttons from the previous opening so that each box holds only the two built
        // below.
        for (int i = 0; i < Box.transform.GetChild(1).childCount; i++) {
            Destroy(Box.transform.GetChild(1).GetChild(i).gameObject);
        }
        Box.transform.GetChild(1).position = pos;
        Button btn = (Button)Resources.Load("BtnInterect", typeof(Button));
        // The first button is always "查看". In skill mode it reads the cell name as a
        // saveData.Skill index, in item mode as a saveData.Item index, and in all other modes as a
        // gameData.Item index.
        Button Btn1 = Instantiate(btn, Box.transform.GetChild(1));
        Btn1.transform.GetChild(0).GetComponent<Text>().text = "查看";
        if (interectname == "battleskill") {
            Btn1.gameObject.GetComponent<Button>().onClick.AddListener(() => { SkillDescription(a.gameObject); });

        }else if (interectname == "battleitem") {
            Btn1.gameObject.GetComponent<Button>().onClick.AddListener(() => { ItemDescription(a.gameObject); });

        }
        else {
            Btn1.gameObject.GetComponent<Button>().onClick.AddListener(() => { InterectDescription(a.gameObject); });

        }

        // The second button's label and action depend on the mode. Each lambda captures the
        // clicked cell a, so the action later reads the index from its name.
        Button Btn2 = Instantiate(btn, Box.transform.GetChild(1));
        if (interectname == "battleskill") {
            Btn2.transform.GetChild(0).GetComponent<Text>().text = "施放";
            Btn2.gameObject.GetComponent<Button>().onClick.AddListener(() => { BattleUseSkill(a.gameObject); });

        }
        else if (interectname == "battleitem") {
            Btn2.transform.GetChild(0).GetComponent<Text>().text = "使用";
            Btn2.gameObject.GetComponent<Button>().onClick.AddListener(() => { BattleUseItem(a.gameObject); });
        }
        else if (interectname == "trade") {
            Btn2.transform.GetChild(0).GetComponent<Text>().text = "购买";
            Btn2.gameObject.GetComponent<Button>().onClick.AddListener(() => { TradeAction(a.gameObject); });

        }else if(interectname == "gift") {
            Btn2.transform.GetChild(0).GetComponent<Text>().text = "赠送";
            Btn2.gameObject.GetComponent<Button>().onClick.AddListener(() => { GiftAction(a.gameObject); });

        }else if(interectname == "steal") {
            Btn2.transform.GetChild(0).GetComponent<Text>().text = "暗取";
            Btn2.gameObject.GetComponent<Button>().onClick.AddListener(() => { StealAction(a.gameObject); });

        }
    }
    /// <summary>
    /// 显示描述
    /// </summary>
    /// <param name="a"></param>
    void InterectDescription(GameObject a)
    {
        // a.name must parse as a gameData.Item index. That holds for the trade, gift and steal
        // cells built in ShowUI.
        Box.SetActive(false);
        PanelDescription.SetActive(true);
        PanelDescription.transform.GetChild(0).GetComponent<Image>().sprite= (Sprite)Resources.Load("Item"+gameData.Item[int.Parse(a.name)].Name, typeof(Sprite));
        PanelDescription.transform.GetChild(1).GetComponent<Text>().text = "名字：" + ciname(gameData.Item[int.Parse(a.name)].Name);
        PanelDescription.transform.GetChild(2).GetComponent<Text>().text = "种类：" + gameData.Item[int.Parse(a.name)].Kind;
        PanelDescription.transform.GetChild(3).GetComponent<Text>().text = "效果：" + gameData.Item[int.Parse(a.name)].Effect;
        PanelDescription.transform.GetChild(4).GetComponent<Text>().text = "购买价格：" + gameData.Item[int.Parse(a.name)].Buyprice;
        PanelDescription.transform.GetChild(5).GetComponent<Text>().text = "出售价格：" + gameData.Item[int.Parse(a.name)].Sellprice;
    }
    /// <summary>
    /// 商品交易界面
    /// </summary>
    /// <param name="a"></param>
    void TradeAction(GameObject a)
    {
        Box.SetActive(false);
        // Opens the quantity picker, child 4 of PanelInterect. tradeindex is kept so that
        // TradeChange and TradeConfim read the same catalogue entry.
        PanelInterect.transform.GetChild(4).gameObject.SetActive(true);
        tradeindex = int.Parse(a.name);
        tradenum.text = "数量：1";
        tradeslider.value = 1;
        // The quantity is reset to 1, and up to 50 can be bought at once.
        tradeslider.maxValue = 50;
        tradeprice.text= "总价：" + gameData.Item[tradeindex].Buyprice;
    }
    /// <summary>
    /// 滚动条变化
    /// </summary>
    public void TradeChange()
    {
        // The total shown here is Buyprice times the slider value, cut down to an int, with no
        // discount. For example, Buyprice 30 and quantity 4 shows 总价：120.
        tradenum.text = "数量：" + (int)tradeslider.value;      
        tradeprice.text = "总价：" + (int)(gameData.Item[tradeindex].Buyprice*tradeslider.value);
    }
    /// <summary>
    /// 商品购买
    /// </summary>
    public void TradeConfim()
    {
        // A quantity of 0 is turned away with a prompt, and nothing is charged.
        if (tradeslider.value != 0) {
            float ratio = 1;
            // If ItemCheck passes for 五岳令 with count 1, the price is multiplied by 0.8.
            if(ItemCheck("五岳令", 1)) {
                ratio = 0.8f;
            }
            // The cost is worked out as Buyprice × quantity × ratio and cut down to an int. For
            // example, 25 × 3 × 0.8 = 60. The purchase goes through only if that amount is no more
            // than Character.Money. AddMoney then takes off the same amount, and AddItem adds the
            // whole quantity.
            if ((int)(gameData.Item[tradeindex].Buyprice * tradeslider.value * ratio) <= saveData.Character.Money) {
                AddMoney(-(int)(gameData.Item[tradeindex].Buyprice * tradeslider.value*ratio));
                AddItem(gameData.Item[tradeindex].Name, (int)tradeslider.value);
                MessageShow("你购买了" + ciname(gameData.Item[tradeindex].Name) + "*" + tradeslider.value);
                // Rebuilds the trade grid after the purchase.
                ShowUI();

            }
            else {
                InfoShow("少侠，你的金钱不足哦");
            }
        }
        else {
            InfoShow("请选择数量！");
        }
    }

    /// <summary>
    /// 赠送物品
    /// </summary>
    /// <param name="a"></param>
    void GiftAction(GameObject a)
    {

        // Each case below gives the item's default feeling gain unless a special reaction sets
        // isRight. The defaults are 狗尾巴草 +1, 菊花 +3, 玫瑰 +3, 香囊 +5, 黄书 +3 and 古董 +10. Any other item
        // changes no feeling, but it is still used up at the end.
        Box.SetActive(false);
        bool isRight = false;

        // a.name is the gameData.Item index from the gift grid, so the switch is keyed on the
        // catalogue name of the item.
        switch (gameData.Item[int.Parse(a.name)].Name) {
            case "狗尾巴草":
                switch (saveData.Npc[npcname].Name) {
                    case "郭芙":
                        // For 郭芙, the 狗尾巴草, 菊花 and 玫瑰 gifts each broadcast a different Fungus
                        // message when IsMissStepOnly passes for 郭芙的心思 at step 1. She still gets
                        // the default gain.
                        if (IsMissStepOnly("郭芙的心思",1 )) {
                            Flowchart.BroadcastFungusMessage("381郭芙0");
                        }
                        break;
                }
                if (!isRight) {
                    AddFeeling(saveData.Npc[npcname].Name, 1);
                }
                break;
            case "菊花":
                switch (saveData.Npc[npcname].Name) {
                    case "郭芙":
                        if (IsMissStepOnly("郭芙的心思", 1)) {
                            Flowchart.BroadcastFungusMessage("381郭芙1");
                        }
                        break;
                    case "兰花":
                        // 兰花 dislikes 菊花, so isRight replaces the default +3 with −10.
                        InfoShow("兰花很讨厌你送的礼物……");
                        AddFeeling(saveData.Npc[npcname].Name, -10);
                        isRight = true;
                        break;
                }
                if (!isRight) {
                    AddFeeling(saveData.Npc[npcname].Name, 3);
                }
                break;
            case "玫瑰":
                switch (saveData.Npc[npcname].Name) {
                    case "李小渔":
                        // 李小渔 likes 玫瑰, so isRight replaces the default +3 with +10.
                        InfoShow("李小渔很喜欢你送的礼物……");
                        AddFeeling(saveData.Npc[npcname].Name, 10);
                        isRight = true;
                        break;
                    case "郭芙":
                        if (IsMissStepOnly("郭芙的心思", 1)) {
                            Flowchart.BroadcastFungusMessage("381郭芙2");
                        }
                        break;
                }
                if (!isRight) {
                    AddFeeling(saveData.Npc[npcname].Name, 3);
                }
                break;
            case "香囊":
                switch (saveData.Npc[npcname].Name) {
                    case "兰花":
                        if(IsMissStepOnly("女人的心思", 1)) {
                            Flowchart.BroadcastFungusMessage("61香囊集齐");

                        }
                        break;
                    case "郭芙":
                        // giftnum counts 香囊 gifts to 郭芙 only while the mission step check passes.
                        // The threshold is tested every time: at 5 it goes back to 0 and the 380郭芙
                        // story message is broadcast.
                        if (IsMissStepOnly("郭芙的心思", 0)) {
                            giftnum++;
                        }
                        if(giftnum>=5) {
                            giftnum = 0;
                            Flowchart.BroadcastFungusMessage("380郭芙");
                        }
                        break;
                }
                if (!isRight) {
                    AddFeeling(saveData.Npc[npcname].Name, 5);
                }
                break;
            case "黄书":
                switch (saveData.Npc[npcname].Name) {
                    // Both NPC names fall through to the same case, so either of them gets +10 in
                    // place of the default +3.
                    case "桥下秋风在":
                    case "李游乐":
                        InfoShow(saveData.Npc[npcname].Name+"很喜欢你送的礼物……");
                        AddFeeling(saveData.Npc[npcname].Name, 10);
                        isRight = true;
                        break;
                }
                if (!isRight) {
                    AddFeeling(saveData.Npc[npcname].Name, 3);
                }
                break;
            case "古董":
                if (!isRight) {
                    AddFeeling(saveData.Npc[npcname].Name, 10);
                }
                break;
        }
        // One unit of the gift is always removed and the grid rebuilt, whatever reaction the NPC
        // had.
        AddItem(gameData.Item[int.Parse(a.name)].Name, -1);
        MessageShow("你赠送了" + ciname(gameData.Item[int.Parse(a.name)].Name));
        ShowUI();
    }
    /// <summary>
    /// Tries to take one unit of the chosen item from the current NPC. showtime is the chance of
    /// success, checked against a uniform roll between 0 and 1.
    /// </summary>
    void StealAction(GameObject a)
    {
        Box.SetActive(false);
        // Stealing from anyone who is not an enemy or an object costs one point through AddGood,
        // whether or not the theft succeeds.
        if (saveData.Npc[npcname].Kind != "敌人" && saveData.Npc[npcname].Kind != "物体") {
            AddGood(-1);
        }

        float showtime;
        // 寻宝券 and any 挂机卡 item have fixed base chances of 0.01 and 0.02.
        if (gameData.Item[int.Parse(a.name)].Name == "寻宝券") {
            showtime = 0.01f;
        }else if (gameData.Item[int.Parse(a.name)].Name.Contains("挂机卡")) {
            showtime = 0.02f;
        }
        else {
            // The base chance falls with price. For example, Buyprice 1000 gives 0.8 − 0.067 minus
            // a random amount from −0.03 to 0.09, which is about 0.643 to 0.763. Buyprice 12000
            // would go below zero and is clamped to 0.01.
            showtime = Mathf.Clamp(0.8f - gameData.Item[int.Parse(a.name)].Buyprice / 5000f * 0.335f - UnityEngine.Random.Range(-0.03f, 0.09f), 0.01f, 0.8f);
        }
        // Each saveData.Skill entry named 徒手摘星 adds 0.05 per level. This bonus and the cheat items
        // are added after the clamp, so the chance can go above 1, and then every roll succeeds.
        if (SkillCheck("徒手摘星")) {
            for (int i = 0; i < saveData.Skill.Count; i++) {
                if (saveData.Skill[i].Name == "徒手摘星") {
                    showtime += saveData.Skill[i].Level * 0.05f;
                }
            }
        }
        if (ItemCheck("作弊神器",1)) {
            showtime = showtime + 0.8f;
        }else if (ItemCheck("作弊神器（伪）", 1)) {
            showtime = showtime + 0.5f;
        }

        if (UnityEngine.Random.Range(0f, 1f) < showtime) {
            AddItem(gameData.Item[int.Parse(a.name)].Name, 1);
            // Lowers the count of the matching entry in the NPC's own list, and removes the entry
            // when its count reaches 0.
            for (int i = 0; i < saveData.Npc[npcname].Item.Count; i++) {
                if (saveData.Npc[npcname].Item[i].Name == gameData.Item[int.Parse(a.name)].Name) {
                    saveData.Npc[npcname].Item[i].Num--;
                    if (saveData.Npc[npcname].Item[i].Num == 0) {
                        saveData.Npc[npcname].Item.RemoveAt(i);
                    }
                }
            }
            InfoShow("暗取成功！");
            MessageShow("你暗取到了" + ciname(gameData.Item[int.Parse(a.name)].Name));
            // Rebuilds the steal grid so that it shows the NPC's new counts.
            ShowUI();
        }
        else {
            InfoShow("暗取失败！好感度+5");
            // Only the NPCs named here say a line when they catch the player. For everyone else,
            // only the info message appears.
            switch (saveData.Npc[npcname].Name) {
                case "李小渔":
                    GongJuDialog(saveData.Npc[npcname].Name, "啊，没想到你是这样的人……");
                    break;
                case "仪琳":
                    GongJuDialog(saveData.Npc[npcname].Name, "施主，休得放肆。");
                    break;
                case "李游乐":
                    GongJuDialog(saveData.Npc[npcname].Name, "兄台为何在我身上摸来摸去，莫非是有龙阳之好？");
                    break;
                case "兰花":
                    GongJuDialog(saveData.Npc[npcname].Name, "讨厌啦少侠，大庭广众之下不要乱摸啊。");
                    break;
                case "郭芙":
                    GongJuDialog(saveData.Npc[npcname].Name, "臭小弟，你鬼鬼祟祟地在干嘛？");
                    break;
                case "张无鸡":
                    GongJuDialog(saveData.Npc[npcname].Name, "这位兄台，虽然不知道你在干什么，但你摸得我好舒服啊。");
                    break;
                case "韦郎君":
                    GongJuDialog(saveData.Npc[npcname].Name, "你这什么破盗术，也敢在我面前班门弄斧。");
                    break;
                case "百晓生":
                    GongJuDialog(saveData.Npc[npcname].Name, "你要干嘛，我可是纯洁的少男，不要乱碰我的身体！");
                    break;
                case "紫儿":
                    GongJuDialog(saveData.Npc[npcname].Name, "你小子这般无礼，不怕我把你的双眼毒瞎吗？");
                    break;
            }
            // On failure the NPC's Feeling field is raised by 10 directly, without going through
            // AddFeeling.
            saveData.Npc[npcname].Feeling += 10;
        }
    }
    #endregion

    #region 战斗系统方法
    /// <summary>
    /// Starts scripted battle 10, the single 莽牯朱蛤 fight.
    /// </summary>
    void CaveBattle()
    {
        BattlePlot(10);


    }
    /// <summary>
    /// a picks a fixed enemy roster and the candie flag for one scripted fight. isPlot records a,
    /// so later battle code can tell which scripted fight this was. An unlisted a leaves enemys
    /// empty and candie unchanged, but the battle still opens.
    /// </summary>
    void BattlePlot(int a)
    {
        enemys = new List<string>();

        switch (a) {
            case 0:
                enemys.Add("幼年野猪");
                candie = true;
                break;
            case 1:
                enemys.Add("赤脚医生");
                candie = false;
                break;
            case 2:

                enemys.Add("张冲");
                candie = false;
                break;
            case 3:

                enemys.Add("张冲");
                candie = false;
                break;
            case 4:
                enemys.Add("赌场老板");
                enemys.Add("赌徒");
               
                candie = false;
                break;
            case 5:
                enemys.Add("赌场老板");
                candie = false;
                break;
            case 6:
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");

                candie = false;
                break;
            case 7:
                enemys.Add("余沧海");
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                enemys.Add("青城弟子");
                candie = false;
                break;
            case 8:

                enemys.Add("少林弟子");
                candie = false;
                break;
            case 9:

                enemys.Add("扫地僧");
                candie = false;
                break;
            case 10:

                enemys.Add("莽牯朱蛤");
                candie = false;
                break;
            case 11:
                enemys.Add("强盗王");
                enemys.Add("强盗");
                enemys.Add("强盗");
                enemys.Add("强盗");
                candie = false;
                break;
            case 12:
                enemys.Add("雕兄");
                candie = true;
                break;
            case 13:
                enemys.Add("嵩山弟子");
                enemys.Add("嵩山弟子");
                enemys.Add("嵩山弟子");

                candie = false;
                break;
            case 14:
                enemys.Add("左掌门");
                enemys.Add("嵩山弟子");
                enemys.Add("嵩山弟子");
                enemys.Add("嵩山弟子");
                candie = false;
                break;
            case 15:
                enemys.Add("小兵甲");
                candie = true;
                break;
            case 16:

                enemys.Add("小兵乙");
                candie = true;
                break;
            case 17:
                enemys.Add("百夫长");
                candie = true;
                break;
            case 18:
                enemys.Add("妙手神偷");
                candie = false;
                break;
            case 19:
                enemys.Add("妙手神偷");
                candie = false;
                break;
            case 20:
                enemys.Add("紫儿");
                candie = false;
                break;
            case 21:
                enemys.Add("千夫长");
                enemys.Add("小兵甲");
                enemys.Add("小兵乙");
                candie = false;
                break;
            case 22:
                // Random.Range is drawn again on every loop check and returns 2 to 4. The first
                // two checks always pass, so there are at least 2 bronze men, and the loop stops
                // at the first draw not above i, so there are at most 4.
                for (int i = 0; i < UnityEngine.Random.Range(2, 5); i++) {
                    enemys.Add("少林铜人");
                }
                candie = true;
                break;
            case 23:
                enemys.Add("泰山派道士");
                candie = false;
                break;
            case 24:
                enemys.Add("少林弟子");
                enemys.Add("少林弟子");
                candie = true;
                break;
            case 25:
                enemys.Add("虚竹");
                candie = true;
                break;
            case 26:
                enemys.Add("火工和尚");
                candie = true;
                break;
            case 27:
                enemys.Add("玄渡");
                candie = true;
                break;
            case 28:
                enemys.Add("玄寂");
                candie = true;
                break;
            case 29:
                enemys.Add("玄难");
                candie = true;
                break;
            case 30:
                enemys.Add("少林铜人");
                enemys.Add("少林铜人");
                enemys.Add("少林铜人");
                enemys.Add("少林铜人");
                candie = false;
                break;
            case 31:
                enemys.Add("田剥光");
                candie = false;
                break;
        }
        // Every roster ends in the PREPARE state with the battle panel shown.
        battlestate = BattleState.PREPARE;
        PanelBattle.SetActive(true);
        isPlot = a;
    }
    /// <summary>
    /// Starts a free fight with the current NPC. Objects are refused with a message, and nothing
    /// else changes.
    /// </summary>
    public void BattleAction()
    {
        if (saveData.Npc[npcname].Kind == "物体") {
            InfoShow("不能与物体战斗！");
        }
        else {
            enemys = new List<string>();
            // Attacking a non-enemy NPC lowers its feeling by 5, and that NPC fights alone.
            if (saveData.Npc[npcname].Kind != "敌人") {
                AddFeeling(saveData.Npc[npcname].Name, -5);
                enemys.Add(saveData.Npc[npcname].Name);
                candie = true;
            }
            else {
                // Both Random.Range calls are redrawn on every loop check. The first check always
                // passes, so at least one copy appears. For these four bosses the inner draw is 1
                // to 3, so the outer value is at most 2, and no more than 2 bosses appear.
                if (saveData.Npc[npcname].Name == "野猪王" || saveData.Npc[npcname].Name == "黑虎王" || saveData.Npc[npcname].Name == "强盗王"||saveData.Npc[npcname].Name == "飞龙寨主") {
                    for (int i = 0; i < UnityEngine.Random.Range(1, (UnityEngine.Random.Range(1, 4))); i++) {
                        enemys.Add(saveData.Npc[npcname].Name);
                    }
                }else if(saveData.Npc[npcname].Name == "幼年野猪"||saveData.Npc[npcname].Name == "木头人") {
                    // For 幼年野猪 and 木头人 the inner draw is 4 or 5, which allows one to four copies,
                    // more often than the boss case.
                    for (int i = 0; i < UnityEngine.Random.Range(1, (UnityEngine.Random.Range(4, 6))); i++) {
                        enemys.Add(saveData.Npc[npcname].Name);
                    }
                }
                else {
                    // Other enemies draw an inner value of 3 to 5. This also allows one to four
                    // copies, though large groups come up less often than in the line above.
                    for (int i = 0; i < UnityEngine.Random.Range(1, (UnityEngine.Random.Range(3, 6))); i++) {
                        enemys.Add(saveData.Npc[npcname].Name);
                    }
                }
                candie = true;
            }
            // isPlot −1 marks a fight that is not scripted, unlike BattlePlot, which stores its
            // roster number.
            isPlot = -1;
            battlestate = BattleState.PREPARE;
            PanelBattle.SetActive(true);

        }

    }
    /// <summary>
    /// Fights the NPC of that name; StoryPanel starts its battles here and hears the result from
    /// BattleQuit.
    /// </summary>
    public void BattleAction(string name)
    {
        // WhatNpc turns the name into the npcname index that the parameterless overload reads.
        npcname = WhatNpc(name);
        BattleAction();
        // Only a fight that opened reports back; an object refused above does not.
        isStory = PanelBattle.activeSelf;
    }
    void QuitShaoLin()
    {
        // Sets every mission entry named 少林之路 back to 未接受.
        for (int i = 0; i < saveData.Mission.Count; i++) {
            if (saveData.Mission[i].Name == "少林之路") {
                saveData.Mission[i].State = "未接受";
            }
        }
    }
    void QuitWuDang()
    {
        // Sets every mission entry named 武当之路 back to 未接受.
        for (int i = 0; i < saveData.Mission.Count; i++) {
            if (saveData.Mission[i].Name == "武当之路") {
                saveData.Mission[i].State = "未接受";
            }
        }
    }
    void GiveMission(string name, int i,int s,string str)
    {
        // The dialog is created only when the current NPC's name matches name. For anyone else,
        // the call does nothing.
        if (saveData.Npc[npcname].Name == name) {
            CreateDialog(i, s, name, str);
        }

    }
    #endregion
}
