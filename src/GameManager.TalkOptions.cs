/*
 * Builds the conversation options for the NPC the player is currently talking to. TalkDetail and
 * MissionDetail test mission progress, feeling, items, books, level and fame, then pass candidate
 * options to GiveTalk or the three-argument GiveMission. GiveTalk drops any option whose NPC is
 * not the one at saveData.Npc[npcname]. GiveMission hands its NPC name and opening line on to the
 * four-argument overload. ExtraDialog turns a numbered extra-option tag such as "额外1" into the
 * player's spoken line for that NPC, using a static name table built on first use.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Lets callers list options for every NPC unconditionally. Only the option whose name equals
	/// the current NPC's Name becomes a dialog entry, so the long lists in TalkDetail and
	/// MissionDetail cost nothing for other NPCs.
	/// </summary>
	private void GiveTalk(string name, string dialog)
	{
		if (this.saveData.Npc[this.npcname].Name == name)
		{
			this.CreateDialog(dialog);
		}
	}

	/// <summary>
	/// Scans every mission and forwards only those whose name matches and whose State is still the
	/// literal "未接受". Calling it again after the mission has left that state does nothing. A name
	/// that matches no mission is also ignored.
	/// </summary>
	private void GiveMission(string misname, string npcname, string dialog)
	{
		for (int i = 0; i < this.saveData.Mission.Count; i++)
		{
			if (this.saveData.Mission[i].State == "未接受" && this.saveData.Mission[i].Name == misname)
			{
				this.GiveMission(npcname, i, -9, dialog);
			}
		}
	}

	/// <summary>
	/// The comparison is inclusive, so a Feeling of exactly 30 passes FeelingCheck(name, 30). The
	/// name is resolved to an index through WhatNpc rather than through the current npcname, so any
	/// NPC's feeling can gate the current NPC's options.
	/// </summary>
	private bool FeelingCheck(string name, int a)
	{
		return this.saveData.Npc[this.WhatNpc(name)].Feeling >= a;
	}

	private void CaveGive()
	{
		this.AddBook("凌波微步心法");
		this.AddBook("北冥神功心法");
	}

	/// <summary>
	/// Conditional options come first. The unconditional options that follow rely entirely on
	/// GiveTalk's name filter.
	/// </summary>
	private void TalkDetail()
	{
		if (this.IsMissStep("初来乍到", 1))
		{
			this.GiveTalk("李小渔", "额外0");
			this.GiveTalk("李小渔", "钓鱼");
		}
		if (this.IsMissStep("找医生看病真是件难事", 1))
		{
			this.GiveTalk("赤脚医生", "额外0");
		}
		// These thresholds are cumulative rather than exclusive: at a feeling of 60 both "额外1" and
		// "额外2" are offered.
		if (this.FeelingCheck("李小渔", 30))
		{
			this.GiveTalk("李小渔", "额外1");
		}
		if (this.FeelingCheck("李小渔", 60))
		{
			this.GiveTalk("李小渔", "额外2");
		}
		if (this.FeelingCheck("李小渔", 100) && this.IsMissComplete("寻宝图"))
		{
			this.GiveMission("世外桃源", "李小渔", "<color=green>小渔，你之前是不是说过希望一家人能到一座小岛上安居乐业吗？</color>");
		}
		// The same mission, "桥下何处遇秋风", also appears in MissionDetail with no feeling gate and a
		// different opening line. Whichever call runs, the state check in GiveMission keeps it
		// from being offered once accepted.
		if (this.FeelingCheck("桥下秋风在", 30))
		{
			this.GiveMission("桥下何处遇秋风", "桥下秋风在", "<color=green>秋风老哥，你怎么闷闷不乐啊？</color>");
		}
		if (this.FeelingCheck("桥下秋风在", 999) && !this.ItemCheck("作弊神器", 1) && this.ItemCheck("作弊神器（伪）", 1))
		{
			this.GiveTalk("桥下秋风在", "额外0");
		}
		this.GiveTalk("老村长", "额外0");
		this.GiveTalk("市场管理员", "额外0");
		this.GiveTalk("市场管理员", "开启市场");
		this.GiveTalk("店小二", "休息");
		this.GiveTalk("老鸨", "额外0");
		this.GiveTalk("老鸨", "挂机");
		this.GiveTalk("公告栏", "查看悬赏");
		this.GiveTalk("捕快", "额外0");
		this.GiveTalk("赌场老板", "开启赌场");
		this.GiveTalk("赌场老板", "兑换筹码");
		this.GiveTalk("草丛", "采药");
		this.GiveTalk("铁匠铺老板", "打造");
		this.GiveTalk("回春堂老板", "炼药");
		this.GiveTalk("武馆馆长", "学武功");
		this.GiveTalk("武馆馆长", "木头人陪练（1次500金钱）");
		this.GiveTalk("同福客栈掌柜", "烹饪");
		this.GiveTalk("桥下秋风在", "领取礼包");
		this.GiveTalk("守门僧人", "烧香拜佛");
		this.GiveTalk("韦郎君", "兑换武功秘籍");
		this.GiveTalk("韦郎君", "额外0");
		this.GiveTalk("百晓生", "兑换装备");
		this.GiveTalk("百晓生", "额外0");
		this.GiveTalk("书架", "偷书");
		this.GiveTalk("江湖中人", "最近江湖上有什么传闻吗");

		// The statue's extra option stays available only while no book in saveData.Book has
		// exactly this name. CaveGive adds a book with this name.
		bool hasbook = false;
		for (int i = 0; i < this.saveData.Book.Count; i++)
		{
			if (this.saveData.Book[i].Name == "凌波微步心法")
			{
				hasbook = true;
			}
		}
		if (!hasbook)
		{
			this.GiveTalk("雕像", "额外0");
		}
		this.GiveTalk("擂台报名人", "无尽擂台");
		this.GiveTalk("擂台报名人", "额外0");
		this.GiveTalk("妙手神偷", "额外0");
		if (this.IsMissComplete("地字通缉令"))
		{
			this.GiveTalk("捕快", "购置房产");
		}
		// Every NPC whose name contains the substring gets the same three property options. This
		// covers any number of such NPCs without listing them individually.
		for (int j = 0; j < this.saveData.Npc.Count; j++)
		{
			if (this.saveData.Npc[j].Name.Contains("总管"))
			{
				this.GiveTalk(this.saveData.Npc[j].Name, "睡觉");
				this.GiveTalk(this.saveData.Npc[j].Name, "升级房产");
				this.GiveTalk(this.saveData.Npc[j].Name, "出售房产");
			}
		}
		if (this.IsMissComplete("寻找五毒"))
		{
			this.GiveTalk("紫儿", "炼制五毒粉");
		}
	}

	private string ExtraDialog(string a)
	{
		// Only the digits after the "额外" prefix are parsed, for example "额外2" gives option 2. A
		// tag with no such prefix, such as "钓鱼", leaves non-numeric text, and int.Parse throws a
		// FormatException.
		int option = int.Parse(a.Replace("额外", string.Empty));
		string name = this.saveData.Npc[this.npcname].Name;
		if (name != null)
		{
			Dictionary<string, int> dictionary = GameManager.extradialogcases;
			// The table is stored in the static field, so it is created once and reused by every
			// later call and every instance.
			if (dictionary == null)
			{
				dictionary = (GameManager.extradialogcases = new Dictionary<string, int>(14)
				{
					{
						"李游乐",
						0
					},
					{
						"李小渔",
						1
					},
					{
						"老村长",
						2
					},
					{
						"赤脚医生",
						3
					},
					{
						"市场管理员",
						4
					},
					{
						"赌场老板",
						5
					},
					{
						"老鸨",
						6
					},
					{
						"捕快",
						7
					},
					{
						"雕像",
						8
					},
					{
						"韦郎君",
						9
					},
					{
						"擂台报名人",
						10
					},
					{
						"桥下秋风在",
						11
					},
					{
						"妙手神偷",
						12
					},
					{
						"百晓生",
						13
					}
				});
			}
			int villager;
			// Names missing from the table, and option numbers a case does not handle, fall
			// through. The tag is then returned unchanged.
			if (dictionary.TryGetValue(name, out villager))
			{
				switch (villager)
				{
				// For this NPC option 0 maps to an empty string rather than to a line of text.
				case 0:
					if (option == 0)
					{
						a = string.Empty;
					}
					break;
				case 1:
					if (option == 0)
					{
						a = "小渔，你知道钓鱼有什么技巧吗？";
					}
					else if (option == 1)
					{
						a = "小渔，你在想什么呢？";
					}
					else if (option == 2)
					{
						a = "李兄最近好像很郁闷，发生了什么？";
					}
					else if (option == 3)
					{
						a = "小渔，李兄最近好像很郁闷，发生了什么？";
					}
					break;
				case 2:
					if (option == 0)
					{
						a = "你能和我说下这个世界的情况吗？";
					}
					break;
				case 3:
					if (option == 0)
					{
						a = "医生，我要上哪去采药呢？";
					}
					break;
				case 4:
					if (option == 0)
					{
						a = "你能和我讲讲市场的情况吗？";
					}
					break;
				case 5:
					if (option == 0)
					{
						a = "老板，我刚来此地，还不太熟悉规则，你能讲讲嘛？";
					}
					break;
				case 6:
					if (option == 0)
					{
						a = "你们这不是烟花之地吗？怎么还能让人挂起机来了。";
					}
					break;
				case 7:
					if (option == 0)
					{
						a = "这公告栏主要有何用呢？";
					}
					break;
				case 8:
					if (option == 0)
					{
						a = "一个蒲团放在雕像前（os：不是吧，又是这老套路……）";
					}
					break;
				case 9:
					if (option == 0)
					{
						a = "听说你有很多秘籍？";
					}
					break;
				case 10:
					if (option == 0)
					{
						a = "你能和我讲讲擂台的规则吗？";
					}
					break;
				case 11:
					if (option == 0)
					{
						a = "嘿，叫你呢，我有些话要和你说……";
					}
					break;
				case 12:
					if (option == 0)
					{
						a = "这位大哥，你好像有点面熟哦……";
					}
					break;
				case 13:
					if (option == 0)
					{
						a = "听说你这里能兑换高级装备？";
					}
					break;
				}
			}
		}
		return a;
	}

	/// <summary>
	/// Offers missions by their opening line. Most calls are unconditional and depend on
	/// GiveMission's state filter. Gated calls add requirements on mission steps, completion,
	/// level, fame or feeling.
	/// </summary>
	private void MissionDetail()
	{
		if (this.IsMissStep("找医生看病真是件难事", 2))
		{
			this.GiveMission("王猎户的请求", "王猎户", "<color=blue>王大哥，听说你们很缺野猪牙？</color>");
		}
		
		if (this.IsMissComplete("初来乍到"))
		{
			this.GiveMission("小青风年", "老村长", "<color=green>村长，你手里那是什么啊？</color>");
			this.GiveMission("女人的心思", "兰花", "<color=green>（哎，李游乐怎么拿着一捧菊花和这位姑娘说话？）</color>");
		}
		if (this.IsMissComplete("我想成为大侠"))
		{
			this.GiveMission("仪琳有求", "仪琳", "<color=green>（仪琳叫住了你）这位少侠，仪琳有一事相求</color>");
			// The sect missions appear only while School is the literal "无" and none of the five
			// sect paths has been accepted. Accepting any one of them therefore stops the others
			// from being offered.
			if (this.saveData.Character.School == "无" && !this.IsMissAccept("武当之路") && !this.IsMissAccept("少林之路") && !this.IsMissAccept("华山之路") && !this.IsMissAccept("丐帮之路") && !this.IsMissAccept("魔教之路"))
			{
				this.GiveMission("武当之路", "武当弟子", "<color=orange>武当派侠肝义胆，我要进武当！</color>");
				this.GiveMission("少林之路", "少林弟子", "<color=orange>少林寺武林正宗，我要入少林！</color>");
				this.GiveMission("丐帮之路", "丐帮弟子", "<color=orange>丐帮天下第一大帮，加入丐帮应该是不错的选择。</color>");
			}
		}
		// The withdrawal option exists only while the path is accepted and IsMissStepOnly reports
		// step 0 for it.
		if (this.IsMissAccept("少林之路") && this.IsMissStepOnly("少林之路", 0))
		{
			this.GiveTalk("少林弟子", "我不想入少林了");
		}
		if (this.IsMissAccept("武当之路") && this.IsMissStepOnly("武当之路", 0))
		{
			this.GiveTalk("武当弟子", "我不想入武当了");
		}
		if (this.IsMissStep("武当之路", 5))
		{
			this.GiveMission("惩恶扬善：一", "宋师叔", "<color=blue>师叔，有什么我能帮忙的吗？</color>");
		}
		if (this.IsMissStep("武当之路", 6))
		{
			this.GiveMission("惩恶扬善：二", "宋师叔", "<color=blue>师叔，有没有更难的任务需要我帮忙？</color>");
		}
		this.GiveMission("我就是管不住嘴", "刘大妈", "<color=green>大妈，听说你做的肉包子很好吃，来一屉尝尝鲜。</color>");
		this.GiveMission("健忘症的猎人：一", "粗心的猎人", "<color=blue>这位老哥，你在找什么啊？</color>");
		// The level check is inclusive: a level of 7 already unlocks the second part.
		if (this.saveData.Character.Level >= 7)
		{
			this.GiveMission("健忘症的猎人：二", "粗心的猎人", "<color=blue>老哥，你这次又把什么东西弄丢了？</color>");
		}
		this.GiveMission("复仇的烈焰", "林平之", "<color=green>这偌大的镖局，怎么只剩下你一个人啊？</color>");
		this.GiveMission("人老心不老", "老顽童", "<color=green>（老顽童直勾勾地盯着你看）额，前辈有什么事吗？</color>");
		this.GiveMission("整理佛经", "玄寂", "<color=blue>（玄寂大师好像很愁的样子。）</color>");
		if (this.FeelingCheck("玄寂", 50))
		{
			this.GiveMission("扩充藏书", "玄寂", "<color=green>（玄寂大师叫住了你）少侠，老朽有一事相求。</color>");
		}
		this.GiveMission("桥下何处遇秋风", "桥下秋风在", "<color=green>这位大哥，你为何一脸严肃地站在妓院里呢？</color>");
		if (this.FeelingCheck("雕兄", 30))
		{
			this.GiveMission("故人的消息", "雕兄", "<color=green>哎，雕兄好像有事找我。</color>");
		}
		this.GiveMission("保家卫国", "小兵甲", "<color=green>你一个小兵，天天这么辛苦地操练，为了什么呢？</color>");
		if (this.IsMissStep("丐帮之路", 5))
		{
			this.GiveMission("郭芙的心思", "郭芙", "<color=green>芙姐，你怎么不理人啊？</color>");
		}
		this.GiveMission("道士下山", "老鸨", "<color=green>（老鸨叫住了你）公子，进来坐会啊~</color>");
		if (this.IsMissStep("丐帮之路", 2))
		{
			this.GiveMission("世间美味", "洪七公", "<color=green>（七公叫住了你）小子，七公现在很饿，有没有什么好吃的东西？</color>");
			this.GiveMission("相依为命", "小乞丐", "<color=green>（小乞丐拉住了你的衣角）大侠，求你救救我的狗！</color>");
		}
		this.GiveMission("天上掉馅饼", "丐帮弟子", "<color=green>（你发现丐帮弟子看着一堆彩票喃喃自语……）</color>");
		this.GiveMission("鱼贩子", "同福客栈掌柜", "<color=blue>听说你们这里需要大量新鲜的鱼？</color>");
		this.GiveMission("收购皮毛", "杂货铺老板", "<color=blue>老板，我这里有上好的皮毛，开个价吧。</color>");
		this.GiveMission("收购药材", "回春堂老板", "<color=blue>听说你们这里一年到头都在收购药材？</color>");
		if (this.IsMissStep("少林之路", 2))
		{
			this.GiveMission("铜人历练", "玄难", "<color=blue>报名铜人历练</color>");
		}
		if (this.IsMissStep("少林之路", 6))
		{
			this.GiveMission("最好的伙伴", "小黄狗", "<color=green>（小黄狗汪汪地对你叫着）</color>");
		}
		// This needs both completion of the Shaolin path and at least 150 fame. Either condition
		// alone is not enough.
		if (this.IsMissComplete("少林之路") && this.saveData.Character.Fame >= 150)
		{
			this.GiveMission("达摩首座", "玄难", "<color=green>（玄难大师叫住了你）我这里有项历练要给你。</color>");
		}
		if (this.IsMissComplete("我想成为大侠"))
		{
			this.GiveMission("稳赚不赔", "田剥光", "<color=green>（这个淫贼，在这里鬼鬼祟祟干什么呢？）</color>");
		}
		if (this.IsMissComplete("保家卫国") && this.FeelingCheck("百夫长", 50))
		{
			this.GiveMission("王业不偏安", "百夫长", "<color=green>（百夫长表情十分痛苦）百夫长，你怎么了？</color>");
		}
		this.GiveMission("寻找五毒", "紫儿", "<color=green>（这位姑娘怎么一个人在破庙里待着？）</color>");
		if (this.IsMissComplete("寻找五毒") && this.FeelingCheck("紫儿", 50))
		{
			this.GiveMission("五毒传承", "紫儿", "<color=green>紫儿小姐，在下虽然有了五毒粉，但还不知道它的具体用途，可否告知一二？</color>");
		}
	}
}
