/*
 * One level: name, experience, money and star values, and its cells.
 */
using System.Collections.Generic;

public class Maps
{
    public string Name;
    public int Exp;
    public int Money;
    public int Star;

    public List<MapData> MapList = new List<MapData>();
}
