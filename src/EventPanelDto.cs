/*
 * Event payload carrying a receiver name, an action string and a number.
 */
using UnityEngine;
using VELVEREN.Event;

public class EventPanelDto : IEventData{
    public string Receiver;
    public string Action;
    public float Num;
}
