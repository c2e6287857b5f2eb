/// <summary>
/// A cell entry: a name, talk text, whether it fights and whether it is beaten.
/// </summary>
public class MapContent
{
    public string Name;
    public string Talk;
    public bool CanBattle;
    public bool IsSuccess;
}
