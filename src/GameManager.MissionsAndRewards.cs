/*
 * Turns Fungus flowchart events and mission state changes into rewards and character stat changes.
 * Each Flow method reads its arguments from whichever of MainFlowChart or NextFlowChart is
 * running, then forwards them to a mission or Add method. Completing a mission updates its saved
 * state and fills the reward panel with one button per reward. Each button stores its payload in
 * the names of its child objects, and GiveReward reads those names back to apply the reward and
 * remove the button. Equipment rewards go through a timed coroutine that rolls random inherent and
 * extra stats from rarity parameters, saves the new Equip and shows it on ShowCard.
 */
using UnityEngine;
using Fungus;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class GameManager : MonoBehaviour
{
    //Flowchart
    private void FlowBook()
    {
        // Arguments come from whichever flowchart is running: MainFlowChart while it has executing
        // blocks, otherwise NextFlowChart. In every Flow method here, variable index 1 supplies a
        // name and index 0 an integer.
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            AddBook(MainFlowChart.Variables[1].ToString());
        }
        else
        {
            AddBook(NextFlowChart.Variables[1].ToString());
        }
    }

    /// <summary>
    /// Uses the same choice of flowchart as FlowBook; AddSkill returns without effect for a name
    /// WhatSkill cannot find.
    /// </summary>
    private void FlowSkill()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            AddSkill(MainFlowChart.Variables[1].ToString());
        }
        else
        {
            AddSkill(NextFlowChart.Variables[1].ToString());
        }
    }

    private void FlowMask()
    {
        // Toggles by activeInHierarchy, so a mask that is hidden only because its parent is
        // inactive counts as off and gets activated.
        PanelMask.SetActive(!PanelMask.activeInHierarchy);
    }

    private void FlowAccept()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            MissionAccept(MainFlowChart.Variables[1].ToString());
        }
        else
        {
            MissionAccept(NextFlowChart.Variables[1].ToString());
        }
    }
    private void FlowComplete()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            MissionComplete(MainFlowChart.Variables[1].ToString());
        }
        else
        {
            MissionComplete(NextFlowChart.Variables[1].ToString());
        }
    }

    private void FlowUpdate()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            // Variable 1 names the mission and variable 0 is parsed as the step index. int.Parse
            // throws FormatException if the variable's text is not a plain integer.
            MissionUpdate(MainFlowChart.Variables[1].ToString(), int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            MissionUpdate(NextFlowChart.Variables[1].ToString(), int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    private void FlowMoney()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            // The parsed amount may be negative; AddMoney applies it unchanged.
            AddMoney(int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            AddMoney(int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    private void FlowFeeling()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            // Changes the feeling of the NPC named in variable 1 by the signed amount in variable
            // 0.
            AddFeeling(MainFlowChart.Variables[1].ToString(), int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            AddFeeling(NextFlowChart.Variables[1].ToString(), int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    private void FlowGood()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            AddGood(int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            AddGood(int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    private void FlowFame()
    {
        if (MainFlowChart.HasExecutingBlocks() == true)
        {
            AddFame(int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            AddFame(int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    //任务
    public void MissionAccept(string a)//接受任务
    {
        InfoShow("接受任务：" + saveData.Mission[WhatMission(a)].Name);
        MessageShow(saveData.Mission[WhatMission(a)].Kind + "：" + saveData.Mission[WhatMission(a)].Name + "已接受");
        // Only State changes here, and Step keeps its value. A daily mission accepted again after
        // MissionComplete's reset therefore starts from step 0.
        saveData.Mission[WhatMission(a)].State = "进行中";
    }

    public void MissionUpdate(string a, int b)//更新任务，a名字 b步数
    {
        InfoShow("任务：" + saveData.Mission[WhatMission(a)].Name + "已更新");
        MessageShow(saveData.Mission[WhatMission(a)].Kind + "：" + saveData.Mission[WhatMission(a)].Name + "目标已更新");
        // Step is set to b directly, not incremented, so flowcharts pass the absolute step number.
        // b also indexes Target in both the game data and the save data, so it must be within both
        // lists.
        saveData.Mission[WhatMission(a)].Step = b;

        string target = string.Empty;

        // Searches the static mission definitions by name. If several share the name, the last one
        // wins; if none matches, target stays empty and the saved target is overwritten with an
        // empty string.
        for (int l = 0; l < gameData.Mission.Count; l++)
        {
            if (gameData.Mission[l].Name == a)
            {
                target = gameData.Mission[l].Target[b];
            }
        }

        // Copies the definition's objective text for step b into the save, keeping the displayed
        // objective in step with game data.
        if (saveData.Mission[WhatMission(a)].Target[b] != target)
        {
            saveData.Mission[WhatMission(a)].Target[b] = target;
        }
    }

    public void MissionComplete(string a)//完成任务
    {
        InfoShow("完成任务：" + saveData.Mission[WhatMission(a)].Name);
        MessageShow(saveData.Mission[WhatMission(a)].Kind + "：" + saveData.Mission[WhatMission(a)].Name + "已完成");

        // Daily missions go back to not accepted at step 0 so they can be taken again; every other
        // kind is locked as completed.
        if (saveData.Mission[WhatMission(a)].Kind == "日常任务")
        {
            saveData.Mission[WhatMission(a)].State = "未接受";
            saveData.Mission[WhatMission(a)].Step = 0;
        }
        else
        {
            saveData.Mission[WhatMission(a)].State = "已完成";
        }

        // Rewards are listed after the state change, using the mission's saved Reward list at the
        // index WhatMission returns.
        MissionReward(WhatMission(a));
    }

    private void MissionReward(int a)
    {
        // Tmp is the reward button container (child 1 of the panel, then its child 2).
        // CreateReward instantiates into Tmp, so it must be assigned before any CreateReward call.
        Tmp = PanelReward.transform.GetChild(1).GetChild(2).gameObject;
        PanelReward.SetActive(true);

        for (int i = 0; i < Tmp.transform.childCount; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount stays stable
            // during this loop and the old buttons still exist briefly while the new ones are
            // added.
            Destroy(Tmp.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < saveData.Mission[a].Reward.Count; i++)
        {
            // The reward's Price field serves as a type code from 0 to 7; any other value adds no
            // button. Num is a count or amount for most kinds, but for equipment it indexes the
            // Rarity array to get the colour name passed on as rarity.
            switch (saveData.Mission[a].Reward[i].Price)
            {
                case 0:
                    CreateReward("物品", saveData.Mission[a].Reward[i].Name, string.Empty, saveData.Mission[a].Reward[i].Num);
                    break;
                case 1:
                    CreateReward("装备", saveData.Mission[a].Reward[i].Name, Rarity[saveData.Mission[a].Reward[i].Num], 0);
                    break;
                case 2:
                    CreateReward("秘籍", saveData.Mission[a].Reward[i].Name, string.Empty, 0);
                    break;
                case 3:
                    CreateReward("金钱", string.Empty, string.Empty, saveData.Mission[a].Reward[i].Num);
                    break;
                case 4:
                    CreateReward("声望", string.Empty, string.Empty, saveData.Mission[a].Reward[i].Num);
                    break;
                case 5:
                    CreateReward("善恶", string.Empty, string.Empty, saveData.Mission[a].Reward[i].Num);
                    break;
                case 6:
                    CreateReward("好感", saveData.Mission[a].Reward[i].Name, string.Empty, saveData.Mission[a].Reward[i].Num);
                    break;
                case 7:
                    CreateReward("经验", string.Empty, string.Empty, saveData.Mission[a].Reward[i].Num);
                    break;
            }
        }
    }

    /// <summary>
    /// Each branch clones a prefab into Tmp and names the clone after the reward kind. It then
    /// encodes the payload in child names: child 1 holds the name or amount, and child 2 holds the
    /// count or rarity where a second value is needed. Child 0 carries the visible label.
    /// GiveReward decodes exactly this layout, so the two must change together.
    /// </summary>
    private void CreateReward(string kind, string name, string rarity, int num)
    {
        switch (kind)
        {
            case "物品":
                Button ItemClone = Instantiate(RewardItem, Tmp.transform);
                ItemClone.name = kind;
                ItemClone.GetComponent<Image>().sprite = Resources.Load("Item" + name, typeof(Sprite)) as Sprite;
                ItemClone.transform.GetChild(1).gameObject.name = name;
                ItemClone.transform.GetChild(2).gameObject.name = string.Empty + num;
                // The label wraps the name in a rich-text colour taken from the item's rarity and
                // appends the count; for example, num 3 shows the coloured name followed by "*3".
                // The name must resolve through WhatItem, because its result indexes
                // gameData.Item.
                ItemClone.transform.GetChild(0).GetComponent<Text>().text = "<color=" + gameData.Item[WhatItem(name)].Rarity + ">" + name + "</color>" + "*" + num;
                ItemClone.onClick.AddListener(() => { GiveReward(ItemClone.gameObject); });
                break;
            case "装备":
                Button EquipClone = Instantiate(RewardItem, Tmp.transform);
                EquipClone.name = kind;
                EquipClone.GetComponent<Image>().sprite = Resources.Load("Equip" + name, typeof(Sprite)) as Sprite;
                EquipClone.transform.GetChild(1).gameObject.name = name;
                // The second child keeps the rarity string, which GiveReward passes to AddEquip to
                // drive the stat roll.
                EquipClone.transform.GetChild(2).gameObject.name = rarity;
                EquipClone.transform.GetChild(0).GetComponent<Text>().text = "<color=" + rarity + ">" + name + "</color>";
                EquipClone.onClick.AddListener(() => { GiveReward(EquipClone.gameObject); });
                break;
            case "秘籍":
                Button BookClone = Instantiate(RewardItem, Tmp.transform);
                BookClone.name = kind;
                BookClone.GetComponent<Image>().sprite = Resources.Load("Book" + name, typeof(Sprite)) as Sprite;
                BookClone.transform.GetChild(1).gameObject.name = name;
                BookClone.transform.GetChild(0).GetComponent<Text>().text = "<color=" + rarity + ">" + name + "</color>";
                BookClone.onClick.AddListener(() => { GiveReward(BookClone.gameObject); });
                break;
            case "金钱":
                Button MoneyClone = Instantiate(RewardMoney, Tmp.transform);
                MoneyClone.name = kind;
                MoneyClone.transform.GetChild(1).gameObject.name = string.Empty + num;
                MoneyClone.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                MoneyClone.onClick.AddListener(() => { GiveReward(MoneyClone.gameObject); });
                break;
            case "声望":
                Button FameClone = Instantiate(RewardFame, Tmp.transform);
                FameClone.name = kind;
                FameClone.transform.GetChild(1).gameObject.name = string.Empty + num;
                FameClone.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                FameClone.onClick.AddListener(() => { GiveReward(FameClone.gameObject); });
                break;
            case "善恶":
                Button GoodClone = Instantiate(RewardGood, Tmp.transform);
                GoodClone.name = kind;
                GoodClone.transform.GetChild(1).gameObject.name = string.Empty + num;
                GoodClone.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                GoodClone.onClick.AddListener(() => { GiveReward(GoodClone.gameObject); });
                break;
            case "好感":
                Button FeelingClone = Instantiate(RewardFeeling, Tmp.transform);
                FeelingClone.name = kind;
                FeelingClone.transform.GetChild(1).gameObject.name = name;
                FeelingClone.transform.GetChild(2).gameObject.name = string.Empty + num;
                // The colour comes from the NPC's saved rarity, so the name must resolve through
                // WhatNpc.
                FeelingClone.transform.GetChild(0).GetComponent<Text>().text = "<color=" + saveData.Npc[WhatNpc(name)].Rarity + ">" + name + "</color>" + "*" + num;
                FeelingClone.onClick.AddListener(() => { GiveReward(FeelingClone.gameObject); });
                break;
            case "经验":
                Button ExpClone = Instantiate(RewardExp, Tmp.transform);
                ExpClone.name = kind;
                ExpClone.transform.GetChild(1).gameObject.name = string.Empty + num;
                ExpClone.transform.GetChild(0).GetComponent<Text>().text = string.Empty + num;
                ExpClone.onClick.AddListener(() => { GiveReward(ExpClone.gameObject); });
                break;
        }
    }

    private void AddMoney(int a)
    {
        saveData.Character.Money += a;
        InfoShow("金钱+" + a);
    }

    private void AddFame(int a)
    {
        saveData.Character.Fame += a;
        // Zero counts as an increase for the message.
        if (a >= 0)
        {
            InfoShow("你的声望提高了……");
        }
        else
        {
            InfoShow("你的声望降低了……");
        }
    }

    private void AddGood(int a)
    {
        saveData.Character.Good += a;
        // Zero counts as a rise in good for the message.
        if (a >= 0)
        {
            InfoShow("你变得更正气凌然了……");
        }
        else
        {
            InfoShow("你变得更邪气逼人了……");
        }
    }

    /// <summary>
    /// Pays a bundled story level's Exp and Money once all its targets are beaten.
    /// </summary>
    public void CompleteStory(Maps map)
    {
        AddExp(map.Exp);
        AddMoney(map.Money);
        InfoShow("完成关卡：" + map.Name);
    }
    private void AddExp(int a)
    {
        saveData.Character.Exp += a;
        // Non-negative values get an explicit plus sign; negative values already carry their minus
        // sign once turned into text.
        if (a >= 0)
        {
            InfoShow("经验+" + a);
        }
        else
        {
            InfoShow("经验" + a);
        }
    }

    private void AddFeeling(string name, int a)
    {
        saveData.Npc[WhatNpc(name)].Feeling += a;
        if (a >= 0)
        {
            // A negative amount reaches the other branch, where the number's own minus sign serves
            // as the sign.
            InfoShow("<color=" + saveData.Npc[WhatNpc(name)].Rarity + ">" + name + "</color>" + "好感度" + "+" + a);
        }
        else
        {
            InfoShow("<color=" + saveData.Npc[WhatNpc(name)].Rarity + ">" + name + "</color>" + "好感度" + a);
        }
    }

    /// <summary>
    /// Reverses CreateReward's encoding: the clone's own name selects the kind, and the child names
    /// supply the arguments, parsed with int.Parse for numeric kinds. The button is destroyed after
    /// the reward is applied, so each reward is claimed once. A name matching no case is destroyed
    /// without effect.
    /// </summary>
    public void GiveReward(GameObject a)//任务界面奖励处理
    {
        switch (a.name)
        {
            case "物品":
                AddItem(a.transform.GetChild(1).gameObject.name, int.Parse(a.transform.GetChild(2).gameObject.name));
                break;
            case "装备":
                AddEquip(a.transform.GetChild(1).gameObject.name, a.transform.GetChild(2).gameObject.name);
                break;
            case "秘籍":
                AddBook(a.transform.GetChild(1).gameObject.name);
                break;
            case "金钱":
                AddMoney(int.Parse(a.transform.GetChild(1).gameObject.name));
                break;
            case "声望":
                AddFame(int.Parse(a.transform.GetChild(1).gameObject.name));
                break;
            case "善恶":
                AddGood(int.Parse(a.transform.GetChild(1).gameObject.name));
                break;
            case "好感":
                AddFeeling(a.transform.GetChild(1).gameObject.name, int.Parse(a.transform.GetChild(2).gameObject.name));
                break;
            case "经验":
                AddExp(int.Parse(a.transform.GetChild(1).gameObject.name));
                break;
        }
        Destroy(a.gameObject);
    }

    /// <summary>
    /// Prepares the progress bar: sets the label, sets the slider maximum to b, resets the value to
    /// 0 and shows the bar. Nothing here advances the slider.
    /// </summary>
    public void OnProcess(string a, float b)
    {
        ProgressBar.transform.GetChild(1).GetComponent<Text>().text = a;
        ProgressBar.transform.GetChild(2).GetComponent<Slider>().maxValue = b;
        ProgressBar.transform.GetChild(2).GetComponent<Slider>().value = 0;
        ProgressBar.SetActive(true);
    }

    public void AddEquip(string name, string rarity) // 装备生成
    {
        // The bar maximum and the coroutine delay both use 0.6 seconds, so they should stay equal
        // if the duration changes.
        OnProcess("装备生成中", 0.6f);
        StartCoroutine(CreateEquipment(name, rarity, 0.6f));
    }
    private IEnumerator CreateEquipment(string name, string rarity, float time)
    {
        // Stats are rolled only after the delay. A rarity string outside the six handled cases
        // leaves the extra count and all three multipliers at zero.
        yield return new WaitForSeconds(time);

        // These generation buffers are class fields, so they are reset at the start of each roll.
        _addlength = 0;
        _score = 0;

        int eq = WhatEquip(name);
        string _rarity = rarity;
        int _level = gameData.Equip[eq].Level;

        //固有附加类型
        //根据装备种类生成
        switch (gameData.Equip[eq].Kind)
        {
            // _inherent lists the stat codes every piece of this kind always gets, and seed lists
            // the codes extra lines may draw from. Per the comments below, the codes are 0 crit, 1
            // heal, 2 attack, 3 defense and 4 speed. Weapons differ: their only inherent stat is
            // attack, but their extras may be any of the five. A kind outside these six does not
            // set either array.
            case "头":
                _inherent = new int[] { 0, 3 };
                seed = new int[] { 0, 3 };
                break;
            case "身":
                _inherent = new int[] { 0, 1, 3 };
                seed = new int[] { 0, 1, 3 };
                break;
            case "手":
                _inherent = new int[] { 2, 3 };
                seed = new int[] { 2, 3 };
                break;
            case "腿":
                _inherent = new int[] { 1, 3 };
                seed = new int[] { 1, 3 };
                break;
            case "脚":
                _inherent = new int[] { 3, 4 };
                seed = new int[] { 3, 4 };
                break;
            case "武器":
                _inherent = new int[] { 2 };//武器只有攻击
                seed = new int[] { 0, 1, 2, 3, 4 };
                break;
        }

        #region 根据稀有度生成
        //稀有度部分
        float multi = 0, min = 0, x = 0;
        // Each rarity sets the card tint, the number of extra lines and three parameters: x shifts
        // the base range for extra values, min raises the lower bound and multi the upper bound of
        // the random multipliers. Integer Random.Range excludes its maximum, so lime yields 0 or 1
        // extra lines and white none.
        switch (_rarity)
        {
            case "white":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.white;
                x = 0;
                min = 0;
                multi = 2;//附加数量参数
                break;
            case "lime":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.green;
                _addlength = Random.Range(0, 2);//附加条数
                x = 0.5f;//附加数量参数x
                min = 0.3f;
                multi = 2.3f;//附加数量参数
                break;
            case "cyan":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.cyan;
                // The nested calls skew the count: the inner roll is 2 or 3, so the result is 0 to
                // 1 or 0 to 2 extra lines.
                _addlength = Random.Range(0, Random.Range(2, 4));//附加条数
                x = 1.1f;//附加数量参数x
                min = 0.6f;
                multi = 2.7f;//附加数量参数
                break;
            case "purple":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.magenta;
                // Purple gets 1 line, or 1 to 2 lines when the inner roll is 3.
                _addlength = Random.Range(1, Random.Range(2, 4));//附加条数
                x = 1.8f;//附加数量参数x
                min = 1.1f;
                multi = 3.3f;//附加数量参数
                break;
            case "red":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.red;
                // The inner roll is 4 or 5 and the middle one 2 to 3 or 2 to 4, so red ends with 1
                // to 3 extra lines.
                _addlength = Random.Range(1, Random.Range(2, Random.Range(4, 6)));//附加条数
                x = 2.6f;//附加数量参数x
                min = 1.7f;
                multi = 4f;//附加数量参数
                break;
            case "orange":
                ShowCard.transform.GetChild(1).GetComponent<Image>().color = Color.yellow;
                // The inner roll is 2 to 4. When it is 2, Random.Range(2, 2) returns 2, so orange
                // always gets 2 or 3 lines.
                _addlength = Random.Range(2, Random.Range(2, 5));//附加条数
                x = 3.5f;//附加数量参数x
                min = 2.5f;
                multi = 5;//附加数量参数
                break;
        }
        #endregion

        // The arrays are sized to the rolled counts; the description, the score and the saved
        // record all read them.
        _addition = new int[_addlength];
        _addnum = new double[_addlength];
        _inherentnum = new double[_inherent.Length];

        //生成固有数值
        for (int i = 0; i < _inherent.Length; i++)
        {
            switch (_inherent[i])
            {
                //战斗
                case 0://暴击
                    // The definition's Innum at position i is scaled by a multiplier drawn between
                    // clamp(min+0.8, 0.8, 2.5) and clamp(multi−1, 1.2, 5), then by 0.8 to 1.2. For
                    // purple that range is 1.9 to 2.3, so an Innum of 10 gives about 15.2 to 27.6.
                    // Innum needs at least as many entries as _inherent.
                    _inherentnum[i] = gameData.Equip[eq].Innum[i] * Random.Range(Mathf.Clamp((min + 0.8f), 0.8f, 2.5f), Mathf.Clamp((multi - 1), 1.2f, 5)) * Random.Range(0.8f, 1.2f);
                    break;
                case 1://治疗
                    _inherentnum[i] = gameData.Equip[eq].Innum[i] * Random.Range(Mathf.Clamp((min + 0.8f), 0.8f, 2.5f), Mathf.Clamp((multi - 1), 1.2f, 5)) * Random.Range(0.8f, 1.2f);
                    break;
                case 2://攻击
                    _inherentnum[i] = gameData.Equip[eq].Innum[i] * Random.Range(Mathf.Clamp((min + 0.8f), 0.8f, 2.5f), Mathf.Clamp((multi - 1), 1.2f, 5)) * Random.Range(0.8f, 1.2f);
                    break;
                //百分比
                case 3://防御
                    _inherentnum[i] = gameData.Equip[eq].Innum[i] * Random.Range(Mathf.Clamp((min + 0.8f), 0.8f, 2.5f), Mathf.Clamp((multi - 1), 1.2f, 5)) * Random.Range(0.8f, 1.2f);
                    break;
                case 4://速度
                    // Speed is additive instead: a bonus between min+0.8 and multi is added to
                    // Innum before the 0.8 to 1.2 jitter. For white that bonus is 0.8 to 2.
                    _inherentnum[i] = (gameData.Equip[eq].Innum[i] + (Random.Range(min + 0.8f, multi))) * Random.Range(0.8f, 1.2f);
                    break;
            }
        }

        //生成附加数值
        for (int i = 0; i < _addlength; i++)
        {
            // Extra stat codes are drawn with replacement from seed, so the same stat can appear
            // more than once.
            _addition[i] = seed[Random.Range(0, seed.Length)];//附加

            if (_addition[i] == 0 || _addition[i] == 1)//暴击，治疗
            {
                // Crit and heal extras grow with level. The value is (level+1) times a base from
                // 6+x to 11+x, times a multiplier from 1+min to multi with jitter, kept within 1
                // to 99999. For an orange level 2 piece, 3 × 9.5–14.5 × 3.5–5 × 0.8–1.2 gives
                // about 80 to 261.
                _addnum[i] = Mathf.Clamp((_level + 1) * Random.Range(6 + x, 11 + x) * (Random.Range(1 + min, multi) * Random.Range(0.8f, 1.2f)), 1, 99999);
            }
            else if (_addition[i] == 2 || _addition[i] == 3)//攻击，防御
            {
                // Attack and defense use the same formula divided by 2.2, so the orange level 2
                // example drops to about 36 to 119.
                _addnum[i] = Mathf.Clamp((_level + 1) * Random.Range(6 + x, 11 + x) * (Random.Range(1 + min, multi) * Random.Range(0.8f, 1.2f) / 2.2f), 1, 99999);
            }
            else if (_addition[i] == 4)//速度
            {
                // Speed extras use a narrower range, (level+1) times min+1.3 to multi+0.5 with
                // jitter, capped at 3000.
                _addnum[i] = Mathf.Clamp((_level + 1) * Random.Range(min + 1.3f, multi + 0.5f) * Random.Range(0.8f, 1.2f), 1, 3000);
            }
        }


        // ss builds the description stored with the equipment: an inherent heading with one Line
        // per inherent stat, then an extras heading with one Line per extra. _score sums AddScore
        // over the same lines.
        string ss = "\n固有：";

        List<int> _in = new List<int>();
        List<double> _innum = new List<double>();
        List<int> _ad = new List<int>();
        List<double> _adnum = new List<double>();

        //输出固有数值
        for (int i = 0; i < _inherent.Length; i++)
        {
            _in.Add(_inherent[i]);
            _innum.Add(_inherentnum[i]);
            ss = ss + "\n" + Line(_inherent[i], _inherentnum[i]);
            _score += AddScore(_inherent[i], _inherentnum[i]);
        }

        //输出附加描述与数值
        ss = ss + "\n附加：";
        for (int i = 0; i < _addition.Length; i++)
        {
            _ad.Add(_addition[i]);
            _adnum.Add(_addnum[i]);
            ss = ss + "\n" + Line(_addition[i], _addnum[i]);
            _score += AddScore(_addition[i], _addnum[i]);
        }

        // The int argument is score × 1.5 × (multi−1), truncated; a score of 100 gives 450 on red
        // (multi 4) and 150 on white. Level and Limit come from the definition.
        saveData.Equip.Add(new Equip(gameData.Equip[eq].Name, gameData.Equip[eq].Kind, _rarity, ss, _level, (int)(_score * 1.5 * (multi - 1)), _in, _innum, _ad, _adnum, gameData.Equip[eq].Limit, _score));

        //显示Card
        ShowCard.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text =
        "<size=65><color=" + _rarity + ">" + gameData.Equip[eq].Name + "</color></size>"
         + "\n\n<size=60>" + ChRarity(_rarity) + "</size>"
        + "\n\n等级：" + _level + "级"
       + "\n\n种类：" + gameData.Equip[eq].Kind
        + "\n\n评分：" + string.Format("{0:f2}", _score);

        // The card text shows the name, the rarity label from ChRarity, level, kind and the score
        // to two decimals. The sprite is loaded from Resources as "Equip" plus the name, and
        // CardColor runs after the card is shown.
        ShowCard.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Image>().sprite = Resources.Load("Equip" + gameData.Equip[eq].Name, typeof(Sprite)) as Sprite;
        ShowCard.SetActive(true);
        CardColor(_rarity);
    }

    private void AddItem(string a, int num)
    {
        // Unknown item names return without effect. An owned stack changes by num, which may be
        // negative, and c remembers the last matching index.
        int itemtarget = WhatItem(a);
        if (itemtarget == -1) { return; }
        bool b = false;
        int c = 0;
        //查询是否已经拥有
        for (int i = 0; i < saveData.Item.Count; i++)
        {
            if (saveData.Item[i].Name == a)
            {
                c = i;
                saveData.Item[i].Num += num;
                b = true;
            }
        }
        // A new entry copies the definition's fields and takes num as its count.
        if (b == false)
        {
            saveData.Item.Add(new Item(gameData.Item[itemtarget].Name, gameData.Item[itemtarget].Kind, gameData.Item[itemtarget].Rarity, gameData.Item[itemtarget].Effect, gameData.Item[itemtarget].Buyprice, gameData.Item[itemtarget].Sellprice, num));
        }

        // A positive num reports a gain; zero or a negative num reports a loss, shown as the
        // absolute amount.
        if (num > 0)
        {
            InfoShow("获得<color=" + gameData.Item[itemtarget].Rarity + ">" + a + "</color>*" + num);
        }
        else
        {
            InfoShow("减少<color=" + gameData.Item[itemtarget].Rarity + ">" + a + "</color>*" + (num * -1));
        }
        // A stack is removed only when it reaches exactly zero, and only a stack that was already
        // owned can be removed.
        if (b == true && saveData.Item[c].Num == 0)
        {
            saveData.Item.RemoveAt(c);
        }
    }

    private void AddBook(string a)
    {
        // Books are unique by name; a duplicate only produces a message.
        if (WhatBook(a) == -1) { return; }
        bool b = false;
        //查询是否已经拥有
        for (int i = 0; i < saveData.Book.Count; i++)
        {
            if (saveData.Book[i].Name == a)
            {
                b = true;
            }
        }

        if (b == false)
        {
            saveData.Book.Add(gameData.Book[WhatBook(a)]);
            InfoShow("获得秘籍：" + "<color=" + gameData.Book[WhatBook(a)].Rarity + ">" + a + "</color>");
            MessageShow("秘籍：" + "<color=" + gameData.Book[WhatBook(a)].Rarity + ">" + a + "</color>" + "已获得");
        }
        else
        {
            InfoShow("已拥有此秘籍！");
        }
    }

    private void AddSkill(string a)
    {
        if (WhatSkill(a) == -1) { return; }
        bool b = false;
        //查询是否已经拥有
        for (int i = 0; i < saveData.Skill.Count; i++)
        {
            if (saveData.Skill[i].Name == a)
            {
                b = true;
            }
        }

        if (b == false)
        {
            saveData.Skill.Add(gameData.Skill[WhatSkill(a)]);

            // Each Needuse cost of the newly learned skill (the last list entry) is scaled by (149
            // − Smart)/100 and truncated. Smart 49 leaves costs unchanged, Smart 89 turns 100 into
            // 60, and Smart below 49 raises costs.
            for (int i = 0; i < saveData.Skill[saveData.Skill.Count - 1].Needuse.Length; i++)
            {
                saveData.Skill[saveData.Skill.Count - 1].Needuse[i] = (int)(saveData.Skill[saveData.Skill.Count - 1].Needuse[i] * ((149 - saveData.Character.Smart) / 100f));
            }

            InfoShow("学会武功：" + "<color=" + gameData.Skill[WhatSkill(a)].Rarity + ">" + a + "</color>");
            MessageShow("武功：" + "<color=" + gameData.Skill[WhatSkill(a)].Rarity + ">" + a + "</color>" + "已学会");
        }
        else
        {
            InfoShow("已学会此武功！");
        }
    }

    public void OpenArena()
    {
        PanelArena.SetActive(true);
        // Shows the win count and a daily reward of 50 money per win; for example, 3 wins shows
        // 150.
        Arenatext.text = "当前胜场：" + saveData.Arena + "\n每日可获得奖励：\n" + saveData.Arena * 50 + "金钱";
    }
}
