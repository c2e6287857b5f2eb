/*
 * Builds the StartGame and MainGame scenes in code. Each scene script's object is kept inactive
 * while Wire fills its public fields, and is activated last so Awake sees them filled. Wire gives
 * a field a real script when one of exactly that type is passed; otherwise it gives a blank from
 * Make, named after the field and parented under the canvas or panel. Blank hides names that look
 * like panels, dialogs or listed pop-ups. MainGame does more setup on the wired objects before the
 * manager is activated.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes as Unity's inspector had wired them: every serialized field of the
/// scene's scripts gets a blank object of its type named after the field, set before Awake.
/// </summary>
public static class Scenes
{
    public static void Build(string name)
    {
        if (name == "StartGame")
        {
            var start = new GameObject("StartManager");
            // Inactive while wiring, because Unity runs Awake only when the object becomes active,
            // after the fields are set.
            start.SetActive(false);
            Wire(start.AddComponent<StartManager>(), new GameObject("Canvas").transform);
            start.SetActive(true);
        }
        else if (name == "MainGame")
        {
            Transform canvas = new GameObject("Canvas").transform;
            var managerObject = new GameObject("GameManager");
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<GameManager>();
            var storyObject = new GameObject("StoryPanel");
            storyObject.SetActive(false);
            storyObject.transform.SetParent(canvas);
            var story = storyObject.AddComponent<StoryPanel>();
            // Manager and panel each get the other wherever a field is typed GameManager or
            // StoryPanel; the manager's blanks go under the canvas and the panel's under its own
            // object.
            Wire(manager, canvas, manager, story);
            Wire(story, storyObject.transform, manager, story);
            // These flowcharts are blanks made by Wire, so their variables are seeded here before
            // Awake can read them.
            foreach (Fungus.Flowchart chart in new[] { manager.MainFlowChart, manager.NextFlowChart })
            {
                chart.SetStringVariable("Num", "0"); // slot 0, the number
                chart.SetStringVariable("Name", ""); // slot 1, the name
            }
            manager.ProgressBar.AddComponent<TextAnim>().speed = 0.2f;
            // Needs PanelMarket to have at least 11 children at this point, or GetChild throws.
            for (int i = 7; i <= 10; i++) manager.PanelMarket.transform.GetChild(i).gameObject.SetActive(false); // the market's dialogs
            for (int i = 0; i < 9; i++)
                Blank("Grid" + i, story.mapTrans).gameObject.AddComponent<Button>();
            // Activated last so GameManager's Awake runs with all wiring and setup in place; the
            // story panel is left inactive here.
            managerObject.SetActive(true);
        }
        else
        {
            throw new ArgumentException("no scene named " + name);
        }
    }

    private static void Wire(MonoBehaviour script, Transform parent, params MonoBehaviour[] scripts)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Tried in order: a passed script of exactly this type, then an array of wirable
            // elements, then a single wirable type, and last an int or float still at zero, which
            // becomes 10. Non-zero numbers and other types are left alone.
            Type t = f.FieldType;
            MonoBehaviour other = scripts.FirstOrDefault(s => s.GetType() == t);
            if (other != null) f.SetValue(script, other);
            else if (t.IsArray && Wirable(t.GetElementType()))
            {
                // Arrays always get 10 elements named after the field plus the index, for example
                // Items0 to Items9.
                Array array = Array.CreateInstance(t.GetElementType(), 10);
                for (int i = 0; i < 10; i++) array.SetValue(Make(t.GetElementType(), f.Name + i, parent), i);
                f.SetValue(script, array);
            }
            else if (Wirable(t)) f.SetValue(script, Make(t, f.Name, parent));
            else if ((t == typeof(int) || t == typeof(float)) && Convert.ToDouble(f.GetValue(script)) == 0)
                f.SetValue(script, Convert.ChangeType(10, t));
        }
    }

    private static bool Wirable(Type t)
    {
        return t == typeof(GameObject) || t == typeof(Sprite) || typeof(Component).IsAssignableFrom(t);
    }

    private static object Make(Type t, string name, Transform parent)
    {
        if (t == typeof(Sprite)) return new Sprite { name = name };
        Transform blank = Blank(name, parent);
        if (t == typeof(GameObject)) return blank.gameObject;
        if (t == typeof(Transform)) return blank;
        return blank.gameObject.AddComponent(t);
    }

    private static readonly string[] Hidden = { "HerbCard", "ShowCard", "RandomCard", "Total", "Box", "BattleEnd", "consolePrefab", "ProgressBar" };

    /// <summary>Panels, dialogs, pop-ups and prefabs start hidden, as they were in the scene.</summary>
    private static Transform Blank(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // The panel test ignores case: PanelMarket and StoryPanel start hidden, Grid3 stays shown.
        if (name.ToLower().Contains("panel") || name.StartsWith("Dialog") || Hidden.Contains(name)) go.SetActive(false);
        return go.transform;
    }
}
