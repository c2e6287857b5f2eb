/*
 * Runs the story map screen. Levels are parsed from JSON into a list of Maps and offered as
 * buttons in a picker. The chosen level is drawn as the 3x3 neighbourhood around the player's
 * cell, with the characters of the current cell listed beside it. Moving, talking and fighting go
 * through listeners rebuilt by UpdateMap. A battle result comes back as an EVENT_BATTLE event, and
 * once every battle entry of the level is beaten the panel reports completion and disables itself.
 * isLoad blocks EnterMap while a load is still in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using VELVEREN.Event;
using System.Linq;

public class StoryPanel : MonoBehaviour
{
    public InputField storyInput;

    public Maps NowMap;
    public Text mapNameText;
    public Text nowGridText;
    public Text nowPosText;
    public Text nowTargetText;
    public GameManager mgr;
    public Vector2 nowPos;
    public Transform mapTrans;
    Button[] mapGrids;
    public GameObject choosePanel;
    bool isLoad;
    string mapStr;
    List<Maps> maps = new List<Maps>();
    List<MapData> mapList = new List<MapData>();
    public GameObject consolePrefab;
    public int MaxNum = 100;
    public Transform contentTrans;
    public Transform[] npcs;

    /// <summary>
    /// Index, within the current cell's Content, of the entry last sent to battle; OnBattleFinshed
    /// marks that entry on a win.
    /// </summary>
    int NowId;
    /// <summary>
    /// Number of CanBattle entries across all cells of the level, counted once in InitMap.
    /// </summary>
    int TotalTarget;
    int CompletedTarget;

    public GameObject choosePrefab;
    public Transform chooseTrans;

    /// <summary>
    /// Chooses the completion path: built-in levels are reported to the manager, while custom ones
    /// only show a message.
    /// </summary>
    bool IsCustom;

    void Start()
    {
        nowTargetText.text = "";
        // Paired with OnDestroy, which removes this handler from every event code.
        EventManager.AddEventListener(EventCode.EVENT_BATTLE, OnBattleFinshed);
    }

     void OnDestroy()
    {
        EventManager.RemoveEventListener(OnBattleFinshed);
    }

    void OnBattleFinshed(IEventData data)
    {
        EventPanelDto dto = data as EventPanelDto;
        // Battle events meant for other panels are ignored.
        if (dto.Receiver!="Story")
        {
            return;
        }
        if (dto.Action == "成功")
        {
            CompletedTarget += 1;
            nowTargetText.text = "场景目标：" + CompletedTarget+"/"+TotalTarget;
            // The win is recorded on the shared MapData, so the UpdateMap call below hides that
            // entry's battle button and NextMapGrid stops blocking on it.
            GetNowMapGrid().Content[NowId].IsSuccess = true;
            UpdateMap();
            UpdateMessage("战胜了" + GetNowMapGrid().Content[NowId].Name);
            // Completion is checked only here, after a win, so a level with zero battle entries is
            // never reported complete.
            if (CompletedTarget>=TotalTarget)
            {
                if (!IsCustom)
                {
                    mgr.CompleteStory(NowMap);
                }
                else
                {
                    mgr.InfoShow("完成自定义关卡："+NowMap.Name);
                }

                // Disabling the panel means the next enable runs OnEnable, which reloads the
                // built-in file and clears IsCustom.
                gameObject.SetActive(false);
            }

        }
        else
        {
            UpdateMessage("你被打败了");
        }
    }



    IEnumerator LoadText(string URL)
    {
        WWW localFile = new WWW(URL);
        // Polls the download once per frame until it finishes; the body below runs only after the
        // text has arrived.
        while (!localFile.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        mapStr = localFile.text;
        // Grid buttons must be cached before UpdateMap runs, because UpdateMap indexes them 0 to
        // 8; the ones it hid are taken too.
        mapGrids = mapTrans.GetComponentsInChildren<Button>(true);
        // The whole level list is replaced. isLoad turns true only after parsing succeeds, which
        // is what lets EnterMap through.
        maps = JsonMapper.ToObject<List<Maps>>(mapStr);
        isLoad = true;
        // Option buttons from the previous load are removed before new ones are built.
        UtilitiesHelper.DestroyTransChild(chooseTrans);
        foreach (var item in maps)
        {
            Transform option = UtilitiesHelper.CreateByPrefab(choosePrefab, chooseTrans).transform;
            option.GetComponentInChildren<Text>().text = item.Name;
            // Lights the first child of the objects named "3", "2", ... for the stars a level
            // lacks. For example, Star 1 gives i = 0 and 1, lighting "3" and "2"; Star 3 lights
            // none; Star 0 lights all three.
            for (int i = 0; i < 3-item.Star; i++)
            {
                option.Find((3 - i).ToString()).GetChild(0).gameObject.SetActive(true);
            }
            // Copied into a local that the listener captures, so each option enters its own level.
            string name = item.Name;
            option.GetComponent<Button>().onClick.AddListener(() => EnterMap(name));
        }
        choosePanel.transform.Find("Load").gameObject.SetActive(false);
    }
    void OnEnable()
    {
        // Every enable resets to built-in story mode and reloads the bundled file, dropping any
        // imported levels.
        IsCustom = false;
        LoadMap(Application.streamingAssetsPath + "/Map.txt");
    }



    void LoadMap(string path)
    {

        // Cleared before the coroutine starts so picker clicks are ignored until LoadText finishes
        // parsing.
        isLoad = false;
        choosePanel.transform.Find("Load").gameObject.SetActive(true);
        StartCoroutine(LoadText(path));
        choosePanel.SetActive(true);
    }


    public void EnterMap(string a)
    {
        if (!isLoad)
        {
            return;
        }
        // Every level starts at cell (0,0), so a level needs a cell at those coordinates for the
        // content list to be drawn.
        nowPos = new Vector2(0, 0);
        InitMap(a);
        choosePanel.SetActive(false);
    }

    void InitMap(string name)
    {
        // A new list: clearing would empty the cells of the level entered before.
        mapList = new List<MapData>();
        foreach (var item in maps)
        {
            if (item.Name == name)
            {
                NowMap = item;
                mapList = item.MapList;
                break;
            }
        }
        TotalTarget = 0;
        // Counts battle entries over every cell; for example, cells holding 1 and 2 CanBattle
        // entries give TotalTarget 3 and a display of "0/3".
        foreach (var item in mapList)
        {
            foreach (var item2 in item.Content)
            {
                if (item2.CanBattle)
                {
                    TotalTarget += 1;
                }
            }
        }
        CompletedTarget = 0;
        nowTargetText.text = "场景目标：" + CompletedTarget + "/" + TotalTarget;
        mapNameText.text = name;
        UpdateMap();

    }

    /// <summary>
    /// Same steps as LoadText but reads JSON pasted into the input field and marks the levels as
    /// custom; any parse or build error shows the failure message and leaves the picker usable.
    /// </summary>
    public void LoadImport()
    {
        if (string.IsNullOrEmpty(storyInput.text))
        {
            mgr.InfoShow("请输入内容！");
            return;
        }
        try
        {
            // Blocks EnterMap while the pasted text is parsed.
            isLoad = false;
            choosePanel.transform.Find("Load").gameObject.SetActive(true);
            mapStr = storyInput.text;
            mapGrids = mapTrans.GetComponentsInChildren<Button>(true);
            maps = JsonMapper.ToObject<List<Maps>>(mapStr);
            isLoad = true;
            // Marked custom so finishing these levels only shows a message instead of calling
            // CompleteStory.
            IsCustom = true;
            UtilitiesHelper.DestroyTransChild(chooseTrans);
            foreach (var item in maps)
            {
                Transform option = UtilitiesHelper.CreateByPrefab(choosePrefab, chooseTrans).transform;
                option.GetComponentInChildren<Text>().text = item.Name;
                for (int i = 0; i < 3 - item.Star; i++)
                {
                    option.Find((3 - i).ToString()).GetChild(0).gameObject.SetActive(true);
                }
                string name = item.Name;
                option.GetComponent<Button>().onClick.AddListener(() => EnterMap(name));
            }
            choosePanel.transform.Find("Load").gameObject.SetActive(false);
            mgr.InfoShow("导入脚本成功！");
        }
        catch (System.Exception)
        {
            // isLoad is set back to true so the picker keeps working with the levels loaded
            // before.
            isLoad = true;
            choosePanel.transform.Find("Load").gameObject.SetActive(false);
            mgr.InfoShow("导入脚本失败！");
        }
    }

    public void LoadCustom()
    {
        // Returns at once while a picker dialog is already open, so a second request is not
        // started.
        if (NativeFilePicker.IsFilePickerBusy())
        {
            return;
        }
        if (NativeFilePicker.CheckPermission(false) != NativeFilePicker.Permission.Granted)
        {
            NativeFilePicker.RequestPermission(false);
        }
        NativeFilePicker.PickFile((path) =>
        {
            // User canceled the operation if path is null
            if (path == null)
            {
                Debug.Log("Operation cancelled");
            }
            else
            {
                mgr.MessageShow("加载文件: " + path);
                LoadMap("file://" + path);
                IsCustom = true;
            }
        }, new string[] { NativeFilePicker.ConvertExtensionToFileType("txt") } // Filter files by type or extension
        );
    }




    /// <summary>
    /// Name of the cell at nowPos, or an empty string when the level has no cell there.
    /// </summary>
    string GetNowGrid()
    {
        foreach (var item in mapList)
        {
            if (item.X == nowPos.x && item.Y == nowPos.y)
            {
                return item.Name;
            }
        }
        return "";
    }

    /// <summary>
    /// Linear search for the cell at nowPos; returns null when none matches, and the callers index
    /// its Content directly.
    /// </summary>
    MapData GetNowMapGrid()
    {
        foreach (var item in mapList)
        {
            if (item.X == nowPos.x && item.Y == nowPos.y)
            {
                return item;
            }
        }
        return null;
    }

    void ActionBattle(int a)
    {
        // Stored before the battle starts so that OnBattleFinshed, on a win, marks this same
        // entry.
        NowId = a;
        MapContent content = GetNowMapGrid().Content[a];
        mgr.BattleAction(content.Name);
    }

    void ActionTalk(int a)
    {
        MapContent content = GetNowMapGrid().Content[a];
        UpdateMessage(mgr.NpcColorName(content.Name)+":" + content.Talk);
    }

    void UpdateMap()
    {
        // All character slots are hidden first, then one is shown per entry of the current cell,
        // so npcs must have at least as many slots as the largest cell has entries.
        foreach (var item in npcs)
        {
            item.gameObject.SetActive(false);
        }
        for (int i = 0; i < GetNowMapGrid().Content.Count; i++)
        {
            MapContent content = GetNowMapGrid().Content[i];
            // The for variable is shared by every pass, so each listener captures this per-pass
            // copy instead.
            int index = i;
            npcs[i].gameObject.SetActive(true);
            npcs[i].GetComponentInChildren<Text>().text = content.Name;
            // Child 2 holds the battle button and is shown only for a battle entry that has not
            // yet been beaten; child 1 holds the talk button, shown for every entry.
            npcs[i].GetChild(2).gameObject.SetActive(false);
            if (content.CanBattle && !content.IsSuccess)
            {
                npcs[i].GetChild(2).gameObject.SetActive(true);
                // Listeners are cleared before adding because the slots are reused on every
                // redraw; otherwise clicks would pile up handlers.
                npcs[i].GetChild(2).GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                npcs[i].GetChild(2).GetComponentInChildren<Button>().onClick.AddListener(() => ActionBattle(index));
            }
            npcs[i].GetChild(1).GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            npcs[i].GetChild(1).GetComponentInChildren<Button>().onClick.AddListener(() => ActionTalk(index));
        }


        nowPosText.text = "当前坐标：" + nowPos.ToString();
        nowGridText.text = "当前位置：" + GetNowGrid();
        // Row-major 3x3 window, top row first, with y growing upward. For nowPos (2,3), cells[0]
        // is (1,4), cells[4] is (2,3) itself and cells[8] is (3,2). This relies on mapGrids being
        // in the same order.
        Vector2[] cells = new Vector2[9];
        cells[0] = new Vector2(nowPos.x - 1, nowPos.y + 1);
        cells[1] = new Vector2(nowPos.x , nowPos.y + 1);
        cells[2] = new Vector2(nowPos.x + 1, nowPos.y + 1);
        cells[3] = new Vector2(nowPos.x - 1, nowPos.y);
        cells[4] = new Vector2(nowPos.x , nowPos.y);
        cells[5] = new Vector2(nowPos.x + 1, nowPos.y);
        cells[6] = new Vector2(nowPos.x - 1, nowPos.y - 1);
        cells[7] = new Vector2(nowPos.x , nowPos.y - 1);
        cells[8] = new Vector2(nowPos.x + 1, nowPos.y - 1);
        for (int i = 0; i < cells.Length; i++)
        {
            Vector2 cell = cells[i];
            bool isContainXY = false;
            foreach (var item in mapList)
            {
                // Cell coordinates are truncated to int to match the integer X and Y of MapData.
                if (item.X == (int)cell.x && item.Y == (int)cell.y)
                {
                    isContainXY = true;
                    if (cell == nowPos)
                    {
                        mapGrids[i].transform.Find("Me").gameObject.SetActive(true);
                    }
                    else
                    {
                        mapGrids[i].transform.Find("Me").gameObject.SetActive(false);
                    }
                    mapGrids[i].GetComponentInChildren<Text>().text = item.Name;
                    mapGrids[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                    // The captured cell is the one for this pass, since cell is declared inside
                    // the loop body.
                    mapGrids[i].GetComponentInChildren<Button>().onClick.AddListener(() => NextMapGrid(cell));
                }
            }
            // A grid button is shown only when the level has a cell at those coordinates, so edges
            // of the map show as gaps.
            mapGrids[i].gameObject.SetActive(isContainXY);
        }


    }

    void NextMapGrid(Vector2 a)
    {
        // Clicking your own cell does nothing.
        if (a == nowPos)
        {
            return;
        }
        // Only the four orthogonal neighbours are reachable. Diagonal cells are drawn, but
        // clicking one, such as (1,1) from (0,0), gets the refusal message.
        Vector2[] sides = new Vector2[4];
        sides[0] = new Vector2(nowPos.x - 1, nowPos.y);
        sides[1] = new Vector2(nowPos.x + 1, nowPos.y);
        sides[2] = new Vector2(nowPos.x , nowPos.y + 1);
        sides[3] = new Vector2(nowPos.x , nowPos.y - 1);
        print(a.ToString());
        if (!sides.Contains(a))
        {
            mgr.InfoShow("不可切换到该位置！");
            return;
        }
        // The player cannot leave while any battle entry in the current cell is still unbeaten;
        // the first such entry is named in the message.
        foreach (var item in GetNowMapGrid().Content)
        {
            if (item.CanBattle&&!item.IsSuccess)
            {
                UpdateMessage(mgr.NpcColorName(item.Name) + "拦住了你的去路！");
                return;
            }
        }
        nowPos = a;
        UpdateMap();
    }




    /// <summary>
    /// Appends a line to the log and removes the oldest one once the child count passes MaxNum;
    /// with MaxNum 100, the 101st line removes the first.
    /// </summary>
    void UpdateMessage(string a)
    {
        GameObject line = Instantiate(consolePrefab, contentTrans);
        line.GetComponentInChildren<Text>().text= a;
        line.SetActive(true);
        //如果个数大于100
        if(contentTrans.childCount> MaxNum)
        {
            Destroy(contentTrans.GetChild(0).gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
