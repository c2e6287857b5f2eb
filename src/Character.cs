/*
 * Holds one character's stats, equipment, skills and states, and clamps most numeric values to
 * fixed ranges in the property setters. The Name and Money setters also refresh on-screen text
 * through GameManager.Instance, so any code that assigns them needs that singleton and its player
 * and money text to exist. The full constructor assigns through these setters, so every clamp
 * applies to the values passed in.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class Character
{
    #region 类对象
    //装备信息
    public List<int> Equip = new List<int>();
    //技能信息
    public List<int> Skill = new List<int>();
    //人物状态
    public List<BattleSkill> State = new List<BattleSkill>();
    #endregion



    /// <summary>
    /// No setter runs here, so the UI is not touched. All stats start at zero, including Hplimit
    /// and Mplimit, until they are assigned.
    /// </summary>
    public Character()
    {

    }

    /// <summary>
    /// Runs every setter in turn, so clamping applies and GameManager.Instance is needed for Name
    /// and Money.
    /// </summary>
    public Character(string name, int level, int exp, double hplimit, double hp, double mplimit, double mp, double attack, double defend, double speed, int quan, int dao, int gun, int anqi, int nei, int yi, int du, double crit, double critdemage, double dodge, int smart, int point, List<int> equip, List<int> skill, List<BattleSkill> state, int money, int fame, int good, string profile, string school)
    {
        Name = name;
        Level = level;
        Exp = exp;
        // Hplimit is set before Hp because the Hp setter caps against m_hplimit. In the reverse
        // order, the limit would still be 0, so Hp 50 would be raised to the floor of 1 and then
        // capped to 0.
        Hplimit = hplimit;
        Hp = hp;
        Mplimit = mplimit;
        Mp = mp;
        Attack = attack;
        Defend = defend;
        Speed = speed;
        Quan = quan;
        Dao = dao;
        Gun = gun;
        Anqi = anqi;
        Nei = nei;
        Yi = yi;
        Du = du;
        Crit = crit;
        Critdemage = critdemage;
        Dodge = dodge;
        Smart = smart;
        Point = point;
        // The caller's list instances are stored by reference, so later changes to those lists
        // through the caller also show up on this character.
        this.Equip = equip;
        this.Skill = skill;
        State = state;
        Money = money;
        Fame = fame;
        Good = good;
        Profile = profile;
        School = school;
    }

    #region 属性
    private string m_name;
    public string Name
    {
        get { return m_name; }
        set
        {
            m_name = value;
            // Every assignment, including the one in the constructor, pushes the new name to the
            // player's display.
            GameManager.Instance.m_player.SetStandardText(m_name);
        }
    }

    private int m_level;
    public int Level
    {
        get { return m_level; }
        set
        {
            m_level = value;
            // Level has a ceiling of 80 and no floor, so 95 is stored as 80 and a negative value
            // is stored unchanged.
            if (m_level > 80)
            {
                m_level = 80;
            }
        }
    }

    private int m_exp;
    public int Exp
    {
        get { return m_exp; }
        set
        {
            m_exp = value;

        }
    }

    private double m_hp;
    private double m_hplimit;
    public double Hplimit
    {
        get { return m_hplimit; }
        set
        {
            m_hplimit = value;
            // The limit never goes below 1. Lowering it does not re-clamp the current Hp, so Hp
            // can exceed a newly reduced limit until Hp is assigned again.
            if (m_hplimit < 1)
            {
                m_hplimit = 1;
            }
        }
    }
    public double Hp
    {
        get { return m_hp; }
        set
        {
            // The floor of 1 is applied before the cap. With Hplimit 100, setting Hp to 150 stores
            // 100, and setting Hp to -20 stores 1, so this setter never brings Hp below 1.
            m_hp = value;
            if (m_hp < 1)
            {
                m_hp = 1;
            }
            if (m_hp > m_hplimit)
            {
                m_hp = m_hplimit;
            }
        }
    }

    private double m_mp;
    private double m_mplimit;
    public double Mplimit
    {
        get { return m_mplimit; }
        set
        {
            m_mplimit = value;
            if (m_mplimit < 1)
            {
                m_mplimit = 1;
            }
        }
    }
    public double Mp
    {
        get { return m_mp; }
        set
        {
            // Uses the same floor-then-cap rule as Hp, checked against m_mplimit, so Mplimit must
            // be set first.
            m_mp = value;
            if (m_mp < 1)
            {
                m_mp = 1;
            }
            if (m_mp > m_mplimit)
            {
                m_mp = m_mplimit;
            }
        }
    }

    private double m_attack;
    public double Attack
    {
        get { return m_attack; }
        set
        {
            m_attack = value;
            // Attack, Defend and Speed each have a floor of 1 and no ceiling.
            if (m_attack < 1)
            {
                m_attack = 1;
            }
        }
    }

    private double m_defend;
    public double Defend
    {
        get { return m_defend; }
        set
        {
            m_defend = value;
            if (m_defend < 1)
            {
                m_defend = 1;
            }
        }
    }
    private double m_speed;
    public double Speed
    {
        get { return m_speed; }
        set
        {
            m_speed = value;
            if (m_speed < 1)
            {
                m_speed = 1;
            }
        }
    }

    private int m_quan;
    public int Quan
    {
        get { return m_quan; }
        set
        {
            m_quan = value;
            // Each of the seven skill values from Quan to Du is capped at 255 with no floor, so
            // 300 becomes 255 and -5 stays -5.
            if (m_quan > 255)
            {
                m_quan = 255;
            }
        }
    }

    private int m_dao;
    public int Dao
    {
        get { return m_dao; }
        set
        {
            m_dao = value;
            if (m_dao > 255)
            {
                m_dao = 255;
            }
        }
    }

    private int m_gun;
    public int Gun
    {
        get { return m_gun; }
        set
        {
            m_gun = value;
            if (m_gun > 255)
            {
                m_gun = 255;
            }
        }
    }

    private int m_anqi;
    public int Anqi
    {
        get { return m_anqi; }
        set
        {
            m_anqi = value;
            if (m_anqi > 255)
            {
                m_anqi = 255;
            }
        }
    }

    private int m_nei;
    public int Nei
    {
        get { return m_nei; }
        set
        {
            m_nei = value;
            if (m_nei > 255)
            {
                m_nei = 255;
            }
        }
    }

    private int m_yi;
    public int Yi
    {
        get { return m_yi; }
        set
        {
            m_yi = value;
            if (m_yi > 255)
            {
                m_yi = 255;
            }
        }
    }

    private int m_du;
    public int Du
    {
        get { return m_du; }
        set
        {
            m_du = value;
            if (m_du > 255)
            {
                m_du = 255;
            }
        }
    }
    private double m_crit;
    public double Crit
    {
        get { return m_crit; }
        set
        {
            m_crit = value;
            // The cap is the float literal 0.99f widened to double, so the stored value is the
            // float approximation of 0.99 rather than the exact double 0.99. Dodge uses the same
            // cap.
            if (m_crit > 0.99f)
            {
                m_crit = 0.99f;
            }
        }
    }
    private double m_critdemage;
    public double Critdemage
    {
        get { return m_critdemage; }
        set
        {
            m_critdemage = value;
            // The crit multiplier is capped at 3 with no floor.
            if (m_critdemage > 3)
            {
                m_critdemage = 3;
            }
        }
    }
    private double m_dodge;
    public double Dodge
    {
        get { return m_dodge; }
        set
        {
            m_dodge = value;
            if (m_dodge > 0.99f)
            {
                m_dodge = 0.99f;
            }
        }
    }
    private int m_smart;
    public int Smart
    {
        get { return m_smart; }
        set
        {
            m_smart = value;
            // Smart is capped at 99 with no floor.
            if (m_smart > 99)
            {
                m_smart = 99;
            }
        }
    }

    private int m_point;
    public int Point
    {
        get { return m_point; }
        set
        {
            m_point = value;
        }
    }

    private int m_money;
    public int Money
    {
        get { return m_money; }
        set
        {
            m_money = value;
            // Money is kept between 0 and 2,000,000,000. An int sum that wraps past int.MaxValue
            // arrives here as a negative number and is stored as 0.
            if (m_money > 2000000000)
            {
                m_money = 2000000000;
            }
            else if (m_money < 0)
            {
                m_money = 0;
            }
            // The display is refreshed after clamping, so setting Money to -50 shows 金钱：0.
            GameManager.Instance.MoneyText.text = "金钱：" + m_money;
        }
    }

    private int m_fame;
    public int Fame
    {
        get { return m_fame; }
        set
        {
            m_fame = value;
        }
    }

    private int m_good;
    public int Good
    {
        get { return m_good; }
        set
        {
            m_good = value;
        }
    }

    private string m_profile;
    public string Profile
    {
        get { return m_profile; }
        set
        {
            m_profile = value;
        }
    }

    private string m_school;
    public string School
    {
        get { return m_school; }
        set
        {
            m_school = value;
        }
    }
    #endregion

}
