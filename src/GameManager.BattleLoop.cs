/*
 * Runs a frame-stepped battle. A preparation pass builds the combatant list, with the player
 * always at index 0 followed by the opponents, and creates a turn icon and a status panel for each
 * unit, both named by its index. Each later call checks for defeat and victory, advances every
 * living unit's turn gauge by its speed, pauses when a gauge reaches its end, and then refreshes
 * the HP and MP bars. The reward routine walks the same list from index 1 to roll drops and
 * advance bounties, and can start a Fungus dialog. A separate routine uploads the user's extra
 * data to a Bmob table.
 */
using System.Collections.Generic;
using UnityEngine;
using Fungus;
using System.Linq;
using UnityEngine.UI;
using System;
using cn.bmob.api;
using cn.bmob.io;
using cn.bmob.exception;
using cn.bmob.http;
using cn.bmob.response;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Two-stage state machine on battlestate. PREPARE runs once and ends by switching to START.
    /// Because the START block is a separate if rather than an else, the same call then runs the
    /// first tick. Tick work scales by Time.deltaTime, so a caller is expected every frame. START
    /// repeats until battlestate changes, which this method does itself when it switches to FAIL or
    /// SUCCESS.
    /// </summary>
    void BattleCommon()
    {
        if (battlestate == BattleState.PREPARE)
        {
            // -1 means no unit holds the turn; the gauge loop later sets it to the index of the
            // unit whose gauge finishes.
            unitnow = -1;
            battlemessage = new List<string>();

            whatunit = new List<GameObject>();

            // Both counters are zeroed again at the start of every START tick, because they are
            // recounted from scratch each frame.
            issuccess = 0;
            isfail = 0;

            // Empty target state, so no selection carries over into the new battle.
            target = new int[0];
            targetnum = 0;

            BattleMessage.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "";

            // The gauge loop advances only while isPause is false, and a finished gauge sets it to
            // true.
            isPause = false;

            m_units = new List<BattleUnit>();
            // turnx holds one gauge position per unit and is parallel to m_units by index.
            turnx = new List<float>();

            List<string> equip = new List<string>();
            List<BattleSkill> book = new List<BattleSkill>();
            List<BattleSkill> skill = new List<BattleSkill>();
            List<BattleItem> item = new List<BattleItem>();
            // Every unit starts with one zero-level entry per name in goodbuff and then badbuff,
            // so all units' buff lists share the same length and order.
            List<BattleBuff> buff = new List<BattleBuff>();
            for (int j = 0; j < goodbuff.Length; j++)
            {
                buff.Add(new BattleBuff(goodbuff[j], 0));
            }
            for (int j = 0; j < badbuff.Length; j++)
            {
                buff.Add(new BattleBuff(badbuff[j], 0));
            }

            // Character.Equip holds indexes into saveData.Equip, and the unit receives the
            // equipment names.
            for (int i = 0; i < saveData.Character.Equip.Count; i++)
            {
                equip.Add(saveData.Equip[saveData.Character.Equip[i]].Name);
            }
            for (int i = 0; i < saveData.Book.Count; i++)
            {
                book.Add(new BattleSkill(saveData.Book[i].Name, saveData.Book[i].Level));
            }

            // Index 0 is the player throughout this class. Each stat is scaled by State levels
            // read as percentage points and passed twice. HP and MP gain State[0] or State[1] and
            // lose three quarters of State[5]. Attack gains State[2] plus three quarters of
            // State[6], minus State[7]. Defence gains State[3] minus State[7]. Speed gains
            // State[4] minus three quarters of State[6]. Crit, crit damage and dodge are unscaled.
            // Example: Hplimit 200, State[0] 20 and State[5] 10 give 200 × (1 + 0.20 − 0.075) =
            // 225.
            m_units.Add(new BattleUnit(saveData.Character.Name, "player", "white", saveData.Character.Level,
                saveData.Character.Hplimit * (1 + saveData.Character.State[0].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f),
                saveData.Character.Hp * (1 + saveData.Character.State[0].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f),
                saveData.Character.Mplimit * (1 + saveData.Character.State[1].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f),
                saveData.Character.Mp * (1 + saveData.Character.State[1].Level / 100f - 0.75f * saveData.Character.State[5].Level / 100f),
                saveData.Character.Attack * (1 + saveData.Character.State[2].Level / 100f + 0.75f * saveData.Character.State[6].Level / 100f - saveData.Character.State[7].Level / 100f),
                saveData.Character.Attack * (1 + saveData.Character.State[2].Level / 100f + 0.75f * saveData.Character.State[6].Level / 100f - saveData.Character.State[7].Level / 100f),
                saveData.Character.Defend * (1 + saveData.Character.State[3].Level / 100f - saveData.Character.State[7].Level / 100f),
                saveData.Character.Defend * (1 + saveData.Character.State[3].Level / 100f - saveData.Character.State[7].Level / 100f),
                saveData.Character.Speed * (1 + saveData.Character.State[4].Level / 100f - 0.75f * saveData.Character.State[6].Level / 100f),
                saveData.Character.Speed * (1 + saveData.Character.State[4].Level / 100f - 0.75f * saveData.Character.State[6].Level / 100f),
                saveData.Character.Crit, saveData.Character.Crit, saveData.Character.Critdemage, saveData.Character.Critdemage, saveData.Character.Dodge, saveData.Character.Dodge,
                saveData.Character.Yi, saveData.Character.Du, saveData.Character.Quan, saveData.Character.Dao, saveData.Character.Gun, saveData.Character.Anqi, saveData.Character.Nei,
                equip, book, skill, item, buff, saveData.Character.Good, saveData.Character.Fame));

            // One fixed opponent, whose three medicine arrays each hold a single entry with an
            // empty name and count 0.
            if (ispeilian)
            {
                hpmed = new BattleItem[1];
                mpmed = new BattleItem[1];
                spmed = new BattleItem[1];
                hpmed[0] = new BattleItem("", 0);
                mpmed[0] = new BattleItem("", 0);
                spmed[0] = new BattleItem("", 0);

                // Fresh empty lists, so the opponent gets no gear, books, skills or items rather
                // than the lists already passed to the player.
                equip = new List<string>();
                book = new List<BattleSkill>();
                skill = new List<BattleSkill>();
                item = new List<BattleItem>();
                buff = new List<BattleBuff>();
                for (int j = 0; j < goodbuff.Length; j++)
                {
                    buff.Add(new BattleBuff(goodbuff[j], 0));
                }
                for (int j = 0; j < badbuff.Length; j++)
                {
                    buff.Add(new BattleBuff(badbuff[j], 0));
                }


                // Arguments follow the player's order. That gives level 99, HP and MP 99999999,
                // attack 1, defence 999999999, speed 10, then the crit, crit-damage and dodge
                // pairs and zero weapon stats. With speed 10 its gauge factor is 10 × 0.003 + 0.25
                // = 0.28.
                m_units.Add(new BattleUnit("真木头人", "enemy", "orange", 99, 99999999, 99999999, 99999999, 99999999,
                    1, 1,
                    999999999, 999999999,
                    10, 10,
                    0.01, 0.01,
                    1.25, 1.25,
                    0, 0,
                    0, 0, 0, 0, 0, 0, 0,
                    equip, book, skill, item, buff, 0, 0));

            }
            else if (!isArena)
            {
                // Medicine arrays are indexed by enemy position j. The same enemy sits at
                // m_units[j + 1], because the player occupies index 0.
                hpmed = new BattleItem[enemys.Count];
                mpmed = new BattleItem[enemys.Count];
                spmed = new BattleItem[enemys.Count];

                for (int j = 0; j < enemys.Count; j++)
                {
                    // A new buff list per enemy, so no two units are given the same list.
                    buff = new List<BattleBuff>();
                    for (int i = 0; i < goodbuff.Length; i++)
                    {
                        buff.Add(new BattleBuff(goodbuff[i], 0));
                    }
                    for (int i = 0; i < badbuff.Length; i++)
                    {
                        buff.Add(new BattleBuff(badbuff[i], 0));
                    }

                    // Every field comes from the NPC record that WhatNpc finds for this enemy's
                    // name. Unlike the player, no State scaling is applied.
                    m_units.Add(new BattleUnit(saveData.Npc[WhatNpc(enemys[j])].Name, "enemy", saveData.Npc[WhatNpc(enemys[j])].Rarity, saveData.Npc[WhatNpc(enemys[j])].Level,
                        saveData.Npc[WhatNpc(enemys[j])].Hp, saveData.Npc[WhatNpc(enemys[j])].Hp,
                        saveData.Npc[WhatNpc(enemys[j])].Mp, saveData.Npc[WhatNpc(enemys[j])].Mp,
                        saveData.Npc[WhatNpc(enemys[j])].Attack, saveData.Npc[WhatNpc(enemys[j])].Attack,
                        saveData.Npc[WhatNpc(enemys[j])].Defend, saveData.Npc[WhatNpc(enemys[j])].Defend,
                        saveData.Npc[WhatNpc(enemys[j])].Speed, saveData.Npc[WhatNpc(enemys[j])].Speed,
                        saveData.Npc[WhatNpc(enemys[j])].Crit, saveData.Npc[WhatNpc(enemys[j])].Crit,
                        saveData.Npc[WhatNpc(enemys[j])].Critdemage, saveData.Npc[WhatNpc(enemys[j])].Critdemage,
                        saveData.Npc[WhatNpc(enemys[j])].Dodge, saveData.Npc[WhatNpc(enemys[j])].Dodge,
                        saveData.Npc[WhatNpc(enemys[j])].Yi, saveData.Npc[WhatNpc(enemys[j])].Du, saveData.Npc[WhatNpc(enemys[j])].Quan, saveData.Npc[WhatNpc(enemys[j])].Dao,
                        saveData.Npc[WhatNpc(enemys[j])].Gun, saveData.Npc[WhatNpc(enemys[j])].An, saveData.Npc[WhatNpc(enemys[j])].Nei,
                        saveData.Npc[WhatNpc(enemys[j])].Equip, saveData.Npc[WhatNpc(enemys[j])].Book, saveData.Npc[WhatNpc(enemys[j])].Skill, saveData.Npc[WhatNpc(enemys[j])].Item, buff,
                        saveData.Npc[WhatNpc(enemys[j])].Good, saveData.Npc[WhatNpc(enemys[j])].Fame));

                    // Empty defaults. Bands below that set only hpmed leave mpmed at this value,
                    // and spmed keeps it in every band.
                    hpmed[j] = new BattleItem("", 0);
                    mpmed[j] = new BattleItem("", 0);
                    spmed[j] = new BattleItem("", 0);

                    // Level bands choose the medicine kind and count. Random.Range with int bounds
                    // excludes the upper bound, so (1, 6) gives 1 to 5 and (0, 4) gives 0 to 3.
                    // Below level 5 the count is level − 2 clamped to 0..5: level 2 gives 0 and
                    // level 4 gives 2.
                    if (saveData.Npc[WhatNpc(enemys[j])].Level < 5)
                    {
                        hpmed[j] = new BattleItem("小还丹", Mathf.Clamp(saveData.Npc[WhatNpc(enemys[j])].Level - 2, 0, 5));
                        mpmed[j] = new BattleItem("承气饮", Mathf.Clamp(saveData.Npc[WhatNpc(enemys[j])].Level - 2, 0, 5));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 10)
                    {
                        // The HP count is drawn from 1 to 5, so it is never 0 here, while the MP
                        // count can be 0 to 4.
                        hpmed[j] = new BattleItem("小还丹", UnityEngine.Random.Range(1, 6));
                        mpmed[j] = new BattleItem("承气饮", UnityEngine.Random.Range(0, 5));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 15)
                    {
                        hpmed[j] = new BattleItem("金疮药", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("玉真散", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 20)
                    {
                        hpmed[j] = new BattleItem("金疮药", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("玉真散", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 25)
                    {
                        // The HP count in this band is 0 to 2.
                        hpmed[j] = new BattleItem("天香断续胶", UnityEngine.Random.Range(0, 3));
                        mpmed[j] = new BattleItem("白云熊胆丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 30)
                    {
                        hpmed[j] = new BattleItem("天香断续胶", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("白云熊胆丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 35)
                    {
                        hpmed[j] = new BattleItem("九转彤云丹", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("六阳正气丹", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 40)
                    {
                        hpmed[j] = new BattleItem("九转彤云丹", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("六阳正气丹", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 45)
                    {
                        // From level 40 on only hpmed is set, and the other two slots keep their
                        // empty defaults.
                        hpmed[j] = new BattleItem("六味帝皇丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 50)
                    {
                        hpmed[j] = new BattleItem("六味帝皇丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (saveData.Npc[WhatNpc(enemys[j])].Level < 60)
                    {
                        hpmed[j] = new BattleItem("十全大补丸", UnityEngine.Random.Range(0, 4));
                    }
                    else
                    {
                        // Level 60 and above.
                        hpmed[j] = new BattleItem("生生造化丹", UnityEngine.Random.Range(0, 4));
                    }
                }
            }
            else
            {
                // Arena opponents arrive as prepared BattleUnit objects in arenas. Only their
                // medicines are rolled here, using the same level bands keyed on m_level.
                hpmed = new BattleItem[arenas.Count];
                mpmed = new BattleItem[arenas.Count];
                spmed = new BattleItem[arenas.Count];
                for (int j = 0; j < arenas.Count; j++)
                {
                    hpmed[j] = new BattleItem("", 0);
                    mpmed[j] = new BattleItem("", 0);
                    spmed[j] = new BattleItem("", 0);

                    if (arenas[j].m_level < 5)
                    {
                        hpmed[j] = new BattleItem("小还丹", Mathf.Clamp(arenas[j].m_level - 2, 0, 5));
                        mpmed[j] = new BattleItem("承气饮", Mathf.Clamp(arenas[j].m_level - 2, 0, 5));
                    }
                    else if (arenas[j].m_level < 10)
                    {
                        hpmed[j] = new BattleItem("小还丹", UnityEngine.Random.Range(1, 6));
                        mpmed[j] = new BattleItem("承气饮", UnityEngine.Random.Range(0, 5));
                    }
                    else if (arenas[j].m_level < 15)
                    {
                        hpmed[j] = new BattleItem("金疮药", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("玉真散", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 20)
                    {
                        hpmed[j] = new BattleItem("金疮药", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("玉真散", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 25)
                    {
                        hpmed[j] = new BattleItem("天香断续胶", UnityEngine.Random.Range(0, 3));
                        mpmed[j] = new BattleItem("白云熊胆丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 30)
                    {
                        hpmed[j] = new BattleItem("天香断续胶", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("白云熊胆丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 35)
                    {
                        hpmed[j] = new BattleItem("九转彤云丹", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("六阳正气丹", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 40)
                    {
                        hpmed[j] = new BattleItem("九转彤云丹", UnityEngine.Random.Range(0, 4));
                        mpmed[j] = new BattleItem("六阳正气丹", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 45)
                    {
                        hpmed[j] = new BattleItem("六味帝皇丸", UnityEngine.Random.Range(0, 4));
                    }
                    else if (arenas[j].m_level < 50)
                    {
                        // There is no band past this one here, so arena opponents of level 50 or
                        // more keep the empty defaults.
                        hpmed[j] = new BattleItem("六味帝皇丸", UnityEngine.Random.Range(0, 4));
                    }

                    // Added after its medicines, which keeps arenas[j] at m_units[j + 1] in step
                    // with hpmed[j].
                    m_units.Add(arenas[j]);
                }
            }

            // Builds one turn icon under BattleTurn and one status panel per unit, both named by
            // the unit's index in m_units. The START tick reaches the turn icons as BattleTurn's
            // children by that index, and parses the panel names back into indexes.
            for (int i = 0; i < m_units.Count; i++)
            {
                GameObject turn = (GameObject)Resources.Load("Turn", typeof(GameObject));
                GameObject turnicon = Instantiate(turn, BattleTurn.transform);
                turnicon.name = "" + i;
                // Every gauge starts at 460, the right end of a track that runs to −460.
                turnx.Add(460f);

                GameObject unit = (GameObject)Resources.Load("Unit", typeof(GameObject));
                string icon;
                // The player's panel goes under BattlePlayer with the character's profile image.
                // Every other panel goes under BattleEnemy with the image NpcIcon returns for that
                // unit's name.
                if (m_units[i].m_kind == "player")
                {
                    BattleTmp = BattlePlayer;
                    icon = saveData.Character.Profile;
                }
                else
                {
                    BattleTmp = BattleEnemy;
                    icon = NpcIcon(m_units[i].m_name);
                }

                turnicon.GetComponent<Image>().sprite = (Sprite)Resources.Load(icon, typeof(Sprite));

                var go = Instantiate(unit, BattleTmp.transform);
                go.name = "" + i;
                go.transform.GetChild(0).GetComponent<Image>().sprite = (Sprite)Resources.Load(icon, typeof(Sprite));
                go.transform.GetChild(1).GetComponent<Text>().text = cuname(i);
                go.transform.GetChild(2).GetComponent<Text>().text = m_units[i].m_level + "级";

                // Slider maxima are set once from m_hp and m_mp; later ticks only move the values.
                go.transform.GetChild(3).GetComponent<Slider>().maxValue = (float)m_units[i].m_hp;
                go.transform.GetChild(4).GetComponent<Slider>().maxValue = (float)m_units[i].m_mp;

                // The listener captures go, so each button opens the state view for its own panel.
                go.transform.GetChild(7).GetComponent<Button>().onClick.AddListener(delegate { ShowStates(go.gameObject); });

                // whatunit is parallel to m_units, so whatunit[i] is the panel that UpdateAction
                // uses for unit i.
                whatunit.Add(go.gameObject);

            }
            battlestate = BattleState.START;
        }

        if (battlestate == BattleState.START)
        {
            // Both counters are recomputed from unit HP on every tick.
            isfail = 0;
            issuccess = 0;
            // A downed player gets a revival chance only with the book named 先天功 at level 5 or
            // higher, where a 15% roll restores a quarter of m_hp. Without the book, below level
            // 5, or on a failed roll, isfail marks the battle as lost. Example: m_hp 400 and Hp
            // −10 revive to −10 + 100 = 90.
            if (m_units[0].Hp <= 0)
            {
                bool hasbook = false;
                for (int i = 0; i < m_units[0].m_book.Count; i++)
                {
                    if (m_units[0].m_book[i].Name == "先天功")
                    {
                        hasbook = true;
                        if (m_units[0].m_book[i].Level >= 5)
                        {
                            if (UnityEngine.Random.Range(0f, 1f) < 0.15f)
                            {
                                m_units[0].Hp += m_units[0].m_hp * 0.25;
                                UpdateAction(whatunit[0], cbname("先天功"));
                                UpdateMessage(m_units[0].m_name + "触发了" + cbname("先天功"));
                            }
                            else
                            {
                                isfail = 1;
                            }
                        }
                        else
                        {
                            isfail = 1;
                        }
                    }
                }
                if (!hasbook)
                {
                    isfail = 1;
                }
            }

            // The same revival rule applies to each downed enemy, rolled once when it falls. Every
            // enemy that stays down adds one to issuccess.
            for (int i = 0; i < m_units.Count; i++)
            {
                // m_fallen marks an enemy whose revival roll has already failed. On later ticks it
                // skips the roll and goes straight to the count, so a downed enemy is counted
                // again on every tick while it stays down.
                if (m_units[i].m_kind == "enemy" && m_units[i].Hp <= 0)
                {
                    bool hasbook = false;
                    for (int j = 0; j < m_units[i].m_book.Count; j++)
                    {
                        if (m_units[i].m_book[j].Name == "先天功")
                        {
                            hasbook = true;
                            if (m_units[i].m_book[j].Level >= 5 && !m_units[i].m_fallen)
                            {
                                if (UnityEngine.Random.Range(0f, 1f) < 0.15f)
                                {
                                    m_units[i].Hp += m_units[i].m_hp * 0.25;
                                    UpdateAction(whatunit[i], cbname("先天功"));
                                    UpdateMessage(m_units[i].m_name + "触发了" + cbname("先天功"));
                                }
                                else
                                {
                                    m_units[i].m_fallen = true;
                                    issuccess++;
                                }
                            }
                            else
                            {
                                // Reached when the book is below level 5 or the enemy has already
                                // fallen.
                                issuccess++;
                            }
                        }
                    }
                    if (!hasbook)
                    {
                        issuccess++;
                    }
                }
            }

            // Defeat is checked before victory, so a tick where both hold counts as a loss.
            // Victory needs every unit except index 0 counted: with three enemies, m_units.Count
            // is 4 and issuccess must reach 3.
            if (isfail == 1)
            {
                battlestate = BattleState.FAIL;
                BattleResult();
            }
            else if (issuccess >= m_units.Count - 1)
            {
                battlestate = BattleState.SUCCESS;
                BattleResult();
            }

            for (int i = 0; i < m_units.Count; i++)
            {
                // isPause is read per unit. Once a gauge finishes, the remaining units in this
                // loop are left untouched, so lower indexes win ties within a tick.
                if (!isPause)
                {
                    if (m_units[i].Hp > 0)
                    {
                        BattleTurn.transform.GetChild(i).gameObject.SetActive(true);
                        // The icon is placed at the position from before this tick's move, so it
                        // trails the gauge by one frame.
                        BattleTurn.transform.GetChild(i).localPosition = new Vector3(turnx[i], 0, 0);

                        // The speed factor is speed × 0.003 + 0.25, clamped to 0.25..5, and
                        // applied to 920 track units per second. Speed 250 gives 1.0, so crossing
                        // the 920-unit track takes about one second. Speed 0 gives 0.25, about
                        // four seconds. The cap of 5 is reached near speed 1583.
                        turnx[i] -= Time.deltaTime * 920 * Mathf.Clamp((float)m_units[i].speed * 0.003f + 0.25f, 0.25f, 5);

                        // Passing the left end hands the turn to unit i and starts WaitTitle; this
                        // loop does not move turnx[i] back.
                        if (turnx[i] < -460)
                        {
                            isPause = true;
                            unitnow = i;
                            StartCoroutine(WaitTitle());
                        }
                    }

                    else
                    {
                        // Downed units have their turn icon hidden. Their gauge keeps its
                        // position, so a revived unit resumes from there, its icon shown again.
                        BattleTurn.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }

            // Panel names are parsed back to m_units indexes, so this refresh does not depend on
            // the order of panels under the parent. Current values show two decimals; the maximum
            // is printed as a plain float.
            for (int i = 0; i < BattlePlayer.transform.childCount; i++)
            {
                BattlePlayer.transform.GetChild(i).GetChild(3).GetComponent<Slider>().value = (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Hp;
                BattlePlayer.transform.GetChild(i).GetChild(4).GetComponent<Slider>().value = (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Mp;
                BattlePlayer.transform.GetChild(i).GetChild(3).GetChild(2).GetComponent<Text>().text = string.Format("{0:f2}", (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Hp) + "/" + (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].m_hp;
                BattlePlayer.transform.GetChild(i).GetChild(4).GetChild(2).GetComponent<Text>().text = string.Format("{0:f2}", (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].Mp) + "/" + (float)m_units[int.Parse(BattlePlayer.transform.GetChild(i).gameObject.name)].m_mp;
            }

            // The same refresh for the enemy panels.
            for (int i = 0; i < BattleEnemy.transform.childCount; i++)
            {
                BattleEnemy.transform.GetChild(i).GetChild(3).GetComponent<Slider>().value = (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Hp;
                BattleEnemy.transform.GetChild(i).GetChild(4).GetComponent<Slider>().value = (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Mp;
                BattleEnemy.transform.GetChild(i).GetChild(3).GetChild(2).GetComponent<Text>().text = string.Format("{0:f2}", (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Hp) + "/" + (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].m_hp;
                BattleEnemy.transform.GetChild(i).GetChild(4).GetChild(2).GetComponent<Text>().text = string.Format("{0:f2}", (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].Mp) + "/" + (float)m_units[int.Parse(BattleEnemy.transform.GetChild(i).gameObject.name)].m_mp;
            }

        }
    }

    /// <summary>
    /// Returns true when any entry of saveData.Skill has exactly this name. The scan has no early
    /// exit, and an empty list gives false.
    /// </summary>
    bool SkillCheck(string a)
    {
        bool can = false;
        for (int i = 0; i < saveData.Skill.Count; i++)
        {
            if (saveData.Skill[i].Name == a)
            {
                can = true;
            }
        }
        return can;
    }

    /// <summary>
    /// Same scan over saveData.Book: true on any exact name match, false on an empty list.
    /// </summary>
    bool BookCheck(string a)
    {
        bool can = false;
        for (int i = 0; i < saveData.Book.Count; i++)
        {
            if (saveData.Book[i].Name == a)
            {
                can = true;
            }
        }
        return can;
    }

    /// <summary>
    /// Collects a reward item name per drop for every unit from index 1 up, so the same name can
    /// appear more than once. It also changes save data as it runs: active bounties matching a
    /// unit's name gain a step, and two named opponents can grant a skill. Each unit gets
    /// independent rolls: one for materials when its NPC kind matches, one keyed on its name, and a
    /// 3% roll per matching item.
    /// </summary>
    List<string> BattleReward()
    {
        List<string> rewards = new List<string>();

        for (int i = 1; i < m_units.Count; i++)
        {
            for (int j = 0; j < saveData.Xuanshang.Count; j++)
            {
                // Each active bounty with the unit's name advances once per unit, so two units
                // sharing a name advance it twice.
                if (saveData.Xuanshang[j].State == "进行中" && m_units[i].m_name == saveData.Xuanshang[j].Name)
                {
                    saveData.Xuanshang[j].Step += 1;
                }
            }

            // One roll per unit decides the material drop, and the band's cumulative thresholds
            // pick at most one item. Example: at level 15, a roll of 0.45 falls between 0.4 and
            // 0.48 and gives the third item, while 0.6 gives nothing.
            float random = UnityEngine.Random.Range(0f, 1f);
            if (saveData.Npc[WhatNpc(m_units[i].m_name)].Kind == "敌人")
            {
                // Levels 0 to 10 drop something 40% of the time; a negative level matches no band.
                if (m_units[i].m_level >= 0 && m_units[i].m_level <= 10)
                {
                    if (random < 0.15f)
                    {
                        rewards.Add("劣质的布料");
                    }
                    else if (random < 0.3f)
                    {
                        rewards.Add("劣质的生铁");
                    }
                    else if (random < 0.35f)
                    {
                        rewards.Add("普通的布料");
                    }
                    else if (random < 0.4f)
                    {
                        rewards.Add("普通的生铁");
                    }
                }
                else if (m_units[i].m_level > 10 && m_units[i].m_level <= 20)
                {
                    if (random < 0.2f)
                    {
                        rewards.Add("劣质的布料");
                    }
                    else if (random < 0.4f)
                    {
                        rewards.Add("劣质的生铁");
                    }
                    else if (random < 0.48f)
                    {
                        rewards.Add("普通的布料");
                    }
                    else if (random < 0.56f)
                    {
                        rewards.Add("普通的生铁");
                    }
                }
                else if (m_units[i].m_level > 20 && m_units[i].m_level <= 30)
                {
                    // In this band the better materials take the low thresholds. The lowest tier
                    // fills 0.36 to 0.8, so 80% of rolls drop something.
                    if (random < 0.12f)
                    {
                        rewards.Add("普通的布料");
                    }
                    else if (random < 0.24f)
                    {
                        rewards.Add("普通的生铁");
                    }
                    else if (random < 0.3f)
                    {
                        rewards.Add("较好的布料");
                    }
                    else if (random < 0.36f)
                    {
                        rewards.Add("较好的生铁");
                    }
                    else if (random < 0.53f)
                    {
                        rewards.Add("劣质的布料");
                    }
                    else if (random < 0.8f)
                    {
                        rewards.Add("劣质的生铁");
                    }
                }
                else if (m_units[i].m_level > 30 && m_units[i].m_level <= 40)
                {
                    // 75% drop chance in total, with the top pair at one percentage point each.
                    if (random < 0.2f)
                    {
                        rewards.Add("普通的布料");
                    }
                    else if (random < 0.4f)
                    {
                        rewards.Add("普通的生铁");
                    }
                    else if (random < 0.5f)
                    {
                        rewards.Add("较好的布料");
                    }
                    else if (random < 0.6f)
                    {
                        rewards.Add("较好的生铁");
                    }
                    else if (random < 0.65f)
                    {
                        rewards.Add("高级的布料");
                    }
                    else if (random < 0.7f)
                    {
                        rewards.Add("高级的生铁");
                    }
                    else if (random < 0.715f)
                    {
                        rewards.Add("优质的布料");
                    }
                    else if (random < 0.73f)
                    {
                        rewards.Add("优质的生铁");
                    }
                    else if (random < 0.74f)
                    {
                        rewards.Add("完美的布料");
                    }
                    else if (random < 0.75f)
                    {
                        rewards.Add("完美的生铁");
                    }
                }
                else if (m_units[i].m_level > 40)
                {
                    // 89% drop chance in total for levels above 40.
                    if (random < 0.1f)
                    {
                        rewards.Add("普通的布料");
                    }
                    else if (random < 0.2f)
                    {
                        rewards.Add("普通的生铁");
                    }
                    else if (random < 0.35f)
                    {
                        rewards.Add("较好的布料");
                    }
                    else if (random < 0.5f)
                    {
                        rewards.Add("较好的生铁");
                    }
                    else if (random < 0.58f)
                    {
                        rewards.Add("高级的布料");
                    }
                    else if (random < 0.76f)
                    {
                        rewards.Add("高级的生铁");
                    }
                    else if (random < 0.8f)
                    {
                        rewards.Add("优质的布料");
                    }
                    else if (random < 0.84f)
                    {
                        rewards.Add("优质的生铁");
                    }
                    else if (random < 0.865f)
                    {
                        rewards.Add("完美的布料");
                    }
                    else if (random < 0.89f)
                    {
                        rewards.Add("完美的生铁");
                    }
                }
            }

            // A second, independent roll for drops tied to the unit's name. Where a case adds an
            // item unconditionally it is always given, and the roll only decides the extra.
            float specialrandom = UnityEngine.Random.Range(0f, 1f);
            switch (m_units[i].m_name)
            {
                case "幼年野猪":
                    if (specialrandom < 0.5f)
                    {
                        rewards.Add("野猪牙");
                    } else if (specialrandom < 0.51f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "成年野猪":
                    if (specialrandom < 0.8f)
                    {
                        rewards.Add("野猪牙");
                    }
                    else if (specialrandom < 0.85f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "野猪王":
                    rewards.Add("野猪牙");
                    if (specialrandom < 0.25f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "黑虎":
                    if (specialrandom < 0.15f)
                    {
                        rewards.Add("黑虎皮");
                    }
                    else if (specialrandom < 0.2f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "黑虎王":
                    rewards.Add("黑虎皮");
                    if (specialrandom < 0.3f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "强盗":
                    if (specialrandom < 0.05f)
                    {
                        rewards.Add("强盗令牌");
                    }
                    else if (specialrandom < 0.15f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "强盗王":
                    rewards.Add("强盗令牌");
                    if (specialrandom < 0.35f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "飞龙寨主":
                    if (specialrandom < 0.4f)
                    {
                        rewards.Add("货物");
                    }
                    break;
                case "仇语":
                    // The skill is granted only while the player lacks it, so the dialog and the
                    // gift happen once and later wins give nothing here.
                    if (!SkillCheck("独孤九剑"))
                    {
                        GongJuDialog("仇语", "不是吧，这么厉害？那送你本武功吧，下次别再打我啦。");
                        AddSkill("独孤九剑");
                    }
                    break;
                case "澜霞":
                    if (!SkillCheck("降龙十八掌"))
                    {
                        GongJuDialog("澜霞", "我擦，你作弊了吧？行行行，这本武功给你，下次别再作弊啦！");
                        AddSkill("降龙十八掌");
                    }
                    break;
            }

            // An item is a 3% drop when its name contains the marker and the name with the marker
            // removed equals this unit's m_name.
            for (int j = 0; j < gameData.Item.Count; j++)
            {
                if (gameData.Item[j].Name.Contains("挂机卡"))
                {
                    if (gameData.Item[j].Name.Replace("挂机卡", "") == m_units[i].m_name)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) < 0.03f) { rewards.Add(gameData.Item[j].Name); }
                    }
                }
            }
        }

        return rewards;
    }

    /// <summary>
    /// Shows one NPC line through Fungus. The speaker name goes to GongJu, the line goes into the
    /// flowchart's Name variable, and the broadcast message starts the blocks listening for it.
    /// Both values are set before the broadcast, so those blocks read them when they start.
    /// </summary>
    void GongJuDialog(string npc, string text)
    {
        GongJu.SetStandardText(npc);
        NextFlowChart.SetStringVariable("Name", text);
        Flowchart.BroadcastFungusMessage("闲聊家");
    }

    /// <summary>
    /// Uploads userother to the GameTable row whose username matches the current user. Find and
    /// update both report through callbacks. The update sits inside the find callback because it
    /// needs the row's objectId, and it uses only the first result. Either failure prints the
    /// reason and shows the same upload-failed notice; success shows nothing.
    /// </summary>
    void UpdateUserOther()
    {
        BmobQuery query1 = new BmobQuery();
        query1.WhereEqualTo("username", user.username);
        this.Bmob.Find<GameTable>("GameTable", query1, (resp1, exception1) =>
        {
            if (exception1 != null)
            {
                print("查询失败, 失败原因为： " + exception1.Message);
                InfoShow("数据上传失败！");
                return;
            }
            Bmob.Update("GameTable", resp1.results[0].objectId, userother, (resp2, exception2) =>
            {
                if (exception2 != null)
                {
                    print("修改失败, 失败原因为： " + exception2.Message);
                    InfoShow("数据上传失败！");
                    return;
                }
            });
        });
    }
}
