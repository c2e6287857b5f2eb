/// <summary>
/// Holds a pet's stats; Level is the only guarded member, capped at 80 by its setter, while the
/// rest are plain public fields.
/// </summary>
public class Pet
{
    public string Name;
    public string Rarity;
    public bool Isequip;
    public int Level
    {
        get
        { return m_level; }

        set
        {
            m_level = value;
            // Only the upper bound is enforced: 120 is stored as 80, while 0 or a negative level
            // is kept as given.
            if (m_level > 80)
            {
                m_level = 80;
            }
        }
    }
    public double Hp;
    public double Mp;
    public double Attack;
    public double Defend;
    public double Speed;

    int m_level;

    public Pet()
    {
    }

    public Pet(string  name, string rarity, int level, bool isequip, double hp, double mp, double attack, double defend, double speed)
    {
        this.Name = name;
        this.Rarity = rarity;
        // Assigned through the property so the cap also applies here; a level of 95 is stored as
        // 80.
        this.Level = level;
        this.Isequip = isequip;
        this.Hp = hp;
        this.Mp = mp;
        this.Attack = attack;
        this.Defend = defend;
        this.Speed = speed;
    }
}
