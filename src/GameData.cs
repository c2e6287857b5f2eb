/*
 * Defines the data classes for game content, save state and battle units. GameData and SaveData
 * are containers: their parameterless constructors leave every list empty rather than null, and
 * their full constructors store the caller's objects by reference. SaveData's Time and Day setters
 * write the new value into on-screen Text objects found by scene path, and Time can call
 * GameManager.Instance.NewDay, so assigning either needs that scene and manager to exist.
 * BattleUnit, BattleSkill, BattleBuff, Item and SaveData.Depotnum clamp values in their setters,
 * while the other classes store whatever they receive.
 */
using System.Collections.Generic;

/// <summary>
/// Content lists plus one Character. The parameterless constructor gives empty lists and a new
/// Character, and the full constructor swaps each one for the caller's object, so later edits to
/// those lists are seen through both holders.
/// </summary>
public class GameData
{
    public List<Map> Map = new List<Map>();
    public List<Npc> Npc = new List<Npc>();
    public List<Mission> Mission = new List<Mission>();
    public List<LimitNum> Goods = new List<LimitNum>();
    public List<Book> Book = new List<Book>();
    public List<Skill> Skill = new List<Skill>();
    public List<Equip> Equip = new List<Equip>();
    public List<Item> Item = new List<Item>();
    public Character Character = new Character();

    public GameData()
    {

    }

    /// <summary>
    /// Each argument is stored as given, so a null argument leaves that member null instead of the
    /// empty default.
    /// </summary>
    public GameData(List<Map> map, List<Npc> npc, List<Mission> mission, List<LimitNum> goods, List<Book> book, List<Skill> skill,
        List<Equip> equip, List<Item> item, Character character)
    {
        Map = map;
        Npc = npc;
        Mission = mission;
        Goods = goods;
        Book = book;
        Skill = skill;
        Equip = equip;
        Item = item;
        this.Character = character;
    }
}

/// <summary>
/// Everything a save holds, with goods split into MarketGoods and DepotGoods, plus scalar progress
/// counters. Time, Day, Saveday and Depotnum go through properties backed by private fields, and
/// everything else is a public field.
/// </summary>
public class SaveData
{
    public List<Map> Map = new List<Map>();
    public List<Npc> Npc = new List<Npc>();
    public List<Mission> Mission = new List<Mission>();
    public List<LimitNum> MarketGoods = new List<LimitNum>();
    public List<DepotGoods> DepotGoods = new List<DepotGoods>();
    public List<Book> Book = new List<Book>();
    public List<Skill> Skill = new List<Skill>();
    public List<Equip> Equip = new List<Equip>();
    public List<Item> Item = new List<Item>();
    public Character Character = new Character();
    /// <summary>
    /// Starts empty like the other lists, and the full constructor replaces it by reference.
    /// </summary>
    public List<GuajiSlot> Guajis = new List<GuajiSlot>();
    public List<string> Libaos = new List<string>();
    /// <summary>
    /// Stays null until set, unlike the lists, which default to empty.
    /// </summary>
    public string Mapname = null;
    /// <summary>
    /// An int field of the save, not a Unity callback, since SaveData is not a MonoBehaviour.
    /// </summary>
    public int Update = 0;
    public List<string> StealBooks = new List<string>();

    public int Newsnum;
    public List<Mission> Xuanshang = new List<Mission>();

    /// <summary>
    /// Being a DateTime struct, it holds DateTime.MinValue when never assigned.
    /// </summary>
    public System.DateTime Qiandao;
    public int Qiandaotimes = 0;

    public int Arena = 0;

    /// <summary>
    /// Private backing fields, read and written only through the Time, Day, Saveday and Depotnum
    /// properties below.
    /// </summary>
    private int m_time;
    private int m_day;
    private int m_saveday;
    private int m_depotnum = 0;
    public List<int> SaveNum = new List<int>();
    public List<BattleSkill> MyHouse = new List<BattleSkill>();
    public List<string> SaveName = new List<string>();

    /// <summary>
    /// Runs no property setters, so it touches neither the scene nor GameManager, and Time, Day,
    /// Saveday and Depotnum all start at 0.
    /// </summary>
    public SaveData()
    {

    }

    /// <summary>
    /// Assigns through the Time, Day and Depotnum setters, so constructing a SaveData this way
    /// needs the HomeScreen Text objects and GameManager.Instance to be present.
    /// </summary>
    public SaveData(List<Map> map, List<Npc> npc, List<Mission> mission, List<LimitNum> marketgoods, List<DepotGoods> depotgoods, List<Book> book, List<Skill> skill,
        List<Equip> equip, List<Item> item, Character character, int time, int day, int saveday, int depotnum, List<GuajiSlot> guajis, List<string> libaos, 
        string mapname, int update, List<string> stealbooks,int newsnum, List<Mission> xuanshang, System.DateTime qiandao, int qiandaotimes, int arena, List<int> savenum,
        List<BattleSkill> myhouse, List<string> savename)
    {
        Map = map;
        Npc = npc;
        Mission = mission;
        MarketGoods = marketgoods;
        DepotGoods = depotgoods;
        Book = book;
        Skill = skill;
        Equip = equip;
        Item = item;
        this.Character = character;
        // Time is assigned before Day and Saveday, so the NewDay check inside its setter sees
        // whatever GameManager.Instance.saveData holds at this moment, not the day and saveday
        // arguments.
        Time = time;
        Day = day;
        Saveday = saveday;
        // Goes through the Depotnum setter, so a value above 1100 is stored as 1100.
        Depotnum = depotnum;
        Guajis = guajis;
        Libaos = libaos;
        Mapname = mapname;
        Update = update;
        StealBooks = stealbooks;
        Newsnum = newsnum;
        Xuanshang = xuanshang;
        Qiandao = qiandao;
        Qiandaotimes = qiandaotimes;
        Arena = arena;
        SaveNum = savenum;
        MyHouse = myhouse;
        SaveName = savename;
    }

    public int Time
    {
        get
        {
            return m_time;
        }

        set
        {
            m_time = value;
            // GameObject.Find returns null when nothing sits at this path, and the chained
            // GetComponent call then fails, so this setter works only with the HomeScreen canvas
            // loaded. Concatenating with string.Empty gives the plain decimal text, so 8 shows as
            // "8".
            UnityEngine.GameObject.Find("Canvas/HomeScreen/PanelBasic/Time/Text").GetComponent<UnityEngine.UI.Text>()
                .text = (string.Empty + m_time);
            // Reads all three values through GameManager.Instance.saveData rather than through
            // this object. For example, Time 8, Day 3 and Saveday 2 call NewDay. Time 7, or Day
            // equal to Saveday, does not, because both comparisons are strict.
            if (GameManager.Instance.saveData.Time > 7 && GameManager.Instance.saveData.Day > GameManager.Instance.saveData.Saveday)
            {
                GameManager.Instance.NewDay();
            }
        }
    }

    public int Day
    {
        get
        {
            return m_day;
        }

        set
        {
            m_day = value;
            // Uses the same kind of scene-path lookup as Time, aimed at the Day text. Setting Day
            // never calls NewDay, so a new day is noticed only on the next Time assignment.
            UnityEngine.GameObject.Find("Canvas/HomeScreen/PanelBasic/Day/Text").GetComponent<UnityEngine.UI.Text>()
                .text = (string.Empty + m_day);

        }
    }
    /// <summary>
    /// Plain storage with no UI update; the Time setter compares Day against it.
    /// </summary>
    public int Saveday
    {
        get
        {
            return m_saveday;
        }

        set
        {
            m_saveday = value;
        }
    }

    public int Depotnum
    {
        get
        {
            return m_depotnum;
        }

        set
        {
            m_depotnum = value;
            // Caps at 1100 with no lower bound: 1250 becomes 1100, while -5 is kept as -5.
            if (m_depotnum > 1100)
            {
                m_depotnum = 1100;
            }
        }
    }

}

//挂机楼存档类
public class GuajiSlot
{
    /// <summary>
    /// Stored as given through public fields, with both times as DateTime values.
    /// </summary>
    public string Name;
    public int Exp;
    public System.DateTime Starttime;
    public System.DateTime Endtime;

    public GuajiSlot()
    {

    }

    public GuajiSlot(string name, int exp, System.DateTime starttime, System.DateTime endtime)
    {
        Name = name;
        Exp = exp;
        Starttime = starttime;
        Endtime = endtime;
    }
}

/// <summary>
/// Name and Kind are properties over private fields with no checks. Content is a public list that
/// the full constructor replaces by reference.
/// </summary>
public class Map
{
    private string m_name;
    private string m_kind;
    public List<string> Content = new List<string>();

    public Map()
    {

    }

    public Map(string name, string kind, List<string> content)
    {
        this.Name = name;
        this.Kind = kind;
        this.Content = content;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Kind
    {
        get
        {
            return m_kind;
        }

        set
        {
            m_kind = value;
        }
    }

}

/// <summary>
/// Stored stats for a character outside battle: double combat values, int values Yi through Nei,
/// Good, Fame and Feeling, plus lists of equipment names, books, skills and items. No setter clamps
/// anything, so a negative Hp or Level is kept as given.
/// </summary>
public class Npc
{
    private string m_name;
    private string m_kind;
    private string m_rarity;
    private int m_level;
    private double m_hp;
    private double m_mp;
    private double m_attack;
    private double m_defend;
    private double m_speed;
    private double m_crit;
    private double m_critdemage;
    private double m_dodge;
    private int m_yi;
    private int m_du;
    private int m_quan;
    private int m_dao;
    private int m_gun;
    private int m_an;
    private int m_nei;
    private int m_good;
    private int m_fame;

    private int m_feeling;

    public List<string> Equip = new List<string>();
    public List<BattleSkill> Book = new List<BattleSkill>();
    public List<BattleSkill> Skill = new List<BattleSkill>();
    public List<BattleItem> Item = new List<BattleItem>();

    public Npc()
    {

    }

    /// <summary>
    /// Every scalar goes through its property, and the four lists are taken by reference.
    /// </summary>
    public Npc(string name, string kind, string rarity, int level, double hp, double mp, double attack, double defend, double speed,
        double crit, double critdemage, double dodge, int yi, int du, int quan, int dao, int gun, int an, int nei,int good, int fame, int feeling,
        List<string> equip, List<BattleSkill> book, List<BattleSkill> skill, List<BattleItem> item)
    {
        this.Name = name;
        this.Kind = kind;
        this.Rarity = rarity;
        this.Level = level;
        this.Hp = hp;
        this.Mp = mp;
        this.Attack = attack;
        this.Defend = defend;
        this.Speed = speed;
        this.Crit = crit;
        this.Critdemage = critdemage;
        this.Dodge = dodge;
        this.Yi = yi;
        this.Du = du;
        this.Quan = quan;
        this.Dao = dao;
        this.Gun = gun;
        this.An = an;
        this.Nei = nei;
        this.Good = good;
        this.Fame = fame;
        this.Feeling = feeling;
        this.Equip = equip;
        this.Book = book;
        this.Skill = skill;
        this.Item = item;

    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Kind
    {
        get
        {
            return m_kind;
        }

        set
        {
            m_kind = value;
        }
    }

    public string Rarity
    {
        get
        {
            return m_rarity;
        }

        set
        {
            m_rarity = value;
        }
    }

    public int Level
    {
        get
        {
            return m_level;
        }

        set
        {
            m_level = value;
        }
    }

    public double Hp
    {
        get
        {
            return m_hp;
        }

        set
        {
            m_hp = value;
        }
    }

    public double Mp
    {
        get
        {
            return m_mp;
        }

        set
        {
            m_mp = value;
        }
    }

    public double Attack
    {
        get
        {
            return m_attack;
        }

        set
        {
            m_attack = value;
        }
    }

    public double Defend
    {
        get
        {
            return m_defend;
        }

        set
        {
            m_defend = value;
        }
    }

    public double Speed
    {
        get
        {
            return m_speed;
        }

        set
        {
            m_speed = value;
        }
    }

    public double Crit
    {
        get
        {
            return m_crit;
        }

        set
        {
            m_crit = value;
        }
    }

    public double Critdemage
    {
        get
        {
            return m_critdemage;
        }

        set
        {
            m_critdemage = value;
        }
    }

    public double Dodge
    {
        get
        {
            return m_dodge;
        }

        set
        {
            m_dodge = value;
        }
    }

    public int Yi
    {
        get
        {
            return m_yi;
        }

        set
        {
            m_yi = value;
        }
    }

    public int Du
    {
        get
        {
            return m_du;
        }

        set
        {
            m_du = value;
        }
    }

    public int Quan
    {
        get
        {
            return m_quan;
        }

        set
        {
            m_quan = value;
        }
    }

    public int Dao
    {
        get
        {
            return m_dao;
        }

        set
        {
            m_dao = value;
        }
    }

    public int Gun
    {
        get
        {
            return m_gun;
        }

        set
        {
            m_gun = value;
        }
    }

    public int An
    {
        get
        {
            return m_an;
        }

        set
        {
            m_an = value;
        }
    }

    public int Nei
    {
        get
        {
            return m_nei;
        }

        set
        {
            m_nei = value;
        }
    }

    public int Good
    {
        get
        {
            return m_good;
        }

        set
        {
            m_good = value;
        }
    }

    public int Fame
    {
        get
        {
            return m_fame;
        }

        set
        {
            m_fame = value;
        }
    }

    public int Feeling
    {
        get
        {
            return m_feeling;
        }

        set
        {
            m_feeling = value;
        }
    }
}

/// <summary>
/// Fighter state used in battle. Most stats come in pairs: an m_-prefixed field filled from the
/// M-prefixed constructor argument and an unprefixed field filled from the other. Only hp and mp
/// are private and reached through Hp and Mp, whose setters use m_hp and m_mp as upper bounds.
/// </summary>
public class BattleUnit
{
    public string m_name;
	public string m_kind;
	public string m_rarity;
	public int m_level;
    public double m_hp;
    /// <summary>
    /// Kept private so every write goes through Hp, which holds it within 0 to m_hp.
    /// </summary>
    private double hp;
    public double m_mp;
    private double mp;
    public double m_attack;
    public double attack;
    public double m_defense;
    public double defense;
    public double m_speed;
    public double speed;
    public double m_crit;
    public double crit;
    public double m_critdemage;
    public double critdemage;
    public double m_dodge;
    public double dodge;
    public int m_yishu;
	public int m_dushu;
	public int m_quanzhang;
	public int m_daojian;
	public int m_gunbang;
	public int m_anqi;
	public int m_neigong;
    public int m_good;
    public int m_fame;

    public List<string> m_equip = new List<string>();
	public List<BattleSkill> m_book = new List<BattleSkill>();
	public List<BattleSkill> m_skill = new List<BattleSkill>();
	public List<BattleItem> m_item = new List<BattleItem>();
	public List<BattleBuff> m_buff = new List<BattleBuff>();
    /// <summary>Set when a downed enemy's revival roll fails, so it rolls once per fall.</summary>
    public bool m_fallen;

	public BattleUnit()
	{

	}

	public BattleUnit(string Name, string Kind,string Rarity, int Level, double  MHp, double hp, double MMp, double mp, double MAttack, double Attack,
        double MDefense, double Defense, double MSpeed, double Speed, double MCrit, double Crit, double MCritDemage, double CritDemage,
        double MDodge, double Dodge, int YiShu, int DuShu, int QuanZhang, int DaoJian, int GunBang, int AnQi, int NeiGong,
        List<string> Equip, List<BattleSkill> Book, List<BattleSkill> Skill, List<BattleItem> Item, List<BattleBuff> Buff, int Good, int Fame)
    {
        m_name = Name;
        m_kind = Kind;
		m_rarity = Rarity;
		m_level = Level;
        // m_hp must be set before Hp, because the Hp setter clamps to m_hp. In the other order
        // m_hp would still be 0 and any positive hp would be cut to 0. The same holds for m_mp and
        // Mp.
        m_hp = MHp;
        this.Hp = hp;
        m_mp = MMp;
        this.Mp = mp;
        m_attack = MAttack;
        this.attack = Attack;
        m_defense = MDefense;
        this.defense = Defense;
        m_speed = MSpeed;
        this.speed = Speed;
        m_crit = MCrit;
        this.crit = Crit;
        m_critdemage = MCritDemage;
        this.critdemage = CritDemage;
        m_dodge = MDodge;
        this.dodge = Dodge;
        m_yishu = YiShu;
		m_dushu = DuShu;
		m_quanzhang = QuanZhang;
		m_daojian = DaoJian;
		m_gunbang = GunBang;
		m_anqi = AnQi;
		m_neigong = NeiGong;
		// The lists are kept by reference, so changes to m_buff or m_item made through this unit
		// also change the caller's lists.
		this.m_equip = Equip;
		this.m_book = Book;
		this.m_skill = Skill;
		this.m_item = Item;
		this.m_buff = Buff;
        this.m_good = Good;
        this.m_fame = Fame;
    }

    public double Hp
    {
        get
        {
            return hp;
        }

        set
        {
            hp = value;
            // Clamps to the range 0 to m_hp: with m_hp at 100, setting 130 stores 100 and setting
            // -5 stores 0. The upper check runs first, so if m_hp were negative the value would
            // end at m_hp.
            if (hp > m_hp)
            {
                hp = m_hp;
            }
            else if (hp < 0)
            {
                hp = 0;
            }
        }
    }

    public double Mp
    {
        get
        {
            return mp;
        }

        set
        {
            mp = value;
            // Same clamp as Hp, against m_mp: with m_mp at 50, setting 60 stores 50 and setting -1
            // stores 0.
            if (mp > m_mp)
            {
                mp = m_mp;
            }
            else if (mp < 0)
            {
                mp = 0;
            }
        }
    }

}

/// <summary>
/// A named skill or book entry with a level, used in the Npc, BattleUnit and SaveData.MyHouse
/// lists.
/// </summary>
public class BattleSkill
{
    private string m_name;
    private int m_level;

    public BattleSkill()
    {

    }

    public BattleSkill(string name, int level)
    {
        this.Name = name;
        this.Level = level;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public int Level
    {
        get
        {
            return m_level;
        }

        set
        {
            m_level = value;
            // Two separate checks hold Level within 0 to 40, so 45 becomes 40 and -3 becomes 0.
            // The constructor goes through this setter, so constructed values are clamped too.
            if (m_level > 40)
            {
                m_level = 40;
            }
            if (m_level < 0)
            {
                m_level = 0;
            }
        }
    }
}

/// <summary>
/// A name and a count. Num is stored as given, negative values included.
/// </summary>
public class BattleItem
{
    private string m_name;
    private int m_num;
    
    public BattleItem()
    {

    }

    public BattleItem(string name, int num)
    {
        this.Name = name;
        this.Num = num;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public int Num
    {
        get
        {
            return m_num;
        }

        set
        {
            m_num = value;
        }
    }
}

public class BattleBuff
{
    private string m_name;
    private int m_layer;
    
    public BattleBuff()
    {

    }

    public BattleBuff(string name, int layer)
    {
        this.Name = name;
        this.Layer = layer;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public int Layer
    {
        get
        {
            return m_layer;
        }

        set
        {
            m_layer = value;
            // Clamps Layer to 0 to 40 in one if/else chain, so 41 becomes 40 and -2 becomes 0. As
            // with BattleSkill.Level, the constructor also passes through this check.
            if (m_layer < 0)
            {
                m_layer = 0;
            }
            else if (m_layer > 40)
            {
                m_layer = 40;
            }
        }
    }
}

/// <summary>
/// Name, Kind, State and Step are plain values. Target is an array and Reward a DepotGoods list,
/// and both are stored by reference.
/// </summary>
public class Mission
{
    private string m_name;
    private string m_kind;
    private string m_state;
    private int m_step;
    private string[] m_target;
    /// <summary>
    /// Starts empty so a default-constructed Mission has a usable Reward list; the full constructor
    /// replaces it.
    /// </summary>
    public List<DepotGoods> Reward = new List<DepotGoods>();

    public Mission()
    {

    }

    public Mission(string name,string kind, string state,int step, string[] target, List<DepotGoods> reward)
    {
        this.Name = name;
        this.Kind = kind;
        this.State = state;
        this.Step = step;
        this.Target = target;
        this.Reward = reward;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Kind
    {
        get
        {
            return m_kind;
        }

        set
        {
            m_kind = value;
        }
    }

    public string State
    {
        get
        {
            return m_state;
        }

        set
        {
            m_state = value;
        }
    }

    public int Step
    {
        get
        {
            return m_step;
        }

        set
        {
            m_step = value;
        }
    }

    /// <summary>
    /// Returns the stored array itself, so a caller writing into it changes this mission's targets.
    /// </summary>
    public string[] Target
    {
        get
        {
            return m_target;
        }

        set
        {
            m_target = value;
        }
    }
}

/// <summary>
/// A named stack with a price and a count, used as mission rewards and save depot entries. No
/// setter checks its values.
/// </summary>
public class DepotGoods
{
    private string m_name;
    private int m_price;
    private int m_num;

    public DepotGoods()
    {

    }

    public DepotGoods(string name, int price, int num)
    {
        this.Name = name;
        this.Price = price;
        this.Num = num;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public int Price
    {
        get
        {
            return m_price;
        }

        set
        {
            m_price = value;
        }
    }

    public int Num
    {
        get
        {
            return m_num;
        }

        set
        {
            m_num = value;
        }
    }
}

/// <summary>
/// Add and Limit start empty. Use is an int array with no default, so it stays null until assigned.
/// </summary>
public class Book
{
	private string m_name;
    private string m_rarity;
    private string m_effect;
    private int m_level;
    private string m_learn;
	private int[] m_use;
    public List<BookAdd> Add = new List<BookAdd>();
    public List<LimitNum> Limit = new List<LimitNum>();

    public Book()
    {

    }

    /// <summary>
    /// The argument order differs from the field order, with add placed before learn and use, so
    /// positional calls must follow this signature.
    /// </summary>
    public Book(string name, string rarity, string effect, int level, List<BookAdd> add,string learn, int[] use, List<LimitNum> limit)
    {
        this.Name = name;
        this.Rarity = rarity;
        this.Effect = effect;
        this.Level = level;
        this.Add = add;
        this.Learn = learn;
        this.Use = use;
        this.Limit = limit;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Rarity
    {
        get
        {
            return m_rarity;
        }

        set
        {
            m_rarity = value;
        }
    }

    public string Effect
    {
        get
        {
            return m_effect;
        }

        set
        {
            m_effect = value;
        }
    }

    public int Level
    {
        get
        {
            return m_level;
        }

        set
        {
            m_level = value;
        }
    }

    public string Learn
    {
        get
        {
            return m_learn;
        }

        set
        {
            m_learn = value;
        }
    }

    public int[] Use
    {
        get
        {
            return m_use;
        }

        set
        {
            m_use = value;
        }
    }
}

/// <summary>
/// Pairs a name with an array of doubles. Num is null in a default-constructed instance.
/// </summary>
public class BookAdd
{
    private string m_name;
    private double[] m_num;
    
    public BookAdd()
    {

    }

    public BookAdd(string name, double[] num)
    {
        this.Name = name;
        this.Num = num;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public double[] Num
    {
        get
        {
            return m_num;
        }

        set
        {
            m_num = value;
        }
    }
}

/// <summary>
/// A name with an int count, used as goods entries in GameData and SaveData and as limits inside
/// Book and Equip.
/// </summary>
public class LimitNum
{
    private string m_name;
    private int m_num;

    public LimitNum()
    {

    }

    public LimitNum(string name, int num)
    {
        this.Name = name;
        this.Num = num;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public int Num
    {
        get
        {
            return m_num;
        }

        set
        {
            m_num = value;
        }
    }
}

/// <summary>
/// Only State has a default, an empty list. The array members Mp, Multi, Special, Target, Times and
/// Needuse stay null until assigned.
/// </summary>
public class Skill
{
	private string m_name;
	private string m_kind;
    private string m_rarity;
    private string m_effect;
    private string m_skillobject;
    private int[] m_mp;
    private double[] m_multi;
    public List<AddState> State = new List<AddState>();
    private string[] m_special;
    private int[] m_target;
	private int[] m_times;
	private int m_use;
    private int[] m_needuse;
    private int m_level;

    public Skill()
    {

    }

    /// <summary>
    /// Every argument is stored unchanged through its property, with the arrays and the State list
    /// kept by reference.
    /// </summary>
    public Skill(string name, string kind, string rarity, string effect, string skillobject, int[] mp, double[] multi, List<AddState> state,
        string[] special, int[] target, int[] times, int use, int[] needuse, int level)
    {
        this.Name = name;
        this.Kind = kind;
        this.Rarity = rarity;
        this.Effect = effect;
        this.Skillobject = skillobject;
        this.Mp = mp;
        this.Multi = multi;
        this.State = state;
        this.Special = special;
        this.Target = target;
        this.Times = times;
        this.Use = use;
        this.Needuse = needuse;
        this.Level = level;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Kind
    {
        get
        {
            return m_kind;
        }

        set
        {
            m_kind = value;
        }
    }

    public string Rarity
    {
        get
        {
            return m_rarity;
        }

        set
        {
            m_rarity = value;
        }
    }

    public string Effect
    {
        get
        {
            return m_effect;
        }

        set
        {
            m_effect = value;
        }
    }

    public string Skillobject
    {
        get
        {
            return m_skillobject;
        }

        set
        {
            m_skillobject = value;
        }
    }

    public int[] Mp
    {
        get
        {
            return m_mp;
        }

        set
        {
            m_mp = value;
        }
    }

    public double[] Multi
    {
        get
        {
            return m_multi;
        }

        set
        {
            m_multi = value;
        }
    }

    public string[] Special
    {
        get
        {
            return m_special;
        }

        set
        {
            m_special = value;
        }
    }

    public int[] Target
    {
        get
        {
            return m_target;
        }

        set
        {
            m_target = value;
        }
    }

    public int[] Times
    {
        get
        {
            return m_times;
        }

        set
        {
            m_times = value;
        }
    }

    public int Use
    {
        get
        {
            return m_use;
        }

        set
        {
            m_use = value;
        }
    }

    public int[] Needuse
    {
        get
        {
            return m_needuse;
        }

        set
        {
            m_needuse = value;
        }
    }

    public int Level
    {
        get
        {
            return m_level;
        }

        set
        {
            m_level = value;
        }
    }
}

/// <summary>
/// Layer here is stored as given, without the 0 to 40 clamp that BattleBuff.Layer applies.
/// </summary>
public class AddState
{
    private string m_name;
    private double m_possibility;
    private int m_layer;
    private string m_target;

    public AddState()
    {

    }

    /// <summary>
    /// The argument order is name, possibility, target, layer, which differs from the field order,
    /// so positional calls must follow this signature.
    /// </summary>
    public AddState(string name, double possibility, string target, int layer)
    {
        this.Name = name;
        this.Possibility = possibility;
        this.Target = target;
        this.Layer = layer;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public double Possibility
    {
        get
        {
            return m_possibility;
        }

        set
        {
            m_possibility = value;
        }
    }

    public string Target
    {
        get
        {
            return m_target;
        }

        set
        {
            m_target = value;
        }
    }

    public int Layer
    {
        get
        {
            return m_layer;
        }

        set
        {
            m_layer = value;
        }
    }
}

/// <summary>
/// The five lists start empty, and the full constructor replaces each of them by reference.
/// </summary>
public class Equip
{
	private string m_name;
	private string m_kind;
    private string m_rarity;
    private string m_effect;
    private int m_level;
    private int m_sellprice;
    public List<int> Inherent = new List<int>();
    public List<double> Innum = new List<double>();
    public List<int> Addition = new List<int>();
    public List<double> Addnum = new List<double>();
    public List<LimitNum> Limit = new List<LimitNum>();
    private double m_score;

    public Equip()
    {

    }

    public Equip(string name, string kind, string rarity, string effect, int level, int sellprice, List<int> inherent, List<double> innum, List<int> addition,
        List<double> addnum, List<LimitNum> limit, double score)
    {
        this.Name = name;
        this.Kind = kind;
        this.Rarity = rarity;
        this.Effect = effect;
        this.Level = level;
        this.Sellprice = sellprice;
        this.Inherent = inherent;
        this.Innum = innum;
        this.Addition = addition;
        this.Addnum = addnum;
        this.Limit = limit;
        this.Score = score;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Kind
    {
        get
        {
            return m_kind;
        }

        set
        {
            m_kind = value;
        }
    }

    public string Rarity
    {
        get
        {
            return m_rarity;
        }

        set
        {
            m_rarity = value;
        }
    }

    public string Effect
    {
        get
        {
            return m_effect;
        }

        set
        {
            m_effect = value;
        }
    }

    public int Level
    {
        get
        {
            return m_level;
        }

        set
        {
            m_level = value;
        }
    }

    public int Sellprice
    {
        get
        {
            return m_sellprice;
        }

        set
        {
            m_sellprice = value;
        }
    }

    public double Score
    {
        get
        {
            return m_score;
        }

        set
        {
            m_score = value;
        }
    }
}

public class Item
{
	private string m_name;
	private string m_kind;
    private string m_rarity;
    private string m_effect;
    private int m_buyprice;
    private int m_sellprice;
    private int m_num;

    public Item()
    {

    }

    public Item(string name, string kind, string rarity, string effect, int buyprice, int sellprice, int num)
    {
        this.Name = name;
        this.Kind = kind;
        this.Rarity = rarity;
        this.Effect = effect;
        this.Buyprice = buyprice;
        this.Sellprice = sellprice;
        this.Num = num;
    }

    public string Name
    {
        get
        {
            return m_name;
        }

        set
        {
            m_name = value;
        }
    }

    public string Kind
    {
        get
        {
            return m_kind;
        }

        set
        {
            m_kind = value;
        }
    }

    public string Rarity
    {
        get
        {
            return m_rarity;
        }

        set
        {
            m_rarity = value;
        }
    }

    public string Effect
    {
        get
        {
            return m_effect;
        }

        set
        {
            m_effect = value;
        }
    }

    public int Buyprice
    {
        get
        {
            return m_buyprice;
        }

        set
        {
            m_buyprice = value;
        }
    }

    public int Sellprice
    {
        get
        {
            return m_sellprice;
        }

        set
        {
            m_sellprice = value;
        }
    }

    public int Num
    {
        get
        {
            return m_num;
        }

        set
        {
            m_num = value;
            // Negative counts are raised to 0 and there is no upper bound, so setting -3 stores 0.
            // The constructor goes through this check as well.
            if (m_num < 0)
            {
                m_num = 0;
            }
        }
    }
}
