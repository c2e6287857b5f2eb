/*
 * Runs several side activities for the game manager: arena fights, timed Guaji slots, weapon and
 * equipment making, medicine and cooking, and a dice game. StartArena builds four enemies scaled
 * by saveData.Arena and opens the battle panel. The Guaji methods change saveData.Guajis and then
 * rebuild the card list with GuajiOpen, because each card's name holds its list index. Each Change
 * method fills shared recipe fields (makekind/makelevel, menames/menums, conames/conums) that the
 * matching Confim method later checks and spends. The dice round runs in a coroutine guarded by
 * iscasino, and CasinoReset clears the bet after it settles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class GameManager : MonoBehaviour {
    /// <summary>
    /// Builds four enemies into arenas. Each takes its name and rarity from a random NPC whose Kind
    /// is not "物体", and its stats grow with the square of saveData.Arena + 1.
    /// </summary>
    public void StartArena()//进入角斗场
    {
        // Pool for the one skill an enemy may get. Each name is looked up in gameData.Skill
        // through WhatSkill.
        string[] list = new string[] { "绵掌", "铁砂掌", "韦陀掌", "五罗轻烟掌", "混元掌", "八卦游龙掌", "劈空掌", "白虹掌力", "大嵩阳神掌", "大慈大悲千叶手", "野球拳", "太祖长拳", "空明拳", "江湖棒法", "扫地棍法", "太祖棒法", "松风剑法", "华山剑法", "冲灵剑法", "两仪剑法", "八仙剑法", "绕指柔剑", "夺命连环三仙剑", "太岳三青峰", "金蛇剑法", "五岳剑法", "太极剑", "夏侯箭术", "摩诃指", "拈花指" };
        isPlot = -1;
        candie = false;
        isArena = true;
        // Holds indexes into gameData.Npc rather than the NPCs themselves. If it ends up empty,
        // the random pick below has nothing to index.
        List<int> _npcs = new List<int>();
        for(int i = 0; i < gameData.Npc.Count; i++)
        {
            if(gameData.Npc[i].Kind != "物体")
            {
                _npcs.Add(i);
            }
        }

        int lvl = saveData.Arena;

        // A fresh list, so any enemies from an earlier arena are dropped.
        arenas = new List<BattleUnit>();
        List<string> equip = new List<string>();
        List<BattleSkill> atkskill = new List<BattleSkill>();
        List<BattleSkill> proskill = new List<BattleSkill>();
        List<BattleItem> item = new List<BattleItem>();
        List<BattleBuff> buff = new List<BattleBuff>();

        for (int i = 0; i < 4; i++)
        {
            // New lists on each pass, so no two enemies are handed the same list objects.
            equip = new List<string>();
            atkskill = new List<BattleSkill>();
            proskill = new List<BattleSkill>();
            item = new List<BattleItem>();

            // Worked example for lvl = 3: 16*25 = 400, jittered by ±5%, plus 0–50, plus 50, then
            // jittered by ±5% again. That gives roughly 408 to 546 HP.
            float _hp = ((lvl+1) * (lvl + 1) * 25 * UnityEngine.Random.Range(0.95f, 1.05f) + UnityEngine.Random.Range(0f, 50f) + 50f) * UnityEngine.Random.Range(0.95f, 1.05f);
            // Same shape as HP with twice the square factor. For lvl = 3 the base is 800, so MP
            // lands near 810–935.
            float _mp = ((lvl + 1) * (lvl + 1) * 50 * UnityEngine.Random.Range(0.95f, 1.05f) + UnityEngine.Random.Range(0f, 50f) + 50f) * UnityEngine.Random.Range(0.95f, 1.05f);
            // Uses the MP-style formula, then divides by 4–5. For lvl = 3 this gives about
            // 170–230.
            float _atk = ((lvl + 1) * (lvl + 1) * 50 * UnityEngine.Random.Range(0.95f, 1.05f) + UnityEngine.Random.Range(0f, 50f) + 50f) * UnityEngine.Random.Range(0.95f, 1.05f) / UnityEngine.Random.Range(4f, 5f);
            float _pro = ((lvl + 1) * (lvl + 1) * 50 * UnityEngine.Random.Range(0.95f, 1.05f) + UnityEngine.Random.Range(0f, 50f) + 50f) * UnityEngine.Random.Range(0.95f, 1.05f) / UnityEngine.Random.Range(4f, 5f);

            // The integer Random.Range(0,10) yields 0–9. For lvl = 3: (0.3+1)*10 = 13, so speed is
            // 13–22, and the clamp keeps it within 5–1000.
            float _spe = Mathf.Clamp((lvl / 10f+1f)*10f+UnityEngine.Random.Range(0,10),5f,1000f);

            // Each entry of goodbuff and then badbuff is added with a second argument of 0, so
            // every enemy carries the full buff list.
            buff = new List<BattleBuff>();
            for(int j = 0; j < goodbuff.Length; j++)
            {
                buff.Add(new BattleBuff(goodbuff[j],0));
            }
            for (int j = 0; j < badbuff.Length; j++)
            {
                buff.Add(new BattleBuff(badbuff[j],0));
            }

            int _rd = _npcs[UnityEngine.Random.Range(0, _npcs.Count)];
 
            List<int> matches = new List<int>();
            for (int j = 0; j < list.Length; j++){
                // A skill qualifies when the Mp entry at its middle index is at most half the
                // enemy's MP. For example, a 5-long Mp array is read at index 2.
                if(gameData.Skill[WhatSkill(list[j])].Mp[gameData.Skill[WhatSkill(list[j])].Mp.Length / 2] <= _mp / 2f)
                {
                    // Below 6000 MP a second bound applies: Mp[2] must reach a tenth of the
                    // enemy's MP. At _mp = 1000 that means the middle cost is at most 500 and
                    // Mp[2] is at least 100.
                    if(_mp < 6000)
                    {
                        if (gameData.Skill[WhatSkill(list[j])].Mp[2] >= _mp / 10f)
                        {
                            matches.Add(WhatSkill(list[j]));
                        }
                    }
                    else
                    {
                        matches.Add(WhatSkill(list[j]));
                    }
                }

            }

            // A skill is given when one or more qualify.
            if(matches.Count > 0)
            {
                // The skill level is half of Needuse.Length (integer division) below 6000 MP, and
                // the full length above. A 9-long Needuse gives level 4 or level 9.
                int rd = UnityEngine.Random.Range(0, matches.Count);
                if(_mp < 6000)
                {
                    proskill.Add(new BattleSkill(gameData.Skill[matches[rd]].Name, gameData.Skill[matches[rd]].Needuse.Length/2));
                }
                else
                {
                    proskill.Add(new BattleSkill(gameData.Skill[matches[rd]].Name, gameData.Skill[matches[rd]].Needuse.Length));
                }
                // Writes the chosen skill name and level to the Unity console.
                print(proskill[0].Name + proskill[0].Level);
            }
            
            // The unit level is (lvl+1)/5+1 with integer division: lvl 3 gives 1 and lvl 9 gives
            // 3. Each stat is passed twice in a row. The lvl*0.001 rate caps at 0.5 from lvl 500,
            // and the lvl*0.0025+1 rate caps at 2 from lvl 400. The last seven lvl values cap at
            // 200.
            arenas.Add(new BattleUnit(gameData.Npc[_rd].Name,"enemy",gameData.Npc[_rd].Rarity,
                Mathf.Clamp((lvl + 1)/5 + 1, 0, 100),
                _hp,_hp,_mp,_mp,_atk,_atk,_pro,_pro,_spe,_spe,
                Mathf.Clamp(lvl*0.001f,0f,0.5f), Mathf.Clamp(lvl * 0.001f, 0f, 0.5f),
                Mathf.Clamp(lvl * 0.0025f+1f,0f,2f), Mathf.Clamp(lvl * 0.0025f + 1f, 0f, 2f),
                Mathf.Clamp(0.0001f, 0f, 0.15f), Mathf.Clamp(0.0001f, 0f, 0.15f),
                Mathf.Clamp(lvl, 0, 200), Mathf.Clamp(lvl, 0, 200), Mathf.Clamp(lvl, 0, 200), Mathf.Clamp(lvl, 0, 200), Mathf.Clamp(lvl, 0, 200), Mathf.Clamp(lvl, 0, 200), Mathf.Clamp(lvl, 0, 200),
                equip, atkskill, proskill, item, buff,0,0));
        }

        // The state is set before the panel is shown, so the battle opens in PREPARE.
        battlestate = BattleState.PREPARE;

        PanelBattle.SetActive(true);
    }
    /// <summary>
    /// Rebuilds the whole slot list: it destroys the old cards, adds one card for each
    /// saveData.Guajis entry, and adds one extra card whose only button starts a new slot.
    /// </summary>
    private void GuajiOpen()
    {
        PanelGuaji.SetActive(true);
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
        // and every old card is reached.
        for(int i = 0; i < PanelGuaji.transform.GetChild(1).GetChild(0).childCount; i++)
        {
            Destroy(PanelGuaji.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
        }

        for(int i = 0; i < saveData.Guajis.Count; i++)
        {
            GameObject prefab = (GameObject)Resources.Load("Guaji", typeof(GameObject));
            GameObject card = Instantiate(prefab, PanelGuaji.transform.GetChild(1).GetChild(0));
            // The card name is the slot's index in saveData.Guajis, and the handlers parse it
            // back. A RemoveAt shifts later indexes, which is why each handler calls GuajiOpen
            // afterwards to rename the cards.
            card.name = string.Empty + i;
            card.transform.GetChild(0).GetComponent<Text>().text = "挂机：" + saveData.Guajis[i].Name;
            card.transform.GetChild(1).GetComponent<Text>().text = "可得经验：" + saveData.Guajis[i].Exp;
            card.transform.GetChild(2).GetComponent<Text>().text = "开始时间：" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", saveData.Guajis[i].Starttime);
            card.transform.GetChild(3).GetComponent<Text>().text = "完成时间：" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", saveData.Guajis[i].Endtime);
            // Each delegate captures the card local from its own iteration, so each button acts on
            // its own slot.
            card.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(delegate { GuajiAccelerate(card.gameObject); });
            card.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(delegate { GuajiComplete(card.gameObject); });
            card.transform.GetChild(6).GetComponent<Button>().onClick.AddListener(delegate { GuajiReward(card.gameObject); });
            card.transform.GetChild(7).GetComponent<Button>().onClick.AddListener(delegate { GuajiCancel(card.gameObject); });
        }

        // Runs once. This card is named "0", but its only listener calls GuajiStart, which never
        // reads the name.
        for(int i = 0; i < 1; i++)
        {
            GameObject prefab = (GameObject)Resources.Load("Guaji", typeof(GameObject));
            GameObject card = Instantiate(prefab, PanelGuaji.transform.GetChild(1).GetChild(0));
            card.name = string.Empty + i;
            card.transform.GetChild(8).gameObject.SetActive(true);
            card.transform.GetChild(8).GetComponent<Button>().onClick.AddListener(delegate { GuajiStart(); });
        }
    }
    public void GuajiHelp()
    {
        // Flips child 6 on or off, and refills its text each time from every gameData.Item whose
        // name contains "挂机卡".
        PanelGuaji.transform.GetChild(6).gameObject.SetActive(!PanelGuaji.transform.GetChild(6).gameObject.activeInHierarchy);
        string mess = string.Empty;
        for (int i = 0; i < gameData.Item.Count; i++)
        {
            if (gameData.Item[i].Name.Contains("挂机卡")) {
                mess += " "+ ciname(gameData.Item[i].Name);
            }
        }
        PanelGuaji.transform.GetChild(6).GetChild(1).GetComponent<Text>().text = "可获得的挂机卡：" + mess;
    }
    private void GuajiReward(GameObject card)//挂机完成
    {
        // Pays out only once Endtime has passed. For example, with Endtime 10:00 and the time now
        // 09:59, the player gets a message and nothing changes.
        if (saveData.Guajis[int.Parse(card.name)].Endtime <= DateTime.Now) { 
            // The slot's Exp goes to AddExp before the slot is removed, so the index is still
            // valid when it is read.
            AddExp(saveData.Guajis[int.Parse(card.name)].Exp);
            saveData.Guajis.RemoveAt(int.Parse(card.name));
            GuajiOpen();
        }
        else
        {
            InfoShow("挂机还未完成！");
        }
    }
    private void GuajiCancel(GameObject card)
    {
        // Stores the index for GuajiCancelConfim, which relies on saveData.Guajis keeping the same
        // order in between.
        guajiindex = int.Parse(card.name);
        PanelGuaji.transform.GetChild(4).gameObject.SetActive(true);
    }
    public void GuajiCancelConfim()
    {
        // Drops the slot without calling AddExp, so any progress is lost.
        saveData.Guajis.RemoveAt(guajiindex);
        PanelGuaji.transform.GetChild(4).gameObject.SetActive(false);
        GuajiOpen();
    }
    /// <summary>
    /// The one-hour step is skipped only when Endtime is within an hour of the earliest date, where
    /// it can't go back an hour. The card is still used up in that case.
    /// </summary>
    private void GuajiAccelerate(GameObject card)//挂机进度+1h
    {
        if (ItemNum("挂机加速卡") > 0)
        {
            if (saveData.Guajis[int.Parse(card.name)].Endtime >= DateTime.MinValue.AddHours(1))
            {
                // Example: an Endtime of 15:00 becomes 14:00.
                saveData.Guajis[int.Parse(card.name)].Endtime = saveData.Guajis[int.Parse(card.name)].Endtime.AddHours(-1);
            }
            AddItem("挂机加速卡", -1);
            GuajiOpen();
        }
        else
        {
            InfoShow("你没有" + ciname("挂机加速卡"));
        }
    }
    private void GuajiComplete(GameObject card)//挂机立即完成
    {
        if (ItemNum("挂机完成卡") > 0)
        {
            // Moves Endtime to the current time, so the next GuajiReward click passes its Endtime
            // check. Experience is granted there, not here.
            saveData.Guajis[int.Parse(card.name)].Endtime = DateTime.Now;
            AddItem("挂机完成卡", -1);
            GuajiOpen();
        }
        else
        {
            InfoShow("你没有" + ciname("挂机完成卡"));
        }
    }
    private void GuajiStart()
    {
        // Opens the picker and lists one card for each owned item whose name contains "挂机卡" and
        // whose Num is above 0.
        PanelGuaji.transform.GetChild(3).gameObject.SetActive(true);
        for (int i = 0; i < PanelGuaji.transform.GetChild(3).GetChild(1).GetChild(0).childCount; i++)
        {
            Destroy(PanelGuaji.transform.GetChild(3).GetChild(1).GetChild(0).GetChild(i).gameObject);
        }

        for(int i = 0; i< saveData.Item.Count; i++)
        {
            if (saveData.Item[i].Name.Contains("挂机卡") && saveData.Item[i].Num > 0)
            {
                GameObject prefab = (GameObject)Resources.Load("GuajiCard", typeof(GameObject));
                GameObject card = Instantiate(prefab, PanelGuaji.transform.GetChild(3).GetChild(1).GetChild(0));
                // The card name holds the item name, which GuajiConfim reads back to find and
                // spend the item.
                card.name = saveData.Item[i].Name;
                card.transform.GetChild(0).GetComponent<Text>().text = ciname(saveData.Item[i].Name) + "：" + saveData.Item[i].Num;
                card.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate { GuajiConfim(card); });
            }
        }
    }
    public void GuajiConfim(GameObject card)
    {
        // Caps the list at 10 slots.
        if (saveData.Guajis.Count < 10)
        {
            int hour = 0;
            string str = card.name;
            // The Effect text has the fixed text removed, and the rest is parsed as an int. For
            // example, that text followed by 120 gives 120. Any other Effect text makes int.Parse
            // throw. The value becomes GuajiSlot's second argument.
            hour = int.Parse(gameData.Item[WhatItem(str)].Effect.Replace("可进行6小时的挂机，获得经验", string.Empty));
            // With no card left, the method does nothing and shows no message.
            if (ItemNum(str) > 0)
            {
                // The end time is six hours from now plus 1–9 seconds, since the integer
                // Random.Range excludes its upper bound.
                saveData.Guajis.Add(new GuajiSlot(str, hour, DateTime.Now, DateTime.Now.AddHours(6).AddSeconds(UnityEngine.Random.Range(1, 10))));
                AddItem(str, -1);
                PanelGuaji.transform.GetChild(3).gameObject.SetActive(false);
                GuajiOpen();
            }
        }
        else
        {
            InfoShow("最多同时放10张挂机卡！");
        }
    }

    private void MakeWeaponOpen()
    {
        // Shows child 1 and hides child 2, then calls MakeWeaponChange, so makekind and makelevel
        // are filled before any confirm.
        PanelMake.SetActive(true);
        PanelMake.transform.GetChild(1).gameObject.SetActive(true);
        PanelMake.transform.GetChild(2).gameObject.SetActive(false);
        MakeWeaponChange();
    }
    private void MakeEquipOpen()
    {
        // Mirror of MakeWeaponOpen: it shows child 2 and hides child 1, then refreshes the fields
        // through MakeEquipChange.
        PanelMake.SetActive(true);
        PanelMake.transform.GetChild(1).gameObject.SetActive(false);
        PanelMake.transform.GetChild(2).gameObject.SetActive(true);
        MakeEquipChange();
    }
    public void MakeEquipChange()
    {
        // The material count is 2*(value+1): dropdown value 3 gives 8. Any value outside 0–10
        // leaves _lvl at 0.
        string _kind = string.Empty; int _lvl = 0;
        switch (MakeLevel1.value)
        {
            case 0: _lvl = 2; break;
            case 1: _lvl = 4; break;
            case 2: _lvl = 6; break;
            case 3: _lvl = 8; break;
            case 4: _lvl = 10; break;
            case 5: _lvl = 12; break;
            case 6: _lvl = 14; break;
            case 7: _lvl = 16; break;
            case 8: _lvl = 18; break;
            case 9: _lvl = 20; break;
            case 10: _lvl = 22; break;
        }
        switch (MakeKind1.value)
        {
            case 0: _kind = "劣质的布料"; break;
            case 1: _kind = "普通的布料"; break;
            case 2: _kind = "较好的布料"; break;
            case 3: _kind = "高级的布料"; break;
            case 4: _kind = "优质的布料"; break;
            case 5: _kind = "完美的布料"; break;
        }
        MakeUse1.text = "消耗材料：" + ciname(_kind)+"*"+_lvl;
        // Stored in makelevel and makekind, which MakeEquipConfim then checks and spends.
        makelevel = _lvl;
        makekind = _kind;
    }
    public void MakeWeaponChange()
    {
        // The material count is 3*(value+1): dropdown value 4 gives 15.
        string _kind=string.Empty; int _lvl=0;
        switch (MakeLevel.value)
        {
            case 0: _lvl = 3; break;
            case 1: _lvl = 6; break;
            case 2: _lvl = 9; break;
            case 3: _lvl = 12; break;
            case 4: _lvl = 15; break;
            case 5: _lvl = 18; break;
            case 6: _lvl = 21; break;
            case 7: _lvl = 24; break;
            case 8: _lvl = 27; break;
            case 9: _lvl = 30; break;
            case 10: _lvl = 33; break;
        }
        // The two lowest levels with kind 0 use 木头 instead. For example, level value 1 with kind 0
        // gives 木头*6.
        if (MakeLevel.value <= 1 && MakeKind.value == 0)
        {
            _kind = "木头";
        }
        else
        {
            switch (MakeKind.value)
            {
                case 0: _kind = "劣质的生铁"; break;
                case 1: _kind = "普通的生铁"; break;
                case 2: _kind = "较好的生铁"; break;
                case 3: _kind = "高级的生铁"; break;
                case 4: _kind = "优质的生铁"; break;
                case 5: _kind = "完美的生铁"; break;
            }
        }
        MakeUse.text = "消耗材料：" + ciname(_kind) + "*" + _lvl;
        makelevel = _lvl;
        makekind = _kind;
    }
    public void MakeWeaponConfim()
    {
        // The material check comes first, so nothing is spent when the player falls short.
        if (ItemCheck(makekind, makelevel))
        {
            AddItem(makekind, -makelevel);
            OnProcess("打造武器中", 2);
            List<int> candidates = new List<int>();
            for(int i = 0; i < gameData.Equip.Count; i++)
            {
                // Picks weapons whose Level lies in [5v, 5v+5], where v is MakeLevel's value when
                // confirming, not the stored makelevel. For v = 2 that is 10–15. Both ends are
                // inclusive, so a level-15 weapon can also come from v = 3. 龙啸枪 is excluded by
                // name.
                if (gameData.Equip[i].Kind == "武器" && gameData.Equip[i].Name != "龙啸枪" && 
                    gameData.Equip[i].Level <= (MakeLevel.value+1)*5 && gameData.Equip[i].Level >= MakeLevel.value * 5)
                {
                    candidates.Add(i);
                }
            }
            // Rarity comes from the material's own item data, so a better material tier passes its
            // rarity to CreateEquipment.
            StartCoroutine(CreateEquipment(gameData.Equip[candidates[UnityEngine.Random.Range(0, candidates.Count)]].Name, gameData.Item[WhatItem(makekind)].Rarity, 2));
        }
        else
        {
            InfoShow("材料不足！");
        }
    }
    public void MakeEquipConfim()
    {
        if (ItemCheck(makekind, makelevel))
        {
            AddItem(makekind, -makelevel);
            OnProcess("打造装备中", 2);
            List<int> candidates = new List<int>();
            for (int i = 0; i < gameData.Equip.Count; i++)
            {
                // Same level window as the weapon path, read from MakeLevel1, but it takes every
                // Equip whose Kind is not "武器".
                if (gameData.Equip[i].Kind!="武器" && 
                    gameData.Equip[i].Level <= (MakeLevel1.value+1)*5 && gameData.Equip[i].Level >= MakeLevel1.value * 5)
                {
                    candidates.Add(i);
                }
            }
            StartCoroutine(CreateEquipment(gameData.Equip[candidates[UnityEngine.Random.Range(0, candidates.Count)]].Name, gameData.Item[WhatItem(makekind)].Rarity, 2));
        }
        else
        {
            InfoShow("材料不足！");
        }
    }

    private void MedicineOpen()
    {
        PanelMedicine.SetActive(true);
        MedicineChange();
    }
    private void CookOpen()
    {
        PanelCook.SetActive(true);
        CookChange();
    }
    public void MedicineChange()
    {
        // menames and menums are parallel lists: index i in both gives one ingredient and its
        // count, in the order shown.
        menames = new List<string>();menums = new List<int>();
        int _kind = MedicineKind.value;
        switch (_kind)
        {
            case 0: 
                menames.Add("三七");menums.Add(5);break;
            case 1:
                menames.Add("山药"); menums.Add(5);break;
            case 2:
                menames.Add("三七");menums.Add(1);menames.Add("山药"); menums.Add(1); menames.Add("黄连"); menums.Add(2);break;
            case 3:
                menames.Add("三七"); menums.Add(3); menames.Add("当归"); menums.Add(2); break;
            case 4:
                menames.Add("山药"); menums.Add(3); menames.Add("枸杞"); menums.Add(2); break;
            case 5:
                menames.Add("三七"); menums.Add(10); menames.Add("当归"); menums.Add(10); break;
            case 6:
                menames.Add("山药"); menums.Add(10); menames.Add("枸杞"); menums.Add(10); break;
            case 7:
                menames.Add("牛黄"); menums.Add(5); break;
            case 8:
                menames.Add("三七"); menums.Add(10); menames.Add("丹参"); menums.Add(10); menames.Add("茯苓"); menums.Add(3);break;
            case 9:
                menames.Add("山药"); menums.Add(10); menames.Add("丹参"); menums.Add(10); menames.Add("茯苓"); menums.Add(3); break;
            case 10:
                menames.Add("丹参"); menums.Add(8); menames.Add("茯苓"); menums.Add(3); menames.Add("熊掌"); menums.Add(1); break;
            case 11:
                menames.Add("丹参"); menums.Add(8); menames.Add("茯苓"); menums.Add(3); menames.Add("鹿茸"); menums.Add(1); break;
            case 12:
                menames.Add("熊掌"); menums.Add(3); menames.Add("冬虫夏草"); menums.Add(2); break;
            case 13:
                menames.Add("鹿茸"); menums.Add(3); menames.Add("冬虫夏草"); menums.Add(2); break;
            case 14:
                menames.Add("虎鞭"); menums.Add(3); menames.Add("冬虫夏草"); menums.Add(2); break;
        }
        string mess=string.Empty;
        for(int i = 0; i < menames.Count; i++)
        {
            mess = mess + " " + menames[i] + "*" + menums[i];
        }
        MedicineUse.text = "需要原料：" + mess;
    }
    public void MedicineConfim()
    {
        bool can = true;
        // Checks every ingredient before spending any, so a shortfall costs nothing.
        for (int i = 0; i < menames.Count; i++)
        {
            if (!ItemCheck(menames[i],menums[i])){
                can = false;
            }
        }
        if (can)
        {
            // A 10% failure chance that still uses up the ingredients. On success, one item named
            // by the dropdown's caption text is added, so that caption must match an item name.
            if(UnityEngine.Random.Range(0f,1f) < 0.1f)
            {
                InfoShow("炼药失败！");
                for (int i = 0; i < menames.Count; i++)
                {
                    AddItem(menames[i], -menums[i]);
                }
            }
            else
            {
                InfoShow("炼药成功！");
                for (int i = 0; i < menames.Count; i++)
                {
                    AddItem(menames[i], -menums[i]);
                }
                AddItem(MedicineKind.captionText.text, 1);
            }
        }
        else
        {
            InfoShow("材料不足，无法炼药！");
        }
    }
    public void CookChange()
    {
        // Fills conames and conums as paired lists, in the same way as MedicineChange.
        conames = new List<string>(); conums = new List<int>();
        int _kind = CookKind.value;
        switch (_kind)
        {
            case 0:
                conames.Add("鲅鱼"); conums.Add(1); conames.Add("黄花鱼"); conums.Add(1);
                break;
            case 1:
                conames.Add("鲅鱼"); conums.Add(2); conames.Add("黄花鱼"); conums.Add(2); conames.Add("大马哈鱼"); conums.Add(2);
                break;
            case 2:
                conames.Add("扇贝"); conums.Add(4); conames.Add("海胆"); conums.Add(4); conames.Add("章鱼哥"); conums.Add(2);
                break;
            case 3:
                conames.Add("鲅鱼"); conums.Add(2); conames.Add("黄花鱼"); conums.Add(2); conames.Add("大马哈鱼"); conums.Add(1); conames.Add("鲳鱼"); conums.Add(1); conames.Add("金龙鱼"); conums.Add(1);
                break;
            case 4:
                conames.Add(string.Empty); conums.Add(0);
                break;
            case 5:
                conames.Add(string.Empty); conums.Add(0);
                break;
            case 6:
                conames.Add(string.Empty); conums.Add(0);
                break;
            case 7:
                conames.Add(string.Empty); conums.Add(0);
                break;
            case 8:
                conames.Add(string.Empty); conums.Add(0);break;
            case 9:
                conames.Add(string.Empty); conums.Add(0);break;
            case 10:
                conames.Add(string.Empty); conums.Add(0);break;
        }
        string mess = string.Empty;
        for (int i = 0; i < conames.Count; i++)
        {
            mess = mess + " " + conames[i] + "*" + conums[i];
        }
        CookUse.text = "需要原料：" + mess;
    }
    public void CookConfim()
    {
        bool can = true;
        // Checks every ingredient before spending, as in MedicineConfim.
        for (int i = 0; i < conames.Count; i++)
        {
            if (!ItemCheck(conames[i], conums[i]))
            {
                can = false;
            }
        }
        if (can)
        {
            // A 10% failure chance that still consumes the ingredients. On success, one item named
            // by the CookKind caption is added.
            if (UnityEngine.Random.Range(0f, 1f) < 0.1f)
            {
                InfoShow("烹饪失败！");
                for (int i = 0; i < conames.Count; i++)
                {
                    AddItem(conames[i], -conums[i]);
                }
            }
            else
            {
                InfoShow("烹饪成功！");
                for (int i = 0; i < conames.Count; i++)
                {
                    AddItem(conames[i], -conums[i]);
                }
                AddItem(CookKind.captionText.text, 1);
            }
        }
        else
        {
            InfoShow("材料不足，无法烹饪！");
        }
    }

    private void OpenCasino()
    {
        PanelCasino.SetActive(true);
        // Hides both game panels, so the player picks a game with CasinoGame before playing.
        PanelCasino.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
        PanelCasino.transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
        CasinoReset();
    }
    public void CloseCasino()
    {
        // Leaving is blocked while iscasino is set, which is only during a rolling dice round.
        if (!iscasino)
        {
            PanelCasino.SetActive(false);
        }
        else
        {
            InfoShow("存在进行中的赌局，无法退出赌场！");
        }
    }
    public void CasinoGame(int id)//0为大小，1为猜拳
    {
        if (!iscasino)
        {
            // Stored in casinokind. Id 0 shows the dice panel and sets its three faces to "6". Any
            // other id shows the other panel and hides its first three children.
            casinokind = id;
            if (id == 0)
            {
                PanelCasino.transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
                PanelCasino.transform.GetChild(1).GetChild(4).gameObject.SetActive(false);
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "欢迎来到猜大小游戏，祝你好运！";
                for (int i = 0; i < 3; i++)
                {
                    PanelCasino.transform.GetChild(1).GetChild(3).GetChild(i).GetChild(0).GetComponent<Text>().text = "6";
                }
                casinoturn = 0;
            }
            else
            {
                PanelCasino.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
                PanelCasino.transform.GetChild(1).GetChild(4).gameObject.SetActive(true);
                PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "欢迎来到猜拳游戏，祝你好运！";
                for (int i = 0; i < 3; i++)
                {
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(i).gameObject.SetActive(false);
                }
            }
            CasinoReset();
        }
        else
        {
            InfoShow("请完成当前赌局！");
        }
    }
    public void CasinoDaXiao(string guess)
    {
        // A round needs a nonzero bet and no round still rolling. The stake is not held when the bet is placed; it is added
        // or removed only when the round settles.
        if (iscasino)
        {
            InfoShow("请完成当前赌局！");
        }
        else if (casinopoint != 0)
        {
            StartCoroutine(daxiao(guess));
        }
        else
        {
            InfoShow("你还没有下注！");
        }
    }
    IEnumerator daxiao(string guess)
    {
        // Set for the whole roll, so CloseCasino, CasinoGame and CasinoDaXiao refuse to act until
        // CasinoReset clears it.
        iscasino = true;
        for (int j = 0; j < 3; j++)
        {
            // Each die flickers 12 times at 0.05 s, so each takes 0.6 s and the three dice take
            // 1.8 s in total. The integer Random.Range(1,7) yields faces 1–6.
            for (int i = 0; i < 12; i++)
            {
                yield return new WaitForSeconds(0.05f);
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(j).GetChild(0).GetComponent<Text>().text = string.Empty + UnityEngine.Random.Range(1, 7);
            }
        }
        
        List<int> tmp = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            // The result is read back from the die labels, so the faces on screen are exactly the
            // values judged.
            tmp.Add(int.Parse(PanelCasino.transform.GetChild(1).GetChild(3).GetChild(i).GetChild(0).GetComponent<Text>().text));
        }
        // Three equal faces lose for the player whatever the guess. For example, 3,3,3 is a loss
        // even though the sum of 9 is small.
        if (tmp[0] == tmp[1] && tmp[1] == tmp[2] && tmp[0] == tmp[2])
        {
            PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "三个点数相同，庄家赢了！";
            AddItem("筹码", -casinopoint);
        }
        else if (tmp[0] + tmp[1] + tmp[2] <= 10)
        {
            if(guess == "小")
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为小，你赢了！";
                // A win adds the bet in chips and a loss removes the same amount.
                AddItem("筹码", casinopoint);
            }
            else
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为小，庄家赢了！";
                AddItem("筹码", -casinopoint);
            }
        }
        else
        {
            if (guess == "小")
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为大，庄家赢了！";
                AddItem("筹码", -casinopoint);
            }
            else
            {
                PanelCasino.transform.GetChild(1).GetChild(3).GetChild(3).GetComponent<Text>().text = "点数为大，你赢了！";
                AddItem("筹码", casinopoint);
            }
        }
        // Clears the bet and iscasino, so the next round needs a new bet and the player can leave.
        CasinoReset();
    }
    private void CasinoReset()
    {
        // Called on open, on game switch and after each round. It zeroes all four round fields and
        // shows the cleared bet on child 5.
        iscasino = false;
        casinopoint = 0;
        casinoturn = 0;
        casinosuccess = 0;
        PanelCasino.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "下注：" + casinopoint;
    }
}
