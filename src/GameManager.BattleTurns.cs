/*
 * Runs the turn loop of a battle and closes it out. A unit's turn starts in WaitTitle and
 * PreAction, where stun and confusion are rolled and enemies hand off to EnemyAction. The player
 * picks a skill in BattleUseSkill, and either side goes through BattleSkillConfim into
 * BattleActionNow to build a damage multiplier and apply states. Every action ends in WaitEnd and
 * FinishAction, which tick buffs and reset the turn gauge. The fields unitnow, target, skilllevel,
 * skillmp, iswudu and actionnow carry the acting unit and its choice between these steps.
 * BattleResult then shows the outcome and grants rewards, and BattleQuit clears the field and
 * tells the Fungus flowchart which branch to follow.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Fungus;
using VELVEREN.Event;

public partial class GameManager : MonoBehaviour
{

#region //战斗

    ///////////战斗结束按钮

    private void BattleResult()
    {
        // A win has three outcomes: a sparring fight (ispeilian) gives no reward, an arena fight
        // counts the streak, and any other fight grants experience, money, drops and, in a
        // dungeon, extra currencies.
        if (battlestate == BattleState.SUCCESS)
        {
            BattleEnd.transform.GetChild(0).GetComponent<Text>().text = "<color=yellow>胜利</color>";
            // Sparring wins only change the message; no rewards are granted and the arena counter
            // is untouched.
            if (ispeilian == true)
            {
                BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "额，你好狠啊……";
            }
            else

                if (isArena == false)
            {
                //根据战斗获得奖励
                List<string> drops = BattleReward();
                int exp = 0;//给队伍获得的经验
                int money = 0;
                float exphigh = 0;//随机获得的经验范围上限
                int explow = 0;//下限
                string drop = string.Empty;//战斗额外掉落物
                // Index 0 of m_units is the player character, so the reward loop starts at 1 and
                // sums over every other unit in the battle.
                for (int i = 1; i < m_units.Count; i++)
                {
                    // Each rarity sets the bounds of the random experience bonus. The upper bound
                    // is later multiplied by the unit's level, so higher rarities scale faster
                    // with level.
                    switch (m_units[i].m_rarity)
                    {
                        case "white":
                            explow = 0;
                            exphigh = 1.6f;
                            break;
                        case "lime":
                            explow = 0;
                            exphigh = 2.8f;
                            break;
                        case "cyan":
                            explow = 1;
                            exphigh = 5.5f;
                            break;
                        case "purple":
                            explow = 2;
                            exphigh = 7.5f;
                            break;
                        case "red":
                            explow = 4;
                            exphigh = 10;
                            break;
                        case "orange":
                            explow = 7;
                            exphigh = 15;
                            break;

                        default:
                            break;

                    }
                    // Dungeon fights raise both ends of every enemy's range. explow and exphigh keep
                    // their last values for unknown rarities.
                    if (isfuben != -1)
                    {
                        explow = explow + 2;
                        exphigh = exphigh + 5;
                    }
                    // Unity's integer Random.Range excludes its upper bound. A level 10 unit gives
                    // 11 to 32 money.
                    money = money + UnityEngine.Random.Range(m_units[i].m_level + 1, (m_units[i].m_level + 1) * 3);
                    // Worked example for a purple level 10 unit outside a dungeon: base 11*5 = 55,
                    // plus Range(2, 75) = 2..74, plus 0..4, for a total of 57..133 experience.
                    exp = exp + (m_units[i].m_level + 1) * 5 + UnityEngine.Random.Range(explow, (int)(exphigh * m_units[i].m_level)) + UnityEngine.Random.Range(0, 5);
                }
                // Each drop from BattleReward is added to the inventory once and appended to the
                // reward text as name*1.
                for (int j = 0; j < drops.Count; j++)
                {
                    drop = drop + " " + ciname(drops[j]) + "*1";
                    AddItem(drops[j], 1);
                }
                if (isfuben != -1)
                {
                    // For dungeon index 2, fubenlevel is 3 and the upper bound is 9 plus 1..3.
                    // Each currency is therefore drawn from 3 up to 9..11.
                    int fubenlevel = isfuben + 1;
                    // Dungeon index 0 gives fubenlevel 1, so each reward is drawn from 1 up to less
                    // than 2 to 4.
                    int point = UnityEngine.Random.Range(fubenlevel, fubenlevel * fubenlevel + UnityEngine.Random.Range(1, 4));
                    int wulin = UnityEngine.Random.Range(fubenlevel, fubenlevel * fubenlevel + UnityEngine.Random.Range(1, 4));

                    drop = drop + " " + point + "装备点数 " + wulin + "武林币";
                    // userother stores these totals as strings. int.Parse throws if the stored
                    // text is not an integer, so the saved values must always be numeric.
                    userother.point = string.Empty + (int.Parse(userother.point) + point);
                    userother.wulin = string.Empty + (int.Parse(userother.wulin) + wulin);
                    UpdateUserOther();
                    FubenReward();
                    PanelFuben.transform.GetChild(3).GetComponent<Text>().text = "当前精力：" + saveData.SaveNum[3] + "/200";
                }
                // Experience and money are granted only after the message is built. The text shows
                // the same values that AddExp and AddMoney receive.
                BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "获得" + exp + "经验 " + money + "金钱" + drop;
                AddExp(exp);
                AddMoney(money);
            }
            else
            {
                // saveData.Arena is the running count of arena wins and is saved with the game.
                saveData.Arena = saveData.Arena + 1;
                string addition = string.Empty;
                // Every fifth win (5, 10, 15…) adds the bonus of three tickets and 15 fame to the
                // message.
                if (saveData.Arena % 5 == 0)
                {
                    addition = "，获赠3张寻宝券，15点声望";
                    AddItem("寻宝券", 3);
                    AddFame(15);
                }

                BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "无尽擂台当前胜场：" + saveData.Arena + addition;
                // OpenArena is called right after the win is recorded, so the arena view sees the
                // updated count.
                OpenArena();
            }
        }
        if (battlestate == BattleState.FAIL)
        {
            // When candie is false, a loss opens PanelEnd and leaves BattleEnd's title unchanged.
            // battlecheck only treats a battle as lost when the red failure text was written here.
            if (candie == false)
            {
                PanelEnd.SetActive(true);
            }
            else
            {
                BattleEnd.transform.GetChild(0).GetComponent<Text>().text = "<color=red>失败</color>";
                BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "大侠需要提高实力哦";
            }
        }
        if (battlestate == BattleState.ESCAPE)
        {
            BattleEnd.transform.GetChild(0).GetComponent<Text>().text = "<color=cyan>逃跑</color>";
            BattleEnd.transform.GetChild(1).GetComponent<Text>().text = "保存实力也不失为一种对策";
        }

        // The character's Hp and Mp after the fight carry over to the save whatever the outcome.
        // Only unit 0 is copied back.
        saveData.Character.Hp = m_units[0].Hp;
        saveData.Character.Mp = m_units[0].Mp;
        BattleEnd.SetActive(true);
    }

    ////战斗胜利条件（纯剧情战）

    private bool battlecheck()
    {
        // The outcome is read back from the title text rather than from battlestate, which
        // BattleQuit has already reset. Escape and victory both return true.
        if (BattleEnd.transform.GetChild(0).GetComponent<Text>().text == "<color=red>失败</color>")
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    //////战斗结束点击
    public void BattleQuit()
    {
        // The first five State entries lose two levels and entries 5 to 7 lose one each time a
        // battle is closed. saveData.Character.State must therefore hold at least eight entries.
        for (int i = 0; i < 5; i++)
        {
            saveData.Character.State[i].Level = saveData.Character.State[i].Level - 2;
        }
        for (int i = 5; i < 8; i++)
        {
            saveData.Character.State[i].Level = saveData.Character.State[i].Level - 1;
        }
        battlestate = BattleState.NULL;
        BattleEnd.SetActive(false);
        PanelBattle.SetActive(false);
        // Unity's Destroy is deferred to the end of the frame, so childCount stays the same during
        // these loops and indexing by child stays valid.
        for (int child = 0; child < BattleTurn.transform.childCount; child++)
        {
            Destroy(BattleTurn.transform.GetChild(child).gameObject);
        }
        for (int child = 0; child < BattlePlayer.transform.childCount; child++)
        {
            Destroy(BattlePlayer.transform.GetChild(child).gameObject);
        }
        for (int child = 0; child < BattleEnemy.transform.childCount; child++)
        {
            Destroy(BattleEnemy.transform.GetChild(child).gameObject);
        }
        // isPlot chooses the Fungus message for a scripted fight. Some cases only send a victory
        // message whatever the result, and -1 or unknown values send nothing.
        switch (isPlot)
        {
            case 0:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("00战斗胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("00战斗失败");
                }
                break;
            case 1:
                Flowchart.BroadcastFungusMessage("10战斗胜利");
                break;
            case 2:
                Flowchart.BroadcastFungusMessage("12战斗胜利");
                break;
            case 3:
                Flowchart.BroadcastFungusMessage("40战斗胜利");
                break;
            case 4:
                Flowchart.BroadcastFungusMessage("23抢胜利");
                break;
            case 5:
                Flowchart.BroadcastFungusMessage("23付钱胜利");
                break;
            case 6:
                Flowchart.BroadcastFungusMessage("100战斗胜利1");
                break;
            case 7:
                Flowchart.BroadcastFungusMessage("100战斗胜利2");
                break;
            case 8:
                Flowchart.BroadcastFungusMessage("110战斗胜利");
                break;
            case 9:
                Flowchart.BroadcastFungusMessage("顺书胜利");
                break;
            case 10:
                Flowchart.BroadcastFungusMessage("山洞胜利");
                break;
            case 11:
                Flowchart.BroadcastFungusMessage("223胜利");
                break;
            case 12:
                Flowchart.BroadcastFungusMessage("225胜利");
                break;
            case 13:
                Flowchart.BroadcastFungusMessage("23不进胜利");
                break;
            case 14:
                Flowchart.BroadcastFungusMessage("23掌门胜利");
                break;
            case 15:
                // These fights must be won three times before the message is sent. battletimes
                // counts across battles and is reset to 0 once the message fires.
                battletimes = battletimes + 1;
                if (battletimes >= 3)
                {
                    Flowchart.BroadcastFungusMessage("250小兵甲胜利");
                    battletimes = 0;
                }
                break;
            case 16:
                battletimes = battletimes + 1;
                if (battletimes >= 3)
                {
                    Flowchart.BroadcastFungusMessage("251小兵乙胜利");
                    battletimes = 0;
                }
                break;
            case 17:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("252百夫长胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("252百夫长失败");
                }
                break;
            case 18:
                Flowchart.BroadcastFungusMessage("272出来胜利");
                break;
            case 19:
                Flowchart.BroadcastFungusMessage("272静观胜利");
                break;
            case 20:
                Flowchart.BroadcastFungusMessage("460胜利");
                break;
            case 21:
                Flowchart.BroadcastFungusMessage("262胜利");
                break;
            case 22:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("490胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("490失败");
                }
                break;
            case 23:
                Flowchart.BroadcastFungusMessage("420胜利");
                break;
            case 24:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("500胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("500失败");
                }
                break;
            case 25:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("501胜利");
                }
                else
                {
                    // Cases 25 to 29 each have their own victory message but share the 500 failure
                    // message.
                    Flowchart.BroadcastFungusMessage("500失败");
                }
                break;
            case 26:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("502胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("500失败");
                }
                break;
            case 27:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("503胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("500失败");
                }
                break;
            case 28:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("504胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("500失败");
                }
                break;
            case 29:
                if (battlecheck() == true)
                {
                    Flowchart.BroadcastFungusMessage("505胜利");
                }
                else
                {
                    Flowchart.BroadcastFungusMessage("500失败");
                }
                break;
            case 30:
                Flowchart.BroadcastFungusMessage("179胜利");
                break;
            case 31:
                Flowchart.BroadcastFungusMessage("482胜利");
                break;
        }
        // Story battles also report their result through the event system, and the flag is cleared
        // so the next battle does not report again.
        if (isStory)
        {
            EventManager.DispachEvent(EventCode.EVENT_BATTLE, new EventPanelDto { Receiver = "Story", Action = battlecheck() ? "成功" : "失败" });
            isStory = false;
        }
        // All battle-mode flags are cleared only after the switch and the story event have used
        // them. isfuben and isPlot return to -1, the value that means none.
        isArena = false;
        ispeilian = false;
        isfuben = -1;
        isPlot = -1;
        candie = false;

    }
    //////刷新战斗状态

    private void ShowStates(GameObject who)
    {
        // Child 8 of a unit's object holds its state icons. Each call toggles that panel and
        // rebuilds its contents.
        who.transform.GetChild(8).gameObject.SetActive(!who.transform.GetChild(8).gameObject.activeInHierarchy);
        for (var child = 0; child < who.transform.GetChild(8).childCount; child++)
        {
            Destroy(who.transform.GetChild(8).GetChild(child).gameObject);
        }
        // The GameObject's name must be the unit's integer index in m_units. Only buffs with a
        // positive Layer get an icon, showing the sprite Buff plus the buff name and the layer
        // count.
        for (int j = 0; j < m_units[int.Parse(who.name)].m_buff.Count; j++)
        {
            if (m_units[int.Parse(who.name)].m_buff[j].Layer > 0)
            {
                GameObject buff = (GameObject)Resources.Load("State", typeof(GameObject));
                GameObject go = Instantiate(buff, who.transform.GetChild(8));
                go.GetComponent<Image>().sprite = (Sprite)Resources.Load("Buff" + m_units[int.Parse(who.name)].m_buff[j].Name, typeof(Sprite));
                go.transform.GetChild(0).GetComponent<Text>().text = string.Empty + m_units[int.Parse(who.name)].m_buff[j].Layer;
            }
        }
    }

    private IEnumerator WaitTitle()
    {
        // With BattleToggle on, the turn starts after one frame with no announcement. Otherwise
        // the actor is named and there is a half-second pause.
        if (BattleToggle.isOn == true)
        {
            yield return null;
        }
        else
        {
            this.InfoShow(this.cuname(this.unitnow) + "开始行动");
            yield return new WaitForSeconds(0.5f);
        }
        PreAction(unitnow);
    }
    private void PreAction(int a)
    {
        // unitnow is -1 between actions, so a delayed call that arrives after the turn has been
        // cleared does nothing.
        if (unitnow == -1)
        {
            return;
        }
        bool turn = true;
        // Only the first stun or confusion that triggers counts. Once turn is false, later buffs
        // are not rolled.
        for (int i = 0; i < m_units[a].m_buff.Count; i++)
        {
            if (m_units[a].m_buff[i].Layer > 0)
            {
                if (turn == true)
                {
                    if (m_units[a].m_buff[i].Name == "dizzy")
                    {
                        // Layer is a percentage chance: 30 layers of dizzy skip the turn 30% of
                        // the time.
                        if (UnityEngine.Random.Range(0, 1f) < m_units[a].m_buff[i].Layer / 100f)
                        {
                            turn = false;
                            UpdateMessage(cuname(a) + "触发了晕眩状态！");
                        }
                    }
                    if (m_units[a].m_buff[i].Name == "confuse")
                    {
                        if (UnityEngine.Random.Range(0, 1f) < m_units[a].m_buff[i].Layer / 100f)
                        {
                            turn = false;
                            UpdateMessage(cuname(a) + "触发了迷惑状态！");
                            // The random index covers every unit in m_units, the acting unit
                            // included, so a confused unit can hit an ally or itself.
                            target = new int[] { UnityEngine.Random.Range(0, m_units.Count) };
                            // NormalAttack ends the turn itself.
                            NormalAttack(a);
                            return;
                        }
                    }
                }
            }
        }
        // Only enemies act on their own here. For any other kind nothing starts, and the turn
        // waits for an action chosen elsewhere. A skipped turn goes straight to WaitEnd.
        if (turn == true)
        {
            if (m_units[a].m_kind == "enemy")
            {
                EnemyAction(a);
            }
        }
        else
        {
            StartCoroutine(WaitEnd());
        }

    }
    ///////普通攻击

    private void NormalAttack(int who)
    {
        int times = 1;
        CalculateDemage(who, BNAttack(who), times);
        UpdateMessage(cuname(who) + "进行了<color=white>普通攻击</color>。");

        UpdateAction(whatunit[who], "<color=white>普通攻击</color>");

        StartCoroutine(WaitEnd());
    }

    ///延迟结束一次攻击

    private IEnumerator WaitEnd()
    {
        // The actor is saved in n before unitnow is cleared, so FinishAction still ticks the right
        // unit's buffs.
        int n = unitnow;
        // Every finished action restores 5% of the unit's maximum Mp. With m_mp 400 that adds 20,
        // and this line sets no cap.
        m_units[unitnow].Mp += m_units[unitnow].m_mp * 0.05f;
        if (BattleToggle.isOn == true)
        {
            // unitnow is cleared before the wait, so PreAction or a skill handler called during
            // the delay sees no active unit. The message branch below reads unitnow before
            // clearing it.
            unitnow = -1;
            yield return null;
        }
        else
        {
            this.InfoShow(this.cuname(this.unitnow) + "结束行动");
            unitnow = -1;
            yield return new WaitForSeconds(0.5f);
        }
        // Buff ticks and the turn reset happen only after the wait, so they follow the action's
        // messages.
        FinishAction(n);

    }
    //状态结算

    private void FinishAction(int a)
    {
        // Each active buff works per layer as a percent of the unit's maximum stat. For example, 5
        // bleed layers on a unit with m_hp 1000 take 50 Hp.
        for (int i = 0; i < m_units[a].m_buff.Count; i++)
        {
            if (m_units[a].m_buff[i].Layer > 0)
            {
                if (m_units[a].m_buff[i].Name == "bleed")
                {
                    m_units[a].Hp -= m_units[a].m_hp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "poison")
                {
                    m_units[a].Mp -= m_units[a].m_mp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "cure")
                {
                    m_units[a].Hp += m_units[a].m_hp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "work")
                {
                    m_units[a].Mp += m_units[a].m_mp * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "slow")
                {
                    m_units[a].speed -= m_units[a].m_speed * 0.01f * m_units[a].m_buff[i].Layer;
                }
                else if (m_units[a].m_buff[i].Name == "speedy")
                {
                    m_units[a].speed += m_units[a].m_speed * 0.01f * m_units[a].m_buff[i].Layer;
                }
                // Every active buff, dizzy and confuse included, loses one layer per turn the unit
                // takes, so a layer count is also a duration.
                m_units[a].m_buff[i].Layer = m_units[a].m_buff[i].Layer - 1;
            }
        }
        // 460 is the gauge value written for a unit that has just acted. isPause is then lifted so
        // the turn order can go on.
        turnx[a] = 460;
        unitnow = -1;
        isPause = false;
    }

    ////敌人行动
    private void EnemyAction(int a)
    {
        // unitnow is set first because BattleSkillMp and BattleSkillConfim read the acting unit
        // from unitnow, not from a.
        unitnow = a;
        // hpmed, spmed and mpmed hold one entry per non-player unit, indexed a-1, so this method
        // is only valid for a of 1 or more.
        if (m_units[a].Hp < 0.35f * m_units[a].m_hp && hpmed[a - 1].Num > 0 && UnityEngine.Random.Range(0, 1f) < 0.1f) //生命<35%，使用回血药物
        {
            BattleItemConfim(a, hpmed[a - 1].Name);
            hpmed[a - 1].Num -= 1;
        }
        else
        {
            List<int> usable = new List<int>();
            int kind = 0;
            // Every skill whose cost the enemy can pay right now is collected by index.
            // BattleSkillMp also writes skillmp as a side effect.
            for (int i = 0; i < m_units[a].m_skill.Count; i++)
            {
                // kind is set for each skill: a skill with 嗜血 is checked against Hp.
                kind = 0;
                for (int j = 0; j < gameData.Skill[WhatSkill(m_units[a].m_skill[i].Name)].Special.Length; j++)
                {
                    if (gameData.Skill[WhatSkill(m_units[a].m_skill[i].Name)].Special[j] == "嗜血")
                    {
                        kind = 1;
                    }
                }
                if (BattleSkillMp(m_units[a].m_skill[i].Name, m_units[a].m_skill[i].Level, kind) == true)
                {
                    usable.Add(i);
                }
            }
            if (usable.Count != 0)
            {
                if (UnityEngine.Random.Range(0, 1f) < 0.1f) //10%概率打普攻
                {
                    // A new int[1] holds 0, so an enemy's normal attack and its skills always
                    // target unit 0, the player character.
                    target = new int[1];
                    NormalAttack(a);
                }
                else
                {
                    target = new int[1];
                    int chosen = usable[UnityEngine.Random.Range(0, usable.Count)];
                    // The chosen skill's own 嗜血 decides whether Mp or Hp pays.
                    if (Array.IndexOf(gameData.Skill[WhatSkill(m_units[a].m_skill[chosen].Name)].Special, "嗜血") < 0)
                    {
                        // The cost is read from the skill table at the skill's level and paid
                        // before the skill resolves.
                        m_units[unitnow].Mp -= gameData.Skill[WhatSkill(m_units[a].m_skill[chosen].Name)].Mp[m_units[a].m_skill[chosen].Level];
                    }
                    else
                    {
                        m_units[unitnow].Hp -= gameData.Skill[WhatSkill(m_units[a].m_skill[chosen].Name)].Mp[m_units[a].m_skill[chosen].Level];
                    }
                    BattleSkillConfim(a, m_units[a].m_skill[chosen].Name);
                }
            }
            else if (spmed[a - 1].Num > 0 && m_units[a].m_buff[8].Layer >= 15) //如果能用体力药，就使用体力药
            {
                // Stamina medicine is used only when no skill is usable and the buff in slot 8 of
                // m_buff has at least 15 layers. m_buff must hold at least nine entries.
                BattleItemConfim(a, spmed[a - 1].Name);
                spmed[a - 1].Num -= 1;
            }
            else
            {

                // If no skill is usable, an enemy that knows skills and has Mp medicine drinks it
                // 60% of the time. Otherwise it falls back to a normal attack.
                if (m_units[a].m_skill.Count != 0 && mpmed[a - 1].Num > 0 && UnityEngine.Random.Range(0, 1f) < 0.6f) //剩余内力药物>0
                {
                    BattleItemConfim(a, mpmed[a - 1].Name);
                    mpmed[a - 1].Num -= 1;
                }
                else
                {
                    target = new int[1];
                    NormalAttack(a);
                }
            }
        }
    }

    /////战斗中打开技能和物品选择面板

    private void Battleuis(int kind)
    {
        // Kind 0 opens the skill list and any other value opens the item list. ShowUI picks the
        // content from interectname.
        if (kind == 0)
        {
            interectname = "battleskill";
        }
        else
        {
            interectname = "battleitem";

        }
        ShowUI();
    }
    //////点击技能进行使用

    private void BattleUseSkill(GameObject a)
    {
        Box.SetActive(false);
        PanelBuis.SetActive(false);
        // The clicked button's name is the index of the skill in saveData.Skill.
        int num = int.Parse(a.name);
        int kind = 0;
        for (int i = 0; i < gameData.Skill[WhatSkill(saveData.Skill[num].Name)].Special.Length; i++)
        {
            if (gameData.Skill[WhatSkill(saveData.Skill[num].Name)].Special[i] == "嗜血")
            {
                kind = 1;
            }
        }
        // On success, the cost paid is skillmp as set by BattleSkillMp, so equipment discounts
        // apply. On failure the turn is not spent and only a message is shown.
        if (BattleSkillMp(saveData.Skill[num].Name, saveData.Skill[num].Level, kind) == true)
        {
            if (kind == 0)
            {
                m_units[unitnow].Mp -= skillmp;
            }
            else
            {
                m_units[unitnow].Hp -= skillmp;
            }
            BattleSkillConfim(unitnow, saveData.Skill[num].Name);
        }
        else
        {
            if (kind == 0)
            {
                InfoShow("内力不足，无法施放！");
            }
            else
            {
                InfoShow("生命不足，无法施放！");
            }
        }
    }
    private bool BattleSkillMp(string a, int level, int kind)
    {
        // skillmp is shared state. Callers read it after this check, so the check must run right
        // before the cost is paid.
        skillmp = gameData.Skill[WhatSkill(a)].Mp[level];
        // With the matching spear equipped, this skill costs a tenth of its table value,
        // truncated: a cost of 55 becomes 5.
        if (a == "龙啸穿云枪")
        {
            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
            {
                if (m_units[unitnow].m_equip[i] == "龙啸枪")
                {
                    skillmp = (int)(gameData.Skill[WhatSkill(a)].Mp[level] * 0.1f);
                    break;
                }
            }
        }
        // 嗜血 skills (kind 1) are checked against Hp, the others against Mp.
        if ((kind == 0 ? m_units[unitnow].Mp : m_units[unitnow].Hp) >= skillmp)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /////技能使用后选择攻击对象

    private void BattleSkillConfim(int who, string a)
    {
        // iswudu is reset for every skill so poison powder from an earlier cast cannot carry into
        // BattleActionNow.
        iswudu = false;
        actionnow = a;
        // The branch tests the unit at unitnow. The player is sent to target selection, while
        // other units go straight to resolution using the target that EnemyAction set.
        if (m_units[unitnow].m_kind == "player")//角色
        {
            for (int i = 0; i < saveData.Skill.Count; i++)
            {
                if (a == saveData.Skill[i].Name)
                {
                    if (gameData.Skill[WhatSkill(a)].Skillobject == "敌人")
                    {
                        // With poison powder in the inventory, this palm uses one powder and hits
                        // 4 enemies instead of the level's target count, and iswudu marks it for
                        // extra poison later.
                        if (gameData.Skill[WhatSkill(a)].Name == "五毒掌" && ItemCheck("五毒粉", 1) == true)
                        {
                            iswudu = true;
                            AddItem("五毒粉", -1);
                            ShowTargets("enemy", 4);
                        }
                        if (iswudu == false)
                        {
                            // Target holds one count per skill level, so the number of enemies to
                            // pick grows with the player's level in the skill.
                            ShowTargets("enemy", gameData.Skill[WhatSkill(a)].Target[saveData.Skill[i].Level]);
                        }
                    }
                    else
                    {
                        ShowTargets("player", 1);
                    }
                }
            }
        }
        else//非角色
        {
            // Non-player units take the level from their own skill list into skilllevel, which
            // BattleActionNow uses to index the skill tables.
            for (int j = 0; j < m_units[unitnow].m_skill.Count; j++)
            {
                if (m_units[unitnow].m_skill[j].Name == a)
                {
                    skilllevel = m_units[unitnow].m_skill[j].Level;
                }
            }
            BattleActionNow(a);
        }
    }
    //对某角色添加状态
    private void AddState(int who, string name, float rate, int layer)
    {
        // rate is a probability out of 1. A roll that fails adds nothing.
        if (UnityEngine.Random.Range(0, 1f) < rate)
        {
            // The unit with this name never receives states.
            if (m_units[who].m_name != "真木头人")
            {
                // Layers are only added to buff entries the unit already has. A name with no entry
                // in m_buff is ignored.
                for (int i = 0; i < m_units[who].m_buff.Count; i++)
                {
                    if (m_units[who].m_buff[i].Name == name)
                    {
                        m_units[who].m_buff[i].Layer += layer;
                    }
                }
            }
        }
    }

    /////确认技能攻击对象正式战斗

    private void BattleActionNow(string a)
    {
        // attack is the normal-attack action. It skips skill counting and the multiplier logic and
        // ends through NormalAttack.
        if (a == "attack")
        {
            actionnow = a;
            NormalAttack(unitnow);
        }
        else
        {
            // Only unit 0, the player character, counts skill uses and levels skills up.
            if (unitnow == 0)
            {
                for (int i = 0; i < saveData.Skill.Count; i++)
                {
                    if (saveData.Skill[i].Name == a)
                    {
                        // Needuse lists the uses needed at each level. With Needuse {3, 5} the
                        // skill reaches level 1 after 3 casts and level 2 after 5 more, and at
                        // level 2 counting stops because the guard fails.
                        if (saveData.Skill[i].Level < saveData.Skill[i].Needuse.Length)
                        {
                            saveData.Skill[i].Use += 1;
                            if (saveData.Skill[i].Use >= saveData.Skill[i].Needuse[saveData.Skill[i].Level])
                            {
                                saveData.Skill[i].Use = 0;
                                saveData.Skill[i].Level += 1;
                                InfoShow("武功等级提升！");
                                for (int k = 0; k < saveData.Skill[i].Special.Length; k++)
                                {
                                    string special = saveData.Skill[i].Special[k];
                                    switch (special)
                                    {
                                        case "蛛毒噬心":
                                            saveData.Character.Hplimit = saveData.Character.Hplimit - 300;
                                            break;
                                    }
                                }
                            }
                        }
                        // skilllevel is read after any level-up, so the cast that raises the level
                        // already uses the new level's multiplier and hit count.
                        skilllevel = saveData.Skill[i].Level;
                    }

                }
            }

            // xishu is the damage multiplier and times the number of hits, both read from the
            // skill tables at skilllevel.
            int num = WhatSkill(a);
            float xishu = (float)gameData.Skill[num].Multi[skilllevel];
            int times = gameData.Skill[num].Times[skilllevel];
            // Each matching book at level 5 or higher rolls 20% for one extra hit.
            for (int l = 0; l < m_units[unitnow].m_book.Count; l++)
            {
                if (m_units[unitnow].m_book[l].Name == "双手互搏" && m_units[unitnow].m_book[l].Level >= 5 && UnityEngine.Random.Range(0, 1f) < 0.2f)
                {
                    times = times + 1;
                    UpdateMessage(cuname(unitnow) + "触发了<color=orange>双手互搏</color>");
                }
            }
            // Each point of the matching weapon skill adds 0.005 to the multiplier; m_daojian 100
            // adds 0.5.
            switch (gameData.Skill[num].Kind)//兵器系伤害加成
            {
                case "拳掌":
                    xishu = xishu + m_units[unitnow].m_quanzhang * 0.005f;
                    break;
                case "刀剑":
                    xishu = xishu + m_units[unitnow].m_daojian * 0.005f;
                    break;
                case "棍棒":
                    xishu = xishu + m_units[unitnow].m_gunbang * 0.005f;
                    break;
                case "暗器":
                    xishu = xishu + m_units[unitnow].m_anqi * 0.005f;
                    break;
                // Inner-force skills with a multiplier of 10 or more scale by percentage instead:
                // xishu 12 with m_neigong 100 becomes 12 + 12*0.5 = 18.
                case "内功":
                    if (xishu < 10)
                    {
                        xishu = xishu + m_units[unitnow].m_neigong * 0.005f;
                        break;
                    }
                    xishu = xishu + xishu * (m_units[unitnow].m_neigong * 0.005f);
                    break;
            }
            // States are applied before damage. Entries aimed at 敌人 roll once per chosen target,
            // and all others roll on the caster.
            for (int m = 0; m < gameData.Skill[WhatSkill(a)].State.Count; m++)
            {
                if (gameData.Skill[WhatSkill(a)].State[m].Target == "敌人")
                {
                    for (int n = 0; n < target.Length; n++)
                    {
                        AddState(target[n], gameData.Skill[WhatSkill(a)].State[m].Name, (float)gameData.Skill[WhatSkill(a)].State[m].Possibility, gameData.Skill[WhatSkill(a)].State[m].Layer);
                    }
                }
                else
                {
                    AddState(unitnow, gameData.Skill[WhatSkill(a)].State[m].Name,
                        (float)gameData.Skill[WhatSkill(a)].State[m].Possibility, gameData.Skill[WhatSkill(a)].State[m].Layer);
                }
            }
            // Only skills aimed at 敌人 get the specials below and deal damage. Other skills use the
            // healing and buff cases further down.
            if (gameData.Skill[WhatSkill(a)].Skillobject == "敌人")
            {
                for (int o = 0; o < gameData.Skill[WhatSkill(a)].Special.Length; o++)
                {
                    switch (gameData.Skill[WhatSkill(a)].Special[o])
                    {
                        case "重剑无锋":
                            // The equipment loops add their bonus once per matching slot, so two
                            // matching items stack.
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "重剑" || m_units[unitnow].m_equip[i] == "玄铁剑")
                                {
                                    xishu = xishu + 0.5f;
                                }
                            }
                            break;
                        case "唐门暗器":
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "暴雨梨花针")
                                {
                                    xishu = xishu + 0.5f;
                                }
                            }
                            break;
                        case "五毒毒雾":
                            if (iswudu == true)
                            {
                                for (int i = 0; i < target.Length; i++)
                                {
                                    AddState(target[i], "poison", 1, 3);
                                }
                            }
                            break;
                        case "四两拨千斤":
                            // Defense adds up to 1: 2500 defense gives 2500/5000 = 0.5.
                            xishu = xishu + Mathf.Clamp((float)m_units[unitnow].defense / 5000f, 0, 1f);
                            break;
                        case "青城剑术":
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "青城剑")
                                {
                                    xishu = xishu + 0.2f;
                                }
                            }
                            break;
                        case "侠之大者":
                            xishu = xishu + Mathf.Clamp(m_units[unitnow].m_fame / 500f, 0, 1.5f);
                            break;
                        case "邪门歪道":
                            // Only negative m_good helps: -250 adds 1, -375 or lower reaches the
                            // 1.5 cap, and positive values add 0.
                            xishu = xishu + Mathf.Clamp(m_units[unitnow].m_good / -250f, 0, 1.5f);
                            break;
                        case "邪恶克星":
                            float value = 0;
                            // The player averages m_good over every other unit, while another
                            // caster uses the player's m_good. -125 on average adds 0.5.
                            if (unitnow == 0)
                            {
                                for (int i = 1; i < m_units.Count; i++)
                                {
                                    value = value + m_units[i].m_good;
                                }
                                value = value / (m_units.Count - 1);
                            }
                            else
                            {
                                value = m_units[0].m_good;
                            }
                            xishu = xishu + Mathf.Clamp(value / -250f, 0, 1f);
                            break;
                        case "黯然销魂":
                            xishu = xishu + m_units[unitnow].m_level * 0.02f;
                            break;
                        case "外家功夫":
                            for (int i = 0; i < m_units[unitnow].m_book.Count; i++)
                            {
                                if (m_units[unitnow].m_book[i].Name == "强身健体术")
                                {
                                    xishu = xishu + m_units[unitnow].m_book[i].Level * 0.025f;
                                }
                            }
                            break;
                        case "借力打力":
                            // The player averages the base m_attack of all other units, while
                            // other casters use the player's current attack. 5000 adds 0.5 and the
                            // bonus is capped at 2.
                            float attack = 0;
                            if (unitnow == 0)
                            {
                                for (int i = 1; i < m_units.Count; i++)
                                {
                                    attack = attack + (float)m_units[i].m_attack;
                                }
                                attack = attack / (m_units.Count - 1);
                            }
                            else
                            {
                                attack = (float)m_units[0].attack;
                            }
                            xishu = xishu + Mathf.Clamp(attack / 10000, 0, 2f);
                            break;
                        case "太极生两仪":
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "太极剑")
                                {
                                    xishu = xishu + 0.5f;
                                }
                                if (m_units[unitnow].m_equip[i] == "两仪剑")
                                {
                                    xishu = xishu + 0.2f;
                                }
                            }
                            break;
                        case "武当内力":
                            for (int i = 0; i < m_units[unitnow].m_book.Count; i++)
                            {
                                if (m_units[unitnow].m_book[i].Name == "武当心法")
                                {
                                    xishu = xishu + m_units[unitnow].m_book[i].Level * 0.025f;
                                }
                            }
                            break;
                        case "华山内力":
                            for (int i = 0; i < m_units[unitnow].m_book.Count; i++)
                            {
                                if (m_units[unitnow].m_book[i].Name == "华山心法")
                                {
                                    xishu = xishu + m_units[unitnow].m_book[i].Level * 0.025f;
                                }
                            }
                            break;
                        case "少林内力":
                            for (int i = 0; i < m_units[unitnow].m_book.Count; i++)
                            {
                                if (m_units[unitnow].m_book[i].Name == "少林心法")
                                {
                                    xishu = xishu + m_units[unitnow].m_book[i].Level * 0.025f;
                                }
                            }
                            break;
                        case "冲灵":
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "冲灵剑")
                                {
                                    xishu = xishu + 0.3f;
                                }
                            }
                            break;
                        case "伪君子":
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "太极剑")
                                {
                                    xishu = xishu + 0.15f;
                                }
                            }
                            xishu = xishu + Mathf.Clamp(m_units[unitnow].m_fame / 500f, 0, 0.5f);
                            break;
                        case "五岳和鸣":
                            // The note count comes from the inventory. Below 5 notes each adds
                            // 0.05 to any skill with this special, and at 5 or more only the skill
                            // 五岳剑法 gets a flat 0.5.
                            if (ItemNum("五岳剑法心得") < 5)
                            {
                                xishu = xishu + ItemNum("五岳剑法心得") * 0.05f;
                            }
                            else if (a == "五岳剑法")
                            {
                                xishu = xishu + 0.5f;
                            }
                            break;
                        case "无招胜有招":
                            // The +3 bonus applies only when no equipped item's Kind is 武器.
                            // WhatEquip must find every equipped name in gameData.Equip.
                            bool ss = false;
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (gameData.Equip[WhatEquip(m_units[unitnow].m_equip[i])].Kind == "武器")
                                {
                                    ss = true;
                                }
                            }
                            if (ss == false)
                            {
                                xishu = xishu + 3;
                            }
                            break;
                        case "太祖神力":
                            for (int i = 0; i < m_units[unitnow].m_equip.Count; i++)
                            {
                                if (m_units[unitnow].m_equip[i] == "太祖棒")
                                {
                                    xishu = xishu + 0.15f;
                                }
                            }
                            break;
                    }
                }
                // For this skill the multiplier is a flat Mp amount to drain, and BNAttack is not
                // used.
                if (a == "北冥神功")
                {
                    if (m_units[unitnow].Mp + xishu <= m_units[unitnow].m_mp)
                    {
                        m_units[unitnow].Mp += xishu;
                    }
                    else
                    {
                        m_units[unitnow].Mp = m_units[unitnow].m_mp;
                    }

                    // The caster's gain stops at its maximum Mp, but the first target always loses
                    // the full amount.
                    m_units[target[0]].Mp -= xishu;
                }
                else
                {
                    // Damage is the base attack times the built multiplier, dealt in times hits by
                    // CalculateDemage.
                    CalculateDemage(unitnow, BNAttack(unitnow) * xishu, times);
                }
            }
            else
            {
                // For skills not aimed at enemies, these two heal by the multiplier as a flat Hp
                // amount, with no cap set here. Skills not listed only apply their states above.
                switch (a)
                {
                    case "吐纳术":
                        m_units[unitnow].Hp += xishu;
                        break;
                    case "一灸千金":
                        m_units[unitnow].Hp += xishu;
                        break;
                    case "金刚不坏神功":
                        this.AddState(unitnow, "hard", 1, 15);
                        break;
                }
            }
            // Messages and the action banner come after resolution, and WaitEnd then ends the turn
            // the same way a normal attack does.
            UpdateMessage(cuname(unitnow) + "施放了" + csname(a));
            UpdateAction(whatunit[unitnow], csname(a));
            StartCoroutine(WaitEnd());
        }
    }

#endregion //战斗
}
