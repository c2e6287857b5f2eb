/*
 * Runs the game's small side activities on the partial GameManager: a three-round
 * rock-paper-scissors bet paid in chips, a pair-matching card game, fishing, a seven-day sign-in
 * reward track, voucher-paid treasure hunts and bought card draws. They share state kept in
 * GameManager fields (casinopoint, casinoturn, cardclosing, fishrate, order and others) and in the
 * persistent saveData, and they go through helpers of the class such as AddItem, AddMoney,
 * ItemNum, InfoShow, OnProcess and CreateReward. Every UI element is reached by fixed child
 * indices under panels such as PanelCasino, HerbCard, PanelFishing and PanelTreasure, so
 * reordering those hierarchies changes which objects are read and written. Timed steps (casting,
 * reeling, closing a card, revealing treasure) run as coroutines that set flags around a
 * WaitForSeconds.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Plays one hand of rock-paper-scissors for the bet in casinopoint, with a as the player's
    /// choice in Chinese. The dealer's hand is chosen by activating one of three child objects, and
    /// the outcome is then read back from which child is active. A match ends after three counted
    /// rounds, and only then are chips paid or taken.
    /// </summary>
    public void CasinoCaiQuan(string a)
    {
        //石头：0，剪刀：1，布：2
        if (casinopoint != 0)
        {
            // Hide all three dealer hands first so that exactly one is active after the random
            // pick below.
            for (int i = 0; i < 3; i++)
            {
                PanelCasino.transform.GetChild(1).GetChild(4).GetChild(i).gameObject.SetActive(false);
            }
            int x = 0;
            // Random.Range with int arguments excludes the maximum, so the dealer hand index is 0,
            // 1 or 2 (rock, scissors, paper, as in the comment above).
            PanelCasino.transform.GetChild(1).GetChild(4).GetChild(Random.Range(0, 3)).gameObject.SetActive(true);
            // x records the round result: 1 when the player wins, -1 when the dealer wins, 0 on a
            // draw; each player win also adds one to casinosuccess.
            if (a == "石头")
            {
                if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.activeInHierarchy)
                {
                    x = 0;
                }
                else if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.activeInHierarchy)
                {
                    x = 1;
                    casinosuccess++;
                }
                else
                {
                    x = -1;
                }
            }
            else if (a == "剪刀")
            {
                if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.activeInHierarchy)
                {
                    x = -1;
                }
                else if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.activeInHierarchy)
                {
                    x = 0;
                }
                else
                {
                    x = 1;
                    casinosuccess++;
                }
            }
            else if (a == "布")
            {
                if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(0).gameObject.activeInHierarchy)
                {
                    x = 1;
                    casinosuccess++;
                }
                else if (PanelCasino.transform.GetChild(1).GetChild(4).GetChild(1).gameObject.activeInHierarchy)
                {
                    x = -1;
                }
                else
                {
                    x = 0;
                }
            }
            // The first round always counts, even on a draw, and marks a match as started through
            // iscasino; later rounds count only when they are not a draw. Example: draw, win,
            // draw, loss gives casinoturn 1, 2, 2, 3.
            if (casinoturn == 0)
            {
                casinoturn++;
                iscasino = true;
            }
            else
            {
                if (x != 0)
                {
                    casinoturn++;
                }
            }
            // Writes the result of this single round to the result text; the match summary below
            // is appended to it.
            switch (x)
            {
                case 0:
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "平局！";
                    break;
                case 1:
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "你赢了！";
                    break;
                case -1:
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text = "庄家赢了！";
                    break;
            }
            // casinoturn above 2 means three counted rounds. Example: win, draw, win, loss gives
            // casinosuccess 2, so the player gains casinopoint * 2 chips; with 1 win out of 3,
            // casinopoint * 3 chips are removed.
            if (casinoturn > 2)
            {
                PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text += "\n3局结束，你赢了" + casinosuccess + "局";
                if (casinosuccess >= 2)
                {
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text += "\n你赢了！";
                    // The payout is in chips, not money. A winning bet of 4 adds 8 chips.
                    AddItem("筹码", casinopoint * 2);
                }
                else
                {
                    PanelCasino.transform.GetChild(1).GetChild(4).GetChild(3).GetComponent<Text>().text += "\n庄家赢了！";
                    // A loss removes three times the bet. This is why CasinoAdd, in casinokind 1,
                    // only allows a bet whose triple the player can cover.
                    AddItem("筹码", -casinopoint * 3);
                }
                // Called only once a match has ended, so the bet and round counters stay in place
                // between the rounds of one match.
                CasinoReset();
            }
        }
        else
        {
            InfoShow("你还没有下注！");
        }
    }

    //筹码下注
    public void CasinoAdd()
    {
        // saveData.SaveNum[0] counts bet increments and is stored with the save. Every accepted
        // increment adds one, and nothing here resets it.
        if (saveData.SaveNum[0] < 500)
        {
            // casinokind selects the coverage rule: kind 0 keeps the bet no larger than the chips
            // held, and kind 1 keeps three times the bet within the chips held.
            if (casinokind == 0)
            {
                // The check runs before the increment, so with 5 chips the bet can rise to 5 at
                // most.
                if (casinopoint < ItemNum("筹码"))
                {
                    casinopoint++;
                    saveData.SaveNum[0]++;
                }
                else
                {
                    InfoShow("筹码不足！");
                }
            }
            else if (casinokind == 1)
            {
                // Example: with 10 chips and a bet of 3, (3 + 1) * 3 = 12 exceeds 10, so the raise
                // is refused and the bet stays at 3.
                if ((casinopoint + 1) * 3 <= ItemNum("筹码"))
                {
                    casinopoint++;
                    saveData.SaveNum[0]++;
                }
                else
                {
                    InfoShow("筹码不足！");
                }
            }
        }
        else
        {
            InfoShow("每日最多只能下注500次！");
        }
        // The bet label is refreshed on every call, including refused ones.
        PanelCasino.transform.GetChild(1).GetChild(5).GetComponent<Text>().text = "下注：" + casinopoint;
    }

    private void CasinoExchange()
    {
        // With no chips there is nothing to convert, and the exchange is skipped with a message.
        if (ItemNum("筹码") == 0)
        {
            InfoShow("你没有筹码可以兑换！");
        }
        else
        {
            // Each chip is worth 1000 money. Money is added and the message is built before the
            // chips are removed, because ItemNum would read 0 afterwards.
            saveData.Character.Money += ItemNum("筹码") * 1000;
            InfoShow("兑换了" + ItemNum("筹码") * 1000 + "金钱");
            AddItem("筹码", -ItemNum("筹码"));
        }
    }

    #region Herb Enchantment

    /// <summary>
    /// Shows the card board and clears any cards and counters left from an earlier game.
    /// </summary>
    private void HerbOpenCard()
    {
        HerbCard.SetActive(true);
        HerbResetCard();
    }

    /// <summary>
    /// Resets the match count (cardresult) and cardtime, and removes every card object under the
    /// board's card container.
    /// </summary>
    private void HerbResetCard()
    {
        cardresult = 0;
        cardtime = 0;
        // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
        // inside this loop and every index stays valid.
        for (int i = 0; i < HerbCard.transform.GetChild(1).childCount; i++)
        {
            Destroy(HerbCard.transform.GetChild(1).GetChild(i).gameObject);
        }
    }
     
    /// <summary>
    /// Deals a new game of six face pairs. The argument picks the values of cardtime and cardaward:
    /// 0 gives 22 and 0, 1 gives 14 and 1, and any other value gives 11 and 2.
    /// </summary>
    public void HerbPlayCard(int s)
    {
        if (s == 0)
        {
            cardtime = 22;
            cardaward = 0;
        }
        else if (s == 1)
        {
            cardtime = 14;
            cardaward = 1;
        }
        else
        {
            cardtime = 11;
            cardaward = 2;
        }
        // Removes the old cards before dealing. Because destruction is deferred, the old cards are
        // still children during this frame and the new cards are appended after them.
        for (int i = 0; i < HerbCard.transform.GetChild(1).childCount; i++)
        {
            Destroy(HerbCard.transform.GetChild(1).GetChild(i).gameObject);
        }
        // Each face value from 0 to 5 appears exactly twice. HerbShowCard relies on this when it
        // treats two face-up cards with one name as a match.
        int[] faces = new int[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5 };
        faces = ShuffleArray(faces);
        for (int j = 0; j < faces.Length; j++)
        {
            GameObject cardObject = HerbCardBack;
            GameObject card = Instantiate(cardObject, HerbCard.transform.GetChild(1));
            // The card's name is its face value as text. HerbShowCard compares these names to find
            // pairs, and the sprite index is parsed back from the name.
            card.name = string.Empty + faces[j];
            card.transform.GetChild(0).GetComponent<Image>().sprite = cardsimage[int.Parse(card.name)];
            // Child 0 is the face image. Hiding it leaves the card face down, and its active state
            // is what HerbShowCard counts as an open card.
            card.transform.GetChild(0).gameObject.SetActive(false);
            // The lambda captures card, which is declared inside the loop body, so each button
            // flips its own card.
            card.gameObject.GetComponent<Button>().onClick.AddListener(() => { HerbShowCard(card.gameObject); });
        }
    }

    /// <summary>
    /// Flips a card. Clicks on a face that is already showing, or while a mismatched card is
    /// closing, are ignored. The evaluation below runs only when an even number of faces are up,
    /// which is when a second card has just been turned.
    /// </summary>
    private void HerbShowCard(GameObject a)
    {
        // activeInHierarchy on the face child is the card's open state.
        if (a.transform.GetChild(0).gameObject.activeInHierarchy || cardclosing)
        {
            return;
        }
        a.transform.GetChild(0).gameObject.SetActive(true);
        // Counts every face-up card, including cards from pairs already matched, which always add
        // an even number.
        int opened = 0;
        for (int k = 0; k < HerbCard.transform.GetChild(1).childCount; k++)
        {
            if (HerbCard.transform.GetChild(1).GetChild(k).GetChild(0).gameObject.activeInHierarchy)
            {
                opened++;
            }
        }
        // An odd count means this is the first card of an attempt, so there is nothing to compare
        // yet.
        if (opened % 2 != 0)
        {
            return;
        }
        // Counts face-up cards that share the clicked card's face value. Because each value occurs
        // twice and a clicked card cannot already be up, same reaches 2 only when its twin is
        // showing.
        int same = 0;
        bool win = false;
        for (int l = 0; l < HerbCard.transform.GetChild(1).childCount; l++)
        {
            if (HerbCard.transform.GetChild(1).GetChild(l).GetChild(0).gameObject.activeInHierarchy)
            {
                if (HerbCard.transform.GetChild(1).GetChild(l).gameObject.name == a.name)
                {
                    same++;
                    if (same == 2)
                    {
                        cardresult++;
                        win = true;
                    }
                }
            }
        }
        // On a mismatch only the card just clicked is turned back down. The other card of the
        // attempt stays up, so the next card turned is compared with it.
        if (!win)
        {
            StartCoroutine(CloseCard(a));
        }
    }

    /// <summary>
    /// Sets cardclosing during a 0.2 second pause so that clicks are ignored while the mismatched
    /// card is still visible, and then hides the card's face.
    /// </summary>
    private IEnumerator<WaitForSeconds> CloseCard(GameObject a)
    {
        cardclosing = true;
        yield return new WaitForSeconds(0.2f);
        cardclosing = false;
        a.transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns a Fisher-Yates shuffle of a copy, so the array passed in keeps its order.
    /// </summary>
    private int[] ShuffleArray(int[] numbers)
    {
        int[] array = numbers.Clone() as int[];
        for (int i = 0; i < array.Length; i++)
        {
            int tmp = array[i];
            // The integer Random.Range excludes its maximum, so r runs from i up to the last
            // index. Example: with 12 entries, step 11 can only pick r = 11.
            int r = Random.Range(i, array.Length);
            array[i] = array[r];
            array[r] = tmp;
        }
        return array;
    }
    #endregion

    #region Fishing
    /// <summary>
    /// Returns fishing to idle. fishrate 1 marks that no bite roll has happened since the cast, and
    /// FinishFish checks for exactly this value.
    /// </summary>
    private void FishReset()
    {
        isfishing = false;
        isfinishing = false;
        fishkind = -1;
        fishtime = 0;
        fishrate = 1;
    }

    /// <summary>
    /// Opens the fishing panel in a fresh idle state and replaces the log text with the opening
    /// line.
    /// </summary>
    private void OpenFish()
    {
        FishReset();
        PanelFishing.SetActive(true);
        PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = "你颤悠悠地把鱼饵挂在鱼钩上，开始了钓鱼。";
    }

    /// <summary>
    /// Casts the line. The guards prevent casting while the line is already out or while it is
    /// being reeled in, and the cast becomes active only after StartFishing's one second wait.
    /// </summary>
    public void StartFish()
    {
        if (isfishing)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>你已经下了杆！</color>";
        }
        else if (isfinishing)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>正在收杆！</color>";
        }
        else
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n开始下杆……";
            OnProcess("下杆中", 1);
            StartCoroutine(StartFishing());
        }
    }

    /// <summary>
    /// After one second, fishtime is reset and isfishing is set, which marks the line as out.
    /// </summary>
    private IEnumerator<WaitForSeconds> StartFishing()
    {
        yield return new WaitForSeconds(1);
        fishtime = 0;
        isfishing = true;
    }

    /// <summary>
    /// Rolls fishrate uniformly in 0 to 1 and logs a ripple message for its band. Lower values mean
    /// stronger ripples, and FinishFishing gives better catches for them: below 0.05, below 0.15,
    /// below 0.3, below 0.5, or no movement.
    /// </summary>
    private void Fishing()
    {
        fishrate = Random.Range(0f, 1f);
        if (fishrate < 0.05f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有剧烈波动……";
        }
        else if (fishrate < 0.15f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有较大波动……";
        }
        else if (fishrate < 0.3f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有轻微波动……";
        }
        else if (fishrate < 0.5f)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面有一丝波动……";
        }
        else
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n水面没有动静。";
        }
    }

    public void FinishFish()
    {
        if (!isfishing)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>你还没下杆！</color>";
        }
        else if (isfinishing)
        {
            PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=red>正在收杆！</color>";
        }
        else
        {
            // fishrate is still 1 when no ripple roll has happened since the cast, and reeling in
            // is then refused with a message.
            if (fishrate == 1)
            {
                PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n<color=blue>刚下杆就想收杆？小伙子你还是太年轻了！</color>";
            }
            else
            {
                PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n开始收杆……";
                OnProcess("收杆中", 1);
                StartCoroutine(FinishFishing());
            }
        }
    }

    /// <summary>
    /// Reels in. The flags are set before the one second wait, so StartFish and FinishFish refuse
    /// to act during it. The catch table is then chosen from the last fishrate band and a second
    /// roll, tmp.
    /// </summary>
    private IEnumerator<WaitForSeconds> FinishFishing()
    {
        isfishing = false;
        isfinishing = true;
        yield return new WaitForSeconds(1);
        isfishing = false;
        float tmp = Random.Range(0f, 1f);
        // Strongest ripple band: a 5% chance of fish index 9 or 10, 15% of 7 or 8, 30% of 5 or 6,
        // 35% of 3 or 4, and 15% of 0 to 2. This band never gives junk.
        if (fishrate < 0.05f)
        {
            if (tmp < 0.05f)
            {
                fishkind = Random.Range(9, 11);
            }
            else if (tmp < 0.2f)
            {
                // The upper bound is itself random (7 to 9). Unity's integer Random.Range returns
                // min when min equals max, so an inner roll of 7 gives 7, and an inner roll of 9
                // gives 7 or 8, which weights the result toward 7.
                fishkind = Random.Range(7, Random.Range(7, 10));
            }
            else if (tmp < 0.5f)
            {
                fishkind = Random.Range(5, 7);
            }
            else if (tmp < 0.85f)
            {
                fishkind = Random.Range(3, 5);
            }
            else
            {
                fishkind = Random.Range(0, 3);
            }
        }
        else if (fishrate < 0.15f)
        {
            if (tmp < 0.15f)
            {
                fishkind = Random.Range(7, Random.Range(7, 10));
            }
            else if (tmp < 0.45f)
            {
                fishkind = Random.Range(5, 7);
            }
            else if (tmp < 0.75f)
            {
                fishkind = Random.Range(3, 5);
            }
            else
            {
                fishkind = Random.Range(0, 3);
            }
        }
        else if (fishrate < 0.3f)
        {
            // From this band on, an index of -1 means no fish, and the junk table below is used
            // instead. Here that happens when tmp is 0.9 or more.
            if (tmp < 0.15f)
            {
                fishkind = Random.Range(5, 7);
            }
            else if (tmp < 0.4f)
            {
                fishkind = Random.Range(3, 5);
            }
            else if (tmp < 0.9f)
            {
                fishkind = Random.Range(0, 3);
            }
            else
            {
                fishkind = -1;
            }
        }
        else if (fishrate < 0.5f)
        {
            if (tmp < 0.2f)
            {
                fishkind = Random.Range(3, 5);
            }
            else if (tmp < 0.8f)
            {
                fishkind = Random.Range(0, 3);
            }
            else
            {
                fishkind = -1;
            }
        }
        else
        {
            // No ripple: only a 20% chance of a common fish (index 0 to 2), and otherwise the junk
            // table.
            if (tmp < 0.2f)
            {
                fishkind = Random.Range(0, 3);
            }
            else
            {
                fishkind = -1;
            }
        }
        string reward = string.Empty;
        if (fishkind == -1)
        {
            // rnd is one of 21 values from 0 to 20. Values 0 to 4 give an empty hook, 5 and 6 a
            // shoe, 7 to 9 three mishaps, 10 to 12 scrap money, 13 and 14 a purse, 15 and 16 wood,
            // 17 and 18 a flat bundle, 19 an empty chest, and 20 a full bundle.
            int rnd = Random.Range(0, 21);
            if (rnd < 5)
            {
                reward = "你的鱼钩上空无一物。";
            }
            else if (rnd < 7)
            {
                reward = "你钓上了一只破鞋。";
            }
            else if (rnd == 7)
            {
                reward = "目标力气很大，你使劲拉线，不想手上一滑，到手的目标逃走了，让你懊悔不已。";
            }
            else if (rnd == 8)
            {
                reward = "你使劲拉扯，却发现鱼钩被缠在了石头上，你费了好大劲才把它取下来。";
            }
            else if (rnd == 9)
            {
                reward = "一只螃蟹扎了你一下，你的手一松鱼竿落进了水中。";
            }
            else if (rnd < 13)
            {
                reward = "你钓上了一堆破铜烂铁，你卖给收破烂的换了一点钱。";
                // Scrap money is 5 to 14, since the integer maximum is excluded. The purse below
                // gives 3 to 19.
                AddMoney(Random.Range(5, 15));
            }
            else if (rnd < 15)
            {
                reward = "你钓上了一个小包，你打开小包，发现里面有几两碎银。";
                AddMoney(Random.Range(3, 20));
            }
            else if (rnd < 17)
            {
                reward = "你钓上了一截" + ciname("木头");
                AddItem("木头", 1);
            }
            else if (rnd < 19)
            {
                reward = "你钓上了一个" + ciname("瘪瘪的包裹");
                AddItem("瘪瘪的包裹", 1);
            }
            else if (rnd == 19)
            {
                reward = "你钓上了一个宝箱，你迫不及待地打开却发现里面只有沙子，shit！";
            }
            else
            {
                reward = "你钓上了一个" + ciname("鼓鼓的包裹");
                AddItem("鼓鼓的包裹", 1);
            }
        }
        else
        {
            // fishs is indexed by fishkind, which can reach 10 in the top band, so fishs needs at
            // least 11 entries.
            reward = "你钓到了" + ciname(fishs[fishkind]);
            AddItem(fishs[fishkind], 1);
        }
        PanelFishing.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text += "\n" + reward;
        // Returns to idle and sets fishrate back to 1, so the next cast must see a new ripple roll
        // before it can be reeled in.
        FishReset();
    }
    #endregion

    #region QianDao
    /// <summary>
    /// Rebuilds the seven sign-in buttons. Days already claimed come first, with the opened sprite
    /// and a claimed label; the rest show their reward text and a claim handler. Each button is
    /// named with its day index, which QianDaoReceive parses.
    /// </summary>
    public void QianDaoOpen()
    {
        for (int i = 0; i < PanelQianDao.transform.childCount; i++)
        {
            Destroy(PanelQianDao.transform.GetChild(i).gameObject);
        }
        // Claimed days get no click handler, so only unclaimed buttons react to clicks.
        for (int j = 0; j < saveData.Qiandaotimes; j++)
        {
            GameObject btnObject = (GameObject)Resources.Load("Btn", typeof(GameObject));
            GameObject day = Instantiate(btnObject, PanelQianDao.transform);
            day.name = string.Empty + j;
            day.GetComponent<Image>().sprite = (Sprite)Resources.Load("7Open", typeof(Sprite));
            day.transform.GetChild(0).GetComponent<Text>().text = "已领取";
        }
        for (int i = saveData.Qiandaotimes; i < 7; i++)
        {
            GameObject btnObject = (GameObject)Resources.Load("Btn", typeof(GameObject));
            GameObject day = Instantiate(btnObject, PanelQianDao.transform);
            day.name = string.Empty + i;
            day.GetComponent<Image>().sprite = (Sprite)Resources.Load("7Close", typeof(Sprite));
            string type = string.Empty;
            // This reward text mirrors the grants in QianDaoReward, and the two tables must be
            // changed together.
            switch (i)
            {
                case 0:
                    type = "金钱*1000，寻宝券*1，木头人挂机卡*2";
                    break;
                case 1:
                    type = "金钱*2000，寻宝券*1，野猪王挂机卡*2";
                    break;
                case 2:
                    type = "金钱*3000，寻宝券*2，黑虎王挂机卡*3";
                    break;
                case 3:
                    type = "金钱*4000，寻宝券*2，黑虎王挂机卡*4";
                    break;
                case 4:
                    type = "金钱*6000，寻宝券*3，强盗王挂机卡*3";
                    break;
                case 5:
                    type = "金钱*8000，寻宝券*3，飞龙寨主挂机卡*2";
                    break;
                case 6:
                    type = "金钱*10000，寻宝券*3，飞龙寨主挂机卡*4";
                    break;
            }
            day.transform.GetChild(0).GetComponent<Text>().text = string.Empty + type;
            // day is declared inside the loop body, so each handler passes its own button.
            day.GetComponent<Button>().onClick.AddListener(() => { QianDaoReceive(day.gameObject); });
        }
    }

    /// <summary>
    /// Compares only the calendar date and ignores the time of day. For example, 23:59 and 00:01 on
    /// the next day count as different days.
    /// </summary>
    private bool IsOneDay(System.DateTime t1, System.DateTime t2)
    {
        return t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day;
    }

    private void QianDaoReceive(GameObject a)
    {
        // A claim needs both conditions: the clicked day must be the next unclaimed index, and the
        // last claim must be on an earlier calendar date. Example: with Qiandaotimes 2 and the
        // last claim yesterday, day 2 pays out, while day 3 shows the not-yet message.
        if (int.Parse(a.name) == saveData.Qiandaotimes && !IsOneDay(System.DateTime.Now, saveData.Qiandao))
        {
            QianDaoReward(saveData.Qiandaotimes);
        }
        else
        {
            if (IsOneDay(System.DateTime.Now, saveData.Qiandao))
            {
                InfoShow("今日已签到！");
            }
            else
            {
                InfoShow("未到签到日期！");
            }
        }
    }

    private void QianDaoReward(int a)
    {
        // The claim date and count are recorded before the items are granted, and the panel is
        // then rebuilt, so the claimed button turns into a claimed entry.
        saveData.Qiandao = System.DateTime.Now;
        saveData.Qiandaotimes++;
        switch (a)
        {
            case 0:
                AddMoney(1000);
                AddItem("寻宝券", 1);
                AddItem("木头人挂机卡", 2);
                break;
            case 1:
                AddMoney(2000);
                AddItem("寻宝券", 1);
                AddItem("野猪王挂机卡", 2);
                break;
            case 2:
                AddMoney(3000);
                AddItem("寻宝券", 2);
                AddItem("黑虎王挂机卡", 3);
                break;
            case 3:
                AddMoney(4000);
                AddItem("寻宝券", 2);
                AddItem("黑虎王挂机卡", 4);
                break;
            case 4:
                AddMoney(6000);
                AddItem("寻宝券", 3);
                AddItem("强盗王挂机卡", 3);
                break;
            case 5:
                AddMoney(8000);
                AddItem("寻宝券", 3);
                AddItem("飞龙寨主挂机卡", 2);
                break;
            case 6:
                AddMoney(10000);
                AddItem("寻宝券", 3);
                AddItem("飞龙寨主挂机卡", 4);
                break;
        }
        QianDaoOpen();
    }
    #endregion

    #region Treasure
    /// <summary>
    /// Spends treasure vouchers by tier (3, 5 or 15 for tiers 0, 1 and 2), shows a progress bar
    /// through OnProcess and starts CreateTreasure with that tier's delay.
    /// </summary>
    public void BuyTreasure(int a)
    {
        int treasureprice = 0;
        switch (a)
        {
            case 0:
                treasureprice = 3;
                break;
            case 1:
                treasureprice = 5;
                break;
            case 2:
                treasureprice = 15;
                break;
        }
        // ItemCheck decides whether enough vouchers are held. They are removed before the hunt
        // starts.
        if (ItemCheck("寻宝券", treasureprice))
        {
            AddItem("寻宝券", -treasureprice);
            switch (a)
            {
                case 0:
                    OnProcess("初级寻宝中", 2);
                    StartCoroutine(CreateTreasure(a, 2));
                    break;
                case 1:
                    OnProcess("中级寻宝中", 3);
                    StartCoroutine(CreateTreasure(a, 2.9f));
                    break;
                case 2:
                    OnProcess("高级寻宝中", 4);
                    StartCoroutine(CreateTreasure(a, 3.8f));
                    break;
            }
        }
        else
        {
            InfoShow("寻宝券不足！");
        }
    }
    
    /// <summary>
    /// Builds the whole reward list for tier a at once and reveals the result panel only after time
    /// seconds. Tmp is pointed at the reward container, whose old entries are cleared first.
    /// </summary>
    private IEnumerator<WaitForSeconds> CreateTreasure(int a, float time)
    {
        Tmp = PanelTreasure.transform.GetChild(1).GetChild(2).GetChild(0).gameObject;
        for (int i = 0; i < Tmp.transform.childCount; i++)
        {
            Destroy(Tmp.transform.GetChild(i).gameObject);
        }
        int itemnum = 0;
        int equipnum = 0;
        // Money ranges exclude their integer maximum. Item counts use a random upper bound: tier 0
        // draws 3 to 5 items, tier 1 draws 5 to 7 and tier 2 draws 6 to 10. Equipment counts are 1
        // to 2, 2 to 4 and 4 to 6.
        switch (a)
        {
            case 0:
                CreateReward("金钱", string.Empty, string.Empty, Random.Range(500, 2000));
                itemnum = Random.Range(3, Random.Range(3, 7));
                equipnum = Random.Range(1, 3);
                break;
            case 1:
                CreateReward("金钱", string.Empty, string.Empty, Random.Range(2500, 8000));
                itemnum = Random.Range(5, Random.Range(6, 9));
                equipnum = Random.Range(2, 5);
                break;
            case 2:
                CreateReward("金钱", string.Empty, string.Empty, Random.Range(10000, 30000));
                itemnum = Random.Range(6, 11);
                equipnum = Random.Range(4, 7);
                break;
        }
        // Collects the indices of equipment within 10 levels of the character. Example: at level
        // 25, equipment of levels 15 to 35 qualifies. Every equipment reward is drawn from this
        // list.
        List<int> total = new List<int>();
        for (int i = 0; i < gameData.Equip.Count; i++)
        {
            if (gameData.Equip[i].Level - 10 <= saveData.Character.Level && saveData.Character.Level <= gameData.Equip[i].Level + 10)
            {
                total.Add(i);
            }
        }
        for (int i = 0; i < equipnum; i++)
        {
            float rnd = Random.Range(0f, 1f);
            string r = string.Empty;
            // Rarity odds per tier. Tier 0 gives Rarity[0] to [5] at 40, 35, 10, 7, 5 and 3
            // percent. Tier 1 gives 25, 30, 17, 12, 9 and 7 percent. Tier 2 never rolls [0] or [1]
            // and gives [2] to [5] at 30, 30, 25 and 15 percent.
            switch (a)
            {
                case 0:
                    if (rnd < 0.4f)
                    {
                        r = Rarity[0];
                    }
                    else if (0.4f <= rnd && rnd < 0.75f)
                    {
                        r = Rarity[1];
                    }
                    else if (0.75f <= rnd && rnd < 0.85f)
                    {
                        r = Rarity[2];
                    }
                    else if (0.85f <= rnd && rnd < 0.92f)
                    {
                        r = Rarity[3];
                    }
                    else if (0.92f <= rnd && rnd < 0.97f)
                    {
                        r = Rarity[4];
                    }
                    else
                    {
                        r = Rarity[5];
                    }
                    break;
                case 1:
                    if (rnd < 0.25f)
                    {
                        r = Rarity[0];
                    }
                    else if (0.25f <= rnd && rnd < 0.55f)
                    {
                        r = Rarity[1];
                    }
                    else if (0.55f <= rnd && rnd < 0.72f)
                    {
                        r = Rarity[2];
                    }
                    else if (0.72f <= rnd && rnd < 0.84f)
                    {
                        r = Rarity[3];
                    }
                    else if (0.84f <= rnd && rnd < 0.93f)
                    {
                        r = Rarity[4];
                    }
                    else
                    {
                        r = Rarity[5];
                    }
                    break;
                case 2:
                    if (rnd < 0.3f)
                    {
                        r = Rarity[2];
                    }
                    else if (0.3f <= rnd && rnd < 0.6f)
                    {
                        r = Rarity[3];
                    }
                    else if (0.6f <= rnd && rnd < 0.85f)
                    {
                        r = Rarity[4];
                    }
                    else
                    {
                        r = Rarity[5];
                    }
                    break;
            }
            CreateReward("装备", gameData.Equip[total[Random.Range(0, total.Count)]].Name, r, 0);
        }
        // Builds the item pool. Each tier starts with its own card, and then matching items from
        // gameData.Item are added by rarity key. A name listed more than once is drawn more often.
        List<string> items = new List<string>();
        string[] itemrarity = new string[] { };
        switch (a)
        {
            case 0:
                itemrarity = new string[] { "white", "lime", "cyan", "purple" };
                items.Add("挂机加速卡");
                break;
            case 1:
                itemrarity = new string[] { "lime", "cyan", "purple", "red" };
                items.Add("挂机完成卡");
                items.Add("改名卡");
                break;
            case 2:
                itemrarity = new string[] { "lime", "cyan", "purple", "red", "orange" };
                items.Add("改名卡");
                break;
        }
        for (int i = 0; i < gameData.Item.Count; i++)
        {
            for (int j = 0; j < itemrarity.Length; j++)
            {
                if (gameData.Item[i].Rarity == itemrarity[j])
                {
                    // Items whose name contains the idle-card word are limited in tiers 0 and 1:
                    // each joins only when its rarity is the fourth key of the list (purple for
                    // tier 0, red for tier 1), and then only with a 30% chance. Tier 2 adds every
                    // one that matches.
                    if (gameData.Item[i].Name.Contains("挂机"))
                    {
                        if (a == 0)
                        {
                            if(j == 3 && Random.Range(0f,1f) < 0.3f)
                            {
                                items.Add(gameData.Item[i].Name);
                            }
                        }
                        else if(a == 1)
                        {
                            if (j == 3 && Random.Range(0f, 1f) < 0.3f)
                            {
                                items.Add(gameData.Item[i].Name);
                            }
                        }
                        else
                        {
                            items.Add(gameData.Item[i].Name);
                        }
                    }
                    else if (gameData.Item[i].Kind == "丹药" || gameData.Item[i].Kind == "食物" || gameData.Item[i].Kind == "材料")
                    {
                        // Pills, food and materials join only when their rarity is not the first
                        // key of the tier's list, so tier 0 skips white ones and tiers 1 and 2
                        // skip lime ones.
                        if(j >= 1)
                        {
                            items.Add(gameData.Item[i].Name);
                        }
                    }
                }
            }
        }
        for (int i = 0; i < itemnum; i++)
        {
            // The quantity nests random bounds. For tier 0 the inner bound is 2 or 3, so the
            // quantity is 1 or 2. For tier 2 the inner bound is 2 to 5, so the quantity is 1 to 4.
            CreateReward("物品", items[Random.Range(0, items.Count)], string.Empty, Random.Range(1, Random.Range(Random.Range(2, 3 + a), Random.Range(4, 5 + a))));
        }
        // The rewards are already created when the wait starts. After the delay, child 1 of the
        // panel is hidden and children 2 and 3 are shown.
        yield return new WaitForSeconds(time);
        PanelTreasure.SetActive(true);
        PanelTreasure.transform.GetChild(1).gameObject.SetActive(false);
        PanelTreasure.transform.GetChild(2).gameObject.SetActive(true);
        PanelTreasure.transform.GetChild(3).gameObject.SetActive(true);
    }
    #endregion

    #region BuyCards
    /// <summary>
    /// Buys a card pack of kind a for a fixed price (5000 to 300000). A successful purchase stores
    /// the kind and opens the draw overlay with a card back showing.
    /// </summary>
    public void BuyCards(int a)
    {
        int count = 0;
        switch (a)
        {
            case 0:
                count = 5000;
                break;
            case 1:
                count = 25000;
                break;
            case 2:
                count = 150000;
                break;
            case 3:
                count = 10000;
                break;
            case 4:
                count = 50000;
                break;
            case 5:
                count = 300000;
                break;
        }
        if (saveData.Character.Money >= count)
        {
            AddMoney(-count);
            cardkind = a;
            // order counts the draws still left after the current one. Starting at 4 gives five
            // draws per purchase: NextCards shows a new back while order is 4, 3, 2 and 1, and
            // closes the overlay when it is 0.
            order = 4;
            Total.SetActive(true);
            RandomCardBack.SetActive(true);
            InfoShow("购买成功！");
        }
        else
        {
            InfoShow("金钱不足！");
        }
    }

    /// <summary>
    /// Reveals the current card. An equipment card is created only for kinds 0 to 5, and with other
    /// values the card face is shown without one.
    /// </summary>
    public void RandomCards()
    {
        if (cardkind < 6)
        {
            CreateEquipment(cardkind);
        }
        RandomCardBack.SetActive(false);
        RandomCard.SetActive(true);
    }

    /// <summary>
    /// Advances after a reveal: another card back while draws remain, otherwise the overlay is
    /// hidden.
    /// </summary>
    public void NextCards()
    {
        RandomCard.SetActive(false);
        if (order > 0)
        {
            order--;
            RandomCardBack.SetActive(true);
        }
        else
        {
            Total.SetActive(false);
        }
    }

    /// <summary>
    /// Tints the revealed card by rarity key. Purple maps to magenta and orange to yellow, and an
    /// unknown key leaves the current tint unchanged.
    /// </summary>
    private void CardColor(string a)
    {
        switch (a)
        {
            case "white":
                RandomCard.GetComponent<Image>().color = Color.white;
                break;
            case "lime":
                RandomCard.GetComponent<Image>().color = Color.green;
                break;
            case "cyan":
                RandomCard.GetComponent<Image>().color = Color.cyan;
                break;
            case "purple":
                RandomCard.GetComponent<Image>().color = Color.magenta;
                break;
            case "red":
                RandomCard.GetComponent<Image>().color = Color.red;
                break;
            case "orange":
                RandomCard.GetComponent<Image>().color = Color.yellow;
                break;
        }
    }

    /// <summary>
    /// Returns the Chinese rarity name wrapped in a rich-text color tag for the same keys used in
    /// the item rarity lists, or an empty string for any other key.
    /// </summary>
    private string ChRarity(string a)
    {
        string b = string.Empty;
        switch (a)
        {
            case "white":
                b = "<color=white>普通</color>";
                break;
            case "lime":
                b = "<color=lime>优秀</color>";
                break;
            case "cyan":
                b = "<color=cyan>精英</color>";
                break;
            case "purple":
                b = "<color=purple>稀有</color>";
                break;
            case "red":
                b = "<color=red>史诗</color>";
                break;
            case "orange":
                b = "<color=orange>传说</color>";
                break;
        }
        return b;
    }
    #endregion
}
