/*
 * Runs the player's side of a turn-based battle and the menu panels around it. PlayerAction routes
 * a chosen command. For an attack, ShowTargets either fills this.target at once or builds a picker
 * whose buttons feed Targets until enough units are chosen, and then BattleActionNow runs with
 * actionnow. CalculateDemage reads this.target and the buffs on both sides to apply hits, skill
 * side effects and counters, and it reports them through ShowDemage, UpdateAction and
 * UpdateMessage. Items go from BattleUseItem to BattleItemConfim, which ends the turn through
 * WaitEnd. OpenPanel and OpenMarket record MapName, which DestroyAll later reads to know which
 * lists to clear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Applies the named item's effect to unit who, then posts the use message for unitnow and ends
    /// the turn. An unknown or null name skips the effect but still posts the message and starts
    /// WaitEnd.
    /// </summary>
    private void BattleItemConfim(int who, string a)
    {
        if (a != null)
        {
            int index;
            // The name-to-case table is static, so it is built on the first call and shared by
            // every later call and instance.
            if (GameManager.battleitemcases == null)
            {
                Dictionary<string, int> dictionary = new Dictionary<string, int>(21);
                dictionary.Add("小还丹", 0);
                dictionary.Add("承气饮", 1);
                dictionary.Add("黄连解毒丸", 2);
                dictionary.Add("金疮药", 3);
                dictionary.Add("玉真散", 4);
                dictionary.Add("三黄宝蜡丸", 5);
                dictionary.Add("金牛运功散", 6);
                dictionary.Add("牛黄解毒丸", 7);
                dictionary.Add("天香断续胶", 8);
                dictionary.Add("白云熊胆丸", 9);
                dictionary.Add("九转彤云丹", 10);
                dictionary.Add("六阳正气丹", 11);
                dictionary.Add("六味帝皇丸", 12);
                dictionary.Add("九花玉露丸", 13);
                dictionary.Add("镇心理气丸", 14);
                dictionary.Add("十全大补丸", 15);
                dictionary.Add("通犀地龙丸", 16);
                dictionary.Add("黑玉断续膏", 17);
                dictionary.Add("冰心玉魄散", 18);
                dictionary.Add("生生造化丹", 19);
                dictionary.Add("天王保命丹", 20);
                GameManager.battleitemcases = dictionary;
            }
            // The cases fall into a few groups: flat restores, AddState calls for poison or bleed
            // with a negative amount, and restores of both Hp and Mp. Cases 15, 19 and 20 also
            // lower the layers of buffs named in badbuff.
            if (GameManager.battleitemcases.TryGetValue(a, out index))
            {
                switch (index)
                {
                    case 0:
                        // Hp and Mp are doubles, so the restores use double literals.
                        this.m_units[who].Hp += 200.0;
                        break;
                    case 1:
                        this.m_units[who].Mp += 200.0;
                        break;
                    case 2:
                        this.AddState(who, "poison", 1f, -5);
                        break;
                    case 3:
                        this.m_units[who].Hp += 750.0;
                        this.AddState(who, "bleed", 1f, -5);
                        break;
                    case 4:
                        this.m_units[who].Mp += 750.0;
                        break;
                    case 5:
                        this.m_units[who].Hp += 2000.0;
                        break;
                    case 6:
                        this.m_units[who].Mp += 2000.0;
                        break;
                    case 7:
                        this.AddState(who, "poison", 1f, -10);
                        break;
                    case 8:
                        this.m_units[who].Hp += 5000.0;
                        this.AddState(who, "bleed", 1f, -10);
                        break;
                    case 9:
                        this.m_units[who].Mp += 5000.0;
                        break;
                    case 10:
                        this.m_units[who].Hp += 10000.0;
                        break;
                    case 11:
                        this.m_units[who].Mp += 10000.0;
                        break;
                    case 12:
                        this.m_units[who].Hp += 8000.0;
                        this.m_units[who].Mp += 8000.0;
                        break;
                    case 13:
                        this.m_units[who].Hp += 16000.0;
                        this.AddState(who, "bleed", 1f, -40);
                        break;
                    case 14:
                        this.m_units[who].Mp += 16000.0;
                        break;
                    case 15:
                        this.m_units[who].Hp += 12500.0;
                        this.m_units[who].Mp += 12500.0;
                        for (int index2 = 0; index2 < this.m_units[who].m_buff.Count; ++index2)
                        {
                            for (int index3 = 0; index3 < this.badbuff.Length; ++index3)
                            {
                                // Each buff is compared with every badbuff name, and each match
                                // lowers its Layer by 5.
                                if (this.m_units[who].m_buff[index2].Name == this.badbuff[index3])
                                    this.m_units[who].m_buff[index2].Layer -= 5;
                            }
                        }
                        break;
                    case 16:
                        this.AddState(who, "poison", 1f, -40);
                        break;
                    case 17:
                        // The percentage restores scale with m_hp: with m_hp 4000 this adds 3000
                        // to Hp.
                        this.m_units[who].Hp += 0.75 * this.m_units[who].m_hp;
                        break;
                    case 18:
                        this.m_units[who].Mp += 0.75 * this.m_units[who].m_mp;
                        break;
                    case 19:
                        // 0.8f is a float that is widened to double against m_hp, so m_hp 4000
                        // gives +3200.
                        this.m_units[who].Hp += 0.8f * this.m_units[who].m_hp;
                        this.m_units[who].Mp += 0.8f * this.m_units[who].m_mp;
                        for (int index2 = 0; index2 < this.m_units[who].m_buff.Count; ++index2)
                        {
                            for (int index3 = 0; index3 < this.badbuff.Length; ++index3)
                            {
                                if (this.m_units[who].m_buff[index2].Name == this.badbuff[index3])
                                    this.m_units[who].m_buff[index2].Layer -= 10;
                            }
                        }
                        break;
                    case 20:
                        // Adds the full m_hp and m_mp to Hp and Mp, then strips 40 layers from
                        // each matching bad buff.
                        this.m_units[who].Hp += this.m_units[who].m_hp;
                        this.m_units[who].Mp += this.m_units[who].m_mp;
                        for (int index2 = 0; index2 < this.m_units[who].m_buff.Count; ++index2)
                        {
                            for (int index3 = 0; index3 < this.badbuff.Length; ++index3)
                            {
                                if (this.m_units[who].m_buff[index2].Name == this.badbuff[index3])
                                    this.m_units[who].m_buff[index2].Layer -= 40;
                            }
                        }
                        break;
                }
            }
        }
        // The message names unitnow rather than who; BattleUseItem passes unitnow, so the two
        // agree for items used from the bag.
        this.UpdateMessage(this.cuname(this.unitnow) + "使用了" + this.ciname(a));
        this.UpdateAction(this.whatunit[this.unitnow], "使用物品");
        this.StartCoroutine(this.WaitEnd());
    }

    private void BattleUseItem(GameObject a)
    {
        this.Box.SetActive(false);
        this.PanelBuis.SetActive(false);
        // Item buttons are named by their index in saveData.Item. The effect is applied first, and
        // AddItem(-1) then takes one of that item away.
        int index = int.Parse(a.name);
        this.BattleItemConfim(this.unitnow, this.saveData.Item[index].Name);
        this.AddItem(this.saveData.Item[index].Name, -1);
    }

    /// <summary>
    /// Entry point for the battle command buttons. It acts only when unitnow is not -1 and the
    /// current unit is not of kind enemy; when unitnow is -1, a message says the gauge has not
    /// finished.
    /// </summary>
    public void PlayerAction(string a)
    {
        if (this.unitnow != -1)
        {
            if (this.m_units[this.unitnow].m_kind != "enemy" && a != null)
            {
                switch (a)
                {
                    case "attack":
                        // actionnow is set before ShowTargets because ShowTargets may call
                        // BattleActionNow at once when no choice is needed.
                        this.actionnow = "attack";
                        this.ShowTargets("enemy", 1);
                        break;
                    case "skill":
                        this.InterectAction("battleskill");
                        break;
                    case "item":
                        this.InterectAction("battleitem");
                        break;
                    case "escape":
                        // A plot battle (isPlot other than -1) refuses escape and does not end the
                        // turn.
                        if (this.isPlot != -1)
                        {
                            this.UpdateMessage("剧情战斗，无法逃跑！");
                            break;
                        }
                        // When unit 1 is named 真木头人, escape always succeeds, with its own message.
                        if (this.m_units[1].m_name == "真木头人")
                        {
                            this.UpdateMessage("陪练结束，如果满意下次还来找我啊！");
                            this.battlestate = GameManager.BattleState.ESCAPE;
                            this.BattleResult();
                            break;
                        }
                        // Sums the levels of every unit not of kind player. The sum is then
                        // averaged over m_units.Count - 1 with integer division, and unit 0's
                        // level is taken as the player's.
                        int enemylevels = 0;
                        for (int index = 0; index < this.m_units.Count; ++index)
                        {
                            if (this.m_units[index].m_kind != "player")
                                enemylevels += this.m_units[index].m_level;
                        }
                        // The chance is 0.225 plus (player level + 5 − average) / 25, clamped to
                        // 0..0.775. Player level 10 against enemies of level 8 and 12 (Count 3)
                        // gives 20 / 2 = 10 and (10 + 5 − 10) / 25 = 0.2, so 42.5%. A player 15 or
                        // more levels above the average always escapes, and one 5 or more below it
                        // has 22.5%.
                        if (UnityEngine.Random.Range(0f, 1f) < 0.225f + Mathf.Clamp((this.m_units[0].m_level + 5f - enemylevels / (this.m_units.Count - 1)) / 25f, 0f, 0.775f))
                        {
                            this.UpdateMessage("逃跑成功！");
                            this.battlestate = GameManager.BattleState.ESCAPE;
                            this.BattleResult();
                            break;
                        }
                        // A failed escape uses up the turn through WaitEnd.
                        this.UpdateMessage("<color=red>逃跑失败！</color>");
                        this.StartCoroutine(this.WaitEnd());
                        break;
                }
            }
        }
        else
            this.UpdateMessage("行动条未走完。");
    }

    /// <summary>
    /// Loads the Demage prefab on every call and parents the copy under child 6 of the unit's
    /// object. Damage 70 shows as -70.00, and a dodge shows -0.00.
    /// </summary>
    private void ShowDemage(int who, float demage)
    {
        GameObject original = (GameObject)Resources.Load("Demage", typeof(GameObject));
        GameObject damage = Object.Instantiate<GameObject>(original, this.whatunit[who].transform.GetChild(6));
        damage.GetComponent<Text>().text = "<color=red>-" + string.Format("{0:f2}", demage) + "</color>";
    }

    /// <summary>
    /// The unit's attack cast to float, with no buffs applied; CalculateDemage applies them later.
    /// </summary>
    private float BNAttack(int who)
    {
        return (float)this.m_units[who].attack;
    }

    /// <summary>
    /// Deals times passes of damage from unit who to every index in this.target, with total as the
    /// attack value. Attacker buffs are read once: each layer of weak lowers attackrate by 1%,
    /// store raises it by 1%, and accurate adds 0.5% crit chance. For example, 20 layers of weak
    /// give an attackrate of 0.8.
    /// </summary>
    private void CalculateDemage(int who, float total, int times)
    {
        float attackrate = 1f;
        float critbonus = 0f;
        for (int index1 = 0; index1 < this.m_units[who].m_buff.Count; ++index1)
        {
            // Only buffs with a positive Layer count; zero or negative layers are ignored.
            if (this.m_units[who].m_buff[index1].Layer > 0)
            {
                if (this.m_units[who].m_buff[index1].Name == "weak")
                    attackrate -= 0.01f * this.m_units[who].m_buff[index1].Layer;
                if (this.m_units[who].m_buff[index1].Name == "store")
                    attackrate += 0.01f * this.m_units[who].m_buff[index1].Layer;
                if (this.m_units[who].m_buff[index1].Name == "accurate")
                    critbonus += 0.005f * this.m_units[who].m_buff[index1].Layer;
            }
        }
        // Each pass hits every target in turn and then checks all of them for counters.
        for (int index1 = 0; index1 < times; ++index1)
        {
            for (int index2 = 0; index2 < this.target.Length; ++index2)
            {
                // Target modifiers are recomputed for each target on each pass. Each layer of
                // fragile gives −1% defense, hard gives +1% defense, and invisible gives +0.5%
                // dodge.
                float defenserate = 1f;
                float dodgebonus = 0f;
                for (int index3 = 0; index3 < this.m_units[this.target[index2]].m_buff.Count; ++index3)
                {
                    if (this.m_units[this.target[index2]].m_buff[index3].Layer > 0)
                    {
                        string name = this.m_units[this.target[index2]].m_buff[index3].Name;
                        if (name != null)
                        {
                            switch (name)
                            {
                                case "fragile":
                                    defenserate -= 0.01f * this.m_units[this.target[index2]].m_buff[index3].Layer;
                                    break;
                                case "hard":
                                    defenserate += 0.01f * this.m_units[this.target[index2]].m_buff[index3].Layer;
                                    break;
                                case "invisible":
                                    dodgebonus += 0.005f * this.m_units[this.target[index2]].m_buff[index3].Layer;
                                    break;
                            }
                        }
                    }
                }
                // Attack varies by ±10%, and defense varies from −15% to +5%.
                float attack = total * attackrate * UnityEngine.Random.Range(0.9f, 1.1f);
                float defense = (float)this.m_units[this.target[index2]].defense * defenserate * UnityEngine.Random.Range(0.85f, 1.05f);
                // A crit multiplies attack before defense is subtracted and sets the label on the
                // attacker's child 9.
                if (UnityEngine.Random.Range(0f, 1f) < this.m_units[who].crit + critbonus)
                {
                    attack *= (float)this.m_units[who].critdemage;
                    this.whatunit[who].transform.GetChild(9).GetComponent<Text>().text = "<color=red>暴击</color>";
                    this.whatunit[who].transform.GetChild(9).gameObject.SetActive(true);
                }
                // Only three quarters of defense is subtracted, and the result is floored at 1.
                // Attack 100 against defense 40 gives 100 − 30 = 70, while attack 20 against
                // defense 40 gives 1. Skill effects and dodge below can still set the damage to 0.
                float damage = attack - defense * 0.75f;
                if (damage < 1f)
                    damage = 1f;
                // Skill side effects are skipped when the target is named 真木头人.
                if (this.m_units[this.target[index2]].m_name != "真木头人")
                {
                    if (this.actionnow != null)
                    {
                        switch (this.actionnow)
                        {
                            case "龟派气功":
                                // A 0.1% roll sets the target's Hp to 0, and the damage below is
                                // still subtracted afterwards.
                                if (UnityEngine.Random.Range(0f, 1f) < 0.001f)
                                {
                                    this.m_units[this.target[index2]].Hp = 0.0;
                                    this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=red>胜利光波</color>");
                                }
                                break;
                            case "妙手空空":
                                // When the acting unit is index 0, money is gained; otherwise the
                                // same roll takes money away. The chance is skilllevel × 5% plus
                                // speed × 0.2% capped at 40%, so speed 100 and skilllevel 3 give
                                // 0.2 + 0.15 = 35%. These branches read unitnow, skilllevel and
                                // actionnow rather than who, so they also run during a counter
                                // hit.
                                if (this.unitnow == 0)
                                {
                                    float stealrate = Mathf.Clamp((float)this.m_units[this.unitnow].speed * 0.002f, 0f, 0.4f);
                                    if (UnityEngine.Random.Range(0f, 1f) <= this.skilllevel * 0.05f + stealrate)
                                    {
                                        // Random.Range with ints excludes the upper bound, so a
                                        // level 5 target yields 1 to 9.
                                        int stolen = UnityEngine.Random.Range(1, this.m_units[this.target[index2]].m_level * 2);
                                        this.AddMoney(stolen);
                                        this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=lime>妙手神偷</color>，金钱+" + stolen);
                                    }
                                    break;
                                }
                                float miaoshourate = Mathf.Clamp((float)this.m_units[this.unitnow].speed * 0.002f, 0f, 0.4f);
                                if (UnityEngine.Random.Range(0f, 1f) < this.skilllevel * 0.05f + miaoshourate)
                                {
                                    int stolen = UnityEngine.Random.Range(1, this.m_units[this.target[index2]].m_level * 2);
                                    this.AddMoney(-stolen);
                                    this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=lime>妙手神偷</color>，金钱-" + stolen);
                                }
                                break;
                            case "飞龙卷云手":
                                if (this.unitnow == 0)
                                {
                                    // This tier uses speed × 0.25% capped at 50%. The amount runs
                                    // from 1 + level/2 to level × 3 − 1, so level 6 gives 4 to 17.
                                    float stealrate = Mathf.Clamp((float)this.m_units[this.unitnow].speed * 0.0025f, 0f, 0.5f);
                                    if (UnityEngine.Random.Range(0f, 1f) < this.skilllevel * 0.05f + stealrate)
                                    {
                                        int stolen = UnityEngine.Random.Range(1 + this.m_units[this.target[index2]].m_level / 2, this.m_units[this.target[index2]].m_level * 3);
                                        this.AddMoney(stolen);
                                        this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=purple>飞龙卷云</color>，金钱+" + stolen);
                                    }
                                    break;
                                }
                                float feilongrate = Mathf.Clamp((float)this.m_units[this.unitnow].speed * 0.0025f, 0f, 0.5f);
                                if (UnityEngine.Random.Range(0f, 1f) < this.skilllevel * 0.05f + feilongrate)
                                {
                                    int stolen = UnityEngine.Random.Range(1 + this.m_units[this.target[index2]].m_level / 2, this.m_units[this.target[index2]].m_level * 3);
                                    this.AddMoney(-stolen);
                                    this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=purple>飞龙卷云</color>，金钱-" + stolen);
                                }
                                break;
                            case "徒手摘星":
                                if (this.unitnow == 0)
                                {
                                    // This tier uses speed × 0.3% capped at 60%. The amount runs
                                    // from level + 1 to level × 4 − 1, so level 6 gives 7 to 23.
                                    float stealrate = Mathf.Clamp((float)this.m_units[this.unitnow].speed * 0.003f, 0f, 0.6f);
                                    if (UnityEngine.Random.Range(0f, 1f) < this.skilllevel * 0.05f + stealrate)
                                    {
                                        int stolen = UnityEngine.Random.Range(1 + this.m_units[this.target[index2]].m_level, this.m_units[this.target[index2]].m_level * 4);
                                        this.AddMoney(stolen);
                                        this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=red>揽月摘星</color>，金钱+" + stolen);
                                    }
                                    break;
                                }
                                float zhaixingrate = Mathf.Clamp((float)this.m_units[this.unitnow].speed * 0.003f, 0f, 0.6f);
                                if (UnityEngine.Random.Range(0f, 1f) < this.skilllevel * 0.05f + zhaixingrate)
                                {
                                    int stolen = UnityEngine.Random.Range(1 + this.m_units[this.target[index2]].m_level, this.m_units[this.target[index2]].m_level * 4);
                                    this.AddMoney(-stolen);
                                    this.UpdateMessage(this.cuname(this.unitnow) + "触发了<color=red>揽月摘星</color>，金钱-" + stolen);
                                }
                                break;
                            case "黯然销魂掌":
                                // This skill deals nothing to a target named 小龙女, but the dodge
                                // roll below can still show its label.
                                if (this.m_units[this.target[index2]].m_name == "小龙女")
                                {
                                    damage = 0f;
                                }
                                break;
                        }
                    }
                }
                // Dodge is rolled after everything else and zeroes even a crit; its label goes on
                // the target's child 9.
                if (UnityEngine.Random.Range(0f, 1f) < this.m_units[this.target[index2]].dodge + dodgebonus)
                {
                    damage = 0f;
                    this.whatunit[this.target[index2]].transform.GetChild(9).GetComponent<Text>().text = "<color=blue>闪避</color>";
                    this.whatunit[this.target[index2]].transform.GetChild(9).gameObject.SetActive(true);
                }
                // Damage is shown and subtracted one target at a time, with no Hp check, so a
                // target already at 0 is still hit on later passes.
                this.ShowDemage(this.target[index2], damage);
                this.m_units[this.target[index2]].Hp -= damage;
            }
            // The counter check runs after all targets in this pass have been hit. It aims
            // this.target at the attacker for the recursive counter, then puts the targets back,
            // so the remaining hits and counter checks keep them. Each matching manual entry
            // rolls its own chance of level × 5%.
            for (int index2 = 0; index2 < this.target.Length; ++index2)
            {
                int defender = this.target[index2];
                for (int index3 = 0; index3 < this.m_units[defender].m_skill.Count; ++index3)
                {
                    // The skill check and the manual check are nested, so a unit that lists the
                    // skill twice checks its manuals twice.
                    if (this.m_units[defender].m_skill[index3].Name == "独孤九剑")
                    {
                        for (int index4 = 0; index4 < this.m_units[defender].m_book.Count; ++index4)
                        {
                            if (this.m_units[defender].m_book[index4].Name == "离合参商" && UnityEngine.Random.Range(0f, 1f) < this.m_units[defender].m_book[index4].Level * 0.05f)
                            {
                                int[] targets = this.target;
                                this.target = new int[1];
                                this.target[0] = who;
                                this.UpdateAction(this.whatunit[defender], "<color=orange>婵娟一剑</color>");
                                this.UpdateMessage(this.cuname(defender) + "触发了<color=orange>婵娟一剑</color>");
                                // The counter is a single pass at 3.2 × the defender's unbuffed
                                // attack. Because the original attacker is now the only target, it
                                // can counter in turn if it holds the same skill and manual.
                                this.CalculateDemage(defender, this.BNAttack(defender) * 3.2f, 1);
                                this.target = targets;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows an action label by enabling child 5 of the unit object and setting the Text on its
    /// first child to b.
    /// </summary>
    private void UpdateAction(GameObject a, string b)
    {
        a.transform.GetChild(5).gameObject.SetActive(true);
        a.transform.GetChild(5).GetChild(0).GetComponent<Text>().text = b;
    }

    /// <summary>
    /// Keeps the log both in battlemessage and in the on-screen Text, adding the same line with a
    /// trailing newline to each.
    /// </summary>
    private void UpdateMessage(string a)
    {
        this.battlemessage.Add(a + "\n");
        Text component = this.BattleMessage.transform.GetChild(0).GetChild(0).GetComponent<Text>();
        component.text = component.text + a + "\n";
    }

    /// <summary>
    /// Collects living units (Hp above 0) of the wanted side, and num is how many must be chosen.
    /// Kind enemy selects units of kind enemy; any other kind selects every unit not of kind enemy.
    /// </summary>
    private void ShowTargets(string kind, int num)
    {
        List<int> intList = new List<int>();
        for (int index = 0; index < this.m_units.Count; ++index)
        {
            if (this.m_units[index].Hp > 0.0)
            {
                if (kind == "enemy")
                {
                    if (this.m_units[index].m_kind == "enemy")
                        intList.Add(index);
                }
                else if (this.m_units[index].m_kind != "enemy")
                    intList.Add(index);
            }
        }
        this.targetnum = 0;
        // A picker is shown only when there are more candidates than num. With one attack target
        // and two living enemies it appears; with one enemy, 1 < 1 fails and that enemy is
        // targeted at once.
        if (num < intList.Count)
        {
            this.target = new int[num];
            this.BattleTarget.SetActive(true);
            // Object.Destroy takes effect at the end of the frame, so childCount and the indices
            // stay stable during this loop.
            for (int index = 0; index < this.BattleTarget.transform.GetChild(2).childCount; ++index)
                Object.Destroy(this.BattleTarget.transform.GetChild(2).GetChild(index).gameObject);
            for (int index = 0; index < intList.Count; ++index)
            {
                GameObject original = (GameObject)Resources.Load("Turn", typeof(GameObject));
                GameObject icon = Object.Instantiate<GameObject>(original, this.BattleTarget.transform.GetChild(2));
                // The icon is named by the unit's index in m_units, and Targets parses that name
                // back.
                icon.name = string.Empty + intList[index];
                // Any unit of kind player shows the save's character profile sprite, while other
                // units get NpcIcon by name.
                if (this.m_units[intList[index]].m_kind == "player")
                    icon.GetComponent<Image>().sprite = (Sprite)Resources.Load(this.saveData.Character.Profile, typeof(Sprite));
                else
                    icon.GetComponent<Image>().sprite = (Sprite)Resources.Load(this.NpcIcon(this.m_units[intList[index]].m_name), typeof(Sprite));
                // The lambda captures the icon created in this iteration, so each button
                // reports its own unit.
                icon.GetComponent<Button>().onClick.AddListener(new UnityAction(() => this.Targets(icon.gameObject)));
            }
        }
        else
        {
            // When there are no more candidates than num, all of them become targets and the
            // action runs at once. With no candidates, target is empty and BattleActionNow still
            // runs.
            this.target = new int[intList.Count];
            for (int index = 0; index < this.target.Length; ++index)
                this.target[index] = intList[index];
            this.BattleActionNow(this.actionnow);
        }
    }

    /// <summary>
    /// Fills the next free slot of target from the icon's name, and once every slot is filled it
    /// closes the picker and runs BattleActionNow. The clicked icon is destroyed, so the same unit
    /// cannot be picked twice.
    /// </summary>
    private void Targets(GameObject a)
    {
        if (this.targetnum <= this.target.Length - 1)
        {
            this.target[this.targetnum] = int.Parse(a.name);
            this.targetnum++;
        }
        if (this.targetnum > this.target.Length - 1)
        {
            this.BattleTarget.SetActive(false);
            this.BattleActionNow(this.actionnow);
        }
        Object.Destroy(a);
    }

    /// <summary>
    /// MapName is set before the value is checked, so an unrecognised value still changes MapName
    /// and returns without opening anything.
    /// </summary>
    public void OpenPanel(string a)
    {
        this.MapName = a;
        if (a == "character")
        {
            // Each branch shows its panel, hides every tab, shows the first one and fills it
            // through CreateItem with that tab's category.
            this.PanelCharacter.SetActive(true);
            for (int index = 0; index < this.Characters.Length; ++index)
                this.Characters[index].SetActive(false);
            this.Characters[0].SetActive(true);
            this.CreateItem("详情");
        }
        else if (a == "item")
        {
            this.PanelItem.SetActive(true);
            for (int index = 0; index < this.Items.Length; ++index)
                this.Items[index].SetActive(false);
            this.Items[0].SetActive(true);
            this.CreateItem("消耗品");
        }
        else if (a == "equip")
        {
            this.PanelEquip.SetActive(true);
            for (int index = 0; index < this.Equips.Length; ++index)
                this.Equips[index].SetActive(false);
            this.Equips[0].SetActive(true);
            this.CreateItem("武器");
        }
        else if (a == "book")
        {
            this.PanelBook.SetActive(true);
            for (int index = 0; index < this.Books.Length; ++index)
                this.Books[index].SetActive(false);
            this.Books[0].SetActive(true);
            this.CreateItem("秘籍");
        }
        else if (a == "skill")
        {
            this.PanelSkill.SetActive(true);
            for (int index = 0; index < this.Skills.Length; ++index)
                this.Skills[index].SetActive(false);
            this.Skills[0].SetActive(true);
            this.CreateItem("拳掌");
        }
        else
        {
            if (!(a == "mission"))
                return;
            this.PanelMission.SetActive(true);
            for (int index = 0; index < this.Missions.Length; ++index)
                this.Missions[index].SetActive(false);
            this.Missions[0].SetActive(true);
            this.CreateItem("进行中");
        }
    }

    /// <summary>
    /// Sets MapName to market so DestroyAll clears the goods or depot list, then fills both lists
    /// before calling MarketShow.
    /// </summary>
    private void OpenMarket()
    {
        this.MapName = "market";
        this.PanelMarket.SetActive(true);
        this.CreateItem("商品");
        this.CreateItem("仓库");
        this.MarketShow();
    }

    /// <summary>
    /// Clears the generated entries for the panel named by MapName; for each tab they sit under
    /// child 1, then child 0. For market, only the list matching presentpanel is cleared: 商品 clears
    /// MarketGoods and any other value clears DepotGoods. Any other MapName does nothing.
    /// </summary>
    private void DestroyAll()
    {
        if (this.MapName == "item")
        {
            for (int index1 = 0; index1 < this.Items.Length; ++index1)
            {
                for (int index2 = 0; index2 < this.Items[index1].transform.GetChild(1).GetChild(0).childCount; ++index2)
                    Object.Destroy(this.Items[index1].transform.GetChild(1).GetChild(0).GetChild(index2).gameObject);
            }
        }
        else if (this.MapName == "equip")
        {
            for (int index1 = 0; index1 < this.Equips.Length; ++index1)
            {
                for (int index2 = 0; index2 < this.Equips[index1].transform.GetChild(1).GetChild(0).childCount; ++index2)
                    Object.Destroy(this.Equips[index1].transform.GetChild(1).GetChild(0).GetChild(index2).gameObject);
            }
        }
        else if (this.MapName == "book")
        {
            for (int index1 = 0; index1 < this.Books.Length; ++index1)
            {
                for (int index2 = 0; index2 < this.Books[index1].transform.GetChild(1).GetChild(0).childCount; ++index2)
                    Object.Destroy(this.Books[index1].transform.GetChild(1).GetChild(0).GetChild(index2).gameObject);
            }
        }
        else if (this.MapName == "skill")
        {
            for (int index1 = 0; index1 < this.Skills.Length; ++index1)
            {
                for (int index2 = 0; index2 < this.Skills[index1].transform.GetChild(1).GetChild(0).childCount; ++index2)
                    Object.Destroy(this.Skills[index1].transform.GetChild(1).GetChild(0).GetChild(index2).gameObject);
            }
        }
        else if (this.MapName == "mission")
        {
            for (int index1 = 0; index1 < this.Missions.Length; ++index1)
            {
                for (int index2 = 0; index2 < this.Missions[index1].transform.GetChild(1).GetChild(0).childCount; ++index2)
                    Object.Destroy(this.Missions[index1].transform.GetChild(1).GetChild(0).GetChild(index2).gameObject);
            }
        }
        else
        {
            if (!(this.MapName == "market"))
                return;
            if (this.presentpanel == "商品")
            {
                for (int index = 0; index < this.MarketGoods.transform.GetChild(0).GetChild(0).childCount; ++index)
                    Object.Destroy(this.MarketGoods.transform.GetChild(0).GetChild(0).GetChild(index).gameObject);
            }
            else
            {
                for (int index = 0; index < this.DepotGoods.transform.GetChild(0).GetChild(0).childCount; ++index)
                    Object.Destroy(this.DepotGoods.transform.GetChild(0).GetChild(0).GetChild(index).gameObject);
            }
        }
    }

    /// <summary>
    /// Exp needed to rise from this level: 100 × level², so level 1 needs 100 and level 10 needs
    /// 10000.
    /// </summary>
    public int ExpNeed(int level)
    {
        // The int product stays in range up to level 4634; level 4635 would exceed int.MaxValue.
        return 100 * level * level;
    }
}
