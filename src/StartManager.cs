/*
 * Runs the start menu and passes the player's choice to the MainGame scene through PlayerPrefs. A
 * new game stores isload as 0. Loading lists every save file in the persistent data folder as a
 * clickable card; clicking one stores the card's name under loadname and sets isload to 1 before
 * loading MainGame. A random tip is also shown on start and replaced every five seconds.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartManager : MonoBehaviour
{
    public GameObject PanelSave;
    public Text Tips;

    public void StartGame()
    {
        PlayerPrefs.SetInt("isload", 0);
        SceneManager.LoadScene("MainGame");
    }

    public void LoadShow()
    {
        // Clears cards from a previous opening; Destroy is deferred to the end of the frame, so
        // childCount stays stable during this loop.
        for (int i = 0; i < PanelSave.transform.GetChild(1).GetChild(0).childCount; i++)
            Destroy(PanelSave.transform.GetChild(1).GetChild(0).GetChild(i).gameObject);

        List<string> saves = GetFileName(Application.persistentDataPath, ".json");
        for (int i = 0; i < saves.Count; i++)
        {
            GameObject prefab = (GameObject) Resources.Load("GuajiCard", typeof(GameObject));
            GameObject card = Instantiate(prefab, PanelSave.transform.GetChild(1).GetChild(0));
            // The card name is the file name without its marker and extension, e.g. "MySave3.json"
            // becomes "3".
            card.name = saves[i].Replace("MySave", string.Empty).Replace(".json", string.Empty);
            card.transform.GetChild(0).GetComponent<Text>().text = "存档：" + saves[i].Replace("MySave", string.Empty)
                .Replace(".json", string.Empty);
            // card is declared inside the loop, so each listener captures its own card.
            card.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(delegate { LoadConfim(card); });
        }

        PanelSave.SetActive(true);
    }

    private void LoadConfim(GameObject a)
    {
        PlayerPrefs.SetString("loadname", a.name);
        PlayerPrefs.SetInt("isload", 1);
        SceneManager.LoadScene("MainGame");
    }

    /// <summary>
    ///     获取指定目录下，指定扩展名的存档文件
    /// </summary>
    private List<string> GetFileName(string dir, string ext)
    {
        List<string> allFileName = new List<string>();

        var directory = new DirectoryInfo(dir);
        foreach (var fileInfo in directory.GetFiles())
            if (fileInfo.Extension.ToUpper() == ext.ToUpper() && fileInfo.Name.Contains("MySave"))
                allFileName.Add(fileInfo.Name);

        return allFileName;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private void Start()
    {
        SwitchTips();
    }

    private void SwitchTips()
    {
        string[] tips =
        {
            "钓鱼当水面没有动静时可能会得到意想不到的好东西。", "通过战斗或寻宝得到挂机卡后可到襄阳城找老鸨挂机。", "不同难度的采药可获得的药材不同。", "日常任务可重复完成。",
            "襄阳城市场管理员可进行市场交易，是赚钱必去之地。", "武功达到一定的使用次数后会升级。", "通常来说，买刮刮乐是稳赚不赔的买卖。", "稀有度等级：普通、优秀、精英、稀有、史诗、传说",
            "剑法的伤害高但消耗内力也高。", "拳掌、刀剑等属性会加强同种类武功的威力。", "战斗状态和增益buff最多能叠到40层。", "买补给箱获得的装备等级与人物等级有关。"
        };
        Tips.text = "提示：" + tips[Random.Range(0, tips.Length)];
        Tips.gameObject.SetActive(false);
        // Toggling the object off and on makes its components run OnDisable and OnEnable again.
        Tips.gameObject.SetActive(true);
    }

    private float times;

    private void Update()
    {
        // times is reset to 0 after each switch, so this stays true and the tip changes every five
        // seconds.
        if (times < 5)
        {
            times += Time.deltaTime;
            if (times >= 5)
            {
                SwitchTips();
                times = 0;
            }
        }
    }
}
