/*
 * Loads the static game definitions into gameData at startup, then either restores a saved game or
 * runs character creation, chosen by the PlayerPrefs flag "isload". Saves are saveData serialized
 * to JSON with LitJson, AES-encrypted with savekey, Base64-encoded and written as
 * "MySave<name>.json" under persistentDataPath. Loading a save follows a fixed chain: LoadShow
 * records the chosen card's name, LoadConfim stores it in PlayerPrefs and reloads the scene, and
 * an Initialize coroutine loads gameData before calling LoadGame. LoadGame then merges fresh
 * definitions from gameData into the loaded save while keeping per-save progress. The file also
 * handles gift codes, level-up, debug commands and sect-gated map travel.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Fungus;
using LitJson;
using System.Text;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Prints the name of each gameData item that has no image in the scanned folder. An image is
    /// matched through its .meta file: for example "Item铁剑.png.meta" becomes "铁剑" once "Item",
    /// ".png" and ".meta" are stripped. If the directory does not exist, the method does nothing.
    /// </summary>
    private void UnUseItem()
    {
        string path = "E:/Resources";
        if (Directory.Exists(path))
        {
            DirectoryInfo di = new DirectoryInfo(path);
            FileInfo[] fi = di.GetFiles();

            List<string> haveItem = new List<string>();

            for (int a = 0; a < fi.Length; a++)
            {
                // Only .meta files whose name contains "Item" are considered. A name can pass both
                // the "png" and "jpg" checks below, because each is a plain substring test.
                if (fi[a].Name.EndsWith(".meta") && fi[a].Name.Contains("Item"))
                {
                    if (fi[a].Name.Contains("png"))
                    {
                        for (int b = 0; b < gameData.Item.Count; b++)
                        {
                            if (gameData.Item[b].Name == fi[a].Name.Replace("Item", string.Empty).Replace(".png", string.Empty).Replace(".meta", string.Empty))
                            {
                                haveItem.Add(gameData.Item[b].Name);
                            }
                        }
                    }

                    if (fi[a].Name.Contains("jpg"))
                    {
                        for (int b = 0; b < gameData.Item.Count; b++)
                        {
                            if (gameData.Item[b].Name == fi[a].Name.Replace("Item", string.Empty).Replace(".jpg", string.Empty).Replace(".meta", string.Empty))
                            {
                                haveItem.Add(gameData.Item[b].Name);
                            }
                        }
                    }
                }
            }

            // isItem starts as every item name. Removing each name that has an image leaves the
            // names of items without one.
            List<string> isItem = new List<string>();
            for (int a = 0; a < gameData.Item.Count; a++)
            {
                isItem.Add(gameData.Item[a].Name);
            }

            for (int a = 0; a < haveItem.Count; a++)
            {
                for (int b = 0; b < isItem.Count; b++)
                {
                    if (isItem[b] == haveItem[a])
                    {
                        isItem.RemoveAt(b);
                    }
                }
            }

            for (int a = 0; a < isItem.Count; a++)
            {
                print(isItem[a]);
            }
        }
    }

    #region 基础设置

    /// <summary>
    /// Shows the about panel and puts the current gameversion into its text.
    /// </summary>
    public void AboutOpen()
    {
        PanelAbout.SetActive(true);
        AboutText.text = "本游戏是文字武侠养成挂机类游戏，当前处于框架测试阶段，bug很多，如果有什么不懂的或者想反馈的或者想吐槽的欢迎加群。如果对我的游戏感兴趣，可以试下我的另一个游戏《校园幻想录》，也在taptap上。\n\n游戏群：123456789\n\n版本：<color=cyan>" + gameversion + "</color>\n\n作者：dortaza";
    }

    /// <summary>
    /// Loads the plain, unencrypted GameData.json, unlike InitializeData, which reads the encrypted
    /// copy. The request is polled once per frame until done, so gameData is set before LoadGame or
    /// StartGame reads it.
    /// </summary>
    IEnumerator InitializeTest(string path)
    {
        PanelLoad.SetActive(true);
        WWW www = new WWW(path + "/GameData.json");
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        gameData = JsonMapper.ToObject<GameData>(www.text);

        PanelLoad.SetActive(false);
        MessageShow("欢迎来到虾米传奇！当前版本：<color=cyan>" + gameversion + "</color>");

        // An "isload" value of 1 is written only by LoadConfim, and LoadGame resets it to 0. Any
        // other value, including the default 0 when the key is missing, starts a new character.
        if (PlayerPrefs.GetInt("isload") == 1)
        {
            LoadGame();
        }
        else
        {
            StartGame();
        }
        yield return null;
    }

    /// <summary>
    /// Reads GameData1.json, the Base64 AES text produced by HaHa, and decrypts it with the same
    /// savekey before parsing.
    /// </summary>
    IEnumerator InitializeData(string path)
    {
        PanelLoad.SetActive(true);
        WWW www = new WWW(path + "/GameData1.json");
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        string s = ConductDecrypt(www.text, savekey);
        gameData = JsonMapper.ToObject<GameData>(s);

        PanelLoad.SetActive(false);
        MessageShow("欢迎来到虾米传奇！当前版本：<color=cyan>" + gameversion + "</color>");

        if (PlayerPrefs.GetInt("isload") == 1)
        {
            LoadGame();
        }
        else
        {
            StartGame();
        }
        yield return null;
    }
    #endregion

    #region 存档功能

    /// <summary>
    /// Saves under the name typed into SaveInput. An empty field only shows a prompt and writes
    /// nothing.
    /// </summary>
    public void SaveNormal()
    {
        if (SaveInput.text != string.Empty)
        {
            SaveGame(SaveInput.text);
        }
        else
        {
            InfoShow("请输入存档名！");
        }
    }

    public void SaveQuick()
    {
        SaveGame("快速存档");
    }

    /// <summary>
    /// The file name is "MySave" + a + ".json". For example, a = "快速存档" gives "MySave快速存档.json". If
    /// a file with exactly that name exists, it is deleted and rewritten.
    /// </summary>
    void SaveGame(string a)
    {
        bool overwritten = false;
        List<string> saves = GetFileName(Application.persistentDataPath, ".json");
        for (int i = 0; i < saves.Count; i++)
        {
            if (saves[i] == "MySave" + a + ".json")
            {
                // The overwrite notice is suppressed for the "自动存档" name, but the plain "saved"
                // notice below still appears when no earlier auto-save existed.
                if (a != "自动存档")
                {
                    InfoShow("已覆盖存档！");
                }

                File.Delete(Application.persistentDataPath + "/MySave" + a + ".json");
                overwritten = true;
            }
        }

        if (!overwritten)
        {
            InfoShow("已存档！");
        }

        // CreateText creates the file, or truncates it if it still exists.
        FileInfo file = new FileInfo(Application.persistentDataPath + "/MySave" + a + ".json");
        StreamWriter sw = file.CreateText();
        // The current SceneName is stored in the save so that LoadGame can pass it to MapConfim
        // and return the player to the same map.
        saveData.Mapname = SceneName;
        string s = ConductEncryption(JsonMapper.ToJson(saveData), savekey);
        sw.WriteLine(s);
        sw.Close();

        // The card list is rebuilt only if the save panel is open, so a new save appears in it at
        // once.
        if (PanelSave.activeInHierarchy)
        {
            SaveShow();
        }
    }

    /// <summary>
    /// Produces GameData1.json, the encrypted definitions file that InitializeData reads. It
    /// encrypts streamingAssets/GameData.json with savekey and writes the result to the dataPath
    /// folder.
    /// </summary>
    void HaHa()
    {
        StreamReader sr = new StreamReader(Application.streamingAssetsPath + "/GameData.json");
        string s = ConductEncryption(sr.ReadToEnd(), savekey);
        sr.Close();

        FileInfo t = new FileInfo(Application.dataPath + "/GameData1.json");
        StreamWriter sw = t.CreateText();
        sw.WriteLine(s);
        sw.Close();
    }

    /// <summary>
    /// Uses the UTF-8 bytes of _keyValue directly as the AES key. Their length must be 16, 24 or 32
    /// bytes, or setting Key throws. The mode is ECB with PKCS7 padding, so the output is always a
    /// whole number of 16-byte blocks before Base64 encoding. The same string and key always give
    /// the same output.
    /// </summary>
    string ConductEncryption(string _input, string _keyValue)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(_keyValue);
        RijndaelManaged rijndael = new RijndaelManaged();                        //建立一個Rij的物件
        rijndael.Key = keyArray;                                        //設定Rij的key
        rijndael.Mode = CipherMode.ECB;
        rijndael.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rijndael.CreateEncryptor();
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(_input);
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);  //開始加密
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    /// <summary>
    /// Reverses ConductEncryption with the same key rules. Text that is not valid Base64 throws
    /// FormatException. Whitespace such as the trailing newline written by WriteLine is ignored
    /// during decoding.
    /// </summary>
    string ConductDecrypt(string _valueDense, string _keyValue)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(_keyValue);
        RijndaelManaged rijndael = new RijndaelManaged();                        //建立一個Rij的物件
        rijndael.Key = keyArray;                                        //設定Rij的key
        rijndael.Mode = CipherMode.ECB;
        rijndael.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rijndael.CreateDecryptor();                  //建立 Dencrypt物件
        byte[] toDecryptArray = Convert.FromBase64String(_valueDense);
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
        return Encoding.UTF8.GetString(resultArray);
    }

    /// <summary>
    /// Returns bare file names, not paths. The extension test ignores case, and "MySave" may appear
    /// anywhere in the name. Other JSON files in the folder are therefore excluded.
    /// </summary>
    List<string> GetFileName(string dir, string ext)
    {
        List<string> s = new List<string>();
        DirectoryInfo direction = new DirectoryInfo(dir);
        FileInfo[] files = direction.GetFiles();
        for (int i = 0; i < files.Length; i++)
        {

            if (files[i].Extension.ToUpper() == ext.ToUpper() && files[i].Name.Contains("MySave"))
            {
                s.Add(files[i].Name);
            }
        }
        return s;
    }

    public void SaveShow()
    {
        // Destroy is deferred until the end of the frame, so childCount stays the same during this
        // loop and every old card is removed.
        for (int j = 0; j < PanelSave.transform.GetChild(1).GetChild(0).childCount; j++)
        {
            Destroy(PanelSave.transform.GetChild(1).GetChild(0).GetChild(j).gameObject);
        }

        List<string> saves = GetFileName(Application.persistentDataPath, ".json");
        for (int i = 0; i < saves.Count; i++)
        {
            GameObject prefab = (GameObject)Resources.Load("GuajiCard", typeof(GameObject));
            GameObject tmp = Instantiate(prefab, PanelSave.transform.GetChild(1).GetChild(0));
            // The card's GameObject name is the save name with "MySave" and ".json" stripped.
            // LoadShow and LoadDelete rebuild the file path from this name.
            tmp.name = saves[i].Replace("MySave", string.Empty).Replace(".json", string.Empty);
            tmp.transform.GetChild(0).GetComponent<Text>().text = "存档：" + saves[i].Replace("MySave", string.Empty).Replace(".json", string.Empty);
            //读取
            tmp.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate () { LoadShow(tmp); });
        }

        PanelSave.SetActive(true);
    }

    /// <summary>
    /// Requires gameData to be loaded already, because every merge below reads from it. The save
    /// name comes from the PlayerPrefs key "loadname", which LoadConfim writes.
    /// </summary>
    void LoadGame()
    {
        StreamReader sr = new StreamReader(Application.persistentDataPath + "/MySave" + PlayerPrefs.GetString("loadname") + ".json");
        // Closed before decrypting, so a save that fails to decrypt or parse leaves no open file.
        string s = sr.ReadToEnd();
        sr.Close();
        s = ConductDecrypt(s, savekey);
        saveData = JsonMapper.ToObject<SaveData>(s);

        //NPC更新
        List<string> tmpNpc = new List<string>();
        // Every saved NPC whose name matches a definition is replaced by that definition, keeping
        // only its saved Feeling and Item. Any other saved stats are taken from gameData.
        for (int i = 0; i < gameData.Npc.Count; i++)
        {
            tmpNpc.Add(gameData.Npc[i].Name);

            for (int j = 0; j < saveData.Npc.Count; j++)
            {
                if (saveData.Npc[j].Name == gameData.Npc[i].Name)
                {
                    int tmpFeeling = saveData.Npc[j].Feeling;
                    List<BattleItem> tmpItem = saveData.Npc[j].Item;
                    saveData.Npc[j] = gameData.Npc[i];
                    saveData.Npc[j].Feeling = tmpFeeling;
                    saveData.Npc[j].Item = tmpItem;
                }
            }
        }
        // After this loop, tmpNpc holds only names that are defined in gameData but missing from
        // the save. The i-- makes up for the removed entry. For example, if the definitions are A,
        // B and C and the save has A and B, only C remains and is appended below.
        for (int i = 0; i < tmpNpc.Count; i++)
        {
            for (int j = 0; j < saveData.Npc.Count; j++)
            {
                if (saveData.Npc[j].Name == tmpNpc[i])
                {
                    tmpNpc.RemoveAt(i);
                    i--;
                    break;
                }
            }
        }
        for (int i = 0; i < tmpNpc.Count; i++)
        {
            for (int j = 0; j < gameData.Npc.Count; j++)
            {
                if (gameData.Npc[j].Name == tmpNpc[i])
                {
                    saveData.Npc.Add(gameData.Npc[j]);
                }
            }
        }

        //任务更新
        for (int i = 0; i < gameData.Mission.Count; i++)
        {
            for (int j = 0; j < saveData.Mission.Count; j++)
            {
                if (saveData.Mission[j].Name == gameData.Mission[i].Name)
                {
                    int tmpStep = saveData.Mission[j].Step;
                    string tmpState = saveData.Mission[j].State;
                    saveData.Mission[j] = gameData.Mission[i];
                    saveData.Mission[j].Step = tmpStep;
                    saveData.Mission[j].State = tmpState;
                }
            }
        }
        // Missions are appended from the end of gameData.Mission, newest first. For example, with
        // 10 definitions and 8 saved missions, k = 2, so indices 9 and then 8 are added. Missions
        // in the save are not matched by name at this step.
        int k = gameData.Mission.Count - saveData.Mission.Count;
        if (k > 0)
        {
            for (int i = 0; i < k; i++)
            {
                saveData.Mission.Add(gameData.Mission[gameData.Mission.Count - 1 - i]);
            }
        }

        //技能更新
        for (int i = 0; i < saveData.Skill.Count; i++)
        {
            for (int j = 0; j < gameData.Skill.Count; j++)
            {
                if (saveData.Skill[i].Name == gameData.Skill[j].Name)
                {
                    if (saveData.Skill[i].Name == "降龙十八掌")
                    {
                        print(string.Empty + saveData.Skill[i].Level);
                    }
                    int tmpuse = saveData.Skill[i].Use;
                    int tmplevel = saveData.Skill[i].Level;
                    saveData.Skill[i] = gameData.Skill[j];
                    saveData.Skill[i].Use = tmpuse;
                    saveData.Skill[i].Level = tmplevel;
                }
            }
        }

        // These two maps get fixed Content lists on every load, whatever the save held for them.
        for (int i = 0; i < saveData.Map.Count; i++)
        {
            List<string> tmp = new List<string>();
            if (saveData.Map[i].Name == "神秘地牢")
            {
                tmp.Add("铁无心");
                tmp.Add("铁手修罗");
                saveData.Map[i].Content = tmp;

            }
            else if (saveData.Map[i].Name == "议会堂")
            {
                tmp.Add("左掌门");
                saveData.Map[i].Content = tmp;
            }
        }

        if (!ItemCheck("任务攻略", 1))
        {
            AddItem("任务攻略", 1);
        }

        // New characters start with six SaveNum entries. A save with fewer gets 200, 0 and 100
        // appended, so an older three-entry list reaches six and indices 1 and 2 stay valid for
        // CharacterUpgrade.
        if (saveData.SaveNum.Count < 6)
        {
            saveData.SaveNum.Add(200);
            saveData.SaveNum.Add(0);
            saveData.SaveNum.Add(100);
        }

        MapConfim(saveData.Mapname);

        // Clears the load flag, so the next scene load starts a new game unless LoadConfim sets it
        // again.
        PlayerPrefs.SetInt("isload", 0);
        InfoShow("已读取存档！");
    }

    /// <summary>
    /// Shows the confirm dialog (child 3 of the save panel) and remembers which card was chosen.
    /// The name is used later by LoadConfim or LoadDelete.
    /// </summary>
    void LoadShow(GameObject a)
    {
        PanelSave.transform.GetChild(3).gameObject.SetActive(true);
        loadname = a.name;
    }

    /// <summary>
    /// Writes the chosen save name and the load flag to PlayerPrefs because the scene reload
    /// discards this object. After the reload, an Initialize coroutine reads both values.
    /// </summary>
    public void LoadConfim()
    {
        PlayerPrefs.SetString("loadname", loadname);
        PlayerPrefs.SetInt("isload", 1);
        SceneManager.LoadScene("MainGame");
    }

    public void LoadDelete()
    {
        File.Delete(Application.persistentDataPath + "/MySave" + loadname + ".json");
        SaveShow();
    }
    #endregion

    #region 开始游戏

    /// <summary>
    /// Opens character creation with random stats and portrait 0. StartName copies the default name
    /// into startname, so confirming without editing the field still passes the empty-name check.
    /// </summary>
    void StartGame()
    {
        PanelStart.SetActive(true);

        StartStats();
        StartProfile(0);
        PanelStart.transform.GetChild(4).GetComponent<InputField>().text = "小虾米";
        StartName();
    }

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound. Indices 0–1 fall in 80–120, 2–3 in
    /// 20–40, 4 in 5–15, 5–11 in 10–30 and 12 in 5–99. Each of the 13 values is then shown in the
    /// matching input field, in index order.
    /// </summary>
    public void StartStats()//属性随机
    {
        startstats[0] = UnityEngine.Random.Range(80, 121);
        startstats[1] = UnityEngine.Random.Range(80, 121);
        startstats[2] = UnityEngine.Random.Range(20, 41);
        startstats[3] = UnityEngine.Random.Range(20, 41);
        startstats[4] = UnityEngine.Random.Range(5, 16);
        for (int i = 5; i < 12; i++)
        {
            startstats[i] = UnityEngine.Random.Range(10, 31);
        }
        startstats[12] = UnityEngine.Random.Range(5, 100);

        for (int i = 0; i < 13; i++)
        {
            PanelStart.transform.GetChild(5).GetChild(1).GetChild(i).GetChild(1).GetComponent<InputField>().text = string.Empty + startstats[i];
        }
    }

    public void StartName()
    {
        startname = PanelStart.transform.GetChild(4).GetComponent<InputField>().text;
    }

    /// <summary>
    /// Stores the resource key, for example "Character0" for a = 0, and shows the sprite loaded
    /// under the same key. StartConfim saves this key as the character's Profile.
    /// </summary>
    public void StartProfile(int a)
    {
        startprofile = "Character" + a;
        PanelStart.transform.GetChild(3).GetComponent<Image>().sprite = (Sprite)Resources.Load("Character" + a, typeof(Sprite));
    }

    /// <summary>
    /// Builds a new saveData from gameData and hands control to the flow chart. a = 0 plays the
    /// opening, and any other value sends the skip message.
    /// </summary>
    public void StartConfim(int a)
    {
        if (startname != string.Empty)
        {
            if (!ItemCheck("任务攻略", 1))
            {
                AddItem("任务攻略", 1);
            }
            // This gives SaveNum the six entries [0, 0, 0, 200, 0, 100]. LoadGame and
            // CharacterUpgrade depend on this length.
            for (int i = 0; i < 3; i++)
            {
                saveData.SaveNum.Add(0);
            }
            saveData.SaveNum.Add(200);
            saveData.SaveNum.Add(0);
            saveData.SaveNum.Add(100);

            for (int i = 0; i < gameData.Map.Count; i++)
            {
                // Each map gets a new Content list, so changes to a map's contents during play go
                // into these lists rather than the gameData lists they were copied from.
                List<string> tmp1 = new List<string>();
                for (int j = 0; j < gameData.Map[i].Content.Count; j++)
                {
                    tmp1.Add(gameData.Map[i].Content[j]);
                }
                saveData.Map.Add(new Map(gameData.Map[i].Name, gameData.Map[i].Kind, tmp1));
            }

            saveData.Mission = gameData.Mission;

            for (int i = 0; i < gameData.Npc.Count; i++)
            {
                saveData.Npc.Add(new Npc(gameData.Npc[i].Name, gameData.Npc[i].Kind, gameData.Npc[i].Rarity, gameData.Npc[i].Level, gameData.Npc[i].Hp, gameData.Npc[i].Mp, gameData.Npc[i].Attack, gameData.Npc[i].Defend, gameData.Npc[i].Speed, gameData.Npc[i].Crit, gameData.Npc[i].Critdemage, gameData.Npc[i].Dodge, gameData.Npc[i].Yi, gameData.Npc[i].Du, gameData.Npc[i].Quan, gameData.Npc[i].Dao, gameData.Npc[i].Gun, gameData.Npc[i].An, gameData.Npc[i].Nei, gameData.Npc[i].Good, gameData.Npc[i].Fame, gameData.Npc[i].Feeling, gameData.Npc[i].Equip, gameData.Npc[i].Book, gameData.Npc[i].Skill, gameData.Npc[i].Item));
            }

            saveData.Character = gameData.Character;
            saveData.Depotnum = 150;
            // The name is set after Character is assigned from gameData, so the assignment does
            // not overwrite it.
            saveData.Character.Name = startname;

            // A fixed set of start names grants extra skills, money or equipment. Names outside
            // the set get nothing extra.
            if (startname == "萧峰")
            {
                AddSkill("降龙十八掌");
            }
            if (startname == "黄蓉")
            {
                AddSkill("打狗棒法");
            }
            if (startname == "韦小宝")
            {
                AddSkill("化骨绵掌");
            }
            if (startname == "赵云")
            {
                AddSkill("龙啸穿云枪");
                AddEquip("龙啸枪", "orange");
            }
            if (startname == "令狐冲")
            {
                AddSkill("五岳剑法");
            }
            if (startname == "孙笑川")
            {
                AddMoney(80000);
                InfoShow("好巧哦，你也是孙笑川？");
            }
            if (startname == "李赣")
            {
                AddMoney(80000);
                InfoShow("好巧哦，你也是李赣？");
            }
            if (startname == "盗圣")
            {
                AddSkill("徒手摘星");
            }
            if (startname == "dortaza")
            {
                AddSkill("九阳神功");
            }

            // The rolled stats are written last, in the same index order that StartStats shows
            // them.
            saveData.Character.Hplimit = startstats[0];
            saveData.Character.Hp = startstats[0];
            saveData.Character.Mplimit = startstats[1];
            saveData.Character.Mp = startstats[1];
            saveData.Character.Attack = startstats[2];
            saveData.Character.Defend = startstats[3];
            saveData.Character.Speed = startstats[4];
            saveData.Character.Quan = startstats[5];
            saveData.Character.Dao = startstats[6];
            saveData.Character.Gun = startstats[7];
            saveData.Character.Anqi = startstats[8];
            saveData.Character.Nei = startstats[9];
            saveData.Character.Yi = startstats[10];
            saveData.Character.Du = startstats[11];
            saveData.Character.Smart = startstats[12];
            saveData.Character.Profile = startprofile;
            PanelStart.SetActive(false);
            if (a == 0)
            {
                Flowchart.BroadcastFungusMessage("游戏开始");
            }
            else
            {
                Flowchart.BroadcastFungusMessage("跳过开始");
            }
        }
        else
        {
            InfoShow("请输入姓名！");
        }
    }
    #endregion

    #region 测试
    /// <summary>
    /// Debug boost reached through Test("start"). It adds large flat amounts to combat stats,
    /// current HP and current MP.
    /// </summary>
    void TestStart()
    {
        saveData.Character.Attack += 20000;
        saveData.Character.Defend += 20000;
        saveData.Character.Speed += 250;
        saveData.Character.Hplimit += 99999;
        saveData.Character.Hp += 99999;
        saveData.Character.Mplimit += 99999;
        saveData.Character.Mp += 99999;
    }

    /// <summary>
    /// Each code can be redeemed once per save. A granted code is added to saveData.Libaos, and any
    /// later entry of it is refused before the switch runs. The match is exact, including case.
    /// </summary>
    public void LiBaoConfim()
    {
        if (Libaoinput.text != string.Empty)
        {
            bool used = false;
            for (int i = 0; i < saveData.Libaos.Count; i++)
            {
                if (saveData.Libaos[i] == Libaoinput.text)
                {
                    used = true;
                }
            }
            if (used)
            {
                InfoShow("礼包码已使用！");
            }
            else
            {
                bool granted = false;
                switch (Libaoinput.text)
                {
                    case "ouhuangjiushiwo":
                        AddItem("寻宝券", 2);
                        AddItem("瘪瘪的包裹", 5);
                        AddItem("鼓鼓的包裹", 3);
                        AddItem("刮刮乐", 5);
                        AddItem("彩票", 10);
                        granted = true;
                        break;

                    case "xinshou4096":
                        // The reward list container is emptied before the five new reward entries
                        // are created, so rewards from earlier codes do not remain in it.
                        Tmp = PanelReward.transform.GetChild(1).GetChild(2).gameObject;
                        PanelReward.SetActive(true);
                        for (int i = 0; i < Tmp.transform.childCount; i++)
                        {
                            Destroy(Tmp.transform.GetChild(i).gameObject);
                        }
                        CreateReward("装备", "麻布头巾", "red", 0);
                        CreateReward("装备", "麻布衣", "red", 0);
                        CreateReward("装备", "麻布手套", "red", 0);
                        CreateReward("装备", "麻布裤子", "red", 0);
                        CreateReward("装备", "麻布鞋", "red", 0);
                        granted = true;
                        break;

                    case "fadacai998":
                        AddMoney(3000);
                        granted = true;
                        break;

                    case "buchang256":
                        AddItem("寻宝券", 3);
                        AddItem("挂机完成卡", 1);
                        AddItem("挂机加速卡", 4);
                        granted = true;
                        break;

                    // This case only opens the test panel. It leaves granted false, so the code is
                    // not recorded and the invalid-code message still shows.
                    case "hellocheater752":
                        PanelTest.SetActive(true);
                        break;

                    default:
                        break;
                }
                if (granted)
                {
                    saveData.Libaos.Add(Libaoinput.text);
                }
                else
                {
                    InfoShow("无效的礼包码！");
                }
            }
        }
        else
        {
            InfoShow("请输入礼包码！");
        }
    }
    #endregion

    #region 更新
    /// <summary>
    /// Raises at most one level per call, even if the remaining Exp already covers the next level.
    /// Example: at level 4 with 1000 Exp and ExpNeed(4) = 800, the result is level 5 with 200 Exp.
    /// Because 5 is a multiple of 5, Speed gains 1001 in total.
    /// </summary>
    public void CharacterUpgrade()
    {
        if (saveData.Character.Exp >= ExpNeed(saveData.Character.Level))
        {
            // Level 80 is the cap. At 80, the Exp check still passes but only the cap message
            // shows.
            if (saveData.Character.Level < 80)
            {
                // Indices 1 and 2 exist because both StartConfim and LoadGame ensure six SaveNum
                // entries.
                saveData.SaveNum[1] = 0;
                saveData.SaveNum[2] = 0;
                saveData.Character.Exp -= ExpNeed(saveData.Character.Level);
                saveData.Character.Level += 1;
                saveData.Character.Point += 3;
                saveData.Character.Hplimit += 5000;
                saveData.Character.Mplimit += 5000;
                saveData.Character.Attack += 5000;
                saveData.Character.Defend += 5000;
                saveData.Character.Speed += 1000;
                saveData.Character.Quan += 5000;
                saveData.Character.Dao += 5000;
                saveData.Character.Gun += 5000;
                saveData.Character.Anqi += 5000;
                saveData.Character.Nei += 5000;
                saveData.Character.Yi += 5000;
                saveData.Character.Du += 5000;
                saveData.Character.Money += 7723;
                saveData.Character.Fame += 500;
                AddItem("寻宝券", 10);
                AddItem("木头人挂机卡", 10);
                AddItem("野猪王挂机卡", 10);
                AddItem("黑虎王挂机卡", 10);
                AddItem("强盗王挂机卡", 10);
                AddItem("飞龙寨主挂机卡", 10);
                if (saveData.Character.Level % 5 == 0)
                {
                    saveData.Character.Speed += 1;
                }
                InfoShow("等级提升，获得3个技能点，属性提升！");
                MessageShow(saveData.Character.Name + "升级了，当前等级" + saveData.Character.Level);
                // Redraws the currently shown item panel so that the items just added appear.
                CreateItem(presentpanel);
            }
            else
            {
                InfoShow("已到达现版本等级上限！");
            }
        }
        else
        {
            InfoShow("经验不足！");
        }
    }
    #endregion

    /// <summary>
    /// Runs a debug command selected by the string a. Commands that need a name read it from the
    /// first input field of the test panel.
    /// </summary>
    public void Test(string a)
    {
        switch (a)
        {
            case "money":
                AddMoney(999999);
                break;

            case "item":
                AddItem(PanelTest.transform.GetChild(0).GetComponent<InputField>().text, 1);
                break;

            case "book":
                AddBook(PanelTest.transform.GetChild(0).GetComponent<InputField>().text);
                break;

            case "skill":
                AddSkill(PanelTest.transform.GetChild(0).GetComponent<InputField>().text);
                break;

            case "fame":
                AddFame(1000);
                break;

            case "good":
                AddGood(50);
                break;

            case "start":
                TestStart();
                break;

            case "exp":
                AddExp(250000);
                break;

            case "accept":
                MissionAccept(PanelTest.transform.GetChild(0).GetComponent<InputField>().text);
                break;

            case "complete":
                MissionComplete(PanelTest.transform.GetChild(0).GetComponent<InputField>().text);
                break;

            case "update":
                // int.Parse throws FormatException if the second input field is empty or not a
                // number.
                MissionUpdate(PanelTest.transform.GetChild(0).GetComponent<InputField>().text, int.Parse(PanelTest.transform.GetChild(1).GetComponent<InputField>().text));
                break;

            case "skilllevel":
                // Every skill with a matching name gains one level and has its Use reset to 0.
                for (int i = 0; i < saveData.Skill.Count; i++)
                {
                    if (saveData.Skill[i].Name == PanelTest.transform.GetChild(0).GetComponent<InputField>().text)
                    {
                        saveData.Skill[i].Use = 0;
                        saveData.Skill[i].Level += 1;
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Clears the last code so that opening the panel does not show it again.
    /// </summary>
    void LiBaoOpen()
    {
        PanelLiBao.SetActive(true);
        Libaoinput.text = string.Empty;
    }

    /// <summary>
    /// The target GameObject's name is used as the map name. Only the sect maps listed below need a
    /// matching Character.School, and every other name is always allowed. A successful move also
    /// calls AddTime(1).
    /// </summary>
    public void SwitchMap(GameObject a)
    {
        bool allowed = true;

        if (a.name == "少林外门" || a.name == "少林内门")
        {
            if (saveData.Character.School != "少林")
            {
                allowed = false;
            }
        }
        else if (a.name == "武当内门")
        {
            if (saveData.Character.School != "武当")
            {
                allowed = false;
            }
        }
        else if (a.name == "华山内门")
        {
            if (saveData.Character.School != "华山")
            {
                allowed = false;
            }
        }
        else if (a.name == "魔教内堂")
        {
            if (saveData.Character.School != "魔教")
            {
                allowed = false;
            }
        }
        else if (a.name == "丐帮内门")
        {
            if (saveData.Character.School != "丐帮")
            {
                allowed = false;
            }
        }

        if (!allowed)
        {
            InfoShow("你还未加入此门派，不可进入！");
        }
        else
        {
            MapConfim(a.name);
            AddTime(1);
        }
    }
}
