/*
 * Fills the description, comparison and sell panels for a clicked inventory slot. Each handler
 * parses the slot GameObject's name as an integer index into a saveData list, so int.Parse throws
 * a FormatException on a name that isn't a number. It then writes sprites and rich-text strings
 * into the panel's children by fixed child position, so the panel hierarchy order must match these
 * indices. The What* helpers turn a name into a list index, and the c*name helpers use them to
 * wrap names in colour tags from Rarity. ItemSell must run before ItemSellChange, because it sets
 * sellindex, which ItemSellChange reads.
 */
using UnityEngine;
using UnityEngine.UI;
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Child 0 gets the icon and children 1 to 5 get name, kind, effect, buy price and sell price.
    /// The icon is loaded from Resources at "Item" plus the item's Name, and a missing asset gives
    /// a null sprite.
    /// </summary>
    private void ItemDescription(GameObject slot)
    {
        PanelDescription.SetActive(true);
        PanelDescription.transform.GetChild(0).GetComponent<Image>().sprite=Resources.Load("Item"+saveData.Item[int.Parse(slot.name)].Name,typeof(Sprite)) as Sprite;
        // ciname looks the name up in gameData.Item, so the saved item's Name must also exist
        // there; a -1 from WhatItem would make the indexer throw.
        PanelDescription.transform.GetChild(1).GetComponent<Text>().text="名字："+ciname(saveData.Item[int.Parse(slot.name)].Name);
        PanelDescription.transform.GetChild(2).GetComponent<Text>().text="种类："+saveData.Item[int.Parse(slot.name)].Kind;
        PanelDescription.transform.GetChild(3).GetComponent<Text>().text="效果："+saveData.Item[int.Parse(slot.name)].Effect;
        PanelDescription.transform.GetChild(4).GetComponent<Text>().text="购买价格："+saveData.Item[int.Parse(slot.name)].Buyprice;
        PanelDescription.transform.GetChild(5).GetComponent<Text>().text="出售价格："+saveData.Item[int.Parse(slot.name)].Sellprice;
    }
    /// <summary>
    /// Fills the left side of the compare panel (children 1 and 2) with the clicked equipment and
    /// the right side (children 3 and 4) with the worn piece of the same Kind. Child 0 is left
    /// untouched.
    /// </summary>
    public void EquipDescription(GameObject slot)
    {
        PanelCompare.SetActive(true);
        PanelCompare.transform.GetChild(1).GetComponent<Image>().sprite=Resources.Load("Equip"+saveData.Equip[int.Parse(slot.name)].Name,typeof(Sprite)) as Sprite;
        // cename takes an index into saveData.Equip rather than a name, so no gameData lookup
        // happens for equipment.
        PanelCompare.transform.GetChild(2).GetComponent<Text>().text=""+cename(int.Parse(slot.name))+"\n\n种类："+saveData.Equip[int.Parse(slot.name)].Kind
        +"\n\n效果："+saveData.Equip[int.Parse(slot.name)].Effect+"\n\n等级："+saveData.Equip[int.Parse(slot.name)].Level+"\n\n售卖价格："
        +saveData.Equip[int.Parse(slot.name)].Sellprice;
        // An empty Limit list is shown as 无; otherwise only the label is written.
        if(saveData.Equip[int.Parse(slot.name)].Limit.Count==0)
        {
            PanelCompare.transform.GetChild(2).GetComponent<Text>().text+="\n\n限制：无";
        }
        else
        {
            PanelCompare.transform.GetChild(2).GetComponent<Text>().text+="\n\n限制：";
        }
        // Score is formatted to two decimals, so 3.14159 shows as 3.14.
        PanelCompare.transform.GetChild(2).GetComponent<Text>().text+="\n\n评分："+string.Format("{0:f2}",saveData.Equip[int.Parse(slot.name)].Score);
        // worn stays -1 when no worn equipment shares this Kind; with several matches the last one
        // in Character.Equip wins.
        int worn=-1;
        // Character.Equip holds indices into saveData.Equip. If the clicked piece is itself worn,
        // it is compared against itself.
        for(int i=0;i<saveData.Character.Equip.Count;i++)
        {
            if(saveData.Equip[saveData.Character.Equip[i]].Kind==saveData.Equip[int.Parse(slot.name)].Kind)
            {
                worn=saveData.Character.Equip[i];
            }
        }
        if(worn==-1)
        {
            // With nothing worn of this Kind, the right icon is hidden and a large 无 is shown
            // instead of stats.
            PanelCompare.transform.GetChild(3).gameObject.SetActive(false);
            PanelCompare.transform.GetChild(4).GetComponent<Text>().text="<size=80> 无</size>";
        }
        else
        {
            // The icon is re-enabled here because an earlier call with no match may have hidden
            // it.
            PanelCompare.transform.GetChild(3).gameObject.SetActive(true);
            PanelCompare.transform.GetChild(3).GetComponent<Image>().sprite=Resources.Load("Equip"+saveData.Equip[worn].Name,typeof(Sprite)) as Sprite;
            PanelCompare.transform.GetChild(4).GetComponent<Text>().text=""+cename(worn)+"\n\n种类："+saveData.Equip[worn].Kind+"\n\n效果："+saveData.Equip[worn].Effect
            +"\n\n等级："+saveData.Equip[worn].Level+"\n\n售卖价格："+saveData.Equip[worn].Sellprice;
            if(saveData.Equip[worn].Limit.Count==0)
            {
                PanelCompare.transform.GetChild(4).GetComponent<Text>().text+="\n\n限制：无";
            }
            else
            {
                PanelCompare.transform.GetChild(4).GetComponent<Text>().text+="\n\n限制：";
            }
            PanelCompare.transform.GetChild(4).GetComponent<Text>().text+="\n\n评分："+string.Format("{0:f2}",saveData.Equip[worn].Score);
        }

    }
    /// <summary>
    /// Book levels run from 0 to Use.Length, and Use holds the skill-point cost of each next level.
    /// So Level is both the count shown and the index of the next level's data.
    /// </summary>
    private void BookDescription(GameObject slot)
    {
        PanelBookDescription.SetActive(true);
        PanelBookDescription.transform.GetChild(0).GetComponent<Image>().sprite=Resources.Load("Book"+saveData.Book[int.Parse(slot.name)].Name,typeof(Sprite)) as Sprite;
        PanelBookDescription.transform.GetChild(1).GetComponent<Text>().text="名字："+cbname(saveData.Book[int.Parse(slot.name)].Name);
        PanelBookDescription.transform.GetChild(2).GetComponent<Text>().text="等级："+saveData.Book[int.Parse(slot.name)].Level+"/"+saveData.Book[int.Parse(slot.name)].Use.Length;
        string lw="";
        // The next-level effect and cost are only read while Level is below Use.Length, which
        // keeps Use[Level] and Num[Level] in range.
        if(saveData.Book[int.Parse(slot.name)].Level<saveData.Book[int.Parse(slot.name)].Use.Length)
        {
            for(int i=0;i<saveData.Book[int.Parse(slot.name)].Add.Count;i++)
            {
                // Each Add entry's Num array is read at the current Level to give the gain the
                // next level brings.
                if(saveData.Book[int.Parse(slot.name)].Add[i].Num[saveData.Book[int.Parse(slot.name)].Level]>=0)
                {
                    // A value from 0 up to but not including 1 is treated as a fraction and shown
                    // as a percentage: 0.05 becomes "+5%".
                    if(saveData.Book[int.Parse(slot.name)].Add[i].Num[saveData.Book[int.Parse(slot.name)].Level]<1)
                    {
                        lw+="\n"+saveData.Book[int.Parse(slot.name)].Add[i].Name+"+"+(saveData.Book[int.Parse(slot.name)].Add[i].Num[saveData.Book[int.Parse(slot.name)].Level]*100)+"%";
                    }
                    else
                    {
                        // A value of 1 or more is shown as a flat amount: 3 becomes "+3".
                        lw+="\n"+saveData.Book[int.Parse(slot.name)].Add[i].Name+"+"+(saveData.Book[int.Parse(slot.name)].Add[i].Num[saveData.Book[int.Parse(slot.name)].Level]);
                    }
                }
                else
                {
                    // A negative value gets no "+", since the number carries its own minus sign:
                    // -2 becomes "Name-2".
                    lw+="\n"+saveData.Book[int.Parse(slot.name)].Add[i].Name+(saveData.Book[int.Parse(slot.name)].Add[i].Num[saveData.Book[int.Parse(slot.name)].Level]);
                }
            }
        }
        else
        {
            lw="已满级";
        }
        PanelBookDescription.transform.GetChild(3).GetComponent<Text>().text="下一级效果："+lw;
        if(saveData.Book[int.Parse(slot.name)].Level<saveData.Book[int.Parse(slot.name)].Use.Length)
            PanelBookDescription.transform.GetChild(4).GetComponent<Text>().text="下一级消耗技能点数："+saveData.Book[int.Parse(slot.name)].Use[saveData.Book[int.Parse(slot.name)].Level];
        else PanelBookDescription.transform.GetChild(4).GetComponent<Text>().text="已满级";
        lw="";
        // Each requirement is written as its Name followed by its Num and a space. An empty Limit
        // list leaves lw empty, which is then replaced with 无.
        for(int i=0;i<saveData.Book[int.Parse(slot.name)].Limit.Count;i++)
        {
            lw+=saveData.Book[int.Parse(slot.name)].Limit[i].Name+saveData.Book[int.Parse(slot.name)].Limit[i].Num+" ";
        }
        if(lw=="") lw="无";
        PanelBookDescription.transform.GetChild(5).GetComponent<Text>().text="学习条件："+lw;
        lw="";
        // An empty Learn means the book teaches nothing special.
        if(saveData.Book[int.Parse(slot.name)].Learn=="") lw="无";
        else
        {
            bool zt=false;
            // The scan only decides the wording. If Learn names a skill in gameData.Skill, the
            // text says that skill is learned at max level; otherwise Learn is appended as free
            // text after "at max level".
            for(int i=0;i<gameData.Skill.Count;i++)
            {
                if(gameData.Skill[i].Name==saveData.Book[int.Parse(slot.name)].Learn)
                {
                    zt=true;
                }
            }
            if(zt) lw="满级后可学会"+saveData.Book[int.Parse(slot.name)].Learn;
            else lw="满级后"+saveData.Book[int.Parse(slot.name)].Learn;
        }
        PanelBookDescription.transform.GetChild(6).GetComponent<Text>().text="特殊："+lw;
    }
    /// <summary>
    /// Mp, Multi, Target and Times are per-level arrays indexed by the skill's current Level.
    /// Needuse holds the use count needed for each next level, so its length is the max level.
    /// </summary>
    private void SkillDescription(GameObject slot)
    {
        PanelSkillDescription.SetActive(true);
        PanelSkillDescription.transform.GetChild(0).GetComponent<Image>().sprite=Resources.Load("Skill"+saveData.Skill[int.Parse(slot.name)].Name,typeof(Sprite)) as Sprite;
        PanelSkillDescription.transform.GetChild(1).GetComponent<Text>().text="名字："+csname(saveData.Skill[int.Parse(slot.name)].Name);
        PanelSkillDescription.transform.GetChild(2).GetComponent<Text>().text="种类："+saveData.Skill[int.Parse(slot.name)].Kind;
        string xg="";
        bool zt=false;
        int i;
        // The 嗜血 special changes the cost label from 内力 to 生命; the amount still comes from
        // Mp[Level].
        for(i=0;i<saveData.Skill[int.Parse(slot.name)].Special.Length;i++)
        {
            if(saveData.Skill[int.Parse(slot.name)].Special[i]=="嗜血") zt=true;
        }
        if(zt) xg+="\n消耗"+saveData.Skill[int.Parse(slot.name)].Mp[saveData.Skill[int.Parse(slot.name)].Level]+"生命";
        else xg+="\n消耗"+saveData.Skill[int.Parse(slot.name)].Mp[saveData.Skill[int.Parse(slot.name)].Level]+"内力";
        // Skills whose Kind is not 内功 always show damage as a percentage of a normal attack: a
        // Multi of 1.5 shows as 150%.
        if(saveData.Skill[int.Parse(slot.name)].Kind!="内功") xg+="\n造成"+saveData.Skill[int.Parse(slot.name)].Multi[saveData.Skill[int.Parse(slot.name)].Level]*100+"%普通攻击的伤害";
        else
        {
            zt=false;
            // For 内功 skills, these names replace the damage line. Two show a flat heal, one shows
            // inner power drained, and two show nothing. Any other 内功 name falls through with zt
            // false and gets the damage line.
            switch(saveData.Skill[int.Parse(slot.name)].Name)
            {
                case "吐纳术":
                case "一灸千金":
                    zt=true;
                    xg+="\n回复"+saveData.Skill[int.Parse(slot.name)].Multi[saveData.Skill[int.Parse(slot.name)].Level]+"生命";
                    break;
                case "凌波微步":
                    zt=true;
                    break;
                case "金刚不坏神功":
                    zt=true;
                    break;
                case "北冥神功":
                    zt=true;
                    xg+="\n吸取"+saveData.Skill[int.Parse(slot.name)].Multi[saveData.Skill[int.Parse(slot.name)].Level]+"内力";
                    break;
            }
            if(!zt) xg+="\n造成"+saveData.Skill[int.Parse(slot.name)].Multi[saveData.Skill[int.Parse(slot.name)].Level]*100+"%普通攻击的伤害";
        }
        // Each state's internal id is turned into its display label, and an id not listed leaves
        // the label empty. Possibility is a fraction: 0.3 shows as "有30%的几率". Target and Layer are
        // inserted as they are.
        for(i=0;i<saveData.Skill[int.Parse(slot.name)].State.Count;i++)
        {
            string zt1="";
            switch(saveData.Skill[int.Parse(slot.name)].State[i].Name)
            {
                case "bleed": zt1="流血"; break;
                case "poison": zt1="中毒"; break;
                case "dizzy": zt1="晕眩"; break;
                case "weak": zt1="虚弱"; break;
                case "fragile": zt1="脆弱"; break;
                case "confuse": zt1="迷惑"; break;
                case "slow": zt1="减速"; break;
                case "cure": zt1="治愈"; break;
                case "work": zt1="运功"; break;
                case "store": zt1="蓄力"; break;
                case "hard": zt1="坚固"; break;
                case "accurate": zt1="精准"; break;
                case "invisible": zt1="隐身"; break;
                case "speedy": zt1="神行"; break;
            }
            xg+="\n有"+(saveData.Skill[int.Parse(slot.name)].State[i].Possibility*100)+"%的几率"+saveData.Skill[int.Parse(slot.name)].State[i].Target+"获得"+saveData.Skill[int.Parse(slot.name)].State[i].Layer+"层"+zt1;
        }
        // The target count for this level is followed by Skillobject, the kind of target as stored
        // on the skill.
        xg+="\n目标人数："+saveData.Skill[int.Parse(slot.name)].Target[saveData.Skill[int.Parse(slot.name)].Level]+"名"+saveData.Skill[int.Parse(slot.name)].Skillobject;
        xg+="\n攻击次数："+saveData.Skill[int.Parse(slot.name)].Times[saveData.Skill[int.Parse(slot.name)].Level];
        PanelSkillDescription.transform.GetChild(3).GetComponent<Text>().text="本级效果："+xg;
        // While Level is below Needuse.Length, this shows the uses so far against the uses the
        // next level needs. Once Level reaches the length, it shows max level.
        if(saveData.Skill[int.Parse(slot.name)].Level<saveData.Skill[int.Parse(slot.name)].Needuse.Length)
        {
            PanelSkillDescription.transform.GetChild(4).GetComponent<Text>().text="到达下一级需要次数："+saveData.Skill[int.Parse(slot.name)].Use
            +"/"+saveData.Skill[int.Parse(slot.name)].Needuse[saveData.Skill[int.Parse(slot.name)].Level];
        }
        else
        {
            PanelSkillDescription.transform.GetChild(4).GetComponent<Text>().text="已满级";
        }
        // xg is reused to build the special-effect lines. Each Special string that matches a case
        // adds one fixed line, and strings with no case add nothing.
        xg="";
        for(i=0;i<saveData.Skill[int.Parse(slot.name)].Special.Length;i++)
        {
            switch (saveData.Skill[int.Parse(slot.name)].Special[i])
            {
                case "一枪定江山":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备龙啸枪时消耗内力-90%";
                    break;
                case "胜利光波":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害时有0.1%的概率目标生命直接清零";
                    break;
                case "重剑无锋":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备重剑或玄铁剑时伤害+50%";
                    break;
                case "唐门暗器":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备暴雨梨花针时伤害+50%";
                    break;
                case "四两拨千斤":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：自身防御越高，造成伤害越高";
                    break;   
                case "青城剑术":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备青城剑时伤害+20%";
                    break;
                case "妙手神偷":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：每次使用有（妙手空空等级*5%）的几率偷到不大于敌人等级*2的金钱，速度越高，几率越高";
                    break; 
                case "飞龙卷云":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：每次使用有（飞龙卷云手等级*5%）的几率偷到不大于敌人等级*3的金钱，速度越高，几率越高";
                    break;
                case "揽月摘星":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：每次使用有（徒手摘星等级*5%）的几率偷到不大于敌人等级*4的金钱，速度越高，几率越高";
                    break;
                case "绝世神偷":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：战斗外偷窃成功率+徒手摘星等级*5%";
                    break;
                case "侠之大者":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：人物声望越高，伤害越高";
                    break;
                case "邪门歪道":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：人物越邪恶，伤害越高";
                    break;
                case "邪恶克星":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：敌人越邪恶，伤害越高";
                    break;   
                case "黯然销魂":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害+角色等级*2%，对小龙女伤害为0";
                    break; 
                case "蛛毒噬心":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：千蛛万毒手每升级一次生命上限-300";
                    break;
                case "外家功夫":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害+强身健体术等级*2.5%";
                    break;
                case "天山神功":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：学会生死符后，使用天山折梅手或天山六阳掌有15%几率对敌人使用生死符";
                    break;
                case "寒冰暗劲":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：学会寒冰真气后，大嵩阳神掌额外附带3层敌人减速效果";
                    break;
                case "五毒毒雾":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：身上有五毒粉时，使用五毒掌会消耗一个五毒粉，五毒掌攻击目标+3，额外附带3层敌人中毒效果";
                    break;
                case "落英无双":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备落英神剑时伤害+25%";
                    break;   
                case "落英缤纷":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：同时学会落英神剑掌和落英剑法后，两门武功的消耗内力-25%";
                    break; 
                // An empty Special entry still adds a line made of just the colon.
                case "":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：";
                    break;
                case "混元内劲":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害+混元功等级*5%";
                    break;
                case "借力打力":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：敌人攻击越高，造成伤害越高";
                    break;
                case "太极生两仪":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备两仪剑时伤害+20%，装备太极剑时伤害+50%";
                    break;
                case "武当内力":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害+武当心法等级*2.5%";
                    break;
                case "华山内力":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害+华山心法等级*2.5%";
                    break;
                case "少林内力":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：造成伤害+少林心法等级*2.5%";
                    break;
                case "冲灵":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备冲灵剑时伤害+30%";
                    break;
                case "伪君子":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备君子剑时伤害+15%，人物声望越高，加成越高";
                    break;
                case "五岳和鸣":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：每获得一个剑法心得伤害+5%，集齐五个剑法心得后五岳剑法的伤害额外+25%";
                    break;
                case "无招胜有招":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：不装备武器时伤害+300%";
                    break;
                case "婵娟一剑":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：学会离合参商后，受到敌人攻击有（离合参商等级*5%）的几率对敌人使用等级0的独孤九剑";
                    break;
                case "太祖神力":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：装备太祖棒时伤害+15%";
                    break;
                case "嗜血":
                    xg+="\n"+saveData.Skill[int.Parse(slot.name)].Special[i]+"：不消耗内力改为消耗生命";
                    break;
            }
        }
        PanelSkillDescription.transform.GetChild(5).GetComponent<Text>().text="特殊效果："+xg;
        // The level is shown against Needuse.Length, the same bound used for the progress line
        // above.
        PanelSkillDescription.transform.GetChild(6).GetComponent<Text>().text="当前等级："+saveData.Skill[int.Parse(slot.name)].Level+"/"+saveData.Skill[int.Parse(slot.name)].Needuse.Length;
    }
    /// <summary>
    /// The scan has no early exit, so if names repeat, the last match in gameData.Item is returned.
    /// An absent name gives -1.
    /// </summary>
    private int WhatItem(string targetName)
    {
        int found=-1;
        for(int t=0;t<gameData.Item.Count;t++)
        {
            if(targetName==gameData.Item[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Same last-match linear scan as WhatItem, over gameData.Equip.
    /// </summary>
    private int WhatEquip(string targetName)
    {
        int found=-1;
        for(int t=0;t<gameData.Equip.Count;t++)
        {
            if(targetName==gameData.Equip[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Same last-match linear scan, over gameData.Book; cbname depends on it.
    /// </summary>
    private int WhatBook(string targetName)
    {
        int found=-1;
        for(int t=0;t<gameData.Book.Count;t++)
        {
            if(targetName==gameData.Book[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Same last-match linear scan, over gameData.Skill; csname depends on it.
    /// </summary>
    private int WhatSkill(string targetName)
    {
        int found=-1;
        for(int t=0;t<gameData.Skill.Count;t++)
        {
            if(targetName==gameData.Skill[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Unlike the item, equipment, book and skill lookups, this searches the saved list,
    /// saveData.Npc. It returns -1 when the name is absent.
    /// </summary>
    private int WhatNpc(string targetName)
    {
        int found=-1;
        for(int t=0;t<saveData.Npc.Count;t++)
        {
            if(targetName==saveData.Npc[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Searches saveData.Mission and returns the last index with a matching Name, or -1.
    /// </summary>
    private int WhatMission(string targetName)
    {
        int found=-1;
        for(int t=0;t<saveData.Mission.Count;t++)
        {
            if(targetName==saveData.Mission[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Searches saveData.Map and returns the last index with a matching Name, or -1.
    /// </summary>
    private int WhatMap(string targetName)
    {
        int found=-1;
        for(int t=0;t<saveData.Map.Count;t++)
        {
            if(targetName==saveData.Map[t].Name)
            {
                found=t;
            }
        }
        return found;
    }
    /// <summary>
    /// Rarity is used as the value of a Unity rich-text colour tag: a Rarity of "red" and a name X
    /// give "&lt;color=red&gt;X&lt;/color&gt;".
    /// </summary>
    private string ciname(string itemName)
    {
        string xg="<color="+gameData.Item[WhatItem(itemName)].Rarity+">"+itemName+"</color>";
        return xg;
    }
    /// <summary>
    /// Reads both the colour and the name from the saved equipment entry at the given index, so the
    /// index must be in range of saveData.Equip.
    /// </summary>
    private string cename(int index)
    {
        string xg="<color="+saveData.Equip[index].Rarity+">"+saveData.Equip[index].Name+"</color>";
        return xg;
    }
    /// <summary>
    /// This is the only colour helper that handles an unknown name: a -1 from WhatNpc returns the
    /// plain name with no colour tag.
    /// </summary>
    public string NpcColorName(string npcName)
    {
        int index = WhatNpc(npcName);
        return index < 0 ? npcName : "<color=" + saveData.Npc[index].Rarity + ">" + npcName + "</color>";
    }
    /// <summary>
    /// Takes the colour from gameData.Book by name, so the name must exist there.
    /// </summary>
    private string cbname(string bookName)
    {
        string xg="<color="+gameData.Book[WhatBook(bookName)].Rarity+">"+bookName+"</color>";
        return xg;
    }
    /// <summary>
    /// Takes the colour from gameData.Skill by name, so the name must exist there.
    /// </summary>
    private string csname(string skillName)
    {
        string xg="<color="+gameData.Skill[WhatSkill(skillName)].Rarity+">"+skillName+"</color>";
        return xg;
    }
    /// <summary>
    /// Saves the slot index in sellindex for ItemSellChange, shows the quantity view (child 1),
    /// hides child 2, and resets both labels and the slider to 0.
    /// </summary>
    private void ItemSell(GameObject slot)
    {
        sellindex=int.Parse(slot.name);
        PanelSell.SetActive(true);
        PanelSell.transform.GetChild(1).gameObject.SetActive(true);
        PanelSell.transform.GetChild(2).gameObject.SetActive(false);
        PanelSell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text="数量：0";
        PanelSell.transform.GetChild(1).GetChild(2).GetComponent<Text>().text="总价：0";
        // Setting the slider maximum to the owned count stops the chosen quantity from going above
        // what the player holds.
        PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().maxValue=saveData.Item[sellindex].Num;
        PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value=0;
    }
    /// <summary>
    /// Recomputes both labels from the current slider value and the item stored in sellindex. A
    /// value of 3 with a Sellprice of 20 shows "数量：3" and "总价：60".
    /// </summary>
    public void ItemSellChange()
    {
        PanelSell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text="数量："+PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value;
        PanelSell.transform.GetChild(1).GetChild(2).GetComponent<Text>().text="总价："+PanelSell.transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Slider>().value*saveData.Item[sellindex].Sellprice;
    }
}
