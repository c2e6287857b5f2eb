/*
 * Sets up the game's central MonoBehaviour: it restores two simplified-mode toggles from
 * PlayerPrefs, connects to the Bmob backend and, after a delay, checks whether this device or
 * address has reached its account limit. Logged-in players reach server features through it: a
 * leaderboard, a chat room, uploading a local save file and opening the trade panel. Every server
 * entry point except sending a chat message first checks isLogin and otherwise shows a login
 * prompt. Bmob replies arrive in callbacks that fill UI panels by fixed child indices, so those
 * panel hierarchies must keep their layout. A scan of installed Android packages shows a message
 * and starts WaitQuit when a listed memory editor or auto clicker is present.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using cn.bmob.api;
using cn.bmob.io;
using cn.bmob.tools;
using cn.bmob.http;
using cn.bmob.response;
using cn.bmob.exception;
using LitJson;
using Fungus;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Net.NetworkInformation;

public partial class GameManager : MonoBehaviour
{
    private float gameversion=0.38f;
    private int versionnumber = 100;
    /// <summary>
    /// Taken from MainCamera in Start; every server call in this class goes through it, so none of
    /// them may run before Start has assigned it.
    /// </summary>
    private BmobUnity Bmob;

    private GameUser user = new GameUser();
    /// <summary>
    /// Shared query object, replaced with a new BmobQuery before each use in CheckDeviceLimit and
    /// BmobChart, so a sort order set for one chart does not carry over to the next query.
    /// </summary>
    private BmobQuery query = new BmobQuery();
    public GameObject MainCamera;
    public Toggle SkillToggle;
    public Toggle BattleToggle;
    #region 服务器
    //用户相关
    public InputField accinput;
    public InputField passinput;
    public InputField emailinput;
    public InputField userinput;

    //排行榜
    public GameObject PanelChart;
    public GameObject PanelLogin;
    public GameObject PanelUser;
    //聊天
    public GameObject PanelChat;
    public InputField chatinput;
    /// <summary>
    /// Seconds since the last chat send. BmobChatConfim compares it with chatlimit and resets it to
    /// 0 after a send.
    /// </summary>
    private float chattime;
    public float chatlimit;
    /// <summary>
    /// Maximum number of chat messages fetched and drawn by BmobChatUpdate.
    /// </summary>
    public int chatline;
    public float chatupdatelimit;
    //交易
    public GameObject PanelTrade;
    //公告
    public GameObject PanelNotice;
    //副本赛事
    public GameObject PanelBaoku;
    public GameObject PanelFuben;
    private int isfuben = -1;
    /// <summary>
    /// Read by BmobTradeOpen for its wulin value. This class creates it at construction and, in the
    /// code here, only reads it afterwards.
    /// </summary>
    private GameTable userother = new GameTable();
    //登陆
    private bool isLogin;
    #endregion

    #region 基础
    public static GameManager Instance;
    private string path;

    public GameObject Dialog1;
    public GameObject Dialog2;
    public GameObject Dialog3;
    private bool canad = true;
    private int adlimit = 4;
    private bool isad;
    public Text ADNum1;
    public Text ADNum2;
    public GameObject PanelAbout;
    public Text AboutText;
    public GameObject PanelSave;
    public InputField SaveInput;
    private string loadname;
    private string startname;
    private string startprofile;
    public GameObject PanelLiBao;
    public InputField Libaoinput;
    public GameObject PanelTest;
    public GameObject SceneContent;

    private string savekey = "YOUR_SAVE_KEY_32_CHARACTERS_HERE";

    //NPC描述面板
    public GameObject PanelNpcDescription;
    //互动面板
    public GameObject PanelInterect;
    private int npcname;
    private bool isStory;
    //房屋
    public GameObject PanelHouse;
    public GameObject PanelMove;
    public Dropdown HousePlace;
    public InputField HouseName;
    public InputField MoveName;
    //史诗化开始
    public GameObject ProgressBar;
    public GameObject ShowCard;
    //对话相关
    public Flowchart MainFlowChart;
    public Flowchart NextFlowChart;
    public Fungus.Character m_player;
    //奖励
    public GameObject PanelReward;
    public GameObject PanelMask;
    public Button RewardItem;
    public Button RewardMoney;
    public Button RewardGood;
    public Button RewardFame;
    public Button RewardFeeling;
    public Button RewardExp;

    public GameObject PanelDialogue;
    public GameObject PanelUis;
    private string interectname;
    /// <summary>
    /// Thirteen stat slots held as ObscuredInt from the Anti-Cheat Toolkit, which keeps each value
    /// encoded in memory rather than as a plain int.
    /// </summary>
    private ObscuredInt[] startstats = new ObscuredInt[13];
    #endregion

    private static Dictionary<string, int> battleitemcases;
    private static Dictionary<string, int> extradialogcases;

    #region 字库

    private string[] herbs = { "三七", "山药", "黄连", "当归", "枸杞", "蟾蜍", "蜈蚣", "毒蛇", "蝎子", "黑寡妇" };
    private string[] fishs = { "鲅鱼", "扇贝", "海胆", "黄花鱼", "大马哈鱼", "鲳鱼", "章鱼哥", "大龙虾", "金龙鱼", "海参", "鲍鱼" };
    /// <summary>
    /// Six colour names ordered from the lowest rarity tier to the highest.
    /// </summary>
    private string[] Rarity = { "white", "lime", "cyan", "purple", "red", "orange" };
    #endregion

    #region 集中指定公共参数
    public GameData gameData = new GameData();

    public SaveData saveData = new SaveData();

    #region 全局变量
    #endregion
    #endregion

    #region 奇遇道具安排
    public GameObject Box;
    private List<string> trades = new List<string> { };
    private int tradeindex;
    public Slider tradeslider;
    public Text tradenum;
    public Text tradeprice;
    private int giftnum;
    protected int battletimes = 0;
    protected int fojingnum = 0;
    public Fungus.Character GongJu;
    private string SceneName;
    #endregion

    #region 欢乐场
    //换取珍稀道具
    public GameObject PanelDuiHuan;
    //武林擂台
    public GameObject PanelArena;
    public Text Arenatext;
    private bool isArena;
    List<BattleUnit> arenas = new List<BattleUnit>();
    //闲云野鹤
    public GameObject PanelGuaji;
    private int guajiindex;
    //配药
    public GameObject PanelMake;
    public GameObject PanelMedicine;
    public GameObject PanelCook;
    public Dropdown MakeLevel;
    public Dropdown MakeKind;
    public Dropdown MakeLevel1;
    public Dropdown MakeKind1;
    public Dropdown MedicineKind;
    public Dropdown CookKind;
    public Text MakeUse;
    public Text MakeUse1;
    public Text MedicineUse;
    public Text CookUse;
    private int makelevel;
    private string makekind;
    List<int> menums = new List<int>();
    List<string> menames = new List<string>();
    List<int> conums = new List<int>();
    List<string> conames = new List<string>();
    //赌场
    public GameObject PanelCasino;
    private int casinopoint;
    private int casinokind;
    private int casinoturn;
    private int casinosuccess;
    private bool iscasino;
    //采药
    public GameObject HerbCard;
    public GameObject HerbCardBack;
    public Sprite[] cardsimage;
    private int cardresult;
    private float cardtime;
    private int cardaward;
    private bool cardclosing;
    public Text CardTime;
    private Transform cardtrans;
    //垂钓
    public GameObject PanelFishing;
    private int fishkind;
    private float fishrate;
    private bool isfishing;
    private bool isfinishing;
    private float fishtime;
    //签到
    public GameObject PanelQianDao;
    private int cardkind;
    private int choose;
    private int order;
    public GameObject Total;
    public GameObject RandomCard;
    public GameObject RandomCardBack;
    public Text cardname;
    public Image cardimage;
    //偷盗
    public GameObject PanelTreasure;
    #endregion

    private int[] seed;
    private int _addlength;
    private double _score;
    private int[] _inherent;
    private double[] _inherentnum;
    private int[] _addition;
    private double[] _addnum;

    #region 战斗
    private List<BattleUnit> m_units = new List<BattleUnit>();
    private List<string> enemys = new List<string>();
    private List<GameObject> whatunit = new List<GameObject>();
    public GameObject BattleTurn;
    public GameObject BattlePlayer;
    public GameObject BattleEnemy;
    public GameObject BattleTarget;
    public GameObject BattleMessage;
    public GameObject BattleEnd;
    private GameObject BattleTmp;
    private List<float> turnx;
    private BattleState battlestate;
    public GameObject PanelEnd;
    public GameObject PanelBuis;
    private int unitnow;
    private int[] target;
    private int targetnum;
    private bool isPause;
    private int isPlot;
    private bool candie;
    private int issuccess;
    private int isfail;
    private List<string> battlemessage;
    /// <summary>
    /// Seven positive buff keys, the same count as badbuff below.
    /// </summary>
    private string[] goodbuff = new string[] { "cure", "work", "store", "hard", "accurate", "invisible", "speedy" };
    private string[] badbuff = new string[] { "bleed", "poison", "dizzy", "weak", "fragile", "confuse", "slow" };
    private string[] hpitem = new string[] { "小还丹", "金疮药", "三黄宝蜡丸", "天香断续胶", "九转彤云丹", "六味帝皇丸", "九花玉露丸", "十全大补丸", "黑玉断续膏", "生生造化丹", "天王保命丹" };
    private string[] mpitem = new string[] { "", "", "", "", "", "", "", "", "", "" };
    private BattleItem[] hpmed;
    private BattleItem[] mpmed;
    private BattleItem[] spmed;
    private bool ispeilian;
    private string actionnow;
    private int skillmp;
    private int skilllevel;
    private bool iswudu;
    #endregion

    #region 描述装备
    public GameObject PanelDescription;
    public GameObject PanelCompare;
    public GameObject PanelBookDescription;
    public GameObject PanelSkillDescription;
    #endregion

    #region 全部面板
    public GameObject PanelEvery;
    public GameObject PanelStart;
    public GameObject PanelLoad;
    public GameObject PanelSell;
    public GameObject PanelCharacter;
    public GameObject PanelItem;
    public GameObject PanelEquip;
    public GameObject PanelBook;
    public GameObject PanelSkill;
    public GameObject PanelMission;
    //交易面板
    public GameObject PanelMarket;
    public GameObject PanelBattle;

    public GameObject[] Characters;
    public GameObject[] Items;
    public GameObject[] Equips;
    public GameObject[] Books;
    public GameObject[] Skills;
    public GameObject[] Missions;
    //交易物品空面板
    public GameObject MarketGoods;
    //背包物品空面板
    public GameObject DepotGoods;
    private GameObject Tmp;
    public string MapName;
    public string presentpanel;
    private int goodsindex;
    private int sellindex;
    public Dropdown equipsellrarity;
    public Dropdown equipselllevel;
    #endregion
    public GameObject PanelGaiMing;
    public InputField GaiMingText;
    //商贩信誉
    public GameObject PanelLetter;
    public GameObject PanelXuanShang;
    public GameObject PanelXuanShangDetail;
    public GameObject PanelQuit;
    public Text MoneyText;

    #region 服务器
    private float chatupdate;
    //单设备账号数量是否被限制
    private bool bmobblock;
    #endregion
    private float cheatchecktime;
    public GameObject PanelCheck;
    private bool ischeat;
    private float networkchecktime;
    private float tradeswitchtime;

    /// <summary>
    /// Reads the installed package list through Unity's Java bridge, which works only on an Android
    /// device. The calls go from UnityPlayer.currentActivity to its PackageManager and then
    /// getInstalledPackages with flag 0.
    /// </summary>
    private void CheckCheatApps()
    {
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject packm = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        //获取系统的应用列表
        AndroidJavaObject infos = packm.Call<AndroidJavaObject>("getInstalledPackages", 0);

        int appcount = infos.Call<int>("size");

        // Breaks on the first matching package, so each scan shows at most one message and starts
        // WaitQuit only once.
        for (int i = 0; i < appcount; i++)
        {
            AndroidJavaObject info = infos.Call<AndroidJavaObject>("get", i);

            string name = info.Get<string>("packageName");

            // Each group of package names has its own message. A name must equal a listed entry
            // exactly, so a package that only contains a listed name does not match.
            if (name.CompareTo("com.iowayd.asdcas") == 0 || name.CompareTo("com.iplay.assistant") == 0)
            {
                OpenCheck("检测到GG修改器");
                StartCoroutine(WaitQuit());
                break;
            }

            if (name.CompareTo("com.zhangkongapp.joke.bamenshenqi") == 0 || name.CompareTo("cn.mc.sq") == 0)
            {
                OpenCheck("检测到八门神器");
                StartCoroutine(WaitQuit());
                break;
            }

            if (name.CompareTo("com.muzhiwan.gamehelper.memorymanager") == 0)
            {
                OpenCheck("检测到游戏修改器");
                StartCoroutine(WaitQuit());
                break;
            }

            if (name.CompareTo("com.zmngame.woodpecker") == 0)
            {
                OpenCheck("检测到啄木鸟游戏修改器");
                StartCoroutine(WaitQuit());
                break;
            }

            if (name.CompareTo("com.lizixiugqi.app") == 0)
            {
                OpenCheck("检测到栗子游戏修改器");
                StartCoroutine(WaitQuit());
                break;
            }

            if (name.CompareTo("com.dianjiqi") == 0 || name.CompareTo("simplehat.clicker") == 0 || name.CompareTo("com.zidongdianji") == 0 || name.CompareTo("com.beikenet.diandian") == 0 || name.CompareTo("com.yuanlue.auto_clicker") == 0)
            {
                OpenCheck("检测到点击器");
                StartCoroutine(WaitQuit());
                break;
            }
        }
    }
    // Use this for initialization
    void Start()
    {
        // A missing key and a stored 0 both leave the toggle off. Any other stored value turns it
        // on, which matches the 1 or 0 written by ChangeSimpleSkill.
        if(PlayerPrefs.HasKey("simpleskill"))
        {
            if(PlayerPrefs.GetInt("simpleskill")==0)
            {
                SkillToggle.isOn = false;
            }
            else
            {
                SkillToggle.isOn = true;
            }
        }
        else
        {
            SkillToggle.isOn = false;
        }

        // Same rule as above, for simplebattle and BattleToggle.
        if (PlayerPrefs.HasKey("simplebattle"))
        {
            if (PlayerPrefs.GetInt("simplebattle") == 0)
            {
                BattleToggle.isOn = false;
            }
            else
            {
                BattleToggle.isOn = true;
            }
        }
        else
        {
            BattleToggle.isOn = false;
        }

        #region 服务器
        BmobDebug.Register(print);
        // Must be assigned before any Bmob method in this class runs, since all of them use this
        // field.
        Bmob = MainCamera.GetComponent<BmobUnity>();
        BmobDebug.Register((msg) =>
        {
            Debug.Log(msg);
        });
        // The device-limit check runs as a coroutine, so Start returns without waiting for it.
        StartCoroutine(CheckDeviceLimit());
        #endregion
    }

    /// <summary>
    /// Sends the query five seconds after Start. The answer arrives later in the callback, so
    /// bmobblock stays false at least until then.
    /// </summary>
    private IEnumerator CheckDeviceLimit()
    {
        yield return new WaitForSeconds(5);
        query = new BmobQuery();
        // No filter is set, so the result is the LimitTable rows the server returns, and the loop
        // below checks every one of them against this device.
        Bmob.Find<LimitTable>("LimitTable", query, (resp, exception) =>
        {
            if (exception != null)
            {
                print("查询失败, 失败原因为： " + exception.Message);
            }
            else
            {
                
                //实现数据信息
                List<LimitTable> views = resp.results;

                for (int i = 0; i < views.Count; i++)
                {
                    //获取了全部的数据信息
                    if (views[i].Identity == SystemInfo.deviceUniqueIdentifier || views[i].Account == GetIP())
                    {
                        
                        // Times is stored as text and parsed here; a count above 3 blocks. For
                        // example, "4" sets bmobblock but "3" does not. A Times value that is not
                        // an integer makes int.Parse throw inside the callback.
                        if(int.Parse(views[i].Times)>3)
                        {
                            bmobblock = true;
                        }
                    }
                }
            }
        });
    }
    /// <summary>
    /// Returns the first IPv4 unicast address of the first interface, in enumeration order, that
    /// reports IPv4 support. This is the address of a local network interface, and the method
    /// returns null when no interface has one.
    /// </summary>
    private string GetIP()
    {
        NetworkInterface[] netCards = NetworkInterface.GetAllNetworkInterfaces();
        foreach (NetworkInterface netCard in netCards)
        {
            if (netCard.Supports(NetworkInterfaceComponent.IPv4))
            {
                UnicastIPAddressInformationCollection ips = netCard.GetIPProperties().UnicastAddresses;
                if (ips.Count > 0)
                {
                    foreach (UnicastIPAddressInformation ip in ips)
                    {
                        // InterNetwork skips the IPv6 entries that the same interface may list
                        // before its IPv4 address.
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            Debug.Log(ip.Address.ToString());
                            return ip.Address.ToString();
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Stores the toggle state as 1 or 0 under simpleskill, which Start reads back on the next
    /// launch.
    /// </summary>
    public void ChangeSimpleSkill()
    {
        if (SkillToggle.isOn)
        {
            PlayerPrefs.SetInt("simpleskill", 1);
        }
        else
        {
            PlayerPrefs.SetInt("simpleskill", 0);
        }
    }

    /// <summary>
    /// Stores the toggle state as 1 or 0 under simplebattle, which Start reads back on the next
    /// launch.
    /// </summary>
    public void ChangeSimpleBattle()
    {
        if (BattleToggle.isOn)
        {
            PlayerPrefs.SetInt("simplebattle", 1);
        }
        else
        {
            PlayerPrefs.SetInt("simplebattle", 0);
        }
    }

    /// <summary>
    /// Fills eight text children under PanelUser's fourth child, so the panel must keep that
    /// layout. The values come from the user object as it is currently held, not from a new server
    /// query.
    /// </summary>
    public void BmobMyUser()
    {
        if (isLogin)
        {
            PanelUser.SetActive(true);
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(0).GetComponent<Text>().text = "账户名（用于登录和聊天）：\n" + user.username;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(1).GetComponent<Text>().text = "邮箱（用于重置密码）：\n" + user.email;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(2).GetComponent<Text>().text = "姓名（用于排行榜）：\n" + user.name;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(3).GetComponent<Text>().text = "金钱：" + user.money;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(4).GetComponent<Text>().text = "秘籍数量：" + user.booknum;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(5).GetComponent<Text>().text = "武功数量：" + user.skillnum;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(6).GetComponent<Text>().text = "战力：" + user.zhanli;
            PanelUser.transform.GetChild(3).GetChild(0).GetChild(7).GetComponent<Text>().text = "擂台获胜数：" + user.leitai;
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }

    /// <summary>
    /// The argument chooses the column to sort in descending order. An unrecognised value leaves
    /// the query unsorted; the callback then writes nothing for the returned rows but still fills
    /// the empty rows.
    /// </summary>
    public void BmobChart(string a)
    {
        if (isLogin)
        {
            OpenCheck("获取数据中……");

            query = new BmobQuery();
            switch (a)
            {
                case "money":
                    query.OrderByDescending("money");
                    break;
                case "book":
                    query.OrderByDescending("booknum");
                    break;
                case "skill":
                    query.OrderByDescending("skillnum");
                    break;
                case "zhanli":
                    query.OrderByDescending("zhanli");
                    break;
                case "leitai":
                    query.OrderByDescending("leitai");
                    break;
            }
            // 150 results match the 150 text rows the callback writes to, so the chart content
            // must have at least 150 children.
            query.Limit(150);
            Bmob.Find<GameUser>("_User", query, (resp, exception) =>
            {
                if (exception != null)
                {
                    print("查询失败, 失败原因为： " + exception.Message);
                }
                else
                {
                    //实现数据信息
                    List<GameUser> users = resp.results;

                    PanelChart.SetActive(true);
                    // Row i shows rank i+1, the player's name and the value of the sorted column.
                    for (int i = 0; i < users.Count; i++)
                    {
                        //获取了全部的数据信息
                        switch (a)
                        {
                            case "money":
                                PanelChart.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = (i + 1) + " " + users[i].name + " 金钱：" + users[i].money;
                                break;
                            case "book":
                                PanelChart.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = (i + 1) + " " + users[i].name + " 学会秘籍数：" + users[i].booknum;
                                break;
                            case "skill":
                                PanelChart.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = (i + 1) + " " + users[i].name + " 学会武功数：" + users[i].skillnum;
                                break;
                            case "zhanli":
                                PanelChart.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = (i + 1) + " " + users[i].name + " 战力：" + users[i].zhanli;
                                break;
                            case "leitai":
                                PanelChart.transform.GetChild(2).GetChild(0).GetChild(i).GetComponent<Text>().text = (i + 1) + " " + users[i].name + " 擂台获胜数：" + users[i].leitai;
                                break;
                        }
                    }
                    // Fills the rows left over after the results. For example, with 37 users
                    // returned, rows 37 to 149 show ranks 38 to 150 with "暂无数据".
                    for(int j = users.Count;j<150;j++)
                    {
                        PanelChart.transform.GetChild(2).GetChild(0).GetChild(j).GetComponent<Text>().text = (j + 1) + " 暂无数据";
                    }
                    // PanelCheck is hidden only on this success path.
                    PanelCheck.SetActive(false);
                }
            });
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
        
        
    }

    public void BmobChat()
    {
        if (isLogin)
        {
            // The panel opens first and is then refreshed from the server.
            PanelChat.SetActive(true);

            BmobChatUpdate();
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }

    public void BmobChatConfim()
    {
        // Checks run in this order: empty text, then cooldown, then mute flag. A muted player
        // whose cooldown is still running therefore sees the cooldown message first.
        if(chatinput.text == string.Empty)
        {
            InfoShow("请输入聊天内容！");
            return;
        }

        if (chattime < chatlimit )
        {
            // The remaining time is chatlimit minus chattime. For example, chatlimit 10 and
            // chattime 3.5 give "还有6.5秒".
            InfoShow("聊天时间冷却中，还有" + (chatlimit-chattime) + "秒！");
            return;
        }

        // Only the string "2" counts as muted. Any other value of isblock, including null, lets
        // the message through.
        if(user.isblock=="2")
        {
            InfoShow("该账号已被禁言！");
            return;
        }

            MyGameTable tables = new MyGameTable();
        // A player with a null or empty name is shown in chat as "无名氏".
        if(user.name==null || user.name==string.Empty)
        {
            tables.Account = "无名氏";
        }
        else
        {
            tables.Account = user.name;
        }
        // The message text goes into Message and the sender's username into ZhangHao.
        // BmobChatUpdate shows Account followed by Message, so those two fields carry the
        // displayed name and text.
        tables.Message = chatinput.text;
        tables.ZhangHao = user.username;

        Bmob.Create("MyGameTable", tables, (resp, exception) =>
        {
            if (exception != null)
            {
                print("保存失败, 失败原因为： " + exception.Message);
                InfoShow("发送失败！");
                return;
            }
            else
            {
                InfoShow("发送成功！");

                // The list is refreshed and the input is cleared only after a successful send. On
                // failure the text stays in the box so it can be sent again.
                BmobChatUpdate();
                chatinput.text = string.Empty;
                print("保存成功, @" + resp.createdAt);
            }
        });

        // Runs as soon as Create is issued, not inside its callback, so the cooldown restarts even
        // when the send later fails.
        chattime = 0;
    }

    /// <summary>
    /// Fetches up to chatline messages, highest num first, and rebuilds the whole message list from
    /// them.
    /// </summary>
    private void BmobChatUpdate()
    {

        OpenCheck("获取聊天数据中……");

        BmobQuery query1 = new BmobQuery();
        query1.OrderByDescending("num");
        query1.Limit(chatline);
        Bmob.Find<MyGameTable>("MyGameTable", query1, (resp, exception) =>
        {
            if (exception != null)
            {
                print("查询失败, 失败原因为： " + exception.Message);
            }
            else
            {
                List<MyGameTable> chats = resp.results;

                // Unity's Destroy removes objects only at the end of the frame, so childCount and
                // the child indices stay the same through this loop and every old message gets
                // removed.
                for (int i = 0; i < PanelChat.transform.GetChild(3).GetChild(0).GetChild(0).childCount; i++)
                {
                    Destroy(PanelChat.transform.GetChild(3).GetChild(0).GetChild(0).GetChild(i).gameObject);
                }
                // Iterating from the end adds messages in rising num order, so the highest num
                // ends up last. For example, if nums 12, 11 and 10 are returned, 10 is added first
                // and 12 last.
                for (int i = chats.Count - 1; i >= 0; i--)
                {
                    // Loads the MessageChat prefab from a Resources folder once for each message.
                    GameObject prefab = (GameObject)Resources.Load("MessageChat", typeof(GameObject));//预设自己控件的预设体
                    GameObject allText = Instantiate(prefab, PanelChat.transform.GetChild(3).GetChild(0).GetChild(0));
                    allText.GetComponent<Text>().text = chats[i].Account + "：" + chats[i].Message;
                }

                PanelCheck.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Uploads the local save chosen by loadname. For example, loadname "2" sends MySave2.json from
    /// Application.persistentDataPath.
    /// </summary>
    public void BmobSave()
    {
        if(isLogin)
        {
            Bmob.FileUpload(Application.persistentDataPath + "/MySave" + loadname + ".json", (resp, exception) =>
            {
                if (exception != null)
                {
                    print("上传失败, 失败原因为： " + exception.Message);
                    InfoShow("上传失败！");
                }
                else
                {
                    print("上传成功，返回数据： " + resp.ToString());
                    // The uploaded file reference is stored on the user, and the user record is
                    // updated only then, so it carries the reference; its result decides whether
                    // "上传成功" or "上传失败" is shown.
                    user.File = resp;
                    Bmob.UpdateUser(user.objectId, user, user.sessionToken, (resp1, updateException) =>
                    {
                        if (updateException != null)
                        {
                            print("保存失败, 失败原因为： " + updateException.Message);
                            InfoShow("上传失败！");
                            return;
                        }
                        else
                        {
                            InfoShow("上传成功！");
                        }

                    });
                }
            });
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
        
    }

    #region 交易系统
    /// <summary>
    /// Shows the wulin value from userother. This method only reads that object and does not fetch
    /// it from the server.
    /// </summary>
    public void BmobTradeOpen()
    {
        if (isLogin)
        {
            PanelTrade.SetActive(true);

            PanelTrade.transform.GetChild(3).GetComponent<Text>().text = "武林币：" + userother.wulin;
        }
        else
        {
            InfoShow("你还未登录，请在游戏设置里登录！");
        }
    }
    #endregion
}
