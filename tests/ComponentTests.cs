/*
 * Tests single components on an empty engine: each test builds its GameObjects by hand, adds the
 * component and steps time with Run in 0.05-second frames. The checks read the visible effect, or
 * a private field through reflection, so every timing is fixed in whole frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fungus.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : Fresh
{
    /// <summary>
    /// The Text child exists only for a non-null message and is made before AutoDestory is added;
    /// the null case has no child at all.
    /// </summary>
    private static GameObject PopUp(string text)
    {
        var go = new GameObject("Info");
        if (text != null) new GameObject("Text").transform.SetParent(go.transform);
        if (text != null) go.transform.GetChild(0).gameObject.AddComponent<Text>().text = text;
        go.AddComponent<AutoDestory>();
        return go;
    }

    /// <summary>
    /// Expected lifetimes by message length: two characters 0.6 s, five and six both 0.75 s, twelve
    /// 0.95 s, no text 0.5 s.
    /// </summary>
    [Theory]
    [InlineData("四字", 0.6f)]
    [InlineData("五个字正好", 0.75f)]
    [InlineData("六个字的消息", 0.75f)]
    [InlineData("这一条消息有十个以上的字", 0.95f)]
    [InlineData(null, 0.5f)]
    public void AutoDestoryLifetimeFollowsTextLength(string text, float lifetime)
    {
        GameObject go = PopUp(text);
        // For 0.6 the object must survive 11 frames (0.55 s) and be destroyed by frame 13 (0.65
        // s).
        Run(lifetime - 0.05f);
        Assert.True(go != null);
        Run(0.1f);
        Assert.True(go == null);
    }

    [Fact]
    public void AutoDisappearHidesAndGivesAFullTimeWhenShownAgain()
    {
        var go = new GameObject("Tip");
        go.AddComponent<AutoDisappear>().lasttime = 1.02f;
        // With lasttime 1.02 the object is still shown after 20 frames and hidden at frame 21
        // (1.05 s); the run after SetActive(true) shows the countdown starts over.
        Run(1f);
        Assert.True(go.activeSelf);
        Run(0.05f);
        Assert.False(go.activeSelf);
        go.SetActive(true);
        Run(1f);
        Assert.True(go.activeSelf);
    }

    [Fact]
    public void TextAnimAddsDotsFillsTheBarAndHidesWhenFull()
    {
        var go = new GameObject("Progress");
        go.transform.GetChild(1).GetComponent<Text>().text = "读取中";
        Slider bar = go.transform.GetChild(2).GetComponent<Slider>();
        bar.maxValue = 2f;
        go.AddComponent<TextAnim>().speed = 0.07f;
        Run(0.05f);
        Assert.Equal("读取中·", go.transform.GetChild(1).GetComponent<Text>().text);
        Run(0.5f);
        // A dot every other frame: the first cycle reaches six dots, then it starts again at one.
        Assert.Equal("读取中······", go.transform.GetChild(1).GetComponent<Text>().text);
        Run(0.1f);
        Assert.Equal("读取中·", go.transform.GetChild(1).GetComponent<Text>().text);
        // 13 frames give 0.65 on the bar; the 28 frames after that bring elapsed time to 2.05 s,
        // past maxValue 2, and the object is hidden.
        Assert.InRange(bar.value, 0.64f, 0.66f);
        Run(1.4f);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void ShinningPulsesOnlyWhileTheTreasurePanelIsShown()
    {
        var managerObject = new GameObject("GameManager");
        managerObject.SetActive(false);
        // The manager's object is inactive before AddComponent, so none of its Awake, OnEnable or
        // Start runs; only Instance and PanelTreasure are used here.
        GameManager.Instance = managerObject.AddComponent<GameManager>();
        GameManager.Instance.PanelTreasure = new GameObject("PanelTreasure");
        var go = new GameObject("Star");
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        go.AddComponent<Shinning>();
        Run(0.5f);
        // 0.75 after 10 frames fits a step of 0.025 per frame down from 1: 31 frames reach 0.225,
        // and 9 frames back up give the 0.45 checked below.
        Assert.InRange(group.alpha, 0.74f, 0.76f);
        // Down to below 0.25 in 31 frames, then back up.
        Run(1.5f);
        Assert.InRange(group.alpha, 0.44f, 0.46f);
        GameManager.Instance.PanelTreasure.SetActive(false);
        float paused = group.alpha;
        Run(1f);
        Assert.Equal(paused, group.alpha);
    }

    [Fact]
    public void OnImagePressLastsUntilReleaseOrPing()
    {
        var image = new GameObject("Button").AddComponent<OnImage>();
        image.Ping = 0.5f;
        FieldInfo isStart = typeof(OnImage).GetField("IsStart", BindingFlags.NonPublic | BindingFlags.Instance);
        image.OnPointerDown(new PointerEventData());
        Run(0.4f);
        Assert.True((bool)isStart.GetValue(image));
        // IsStart is private and read through reflection; with Ping 0.5 a held press is still on
        // at 0.4 s and over by 0.6 s, while a release ends it at once.
        Run(0.2f);
        Assert.False((bool)isStart.GetValue(image));
        image.OnPointerDown(new PointerEventData());
        image.OnPointerUp(new PointerEventData());
        Assert.False((bool)isStart.GetValue(image));
    }

    [Fact]
    public void IconPreviewMakesOneImageChildPerSprite()
    {
        var go = new GameObject("Preview");
        // The icons are set while the object is inactive, so the children made on activation see
        // both sprites; each child is named icon plus its index.
        go.SetActive(false);
        var preview = go.AddComponent<IconPreview>();
        preview.icons = new[] { new Sprite { name = "a" }, new Sprite { name = "b" } };
        go.SetActive(true);
        Assert.Equal(2, go.transform.childCount);
        Assert.Equal("icon1", go.transform.GetChild(1).name);
        Assert.Same(preview.icons[1], go.transform.GetChild(1).GetComponent<Image>().sprite);
    }

    [Fact]
    public void FungusMouseEventGivesAVividColour()
    {
        var go = new GameObject("Sprite");
        go.AddComponent<SpriteRenderer>();
        var changer = go.AddComponent<SpriteColorChangeFromFungusMouseEvent>();
        Run(0.05f);
        for (int i = 0; i < 20; i++)
        {
            Engine.Send(changer, "OnMouseEventFromFungus");
            Color c = go.GetComponent<SpriteRenderer>().color;
            // These are the HSV value and saturation; all 20 random colours must have both between
            // 0.7 and 0.9.
            float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b));
            Assert.InRange(max, 0.699f, 0.901f);
            Assert.InRange((max - min) / max, 0.699f, 0.901f);
        }
    }

    /// <summary>
    /// Gives the generic Singleton a concrete type; its host is named Singleton_ plus the type name
    /// and must outlive LoadScene plus one frame.
    /// </summary>
    public class Keeper : Singleton<Keeper> { }

    [Fact]
    public void SingletonMakesOneHostThatOutlivesASceneLoad()
    {
        Keeper first = Keeper.Instance;
        Assert.Same(first, Keeper.Instance);
        Assert.Equal("Singleton_Keeper", first.gameObject.name);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        Engine.Frame(0.05f);
        Assert.True(first != null);
        Assert.Same(first, Keeper.Instance);
    }

    [Fact]
    public void UtilitiesHelperShufflesWithoutLosingAnything()
    {
        int[] numbers = Enumerable.Range(0, 20).ToArray();
        int[] shuffled = UtilitiesHelper.RandomArray(numbers);
        // RandomArray must leave its input untouched and return a permutation of it; RandomList
        // with a count returns that many distinct members of the list.
        Assert.Equal(Enumerable.Range(0, 20), numbers);
        Assert.Equal(numbers, shuffled.OrderBy(x => x));
        float[] floats = UtilitiesHelper.RandomArray(new[] { 1f, 2f, 3f });
        Assert.Equal(new[] { 1f, 2f, 3f }, floats.OrderBy(x => x));
        var list = new List<string> { "a", "b", "c", "d", "e" };
        Assert.Equal(list, UtilitiesHelper.RandomList(list).OrderBy(x => x));
        List<string> three = UtilitiesHelper.RandomList(list, 3);
        Assert.Equal(3, three.Distinct().Intersect(list).Count());
    }

    [Fact]
    public void DestroyTransChildRemovesEveryChildAtFrameEnd()
    {
        var parent = new GameObject("Content");
        parent.transform.GetChild(4);
        UtilitiesHelper.DestroyTransChild(parent.transform);
        Assert.Equal(5, parent.transform.childCount);
        // The count is still 5 straight after DestroyTransChild and 0 one frame later, so removal
        // waits for the end of the frame.
        Engine.Frame(0.05f);
        Assert.Equal(0, parent.transform.childCount);
    }
}
