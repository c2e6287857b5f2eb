/*
 * Checks the static EventManager registry: listeners are kept per event code, run in the order
 * added, and can be removed per code, from every code, or from inside their own dispatch. Fresh
 * clears the registry before each test, and heard records each call in order.
 */
using System.Collections.Generic;
using VELVEREN.Event;
using Xunit;

public class EventBusTests : Fresh
{
    /// <summary>
    /// xUnit makes a new instance for each test, so heard starts empty every time.
    /// </summary>
    private readonly List<string> heard = new List<string>();

    [Fact]
    public void DispatchReachesEveryListenerOfThatCodeOnly()
    {
        var dto = new EventPanelDto { Receiver = "Story", Action = "成功" };
        EventManager.AddEventListener(EventCode.EVENT_BATTLE, d => heard.Add("a:" + ((EventPanelDto)d).Action));
        EventManager.AddEventListener(EventCode.EVENT_BATTLE, d => heard.Add("b"));
        EventManager.AddEventListener(EventCode.EVENT_CASINO, d => heard.Add("casino"));
        EventManager.DispachEvent(EventCode.EVENT_BATTLE, dto);
        EventManager.DispachEvent(EventCode.EVENT_MISSION, dto);
        // Both BATTLE listeners run in the order added; MISSION has no listener and CASINO's
        // listener never fires.
        Assert.Equal(new[] { "a:成功", "b" }, heard);
    }

    [Fact]
    public void RemoveTakesOnlyTheListenerNamed()
    {
        SFListenerSelector a = d => heard.Add("a"), b = d => heard.Add("b"), other = d => heard.Add("x");
        EventManager.AddEventListener(1, a);
        EventManager.AddEventListener(1, b);
        EventManager.RemoveEventTypeListener(1, a);
        EventManager.DispachEvent(1, null);
        Assert.Equal(new[] { "b" }, heard);
        EventManager.RemoveEventTypeListener(1, other);
        EventManager.DispachEvent(1, null);
        Assert.Equal(new[] { "b", "b" }, heard);
        EventManager.RemoveEventTypeListener(1, b);
        // Removing an unregistered listener changes nothing; removing the last one for a code
        // drops that code from dicHandler.
        Assert.False(EventManager.dicHandler.ContainsKey(1));
    }

    [Fact]
    public void RemoveEventListenerLeavesEveryCode()
    {
        SFListenerSelector a = d => heard.Add("a");
        EventManager.AddEventListener(1, a);
        EventManager.AddEventListener(2, a);
        EventManager.AddEventListener(2, d => heard.Add("b"));
        EventManager.RemoveEventListener(a);
        EventManager.DispachEvent(1, null);
        EventManager.DispachEvent(2, null);
        Assert.Equal(new[] { "b" }, heard);
    }

    [Fact]
    public void AListenerThatRemovesItselfSkipsNoOther()
    {
        SFListenerSelector once = null;
        // once is declared first so the lambda can name itself; the second listener must still run
        // in the same dispatch in which once removes itself.
        once = d => { heard.Add("once"); EventManager.RemoveEventTypeListener(3, once); };
        EventManager.AddEventListener(3, once);
        EventManager.AddEventListener(3, d => heard.Add("next"));
        EventManager.DispachEvent(3, null);
        EventManager.DispachEvent(3, null);
        Assert.Equal(new[] { "once", "next", "next" }, heard);
    }
}
