/*
 * Handles the custom callbacks that Fungus story flowcharts make into GameManager, and the point
 * and fame exchange screens. The flowchart callbacks read the second variable of MainFlowChart or
 * NextFlowChart as a key, and for some of them the first variable as an integer amount. Each check
 * either broadcasts a Fungus message that starts the matching story block, or writes a result into
 * NextFlowChart's "Name" string variable for the flowchart to branch on. Many checks also take the
 * cost they test for, in items, money or fame, straight out of saveData. The exchange methods
 * build the equipment list from gameData, spend the player's online point balance in userother,
 * and trade reputation for books and skills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using Fungus;
using System.Security.Cryptography;

public partial class GameManager : MonoBehaviour
{
    #region Fungus

    /// <summary>
    /// Chooses its branch from whether MainFlowChart is running any block. If it is, the key comes
    /// from MainFlowChart and the result goes out as a broadcast message. If not, the key comes
    /// from NextFlowChart, and the result is either broadcast or written to NextFlowChart's "Name"
    /// variable. A key that no case matches does nothing.
    /// </summary>
    private void FlowEnd()
    {
        #region 跳转

        // MainFlowChart counts as the caller only while it still has an executing block, so this
        // callback has to run from inside a MainFlowChart block for these cases to be reached.
        if (MainFlowChart.HasExecutingBlocks())
        {
            // The key is the string form of the flowchart's second variable, by position in its
            // list. Reordering that flowchart's variables changes which value is read here.
            switch (MainFlowChart.Variables[1].ToString())
            {
                // Both opening endings place the player in "木屋" on day 1 at time 8. Only this one
                // also broadcasts the tutorial message.
                case "游戏开始结束":
                    MapConfim("木屋");
                    saveData.Day = 1;
                    saveData.Time = 8;
                    Flowchart.BroadcastFungusMessage("新手教程");
                    break;
                case "游戏跳过结束":
                    MapConfim("木屋");
                    saveData.Day = 1;
                    saveData.Time = 8;
                    break;
                // Only checks the count and does not take the fish away. "吃剩下的包子" below works the
                // same way.
                case "鲅鱼":
                    if (ItemCheck("鲅鱼", 3))
                    {
                        Flowchart.BroadcastFungusMessage("01李小渔集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("01李小渔不齐");
                    }
                    break;
                // The fee is taken only when Money is at least 1000, so a balance of exactly 1000
                // passes and leaves 0.
                case "赤脚医生交钱":
                    if (saveData.Character.Money >= 1000)
                    {
                        AddMoney(-1000);
                        Flowchart.BroadcastFungusMessage("10交钱集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("10交钱不齐");
                    }
                    break;
                // The item checks from here on share one pattern: broadcast the collected message
                // and remove the tested amount, or broadcast the not-collected message and change
                // nothing.
                case "当归":
                    if (ItemCheck("当归", 5))
                    {
                        Flowchart.BroadcastFungusMessage("11当归集齐");
                        AddItem("当归", -5);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("11当归不齐");
                    }
                    break;
                case "野猪牙":
                    if (ItemCheck("野猪牙", 10))
                    {
                        Flowchart.BroadcastFungusMessage("30野猪牙集齐");
                        AddItem("野猪牙", -10);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("30野猪牙不齐");
                    }
                    break;
                case "货物":
                    if (ItemCheck("货物", 6))
                    {
                        Flowchart.BroadcastFungusMessage("70货物集齐");
                        AddItem("货物", -6);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("70货物不齐");
                    }
                    break;
                case "吃剩下的包子":
                    if (ItemCheck("吃剩下的包子", 1))
                    {
                        Flowchart.BroadcastFungusMessage("50包子集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("50包子不齐");
                    }
                    break;
                case "诗经":
                    if (ItemCheck("诗经", 3))
                    {
                        Flowchart.BroadcastFungusMessage("90诗经集齐");
                        AddItem("诗经", -3);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("90诗经不齐");
                    }
                    break;
                case "洛神赋":
                    if (ItemCheck("洛神赋", 1))
                    {
                        Flowchart.BroadcastFungusMessage("91洛神赋集齐");
                        AddItem("洛神赋", -1);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("91洛神赋不齐");
                    }
                    break;
                // Branches on Smart alone, with 50 or more choosing the first message. Nothing is
                // spent either way.
                case "老顽童":
                    if (saveData.Character.Smart >= 50)
                    {
                        Flowchart.BroadcastFungusMessage("111空明拳");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("111双手互搏");
                    }
                    break;
                // Looks through the owned books for "葵花宝典". A match removes that entry, shows the
                // loss, and broadcasts "101辟邪剑谱". With no match, no message is sent at all.
                case "林平之":
                    for (int i = 0; i < saveData.Book.Count; i++)
                    {
                        if (saveData.Book[i].Name == "葵花宝典")
                        {
                            saveData.Book.RemoveAt(i);
                            InfoShow("失去葵花宝典");
                            Flowchart.BroadcastFungusMessage("101辟邪剑谱");
                        }
                    }
                    break;
                // Sets Hp directly to 1 whatever its current value, then reports it and broadcasts
                // the follow-up message.
                case "田剥光揍":
                    saveData.Character.Hp = 1;
                    InfoShow("你被揍得很惨，生命变成1……");
                    Flowchart.BroadcastFungusMessage("80揍");
                    break;
                // Good of 0 or more is enough to join. The School field changes only on the
                // success path.
                case "武当拜师":
                    if (saveData.Character.Good < 0)
                    {
                        Flowchart.BroadcastFungusMessage("120拜师不行");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("120拜师行");
                        saveData.Character.School = "武当";
                    }
                    break;
                // BookLevel and SkillLevel are true only for a book or skill the player owns at
                // its full level, so an unowned one takes the "没练好" branch.
                case "武当心法":
                    if (BookLevel("武当心法"))
                    {
                        Flowchart.BroadcastFungusMessage("122练好");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("122没练好");
                    }
                    break;
                case "绵掌":
                    if (SkillLevel("绵掌"))
                    {
                        Flowchart.BroadcastFungusMessage("123练好");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("123没练好");
                    }
                    break;
                case "梯云纵":
                    if (BookLevel("梯云纵"))
                    {
                        Flowchart.BroadcastFungusMessage("124练好");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("124没练好");
                    }
                    break;
                case "强盗令牌":
                    if (ItemCheck("强盗令牌", 6))
                    {
                        Flowchart.BroadcastFungusMessage("130集齐");
                        AddItem("强盗令牌", -6);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("130不齐");
                    }
                    break;
                // Fame is compared and never spent here. 200 or more passes.
                case "宋师叔":
                    if (saveData.Character.Fame >= 200)
                    {
                        Flowchart.BroadcastFungusMessage("125集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("125不齐");
                    }
                    break;
                // Uses the same item as "强盗令牌" but needs and removes 12 instead of 6.
                case "强盗令牌1":
                    if (ItemCheck("强盗令牌", 12))
                    {
                        Flowchart.BroadcastFungusMessage("140集齐");
                        AddItem("强盗令牌", -12);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("140不齐");
                    }
                    break;
                case "黑虎皮":
                    if (ItemCheck("黑虎皮", 10))
                    {
                        Flowchart.BroadcastFungusMessage("150集齐");
                        AddItem("黑虎皮", -10);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("150不齐");
                    }
                    break;
                case "西厢记":
                    if (ItemCheck("西厢记", 1))
                    {
                        Flowchart.BroadcastFungusMessage("210集齐");
                        AddItem("西厢记", -1);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("210不齐");
                    }
                    break;
                case "金瓶梅":
                    if (ItemCheck("金瓶梅", 1))
                    {
                        Flowchart.BroadcastFungusMessage("211集齐");
                        AddItem("金瓶梅", -1);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("211不齐");
                    }
                    break;
                case "黄书":
                    if (ItemCheck("黄书", 10))
                    {
                        Flowchart.BroadcastFungusMessage("212集齐");
                        AddItem("黄书", -10);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("212不齐");
                    }
                    break;
                case "酱肉包子":
                    if (ItemCheck("酱肉包子", 10))
                    {
                        Flowchart.BroadcastFungusMessage("220集齐");
                        AddItem("酱肉包子", -10);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("220不齐");
                    }
                    break;
            }

        }
        else
        {
            // Reached when MainFlowChart has nothing running, so the key is read from
            // NextFlowChart's second variable.
            switch (NextFlowChart.Variables[1].ToString())
            {
                // All five ingredients are checked first and removed only if every one is present.
                // A partial set costs nothing and sets "Name" to the failing value.
                case "炼制五毒粉":
                    if (ItemCheck("蟾蜍", 1) && ItemCheck("毒蛇", 1) && ItemCheck("蝎子", 1) && ItemCheck("蜈蚣", 1) && ItemCheck("黑寡妇", 1))
                    {
                        AddItem("蟾蜍", -1);
                        AddItem("蜈蚣", -1);
                        AddItem("毒蛇", -1);
                        AddItem("蝎子", -1);
                        AddItem("黑寡妇", -1);
                        // NextFlowChart is expected to read "Name" after this callback returns and
                        // branch on "检查可以" or "检查不行".
                        NextFlowChart.SetStringVariable("Name", "检查可以");
                    }
                    else
                    {
                        NextFlowChart.SetStringVariable("Name", "检查不行");
                    }
                    break;
                // Sets the school with no condition and sends no message or "Name" result.
                case "五毒教":
                    saveData.Character.School = "五毒";
                    break;
                case "五毒经":
                    if (BookLevel("五毒经"))
                    {
                        NextFlowChart.SetStringVariable("Name", "检查可以");
                    }
                    else
                    {
                        NextFlowChart.SetStringVariable("Name", "检查不行");
                    }
                    break;
                case "百夫长医术":
                    if (saveData.Character.Yi >= 45)
                    {
                        NextFlowChart.SetStringVariable("Name", "检查可以");
                    }
                    else
                    {
                        NextFlowChart.SetStringVariable("Name", "检查不行");
                    }
                    break;
                // Adds "妙手神偷" to the Content list of every map entry named "无量山洞". No message is
                // sent and "Name" is left unchanged.
                case "妙手神偷":
                    for (int i = 0; i < saveData.Map.Count; i++)
                    {
                        if (saveData.Map[i].Name == "无量山洞")
                        {
                            saveData.Map[i].Content.Add("妙手神偷"); 
                        }
                    }
                    break;
                // Mixed-item trades like this one test each item in turn with && and deduct all of
                // them only after every test has passed.
                case "鱼贩子":
                    if (ItemCheck("鲅鱼", 3) && ItemCheck("黄花鱼", 3) && ItemCheck("大马哈鱼", 3) && ItemCheck("鲳鱼", 2))
                    {
                        Flowchart.BroadcastFungusMessage("390集齐");
                        AddItem("鲅鱼", -3);
                        AddItem("黄花鱼", -3);
                        AddItem("大马哈鱼", -3);
                        AddItem("鲳鱼", -2);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("390不齐");
                    }
                    break;
                case "收购皮毛":
                    if (ItemCheck("黑虎皮", 6))
                    {
                        Flowchart.BroadcastFungusMessage("400集齐");
                        AddItem("黑虎皮", -6);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("400不齐");
                    }
                    break;
                case "收购药材":
                    if (ItemCheck("三七", 4) && ItemCheck("山药", 4) && ItemCheck("黄连", 4) && ItemCheck("枸杞", 3) && ItemCheck("当归", 3))
                    {
                        Flowchart.BroadcastFungusMessage("410集齐");
                        AddItem("三七", -4);
                        AddItem("山药", -4);
                        AddItem("黄连", -4);
                        AddItem("枸杞", -3); 
                        AddItem("当归", -3);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("410不齐");
                    }
                    break;
                case "国内名著":
                    if (ItemCheck("三国演义", 5) && ItemCheck("水浒传", 5) && ItemCheck("红楼梦", 5) && ItemCheck("西游记", 5) && ItemCheck("诗经", 1) && ItemCheck("论语", 1) && ItemCheck("洛神赋", 1))
                    {
                        Flowchart.BroadcastFungusMessage("340集齐");
                        AddItem("三国演义", -5);
                        AddItem("水浒传", -5);
                        AddItem("红楼梦", -5);
                        AddItem("西游记", -5);
                        AddItem("诗经", -1);
                        AddItem("论语", -1);
                        AddItem("洛神赋", -1);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("340不齐");
                    }
                    break;
                case "国外名著":
                    if (ItemCheck("白夜行", 1) && ItemCheck("海底两万里", 1) && ItemCheck("肖申克的救赎", 1))
                    {
                        Flowchart.BroadcastFungusMessage("341集齐");
                        AddItem("白夜行", -1);
                        AddItem("海底两万里", -1);
                        AddItem("肖申克的救赎", -1);
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("341不齐");
                    }
                    break;
                // Shows a 5-second progress display and starts SettleBook, whose wait has the same
                // length. The result arrives later from the coroutine and not from this call.
                case "整理佛经":
                    OnProcess("整理佛经中", 5f);
                    StartCoroutine(SettleBook());
                    break;
                case "丐帮拜师":
                    saveData.Character.School = "丐帮";
                    break;
                case "下三滥心法":
                    if (BookLevel("下三滥心法"))
                    {
                        Flowchart.BroadcastFungusMessage("191集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("191不齐");
                    }
                    break;
                case "夜叉棒法":
                    if (SkillLevel("夜叉棒法"))
                    {
                        Flowchart.BroadcastFungusMessage("192集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("192不齐");
                    }
                    break;
                // Needs both the "洪七公" feeling check at 50 and the finished "世间美味" mission.
                // Failing either one gives the "不行" message.
                case "七公有事":
                    if (FeelingCheck("洪七公", 50) && IsMissComplete("世间美味"))
                    {
                        Flowchart.BroadcastFungusMessage("193有事行");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("193有事不行");
                    }
                    break;
                case "七公偷溜":
                    if (saveData.Character.Speed > 60)
                    {
                        Flowchart.BroadcastFungusMessage("193偷溜行");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("193偷溜不行");
                    }
                    break;
                case "丐帮委托":
                    if (IsMissComplete("世间美味") && IsMissComplete("天上掉馅饼") && IsMissComplete("相依为命"))
                    {
                        Flowchart.BroadcastFungusMessage("196委托集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("196委托不齐");
                    }
                    break;
                // This test is strictly greater than 500000, unlike the >= money checks elsewhere,
                // so a balance of exactly 500000 fails.
                case "天上掉馅饼":
                    if (saveData.Character.Money > 500000)
                    {
                        AddMoney(-500000);
                        Flowchart.BroadcastFungusMessage("360集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("360不齐");
                    }
                    break;
                case "小黑狗医术":
                    if (saveData.Character.Yi >= 35)
                    {
                        Flowchart.BroadcastFungusMessage("370医好");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("370医不好");
                    }
                    break;
                case "小黑狗药":
                    if (ItemCheck("黄连解毒丸", 2))
                    {
                        AddItem("黄连解毒丸", -2);
                        Flowchart.BroadcastFungusMessage("370药好");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("370药不好");
                    }
                    break;
                // Needs Good of at least 10. Compare 武当, which accepts any Good of 0 or more.
                case "少林拜师":
                    if (saveData.Character.Good < 10)
                    {
                        Flowchart.BroadcastFungusMessage("170拜师不行");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("170拜师行");
                        saveData.Character.School = "少林";
                    }
                    break;
                case "少林心法":
                    if (BookLevel("少林心法"))
                    {
                        Flowchart.BroadcastFungusMessage("172集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("172不齐");
                    }
                    break;
                case "韦陀掌":
                    if (SkillLevel("韦陀掌"))
                    {
                        Flowchart.BroadcastFungusMessage("175集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("175不齐");
                    }
                    break;
                case "扫地棍法":
                    if (SkillLevel("扫地棍法"))
                    {
                        Flowchart.BroadcastFungusMessage("176集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("176不齐");
                    }
                    break;
                case "摩诃指":
                    if (SkillLevel("摩诃指"))
                    {
                        Flowchart.BroadcastFungusMessage("177集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("177不齐");
                    }
                    break;
                case "太祖棒法":
                    if (SkillLevel("太祖棒法"))
                    {
                        Flowchart.BroadcastFungusMessage("178集齐");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("178不齐");
                    }
                    break;
                // Checks only that the skill "拈花指" is learned, not its level, and writes the
                // result to "Name" instead of broadcasting.
                case "铜人拈花指":
                    if (SkillCheck("拈花指"))
                    {
                        NextFlowChart.SetStringVariable("Name", "检查可以");
                    }
                    else
                    {
                        NextFlowChart.SetStringVariable("Name", "检查不行");
                    }
                    break;
                case "铜人多罗叶指":
                    if (saveData.Character.Smart >= 80)
                    {
                        NextFlowChart.SetStringVariable("Name", "检查可以");
                    }
                    else
                    {
                        NextFlowChart.SetStringVariable("Name", "检查不行");
                    }
                    break;
                // Deducts the 50 only on success, and signals the result through "Name".
                case "铜人历练":
                    if (saveData.Character.Money >= 50)
                    {
                        AddMoney(-50);
                        NextFlowChart.SetStringVariable("Name", "检查可以");
                    }
                    else
                    {
                        NextFlowChart.SetStringVariable("Name", "检查不行");
                    }
                    break;
                // Smart below 60 refuses. 60 or more joins and sets School.
                case "华山拜师":
                    if (saveData.Character.Smart < 60)
                    {
                        Flowchart.BroadcastFungusMessage("180拜师不行");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("180拜师行");
                        saveData.Character.School = "华山";
                    }
                    break;
                // Reversed rule: joining needs Good of -20 or less, and any Good above -20
                // refuses.
                case "魔教拜师":
                    if (saveData.Character.Good > -20)
                    {
                        Flowchart.BroadcastFungusMessage("200拜师不行");
                    }
                    else
                    {
                        Flowchart.BroadcastFungusMessage("200拜师行");
                        saveData.Character.School = "魔教";
                    }
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// A generic item trade driven by NextFlowChart. Its second variable names the item and its
    /// first holds the count to test and remove. For example, ("当归", "3") removes three 当归 when the
    /// check passes and sets "Name" to "检查可以".
    /// </summary>
    private void FlowItemCheck()
    {
        // The count is parsed from the variable's string form, so a value that is not an integer
        // makes int.Parse throw before any result is written.
        if (ItemCheck(NextFlowChart.Variables[1].ToString(), int.Parse(NextFlowChart.Variables[0].ToString())))
        {
            AddItem(NextFlowChart.Variables[1].ToString(), -int.Parse(NextFlowChart.Variables[0].ToString()));
            NextFlowChart.SetStringVariable("Name", "检查可以");
        }
        else
        {
            NextFlowChart.SetStringVariable("Name", "检查不行");
        }
    }

    /// <summary>
    /// A generic payment driven by NextFlowChart's first variable. For example, with 200 and a
    /// balance of 250, the player pays 200, is left with 50, and "Name" is set to "检查可以". With a
    /// balance of 150 nothing changes.
    /// </summary>
    private void FlowMoneyCheck()
    {
        if (saveData.Character.Money >= int.Parse(NextFlowChart.Variables[0].ToString()))
        {
            AddMoney(-int.Parse(NextFlowChart.Variables[0].ToString()));
            NextFlowChart.SetStringVariable("Name", "检查可以");
        }
        else
        {
            NextFlowChart.SetStringVariable("Name", "检查不行");
        }
    }

    /// <summary>
    /// Counts sessions of sutra sorting in the fojingnum field, which persists between runs of this
    /// coroutine. Every tenth finished session resets the counter and advances the "整理佛经" mission
    /// by 1.
    /// </summary>
    IEnumerator SettleBook()
    {
        yield return new WaitForSeconds(5); //进度条等待时间设为5s
        fojingnum++; //每次计数添加一次
        // Worked example: after nine sessions fojingnum is 9. The tenth raises it to 10, passes
        // this test, and resets it to 0, so the next cycle again needs ten sessions.
        if (fojingnum >= 10)
        {
            fojingnum = 0;
            InfoShow("整理的差不多了……");
            MissionUpdate("整理佛经", 1);
        }
        else
        {
            InfoShow("还需要继续整理……");
        }
    }

    //判断武学等级是否满了
    bool SkillLevel(string a)
    {
        // Returns true if any entry with this name has Level equal to the length of its Needuse
        // array, so the array length is the maximum level. A skill the player does not own returns
        // false.
        bool isFull = false;
        for (int i = 0; i < saveData.Skill.Count; i++)
        {
            if (saveData.Skill[i].Name == a && saveData.Skill[i].Level == saveData.Skill[i].Needuse.Length)
            {
                isFull = true;
            }
        }
        return isFull;
    }

    //判断武学等级是否满了
    bool BookLevel(string a)
    {
        // Same rule as SkillLevel, applied to books, with the Use array length as the maximum
        // level.
        bool isFull = false;
        for (int i = 0; i < saveData.Book.Count; i++)
        {
            if (saveData.Book[i].Name == a && saveData.Book[i].Level == saveData.Book[i].Use.Length)
            {
                isFull = true;
            }
        }
        return isFull;
    }
    #endregion

    #region 别的
    /// <summary>
    /// Lowers Good by 1, then draws a random value to pick an outcome. About 20% of draws are
    /// caught, about 55% are the ordinary outcome, and the top 25% try for a book the player has
    /// not yet stolen.
    /// </summary>
    private void FlowSteal()
    {
        AddGood(-1);
        // Random.Range with two float arguments can return either end, so 0 falls in the caught
        // band and 1 falls in the last book band.
        float a = UnityEngine.Random.Range(0f, 1f);
        string stealbook = string.Empty;
        bool isDec = true;
        // Book bands: above 0.75 up to 0.775 gives "易筋经" (2.5%), up to 0.85 gives "拈花指" (7.5%), up
        // to 0.92 gives "金瓶梅" (7%), and the rest up to 1 gives "西厢记" (8%).
        if (a > 0.75f)
        {
            if (a > 0.75 && a <= 0.775f)
            {
                stealbook = "易筋经";
            }
            else if (a > 0.775 && a <= 0.85f)
            {
                stealbook = "拈花指";
            }
            else if (a > 0.85 && a <= 0.92f)
            {
                stealbook = "金瓶梅";
            }
            else
            {
                stealbook = "西厢记";
            }
            // isDec stays true only if the drawn book is not yet in StealBooks. Only a new book is
            // broadcast and recorded.
            for (int i = 0; i < saveData.StealBooks.Count; i++)
            {
                if (saveData.StealBooks[i] == stealbook)
                {
                    isDec = false;
                }
            }
            if (isDec)
            {
                Flowchart.BroadcastFungusMessage("顺书" + stealbook);
                saveData.StealBooks.Add(stealbook);
            }
            else
            {
                // Once four books are recorded, a repeated draw sends the hidden-outcome message.
                // This compares the count only and does not check which names are in the list.
                if (saveData.StealBooks.Count >= 4)
                {
                    Flowchart.BroadcastFungusMessage("顺书隐藏");
                }
                else
                {
                    // With fewer than four recorded, a repeated draw runs the whole method again.
                    // The retry lowers Good by another 1 and may land in the caught or ordinary
                    // band instead of a book.
                    FlowSteal();
                }
            }
        }
        else if (a < 0.2f)
        {
            Flowchart.BroadcastFungusMessage("顺书被抓");
        }
        else
        {
            Flowchart.BroadcastFungusMessage("顺书日常");
        }
    }

    /// <summary>
    /// Charges the listed price for the skill named in MainFlowChart's second variable and then
    /// teaches it. For example, "铁砂掌" needs 2000. A name not listed leaves money at 0, so the check
    /// passes and AddSkill runs with no charge.
    /// </summary>
    private void FlowLearn()
    {
        int money = 0;
        switch (MainFlowChart.Variables[1].ToString())
        {
            case "花拳绣腿":
                money = 500;
                break;
            case "铁砂掌":
                money = 2000;
                break;
            case "劈空掌":
                money = 5000;
                break;
            case "太祖长拳":
                money = 50000;
                break;
            case "松风剑法":
                money = 1200;
                break;
            case "八仙剑法":
                money = 10000;
                break;
            case "江湖棒法":
                money = 1000;
                break;
            case "中平枪法":
                money = 6500;
                break;
        }

        // On failure nothing is charged or learned, and only the shortage message is shown.
        if (saveData.Character.Money >= money)
        {
            AddMoney(-money);
            AddSkill(MainFlowChart.Variables[1].ToString());
        }
        else
        {
            InfoShow("金钱不足，无法学习！");
        }
    }
    #endregion

    #region 功能

    #region 积分兑换

    //打开兑换
    public void OpenDuiHuan()
    {
        // The list is built only for a logged-in player. Otherwise the panel stays hidden and a
        // message asks the player to log in.
        if (isLogin)
        {
            //显示
            PanelDuiHuan.SetActive(true);
            // Clears the old entries before rebuilding. Unity's Destroy takes effect at the end of
            // the frame, so childCount stays fixed during this loop.
            for (int i = 0; i < PanelDuiHuan.transform.GetChild(1).GetChild(0).childCount; i++)
            {
                Destroy(PanelDuiHuan.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
            }
            //判断有哪些装备
            for (int i = 0; i < gameData.Equip.Count; i++)
            {
                // Equipment is offered only above a level floor, and its price grows with each
                // level above that floor.
                int needpoint = 0;
                bool offered = false;
                // Weapons need level above 60 and cost 30 points per level above it, so a level 70
                // weapon costs 300.
                if (gameData.Equip[i].Kind == "武器")
                {
                    if (gameData.Equip[i].Level > 60)
                    {
                        offered = true;
                        needpoint = (gameData.Equip[i].Level - 60) * 30;
                    }
                }
                else
                {
                    // Other kinds need level above 50 and cost 15 points per level above it, so a
                    // level 60 piece costs 150.
                    if (gameData.Equip[i].Level > 50)
                    {
                        offered = true;
                        needpoint = (gameData.Equip[i].Level - 50) * 15;
                    }
                }
                if (offered)
                {
                    //实例化可兑换武器
                    GameObject a = (GameObject)Resources.Load("DuiHuan", typeof(GameObject));
                    // Each entry is a "DuiHuan" prefab placed under the panel's list container.
                    // Its first child shows the name, its second the price, and its third holds
                    // the button.
                    GameObject go = Instantiate(a, PanelDuiHuan.transform.GetChild(1).GetChild(0));
                    //设置封面
                    go.GetComponent<Image>().sprite = (Sprite)Resources.Load("Equip" + gameData.Equip[i].Name, typeof(Sprite));
                    //设置文字
                    go.transform.GetChild(0).GetComponent<Text>().text = gameData.Equip[i].Name;
                    go.transform.GetChild(1).GetComponent<Text>().text = needpoint + "点数";
                    //设置名字
                    go.transform.GetChild(0).gameObject.name = gameData.Equip[i].Name;
                    // The price is also stored as the second child's object name, and DuiHuanEquip
                    // reads it back from there. Renaming that object changes the price charged.
                    go.transform.GetChild(1).gameObject.name = string.Empty + needpoint;
                    //设置函数
                    go.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(delegate { DuiHuanEquip(go.gameObject); });
                }
            }
            //设置分数
            PanelDuiHuan.transform.GetChild(3).GetComponent<Text>().text = "装备点数：" + userother.point;
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }

    //兑换装备
    public void DuiHuanEquip(GameObject go)
    {
        // Runs only when IsNetworkReachability returns true. Otherwise the click does nothing and
        // shows no message.
        if (IsNetworkReachability())
        {
            // userother.point is kept as a string, so both sides are parsed. For example, a
            // balance of "500" against a price of "300" passes, and the balance is then saved as
            // "200".
            if (int.Parse(userother.point) >= int.Parse(go.transform.GetChild(1).gameObject.name))
            {
                // The point balance is lowered and sent through UpdateUserOther before the
                // equipment is granted.
                userother.point = string.Empty + (int.Parse(userother.point) - int.Parse(go.transform.GetChild(1).gameObject.name));
                UpdateUserOther();

                string level = string.Empty;
                // Picks the rarity of the item: below 0.3 takes Rarity[3] (30%), 0.3 up to 0.65
                // takes Rarity[4] (35%), and the rest takes Rarity[5] (35%).
                float a = UnityEngine.Random.Range(0f, 1f);
                if (a < 0.3f)
                {
                    level = Rarity[3];
                }
                else if (a >= 0.3f && a < 0.65f)
                {
                    level = Rarity[4];
                }
                else
                {
                    level = Rarity[5];
                }

                // The equipment name comes from the first child's object name, which OpenDuiHuan
                // set to gameData's equipment name.
                AddEquip(go.transform.GetChild(0).gameObject.name, level);
                //设置分数
                PanelDuiHuan.transform.GetChild(3).GetComponent<Text>().text = "装备点数：" + userother.point;
            }
            else
            {
                InfoShow("装备点数不足！");
            }
        }
    }

    #endregion

    #region 声望兑换

    //兑换秘籍
    public void DuiHuanBook(string a)
    {
        // An owned book is refused before any fame check, so fame is never spent on a duplicate.
        if (BookCheck(a))
        {
            InfoShow("你已拥有此秘籍，无须兑换！");
        }
        else
        {
            // Fame price of each book. A name not listed keeps a price of 0, so it is granted as
            // long as Fame is not negative.
            int fame = 0;
            switch (a)
            {
                case "强身健体术":
                    fame = 30;
                    break;
                case "千金方":
                    fame = 50;
                    break;
                case "含沙射影":
                    fame = 100;
                    break;
                case "饮血魔功":
                    fame = 250;
                    break;
                case "离合参商":
                    fame = 500;
                    break;
            }
            // Fame is lowered directly, then the book is added. For example, 120 Fame buying
            // "含沙射影" for 100 leaves 20.
            if (saveData.Character.Fame >= fame)
            {
                saveData.Character.Fame -= fame;
                AddBook(a);
            }
            else
            {
                InfoShow("声望不足！");
            }
        }
    }

    //兑换武学
    public void DuiHuanSkill(string a)
    {
        // Same flow as DuiHuanBook: a skill already learned is refused, otherwise its fame price
        // is paid and AddSkill runs.
        if (SkillCheck(a))
        {
            InfoShow("你已学会此武功，无须兑换！");
        }
        else
        {
            int fame = 0;
            switch (a)
            {
                case "华山剑法":
                    fame = 50;
                    break;
                case "五罗轻烟掌":
                    fame = 60;
                    break;
                case "八卦游龙掌":
                    fame = 70;
                    break;
                case "白虹掌力":
                    fame = 80;
                    break;
                case "大慈大悲千叶手":
                    fame = 150;
                    break;
                case "玄冥神掌":
                    fame = 200;
                    break;
                case "七弦无形剑":
                    fame = 150;
                    break;
                case "黯然销魂掌":
                    fame = 500;
                    break;
                case "金蛇剑法":
                    fame = 150;
                    break;
                case "参合指":
                    fame = 40;
                    break;
                case "鸳鸯连环腿":
                    fame = 100;
                    break;
                case "夏侯箭术":
                    fame = 20;
                    break;
                case "龟派气功":
                    fame = 1000;
                    break;
                case "化骨绵掌":
                    fame = 300;
                    break;
                case "打狗棒法":
                    fame = 3000;
                    break;
            }
            // An exact match is enough, so 3000 Fame buys "打狗棒法" and leaves 0. A name not listed
            // costs 0 fame.
            if (saveData.Character.Fame >= fame)
            {
                saveData.Character.Fame -= fame;
                AddSkill(a);
            }
            else
            {
                InfoShow("声望不足！");
            }
        }
    }
    #endregion

    #region Fungus自定义：战斗/胜利药品/失败药品
    /// <summary>
    /// Starts the battle whose number is the first variable of whichever flowchart is running,
    /// using the same main-or-next choice as FlowEnd. A non-integer value makes int.Parse throw.
    /// </summary>
    private void FlowBattle()
    {
        if (MainFlowChart.HasExecutingBlocks())
        {
            BattlePlot(int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            BattlePlot(int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    /// <summary>
    /// Grants an item from the running flowchart: its second variable is the name and its first the
    /// count. The count is passed through unchanged, so a negative count goes straight to AddItem.
    /// </summary>
    private void FlowItem()
    {
        if (MainFlowChart.HasExecutingBlocks())
        {
            AddItem(MainFlowChart.Variables[1].ToString(), int.Parse(MainFlowChart.Variables[0].ToString()));
        }
        else
        {
            AddItem(NextFlowChart.Variables[1].ToString(), int.Parse(NextFlowChart.Variables[0].ToString()));
        }
    }

    #endregion
    #endregion
}
