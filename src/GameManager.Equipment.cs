/*
 * Rolls a random piece of equipment for a monster tier, stores it in the save data and shows it on
 * a card. CreateEquipment picks a catalogue entry, rolls a rarity and the number of extra stats,
 * and sets value ranges from the rarity. It then rolls the fixed and extra stats, builds a text
 * block and score with Line and AddScore, appends the item to saveData.Equip and fills the card
 * text and image. The rolled state sits in the shared fields _inherent, seed, _addition, _addnum,
 * _inherentnum, _addlength and _score, so each call resets or reallocates them first. Smaller
 * helpers build a coloured unit name, an NPC portrait path and start a paid sparring battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏管理器
/// </summary>
public partial class GameManager : MonoBehaviour
{
    #region 方法
    /// <summary>
    /// 随机生成装备
    /// </summary>
    /// <param name="a">怪物阶级</param>
    public void CreateEquipment(int a)
    {
        bool fit = false;
        // Both accumulators are reset because they are fields that keep the previous roll's
        // values.
        _addlength = 0;
        _score = 0;
        List<int> equiplist = new List<int>();
        string[] excluded = { "龙啸枪" };
        // Builds the candidate list of catalogue indices. Tiers below 3 take only non-weapons and
        // tiers 3 and above take only weapons. Below character level 60 an item fits if its level
        // is within 10 of the character's, so a level 25 character accepts item levels 15 to 35.
        // At 60 and above, only level 50 non-weapons or level 60 weapons fit.
        for (int i = 0; i < gameData.Equip.Count; i++)
        {
            fit = true;
            for (int j = 0; j < excluded.Length; j++)
            {
                if (gameData.Equip[i].Name == excluded[j])
                {
                    fit = false;
                }
            }
            if (fit)
            {
                if (a < 3)
                {
                    if(gameData.Equip[i].Kind!="武器")
                    {
                        if (saveData.Character.Level < 60)
                        {
                            if (gameData.Equip[i].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Equip[i].Level + 10)
                            {
                                equiplist.Add(i);
                            }
                        }
                        else
                        {
                            if(gameData.Equip[i].Level==50)
                            equiplist.Add(i);
                        }
                    }
                }
                else
                {
                    if (gameData.Equip[i].Kind == "武器")
                    {
                        if (saveData.Character.Level < 60)
                        {
                            if (gameData.Equip[i].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Equip[i].Level + 10)
                            {
                                equiplist.Add(i);
                            }
                        }
                        else
                        {
                            if (gameData.Equip[i].Level == 60)
                                equiplist.Add(i);
                        }
                    }
                    // Weapons have no case in the Kind switch below, so these values stay for a
                    // weapon: one fixed stat of kind 2, and extra stats drawn from all five kinds.
                    _inherent = new int[] { 2 };
                    seed = new int[] { 0, 1, 2, 3, 4 };
                }
            }
        }
        // Integer Random.Range excludes its upper bound, so any list index can be drawn. The list
        // must not be empty, because with no candidates equiplist[0] throws.
        int index = equiplist[UnityEngine.Random.Range(0, equiplist.Count)];
        string rarity = string.Empty;
        int equiplv = gameData.Equip[index].Level; 
        // The rarity roll depends only on tier modulo 3. Tiers 0 and 3 reach only Rarity[0] to
        // [2], while tiers 2 and 5 reach only Rarity[3] to [5].
        float raritynum = UnityEngine.Random.Range(0f, 1f);
        switch (a)
        {
            case 0:
            case 3:
                if (raritynum < 0.3f)
                {
                    rarity = Rarity[0];
                }
                else if (0.3f <= raritynum && raritynum < 0.7f)
                {
                    rarity = Rarity[1];
                    _addlength = UnityEngine.Random.Range(0, 2);
                }
                else if (raritynum >= 0.7f)
                {
                    rarity = Rarity[2];
                    // Nested integer ranges skew the count low. The inner call gives 2 or 3, so
                    // the result is 0 to 1 or 0 to 2.
                    _addlength = UnityEngine.Random.Range(0, UnityEngine.Random.Range(2, 4));
                }
                break;
            case 1:
            case 4:
                if (raritynum < 0.1f)
                {
                    rarity = Rarity[0];
                }
                else if (0.1f <= raritynum && raritynum < 0.25f)
                {
                    rarity = Rarity[1];
                    _addlength = UnityEngine.Random.Range(0, 2);
                }
                else if (0.25f <= raritynum && raritynum < 0.45f)
                {
                    rarity = Rarity[2];
                    _addlength = UnityEngine.Random.Range(0, UnityEngine.Random.Range(2, 4));
                }
                else if (0.45f <= raritynum && raritynum < 0.7f)
                {
                    rarity = Rarity[3];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, 4));
                }
                else if (0.7f <= raritynum && raritynum < 0.85f)
                {
                    rarity = Rarity[4];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, UnityEngine.Random.Range(4, 6)));
                }
                else
                {
                    rarity = Rarity[5];
                    // The inner call gives 2 to 4. Range(2, 2) returns 2, so the count ends up as
                    // 2 or 3.
                    _addlength = UnityEngine.Random.Range(2, UnityEngine.Random.Range(2, 5));
                }
                break;
            case 2:
            case 5:
                if (raritynum < 0.3f)
                {
                    rarity = Rarity[3];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, 4));
                }
                else if (0.3f <= raritynum && raritynum < 0.65f)
                {
                    rarity = Rarity[4];
                    _addlength = UnityEngine.Random.Range(1, UnityEngine.Random.Range(2, UnityEngine.Random.Range(4, 6)));
                }
                else
                {
                    rarity = Rarity[5];
                    _addlength = UnityEngine.Random.Range(2, UnityEngine.Random.Range(2, 5));
                }
                break;
        }

        // The slot kind sets which fixed stats the item has and which kinds its extra stats may
        // draw from. Both arrays are the same for every armour slot.
        switch (gameData.Equip[index].Kind)
        {
            case "头":
                _inherent = new int[] { 0, 3 }; seed = new int[] { 0, 3 };
                break;
            case "身":
                _inherent = new int[] { 0, 1, 3 }; seed = new int[] { 0, 1, 3 };
                break;
            case "手":
                _inherent = new int[] { 2, 3 }; seed = new int[] { 2, 3 };
                break;
            case "腿":
                _inherent = new int[] { 1, 3 }; seed = new int[] { 1, 3 };
                break;
            case "脚":
                _inherent = new int[] { 3, 4 }; seed = new int[] { 3, 4 };
                break;
        }

        // The arrays are sized from this roll's counts, so any values from an earlier call are
        // dropped.
        _addition = new int[_addlength];
        _addnum = new double[_addlength];
        _inherentnum = new double[_inherent.Length];
        #region 评分系数
        float maximum = 0;
        float minimum = 0;
        float adjustment = 0;
        // These cases match the rarity string by colour name. The same string is used later as a
        // rich-text colour tag. An unmatched rarity leaves all three factors at 0.
        switch (rarity)
        {
            case "white":
                {
                    adjustment = 0;
                    minimum = 0;
                    maximum = 2;
                }
                break;
            case "lime":
                {
                    adjustment = 0.5f;
                    minimum = 0.3f;
                    maximum = 2.3f;
                }
                break;
            case "cyan":
                {
                    adjustment = 1.1f;
                    minimum = 0.6f;
                    maximum = 2.7f;
                }
                break;
            case "purple":
                {
                    adjustment = 1.8f;
                    minimum = 1.1f;
                    maximum = 3.2f;
                }
                break;
            case "red":
                {
                    adjustment = 2.6f;
                    minimum = 1.7f;
                    maximum = 4f;
                }
                break;
            case "orange":
                {
                    adjustment = 3.5f;
                    minimum = 2.5f;
                    maximum = 5f;
                }
                break;
        }
        #endregion

        #region 固有属性数值
        // Innum is indexed by position in _inherent, so catalogue base values must follow the
        // order in the Kind switch. Kinds 0 to 3 scale the base by a multiplier. For white the
        // multiplier runs from 0.8 to 1.2, because maximum - 1 = 1 is clamped up to 1.2. For
        // orange it runs from 2.5 to 4. Kind 4 instead adds a rarity-based bonus to the base.
        for (int i = 0; i < _inherent.Length; i++)
        {
            switch (_inherent[i])
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    _inherentnum[i] = gameData.Equip[index].Innum[i] * UnityEngine.Random.Range(Mathf.Clamp(minimum + 0.8f, 0.8f, 2.5f), Mathf.Clamp(maximum - 1f, 1.2f, 5f)) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
                case 4:
                    _inherentnum[i] = (gameData.Equip[index].Innum[i] + UnityEngine.Random.Range(minimum + 0.8f, maximum)) * UnityEngine.Random.Range(0.8f, 1.2f);
                    break;
            }
        }
        #endregion

        #region 额外属性数值
        // Each extra stat draws its kind from seed with replacement, so the same kind can appear
        // twice. For example, a level 10 white item with kind 0 gets 11 × (5 to 10) × (0.8 to 2) ×
        // (0.8 to 1.2), clamped to 1–99999. Kinds 2 and 3 are divided by 2.2, and kind 4 has no
        // level-range factor and is capped at 3000.
        for (int i = 0; i < _addlength; i++)
        {
            _addition[i] = seed[UnityEngine.Random.Range(0, seed.Length)];
            if (_addition[i] == 0 || _addition[i] == 1)
            {
                _addnum[i] = Mathf.Clamp((equiplv + 1) * UnityEngine.Random.Range(5 + adjustment, 10 + adjustment) * (UnityEngine.Random.Range(0.8f + minimum, maximum) * UnityEngine.Random.Range(0.8f, 1.2f)), 1, 99999);
            }
            else if (_addition[i] == 2 || _addition[i] == 3)
            {
                _addnum[i] = Mathf.Clamp((equiplv + 1) * UnityEngine.Random.Range(5 + adjustment, 10 + adjustment) * (UnityEngine.Random.Range(0.8f + minimum, maximum) * UnityEngine.Random.Range(0.8f, 1.2f) / 2.2f), 1, 99999);
            }
            else if (_addition[i] == 4)
            {
                _addnum[i] = Mathf.Clamp((equiplv + 1) * UnityEngine.Random.Range(minimum + 0.8f, maximum) * UnityEngine.Random.Range(0.8f, 1.2f), 1, 3000);
            }
        }
        #endregion

        #region 属性生成为savedata内容
        // The lists hold parallel kind and value pairs that are passed to the Equip record. The
        // string s holds the same stats as display text.
        string s = "\n固有：";
        List<int> gyxzK = new List<int>();
        List<double> gyxzS = new List<double>();
        List<int> ewxzK = new List<int>();
        List<double> ewxzS = new List<double>();
        for (int i = 0; i < _inherent.Length; i++)
        {
            gyxzK.Add(_inherent[i]);
            gyxzS.Add(_inherentnum[i]);
            s += "\n" + Line(_inherent[i], _inherentnum[i]);
            _score += AddScore(_inherent[i], _inherentnum[i]);
        }
        s += "\n附加：";
        for (int i = 0; i < _addition.Length; i++)
        {
            ewxzK.Add(_addition[i]);
            ewxzS.Add(_addnum[i]);
            s += "\n" + Line(_addition[i], _addnum[i]);
            _score += AddScore(_addition[i], _addnum[i]);
        }

        // The sixth argument scales the score by rarity. For example, a score of 100 on purple
        // gives (int)(100 × 1.5 × 2.2) = 330. For white it gives 150. The unscaled score is also
        // passed as the last argument.
        saveData.Equip.Add(new Equip(gameData.Equip[index].Name, gameData.Equip[index].Kind,
            rarity, s, equiplv, (int)(_score * 1.5 * (maximum - 1)), 
            gyxzK, gyxzS, ewxzK, ewxzS, gameData.Equip[index].Limit,_score));
        #endregion

        #region 装备图片与文字信息
        cardname.text =
            "<size=65><color=" + rarity + ">" + gameData.Equip[index].Name + "</color></size>\n\n" +
            "<size=60>" + ChRarity(rarity) + "</size>\n\n" +
            "等级：" + equiplv + "级\n\n" +
            "种类：" + gameData.Equip[index].Kind + "\n\n" +
            "评分：" + string.Format("{0:f2}",_score)
            ;

        // The sprite is looked up by the item name with an "Equip" prefix, so the Resources asset
        // names must follow that pattern.
        cardimage.sprite = (Sprite)Resources.Load("Equip" + gameData.Equip[index].Name, typeof(Sprite));

        CardColor(rarity);
        #endregion
    }
    /// <summary>
    /// 增加评分的方法
    /// </summary>
    private double AddScore(int kind, double num)
    {
        // The weights convert a stat amount into score points. For example, 100 attack (kind 2)
        // adds 75 and 100 life (kind 0) adds 20. Any kind outside 0 to 4 adds nothing.
        double score = 0; 
        switch (kind)
        {
            case 0:
                score = num * 0.2f;
                break;
            case 1:
                score = num * 0.2f;
                break;
            case 2:
                score = num * 0.75;
                break;
            case 3:
                score = num * 0.52f;
                break;
            case 4:
                score = num * 10;
                break;
        }
        return score;
    }
    /// <summary>
    /// 添加装备信息文字
    /// </summary>
    /// <param name="kind"></param>
    /// <returns></returns>
    private string Line(int kind, double num)
    {
        string line = string.Empty;
        switch (kind)
        {
            case 0:
                line = "生命";
                break;
            case 1:
                line = "内力";
                break;
            case 2:
                line = "攻击";
                break;
            case 3:
                line = "防御";
                break;
            case 4:
                line = "速度";
                break;
        }
        // The value always shows two decimals, for example 攻击+12.50. Any kind outside 0 to 4 gives
        // only the plus sign and the number.
        return line + "+" + string.Format("{0:f2}", num);
    }
    /// <summary>
    /// 获取战斗单位的名字
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private string cuname(int a)
    {
        // The unit's rarity string is used as a rich-text colour tag, in the same way as the card
        // title.
        return "<color=" + m_units[a].m_rarity + ">" + m_units[a].m_name + "</color>";
    }
    /// <summary>
    /// 返回npc头像的路径
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    private string NpcIcon(string a)
    {
        string b = string.Empty;
        // Every name containing 总管 shares one portrait, while other names map directly to an "Npc"
        // prefixed resource.
        if (a.Contains("总管"))
        {
            b = "Npc总管";
        }
        else
        {
            b = "Npc" + a;
        }
        return b;
    }
    /// <summary>
    /// 陪练战
    /// </summary>
    private void PeiLian()
    {
        // The fee is checked before it is deducted, so money never goes below zero here. A player
        // with exactly 500 can still spar.
        if (saveData.Character.Money >= 500)
        {
            AddMoney(-500);
            ispeilian = true;
            // Setting isPlot to -1 and ispeilian to true marks this battle as a sparring battle
            // rather than a story battle. The panel is shown only after the state is set to
            // PREPARE.
            isPlot = -1;
            battlestate = BattleState.PREPARE;
            PanelBattle.SetActive(true);
        }
        else
        {
            InfoShow("金钱不足，无法陪练！");
            // The flag is cleared on failure so that no earlier sparring state remains.
            ispeilian = false;
        }
    }
    #endregion 
}
