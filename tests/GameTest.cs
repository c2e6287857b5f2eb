using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Plays the game through the example's host and scenes, as a user of the example would.</summary>
public abstract class GameTest : Fresh
{
    protected GameTest() { Host.Start(); }

    protected static GameManager Manager { get { return GameManager.Instance; } }
    protected static SaveData Save { get { return GameManager.Instance.saveData; } }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
    }

    /// <summary>The newest pop-up message.</summary>
    protected static string Info()
    {
        Transform toasts = GameObject.Find("Canvas/HomeScreen/Info").transform;
        return toasts.childCount == 0 ? null : toasts.GetChild(toasts.childCount - 1).GetChild(0).GetComponent<Text>().text;
    }

    /// <summary>A private field of the GameManager, for state that no text shows.</summary>
    protected static T Field<T>(string name)
    {
        return (T)typeof(GameManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Manager);
    }

    /// <summary>Every pop-up message still shown, oldest first.</summary>
    protected static string[] Toasts()
    {
        return GameObject.Find("Canvas/HomeScreen/Info").transform.Cast<Transform>().Select(t => t.GetChild(0).GetComponent<Text>().text).ToArray();
    }

    protected static string TextAt(string path) { return Host.Find(path).GetComponent<Text>().text; }

    /// <summary>A new character named <paramref name="name"/>, standing in 木屋 as the opening flow leaves it.</summary>
    protected static void NewGame(string name = "阿飞")
    {
        Do("call StartGame", "type Canvas/PanelStart/#4 " + name, "call StartName", "call StartConfim 1",
            "var Canvas/MainFlowChart Name 游戏跳过结束", "flow Canvas/MainFlowChart FlowEnd");
    }

    /// <summary>Gives items as a flowchart does, through FlowItem.</summary>
    protected static void Give(string item, int num)
    {
        Do("var Canvas/NextFlowChart Num " + num, "var Canvas/NextFlowChart Name " + item, "call FlowItem");
    }

    protected static int Count(string item) { return Save.Item.Where(i => i.Name == item).Sum(i => i.Num); }

    protected static string[] SceneEntries()
    {
        return Host.Find("Canvas/SceneContent").transform.Cast<Transform>().Select(t => t.name).ToArray();
    }
}
