/*
 * One map cell: a name, integer grid coordinates and the entries standing there.
 */
using System.Collections.Generic;

public class MapData
{
    public string Name;
    public int X;
    public int Y;

    public List<MapContent> Content = new List<MapContent>();
}
