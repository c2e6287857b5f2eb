/*
 * Builds the NPC conversation menu and dispatches what the player picks. TalkAction checks the
 * NPC's Feeling and clears the old buttons. It then adds a chat option and the housing options,
 * followed by one button for each quest whose in-progress step matches and whose speaker is the
 * NPC being talked to. Each button stores routing codes in its GameObject name and in the name of
 * its second child. WhatDialog reads those codes back and either handles housing itself or
 * broadcasts a Fungus message built from them. Everything runs on the shared saveData, npcname,
 * SceneName and PanelDialogue, and the file also has inventory helpers and two paid actions,
 * resting and burning incense.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;
using System;
using LitJson;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the whole option list on each call and appends buttons as children of the list
    /// container in the order they are created: fixed options first, then whatever TalkDetail and
    /// MissionDetail add, then the quest lines grouped by region. Orange text marks the
    /// protagonist's own quest lines, green marks regional quests and blue marks side quests.
    /// </summary>
    public void TalkAction()
    {
        //好感度过低
        if (saveData.Npc[npcname].Feeling < -20)
        {
            // The test is strict: Feeling -20 can still talk, while -21 gets this message. The
            // panel is never opened and no buttons are built.
            InfoShow("好感度过低，不能对话！");
            return;
        }
        PanelDialogue.SetActive(true);
        // Unity's Destroy takes effect at the end of the frame, so childCount and the child
        // indices stay stable while this loop runs. Without the loop, buttons left over from the
        // previous NPC would pile up in the list.
        for (int i = 0; i < PanelDialogue.transform.GetChild(1).GetChild(0).childCount; i++)
        {
            Destroy(PanelDialogue.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);
        }
        //是人
        if (saveData.Npc[npcname].Kind != "物体")
        {
            // Every NPC whose Kind is not "物体" gets the chat option. CreateDialog gives it the
            // "-1" marker, so WhatDialog routes it to the NPC-specific broadcast.
            CreateDialog("闲聊");
            // Housing options need at least one owned house and an NPC whose name does not contain
            // "总管". NPCs with that in their name get no invite or cancel option.
            if (saveData.MyHouse.Count > 0 && saveData.Npc[npcname].Name.Contains("总管") == false)
            {
                bool check = true;
                // The current scene counts as the player's house when SceneName equals the Name of
                // any owned house. For example, with houses "A" and "B" and SceneName "B", the NPC
                // here is offered "取消入住"; anywhere else it is offered "邀请入住".
                for (int i = 0; i < saveData.MyHouse.Count; i++)
                {
                    if (saveData.MyHouse[i].Name == SceneName)
                    {
                        CreateDialog("取消入住");
                        check = false;
                    }
                }
                if (check)
                    CreateDialog("邀请入住");
            }
        }
        // These two calls run before any quest-step button is created, so anything they append
        // appears above the quest options.
        TalkDetail();
        MissionDetail();
        #region 主人公
        //初来乍到
        if (IsMissStepOnly("初来乍到", 0))
        {
            // The overload with numbers adds a button only when the current NPC's Name equals the
            // third argument. At step 1 of "初来乍到", for instance, the option appears only while
            // talking to 李小渔. Each chain uses else-if, and IsMissStepOnly matches one exact step
            // anyway, so a quest offers at most one line per NPC.
            CreateDialog(0, 0, "李游乐", "<color=orange>这位小哥，请问这里是哪啊？</color>");
        }
        else if (IsMissStepOnly("初来乍到", 1))
        {
            CreateDialog(0, 1, "李小渔", "<color=orange>小鱼，那3条鲅鱼……</color>");
        }
        else if (IsMissStepOnly("初来乍到", 2))
        {
            CreateDialog(0, 2, "老村长", "<color=orange>你就是村长吧，我想问你点事情……</color>");
        }
        //找医生看病真是件难事
        if (IsMissStepOnly("找医生看病真是件难事", 0))
        {
            CreateDialog(1, 0, "赤脚医生", "<color=orange>这位光着脚的大哥，你就是那位神医吧。</color>");
        }
        else if (IsMissStepOnly("找医生看病真是件难事", 1))
        {
            CreateDialog(1, 1, "赤脚医生", "<color=orange>关于当归……</color>");
        }
        else if (IsMissStepOnly("找医生看病真是件难事", 2))
        {
            CreateDialog(1, 2, "迎福客栈掌柜", "<color=orange>掌柜的，来几盘小菜和便饭……</color>");
        }
        //我想成为大侠
        if (IsMissStepOnly("我想成为大侠", 0))
        {
            CreateDialog(8, 0, "同福客栈掌柜", "<color=orange>掌柜的，城里最近有什么新鲜事吗……</color>");
        }
        //武当之路
        if (IsMissStepOnly("武当之路", 0))
        {
            CreateDialog(12, 0, "武当弟子", "<color=orange>你好，我想入武当为徒。</color>");
        }
        else if (IsMissStepOnly("武当之路", 1))
        {
            CreateDialog(12, 1, "俞岱岩", "<color=orange>师父好，我来向您请教武功了。</color>");
        }
        else if (IsMissStepOnly("武当之路", 2))
        {
            CreateDialog(12, 2, "俞岱岩", "<color=orange>师父，关于武当心法……</color>");
        }
        else if (IsMissStepOnly("武当之路", 3))
        {
            CreateDialog(12, 3, "俞岱岩", "<color=orange>师父，关于绵掌……</color>");
        }
        else if (IsMissStepOnly("武当之路", 4))
        {
            CreateDialog(12, 4, "俞岱岩", "<color=orange>师父，关于梯云纵……</color>");
        }
        else if (IsMissStepOnly("武当之路", 5))
        {
            CreateDialog(12, 5, "宋师叔", "<color=orange>师叔，我在江湖闯荡许久，您看……</color>");
        }
        else if (IsMissStepOnly("武当之路", 6) && saveData.Character.Fame >= 500)
        {
            CreateDialog(12, 6, "张师祖", "<color=orange>师祖，咱们派里的人都去哪了，怎么只剩下来几个守门的人？</color>");
        }
        //少林之路
        if (IsMissStepOnly("少林之路", 0))
        {
            CreateDialog(17, 0, "少林弟子", "<color=orange>你好，我想入少林为徒。</color>");
        }
        else if (IsMissStepOnly("少林之路", 1))
        {
            CreateDialog(17, 1, "玄渡", "<color=orange>师父，我来向您请教武功。</color>");
        }
        else if (IsMissStepOnly("少林之路", 2))
        {
            CreateDialog(17, 2, "玄渡", "<color=orange>关于少林心法……</color>");
        }
        else if (IsMissStepOnly("少林之路", 3))
        {
            CreateDialog(17, 3, "虚竹", "<color=orange>师兄，我来向您请教武功。</color>");
        }
        else if (IsMissStepOnly("少林之路", 4))
        {
            CreateDialog(17, 4, "火工和尚", "<color=orange>你好，我是新入门的外门弟子。</color>");
        }
        else if (IsMissStepOnly("少林之路", 5))
        {
            CreateDialog(17, 5, "虚竹", "<color=orange>关于韦陀掌……</color>");
        }
        else if (IsMissStepOnly("少林之路", 6))
        {
            CreateDialog(17, 6, "火工和尚", "<color=orange>关于扫地棍法……</color>");
        }
        else if (IsMissStepOnly("少林之路", 7))
        {
            CreateDialog(17, 7, "虚竹", "<color=orange>关于摩诃指……</color>");
        }
        else if (IsMissStepOnly("少林之路", 8))
        {
            CreateDialog(17, 8, "火工和尚", "<color=orange>关于太祖棒法……</color>");
        }
        else if (IsMissStepOnly("少林之路", 9))
        {
            CreateDialog(17, 9, "玄难", "<color=orange>师叔，我想报名少林铜人历练。</color>");
        }
        //华山之路
        if (IsMissStepOnly("华山之路", 0))
        {
            CreateDialog(18, 0, "华山弟子", "<color=orange>你好，我想入华山为徒。</color>");
        }
        //丐帮之路
        if (IsMissStepOnly("丐帮之路", 0))
        {
            CreateDialog(19, 0, "丐帮弟子", "<color=orange>在下听闻丐帮乃天下第一大帮，帮下弟子遍及五湖四海，特来加入丐帮。</color>");
        }
        else if (IsMissStepOnly("丐帮之路", 1))
        {
            CreateDialog(19, 1, "丐帮弟子", "<color=orange>关于下三滥心法……</color>");
        }
        else if (IsMissStepOnly("丐帮之路", 2))
        {
            CreateDialog(19, 2, "郭芙", "<color=orange>芙姐，关于夜叉棒法……</color>");
        }
        else if (IsMissStepOnly("丐帮之路", 3))
        {
            CreateDialog(19, 3, "洪七公", "<color=orange>（七公就在这里，该怎么办呢……）</color>");
        }
        else if (IsMissStepOnly("丐帮之路", 4))
        {
            CreateDialog(19, 4, "郭芙", "<color=orange>芙姐，我学会透骨打穴法了！</color>");
        }
        else if (IsMissStepOnly("丐帮之路", 5))
        {
            CreateDialog(19, 5, "郭大侠", "<color=orange>郭大侠，不知你有何事要和在下说？</color>");
        }
        else if (IsMissStepOnly("丐帮之路", 6))
        {
            CreateDialog(19, 6, "郭大侠", "<color=orange>郭大侠，关于帮里的委托……</color>");
        }
        //魔教之路
        if (IsMissStepOnly("魔教之路", 0))
        {
            CreateDialog(20, 0, "魔教弟子", "<color=orange>在下久闻神教大名，特来加入神教。</color>");
        }
        #endregion
        #region 平和村
        //小青风年
        if (IsMissStepOnly("小青风年", 0))
        {
            CreateDialog(2, 0, "李母", "<color=green>阿姨，有人托我给你一封信。</color>");
        }
        else if (IsMissStepOnly("小青风年", 1))
        {
            CreateDialog(2, 1, "老村长", "<color=green>村长，我回来了。</color>");
        }
        else if (IsMissStepOnly("小青风年", 2))
        {
            CreateDialog(2, 2, "小兵乙", "<color=green>听说你小时候喜欢偷拿别人东西？</color>");
        }
        else if (IsMissStepOnly("小青风年", 3))
        {
            CreateDialog(2, 3, "赌徒", "<color=green>（你来到赌场，发现赌徒和赌场老板起了争执。）</color>");
        }
        else if (IsMissStepOnly("小青风年", 4))
        {
            CreateDialog(2, 4, "李母", "<color=green>阿姨，玉簪我拿回来了。</color>");
        }
        else if (IsMissStepOnly("小青风年", 5))
        {
            CreateDialog(2, 5, "老村长", "<color=green>村长，我回来了……</color>");
        }
        //我就是管不住嘴
        if (IsMissStepOnly("我就是管不住嘴", 0))
        {
            CreateDialog(5, 0, "小轻儿", "<color=green>（这个小孩，看起来很调皮的样子……）</color>");
        }
        else if (IsMissStepOnly("我就是管不住嘴", 1))
        {
            CreateDialog(5, 1, "兰花", "<color=green>（你路过这里，发现兰花正在自言自语……）</color>");
        }
        else if (IsMissStepOnly("我就是管不住嘴", 2))
        {
            CreateDialog(5, 2, "刘大妈", "<color=green>大妈，我找到小偷了。</color>");
        }
        else if (IsMissStepOnly("我就是管不住嘴", 3))
        {
            CreateDialog(5, 3, "小轻儿", "<color=green>小轻儿，我有话要和你说。</color>");
        }
        //女人的心思
        if (IsMissStepOnly("女人的心思", 0))
        {
            CreateDialog(6, 0, "兰花", "<color=green>兰花姐，你别生气了。</color>");
        }
        //教训张冲
        if (IsMissStepOnly("教训张冲", 0))
        {
            CreateDialog(4, 0, "张冲", "<color=green>张冲，今天我来替天行道，替乡亲们教训下你这个为非作歹的恶霸！</color>");
        }
        #endregion
        #region 华山村
        //仪琳的求知欲
        if (IsMissStepOnly("仪琳有求", 0))
        {
            CreateDialog(9, 0, "仪琳", "<color=green>关于诗经……</color>");
        }
        else if (IsMissStepOnly("仪琳有求", 1))
        {
            CreateDialog(9, 1, "仪琳", "<color=green>关于洛神赋……</color>");
        }
        //复仇的烈焰
        if (IsMissStepOnly("复仇的烈焰", 0))
        {
            CreateDialog(10, 0, "余沧海", "<color=green>老贼，今天就要让你偿还你对林家犯下的罪孽！</color>");
        }
        // This is a separate if rather than else-if, but the result is the same: IsMissStepOnly
        // needs Step to equal exactly 1, so it cannot match together with step 0.
        if (IsMissStepOnly("复仇的烈焰", 1))
        {
            CreateDialog(10, 1, "林平之", "<color=green>林兄弟，你的仇我已经帮你报了！</color>");
        }
        #endregion
        #region 武当
        //人老心不老
        if (IsMissStepOnly("人老心不老", 0))
        {
            CreateDialog(11, 0, "书架", "<color=green>那老头说让我偷书，应该就是这了吧……</color>");
        }
        else if (IsMissStepOnly("人老心不老", 1))
        {
            CreateDialog(11, 1, "老顽童", "<color=green>你这老头，在这过得挺舒坦，却害我被白白揍了一顿！</color>");
        }
        #endregion
        #region 泉州
        //桥下何处遇秋风
        if (IsMissStepOnly("桥下何处遇秋风", 0))
        {
            CreateDialog(21, 0, "桥下秋风在", "<color=green>这位老兄，关于你要的西厢记……</color>");
        }
        else if (IsMissStepOnly("桥下何处遇秋风", 1))
        {
            CreateDialog(21, 1, "桥下秋风在", "<color=green>这位老兄，关于你要的金瓶梅……</color>");
        }
        else if (IsMissStepOnly("桥下何处遇秋风", 2))
        {
            CreateDialog(21, 2, "桥下秋风在", "<color=green>这位老兄，关于你要的黄书……</color>");
        }
        #endregion
        #region 白府
        //故人的消息
        if (IsMissStepOnly("故人的消息", 0))
        {
            CreateDialog(22, 0, "雕兄", "<color=green>雕兄，我带回来肉包子啦……</color>");
        }
        else if (IsMissStepOnly("故人的消息", 1))
        {
            CreateDialog(22, 1, "老管家", "<color=green>管家，你看看这箱子上的酒葫芦是你们山庄的标志吗？</color>");
        }
        else if (IsMissStepOnly("故人的消息", 2))
        {
            CreateDialog(22, 2, "少庄主", "<color=green>（少庄主醉醺醺地躺在地上）少庄主，少庄主？</color>");
        }
        else if (IsMissStepOnly("故人的消息", 3))
        {
            CreateDialog(22, 3, "强盗王", "<color=green>强盗王，就是你抢了别人的指环？</color>");
        }
        else if (IsMissStepOnly("故人的消息", 4))
        {
            CreateDialog(22, 4, "少庄主", "<color=green>（少庄主依旧醉醺醺地躺在地上）少庄主，醒一醒！</color>");
        }
        else if (IsMissStepOnly("故人的消息", 5))
        {
            CreateDialog(22, 5, "雕兄", "<color=green>雕兄，你看这是什么！</color>");
        }
        #endregion
        #region 襄阳城
        //金盆洗手
        if (IsMissStepOnly("金盆洗手", 0))
        {
            CreateDialog(23, 0, "左掌门", "<color=green>掌门，听说你有事要找在下？</color>");
        }
        else if (IsMissStepOnly("金盆洗手", 1))
        {
            CreateDialog(23, 1, "左掌门", "<color=green>掌门，听说你有事要找在下？</color>");
        }
        else if (IsMissStepOnly("金盆洗手", 2))
        {
            CreateDialog(23, 2, "左掌门", "<color=green>掌门，听说你有事要找在下？</color>");
        }
        else if (IsMissStepOnly("金盆洗手", 3))
        {
            CreateDialog(23, 3, "左掌门", "<color=green>掌门，听说你有事要找在下？</color>");
        }
        //保家卫国
        if (IsMissStepOnly("保家卫国", 0))
        {
            CreateDialog(25, 0, "小兵甲", "<color=green>我们来切磋一下……</color>");
        }
        else if (IsMissStepOnly("保家卫国", 1))
        {
            CreateDialog(25, 1, "小兵乙", "<color=green>我们来切磋一下……</color>");
        }
        else if (IsMissStepOnly("保家卫国", 2))
        {
            CreateDialog(25, 2, "百夫长", "<color=green>我们来切磋一下……</color>");
        }
        //王业不偏安
        if (IsMissStepOnly("王业不偏安", 0))
        {
            CreateDialog(26, 0, "百夫长", "<color=green>为百夫长解毒。</color>");
        }
        else if (IsMissStepOnly("王业不偏安", 1))
        {
            // Both shop NPCs get the same step. Only the one the player is talking to passes the
            // name test, and either button carries codes 26 and 1.
            CreateDialog(26, 1, "药铺老板", "<color=green>你们这最近有没有人买过砒霜？</color>");
            CreateDialog(26, 1, "回春堂老板", "<color=green>你们这最近有没有人买过砒霜？</color>");
        }
        else if (IsMissStepOnly("王业不偏安", 2))
        {
            CreateDialog(26, 2, "千夫长", "<color=green>千夫长，没想到你竟然是这样的人！</color>");
        }
        //扩充藏书
        if (IsMissStepOnly("扩充藏书", 0))
        {
            CreateDialog(34, 0, "玄寂", "<color=green>大师，我拿了些名著过来……</color>");
        }
        else if (IsMissStepOnly("扩充藏书", 1))
        {
            CreateDialog(34, 1, "玄寂", "<color=green>大师，我拿了些外国名著……</color>");
        }
        //地字通缉令
        if (IsMissStepOnly("地字通缉令", 0))
        {
            CreateDialog(27, 0, "捕快", "<color=green>捕快大哥，这最新的地字通缉令是什么情况？</color>");
        }
        else if (IsMissStepOnly("地字通缉令", 1))
        {
            CreateDialog(27, 1, "回春堂老板", "<color=green>老板，你能和我说说妙手神偷的事情吗？</color>");
        }
        else if (IsMissStepOnly("地字通缉令", 3))
        {
            CreateDialog(27, 3, "捕快", "<color=green>捕快大哥，关于妙手神偷……</color>");
        }
        //世间美味
        if (IsMissStepOnly("世间美味", 0))
        {
            CreateDialog(35, 0, "洪七公", "<color=green>七公，关于麻婆豆腐……</color>");
        }
        else if (IsMissStepOnly("世间美味", 1))
        {
            CreateDialog(35, 1, "洪七公", "<color=green>七公，关于叫花鸡……</color>");
        }
        else if (IsMissStepOnly("世间美味", 2))
        {
            CreateDialog(35, 2, "洪七公", "<color=green>七公，关于玉笛谁家听落梅……</color>");
        }
        //天上掉馅饼
        if (IsMissStepOnly("天上掉馅饼", 0))
        {
            CreateDialog(36, 0, "丐帮弟子", "<color=green>关于你让我开的彩票……</color>");
        }
        else if (IsMissStepOnly("天上掉馅饼", 1))
        {
            CreateDialog(36, 1, "韦郎君", "<color=green>喂，你们这里卖的彩票太坑了，根本开不出奖！</color>");
        }
        else if (IsMissStepOnly("天上掉馅饼", 2))
        {
            CreateDialog(36, 2, "百晓生", "<color=green>听说你对彩票很有研究，你能告诉我开彩票的秘诀是什么吗？</color>");
        }
        else if (IsMissStepOnly("天上掉馅饼", 3))
        {
            CreateDialog(36, 3, "丐帮弟子", "<color=green>我有话要和你说。</color>");
        }
        //相依为命
        if (IsMissStepOnly("相依为命", 0))
        {
            CreateDialog(37, 0, "小黑狗", "<color=green>这只狗看起来快不行了……</color>");
        }
        else if (IsMissStepOnly("相依为命", 1))
        {
            CreateDialog(37, 1, "小乞丐", "<color=green>小乞丐，你的狗已经被我治好啦！</color>");
        }
        //郭芙的心思
        if (IsMissStepOnly("郭芙的心思", 2))
        {
            CreateDialog(38, 2, "郭芙", "<color=green>芙姐，关于你说的那道菜……</color>");
        }
        #endregion
        #region 大理
        //寻找五毒
        if (IsMissStepOnly("寻找五毒", 0))
        {
            CreateDialog(45, 0, "紫儿", "<color=green>关于五毒……</color>");
        }
        //五毒传承
        if (IsMissStepOnly("五毒传承", 0))
        {
            CreateDialog(46, 0, "紫儿", "<color=green>紫儿小姐，关于五毒经……</color>");
        }
        else if (IsMissStepOnly("五毒传承", 1))
        {
            CreateDialog(46, 1, "紫儿", "<color=green>紫儿小姐，关于黑寡妇……</color>");
        }
        #endregion
        #region 福州
        //道士下山
        if (IsMissStepOnly("道士下山", 0))
        {
            CreateDialog(42, 0, "泰山派道士", "<color=green>你这道士，出来嫖还不给钱，今天我就要好好收拾你，还姑娘们一个清白！</color>");
        }
        else if (IsMissStepOnly("道士下山", 1))
        {
            CreateDialog(42, 1, "老鸨", "<color=green>老鸨，我有话和你说……</color>");
        }
        else if (IsMissStepOnly("道士下山", 2))
        {
            CreateDialog(42, 2, "老鸨", "<color=green>老鸨，欠你们钱的臭道士已经被我收拾了！</color>");
        }
        //稳赚不赔
        if (IsMissStepOnly("稳赚不赔", 0))
        {
            CreateDialog(48, 0, "田剥光", "<color=green>关于钱和令牌……</color>");
        }
        // These are independent ifs like the one above. The exact-step test still lets only one of
        // the three fire.
        if (IsMissStepOnly("稳赚不赔", 1))
        {
            CreateDialog(48, 1, "田剥光", "<color=green>关于千年人参……</color>");
        }
        if (IsMissStepOnly("稳赚不赔", 2))
        {
            CreateDialog(48, 2, "田剥光", "<color=green>关于千年灵芝……</color>");
        }
        #endregion
        #region 少林寺
        //达摩首座
        if (IsMissStepOnly("达摩首座", 0))
        {
            CreateDialog(50, 0, "少林弟子", "<color=green>挑战少林弟子</color>");
        }
        else if (IsMissStepOnly("达摩首座", 1))
        {
            CreateDialog(50, 1, "虚竹", "<color=green>挑战虚竹</color>");
        }
        else if (IsMissStepOnly("达摩首座", 2))
        {
            CreateDialog(50, 2, "火工和尚", "<color=green>挑战火工和尚</color>");
        }
        else if (IsMissStepOnly("达摩首座", 3))
        {
            CreateDialog(50, 3, "玄渡", "<color=green>挑战玄渡</color>");
        }
        else if (IsMissStepOnly("达摩首座", 4))
        {
            CreateDialog(50, 4, "玄寂", "<color=green>挑战玄寂</color>");
        }
        else if (IsMissStepOnly("达摩首座", 5))
        {
            CreateDialog(50, 5, "玄难", "<color=green>挑战玄难</color>");
        }
        //最好的伙伴
        if (IsMissStepOnly("最好的伙伴", 0))
        {
            CreateDialog(51, 0, "小黄狗", "<color=green>小黄，你要的骨头……</color>");
        }
        else if (IsMissStepOnly("最好的伙伴", 1))
        {
            CreateDialog(51, 1, "小黄狗", "<color=green>小黄，你要的骨头……</color>");
        }
        else if (IsMissStepOnly("最好的伙伴", 2))
        {
            CreateDialog(51, 2, "小黄狗", "<color=green>小黄，你要的骨头……</color>");
        }
        #endregion
        #region 支线任务
        //王猎户的请求
        if (IsMissStepOnly("王猎户的请求", 0))
        {
            CreateDialog(3, 0, "王猎户", "<color=blue>关于野猪牙……</color>");
        }
        //健忘症的猎人：一
        if (IsMissStepOnly("健忘症的猎人：一", 0))
        {
            CreateDialog(7, 0, "粗心的猎人", "<color=blue>关于货物……</color>");
        }
        //健忘症的猎人：二
        if (IsMissStepOnly("健忘症的猎人：二", 0))
        {
            CreateDialog(15, 0, "粗心的猎人", "<color=blue>关于黑虎皮……</color>");
        }
        //惩恶扬善：一
        if (IsMissStepOnly("惩恶扬善：一", 0))
        {
            CreateDialog(13, 0, "宋师叔", "<color=blue>关于强盗令牌……</color>");
        }
        //惩恶扬善：二
        if (IsMissStepOnly("惩恶扬善：二", 0))
        {
            CreateDialog(14, 0, "宋师叔", "<color=blue>师叔，关于你说的强盗令牌……</color>");
        }
        //鱼贩子
        if (IsMissStepOnly("鱼贩子", 0))
        {
            CreateDialog(39, 0, "同福客栈掌柜", "<color=blue>关于鲜鱼……</color>");
        }
        //收购皮毛
        if (IsMissStepOnly("收购皮毛", 0))
        {
            CreateDialog(40, 0, "杂货铺老板", "<color=blue>关于皮毛……</color>");
        }
        //收购药材
        if (IsMissStepOnly("收购药材", 0))
        {
            CreateDialog(41, 0, "回春堂老板", "<color=blue>关于药材……</color>");
        }
        //整理佛经
        if (IsMissStepOnly("整理佛经", 0))
        {
            CreateDialog(33, 0, "书架", "<color=blue>整理佛经……</color>");
        }
        else if (IsMissStepOnly("整理佛经", 1))
        {
            CreateDialog(33, 1, "玄寂", "<color=blue>大师，佛经已经整理的差不多了。</color>");
        }
        //铜人历练
        if (IsMissStepOnly("铜人历练", 0))
        {
            CreateDialog(49, 0, "玄难", "<color=blue>开始铜人历练。</color>");
        }
        #endregion
    }

    /// <summary>
    /// Returns true only when the mission entry chosen by WhatMission has the exact State "已完成".
    /// Any other state string counts as not complete.
    /// </summary>
    bool IsMissComplete(string a)
    {
        if (saveData.Mission[WhatMission(a)].State == "已完成")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An at-or-past test that ignores State. With step 2 it is true for Step 2, 3 and so on, and
    /// false for Step 0 or 1.
    /// </summary>
    bool IsMissStep(string name, int step)
    {
        if (saveData.Mission[WhatMission(name)].Step >= step)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs both the State "进行中" and an exact Step match. A mission that is no longer in progress
    /// returns false even if its Step still equals the value, so finished or unstarted quests offer
    /// no option here.
    /// </summary>
    bool IsMissStepOnly(string name, int step)
    {
        if (saveData.Mission[WhatMission(name)].State == "进行中")
        {
            if (saveData.Mission[WhatMission(name)].Step == step)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Builds a button for a non-quest option. The GameObject keeps the raw label as its name, and
    /// WhatDialog later uses that name as the command or message text.
    /// </summary>
    void CreateDialog(string a)
    {
        // The prefab is loaded from Resources on every call. The code expects a Text under child
        // 0, a child 1 whose name serves as the routing marker, and a Button component on the
        // root.
        GameObject prefab = (GameObject)Resources.Load("Dialogue", typeof(GameObject));
        GameObject option = Instantiate(prefab, PanelDialogue.transform.GetChild(1).GetChild(0));
        option.name = a;
        // Chat and any label containing "额外" get marker "-1", which sends them down the broadcast
        // path that appends the NPC name. Every other label gets "-2", which covers the housing
        // options and bare command broadcasts.
        if (a == "闲聊" || a.Contains("额外"))
        {
            option.transform.GetChild(1).gameObject.name = "-1";
        }
        else
        {
            option.transform.GetChild(1).gameObject.name = "-2";
        }
        if (a.Contains("额外"))
        {
            // Only the displayed text changes from here on. option.name already holds the label
            // that was passed in.
            a = ExtraDialog(a);
        }
        #region 敏感词
        // The whole label must match exactly: "睡觉" turns red, while a longer label that merely
        // contains it does not. Once a label is wrapped in color tags, no later entry can equal
        // it, so the tags are added at most once.
        string[] ggsss = {"兑换装备", "出售房产", "炼制五毒粉", "睡觉", "升级房产", "购置房产",
            "无尽擂台", "最近江湖上有什么传闻吗", "偷书", "钓鱼", "开启市场", "开启赌场",
            "兑换筹码", "采药", "我不想入少林了", "我不想入武当了", "木头人陪练（1次500金钱）",
            "学武功", "挂机", "查看悬赏", "打造", "炼药", "烹饪", "领取礼包", "休息", "烧香拜佛", "兑换武功秘籍"};
        for (int i = 0; i < ggsss.Length; i++)
        {
            if (a == ggsss[i])
            {
                a = "<color=red>" + a + "</color>";
            }
        }
        #endregion
        option.transform.GetChild(0).GetComponent<Text>().text = a;
        // The anonymous delegate captures this button object. On click, WhatDialog receives the
        // button itself and reads the name codes from it.
        option.GetComponent<Button>().onClick.AddListener(delegate { WhatDialog(option); });
    }

    /// <summary>
    /// The quest overload writes the mission number into the button name and the step into child
    /// 1's name. For example, (12, 3) gives "12" and "3". Nothing is created when the NPC's Name
    /// differs from the third argument.
    /// </summary>
    void CreateDialog(int s, int x, string a, string b)
    {
        if (saveData.Npc[npcname].Name == a)
        {
            GameObject prefab = (GameObject)Resources.Load("Dialogue", typeof(GameObject));
            GameObject option = Instantiate(prefab, PanelDialogue.transform.GetChild(1).GetChild(0));
            option.name = string.Empty + s;
            option.transform.GetChild(1).gameObject.name = string.Empty + x;
            if (b != null)
            {
                switch (b)
                {
                    // Three shorthand keys expand to stock blue lines. Any other string, the
                    // color-tagged quest lines included, is shown as passed.
                    case "帮忙":
                        b = "<color=blue>有什么需要帮忙的吗？</color>";
                        break;
                    case "人手":
                        b = "<color=blue>你们这缺不缺人手啊？</color>";
                        break;
                    case "干活":
                        b = "<color=blue>最近有什么活吗？</color>";
                        break;
                }
            }
            option.transform.GetChild(0).GetComponent<Text>().text = b;
            option.GetComponent<Button>().onClick.AddListener(delegate { WhatDialog(option); });
        }
    }

    void WhatDialog(GameObject a)
    {
        // The panel is hidden before dispatch, so every branch below closes the menu whether or
        // not anything else happens.
        PanelDialogue.SetActive(false);
        if (a.transform.GetChild(1).gameObject.name == "-1")
        {
            bool check = false;
            for (int i = 0; i < saveData.MyHouse.Count; i++)
            {
                if (SceneName == saveData.MyHouse[i].Name)
                {
                    check = true;
                }
            }
            if (check)
            {
                // In the player's own house, an NPC whose name contains "总管" answers directly
                // through GongJuDialog, and no Fungus message is sent.
                if (saveData.Npc[npcname].Name.Contains("总管"))
                {
                    GongJuDialog(saveData.Npc[npcname].Name, "主人，您有什么需要尽管和我说。");
                }
                else
                {
                    // Chat sends the option name followed by the NPC name, for example "闲聊" + NPC
                    // name. An extra line sends its untranslated option name, because option.name
                    // was set before ExtraDialog changed the text.
                    Fungus.Flowchart.BroadcastFungusMessage(a.name + saveData.Npc[npcname].Name);
                }
            }
            else
            {
                // Outside the player's houses, chat-type options always broadcast the option name
                // followed by the NPC name.
                Fungus.Flowchart.BroadcastFungusMessage(a.name + saveData.Npc[npcname].Name);
            }
        }
        else if (a.transform.GetChild(1).gameObject.name == "-2")
        {
            if (a.name == "邀请入住")
            {
                // Inviting needs Feeling of at least 100. At 100 the NPC agrees and PanelMove
                // opens; at 99 only the refusal message appears.
                if (saveData.Npc[npcname].Feeling >= 100)
                {
                    GongJuDialog(saveData.Npc[npcname].Name, "好啊，不过你的房子在哪呢？");
                    PanelMove.SetActive(true);
                }
                else
                {
                    InfoShow(saveData.Npc[npcname].Name + "没有理睬你的请求。");
                }
            }
            else if (a.name == "取消入住")
            {
                GongJuDialog(saveData.Npc[npcname].Name, "好，那我回去了。");
                // The NPC's reply is shown first, then HouseCancel runs.
                HouseCancel();
            }
            else
            {
                // Any other "-2" option broadcasts its plain label, such as "睡觉". The name holds
                // the label without the red color tags, so the message never includes markup.
                Fungus.Flowchart.BroadcastFungusMessage(a.name);
            }
        }
        else
        {
            // Quest buttons broadcast mission number, step and NPC name joined together. Mission
            // 12, step 3 while talking to 俞岱岩 gives "123俞岱岩".
            Fungus.Flowchart.BroadcastFungusMessage(a.name + a.transform.GetChild(1).gameObject.name + saveData.Npc[npcname].Name);
        }
    }

    /// <summary>
    /// Scans every entry without stopping early and returns true if any entry with this name has at
    /// least num items. Even num 0 returns false when no entry carries the name.
    /// </summary>
    bool ItemCheck(string name, int num)
    {
        bool check = false;
        for (int i = 0; i < saveData.Item.Count; i++)
        {
            if (saveData.Item[i].Name == name && saveData.Item[i].Num >= num)
            {
                check = true;
            }
        }
        return check;
    }

    /// <summary>
    /// Returns the Num of the last matching entry, or 0 when the name is absent. Duplicate entries
    /// are not added together.
    /// </summary>
    int ItemNum(string a)
    {
        int num = 0;
        for (int i = 0; i < saveData.Item.Count; i++)
        {
            if (saveData.Item[i].Name == a)
            {
                num = saveData.Item[i].Num;
            }
        }
        return num;
    }

    void RestCheck()
    {
        // Exactly 1000 money is enough.
        if (saveData.Character.Money >= 1000)
        {
            AddMoney(-1000);
            // Hp and Mp each rise by 30 percent of their own limit. With an Hplimit of 500, for
            // example, Hp gains 150. Money is deducted first, then 12 is passed to AddTime.
            saveData.Character.Hp += saveData.Character.Hplimit * 0.3f;
            saveData.Character.Mp += saveData.Character.Mplimit * 0.3f;
            AddTime(12);
            MessageShow("你在同福客栈睡了一觉");
            InfoShow("你休息好了");
        }
        else
        {
            InfoShow("金钱不足，无法休息！");
        }
    }

    void ShaoXiangCheck()
    {
        // The money check comes before the Good check, so any player with less than 5000 money
        // gets the shortage message, whatever their Good value.
        if (saveData.Character.Money >= 5000)
        {
            if (saveData.Character.Good >= 0)
            {
                // With Good at zero or above, only this message is shown; this branch changes
                // neither money nor Good.
                InfoShow("你的善恶是正值，不用洗去罪孽，但钱还是要招收的，阿弥陀佛~");
            }
            else
            {
                // With negative Good, the method calls AddGood(1) and then AddMoney(-5000).
                AddGood(1);
                AddMoney(-5000);
            }
        }
        else
        {
            InfoShow("金钱不足，无法洗去你的罪孽呢~");
        }
    }

    /// <summary>
    /// Exposes Fungus broadcasting as a public instance method that takes a single string, passed
    /// through unchanged.
    /// </summary>
    public void FungusMessage(string a)
    {
        Fungus.Flowchart.BroadcastFungusMessage(a);
    }
}
