using cn.bmob.io;

/// <summary>
/// Cloud table of rows the game reads: row 0's notice is the announcement, row 1's notice the
/// current version number, and rows with baoku and baokuprice are treasure-shop goods.
/// </summary>
public class ControllerTable : BmobTable
{
	public const string TABLENAME = "ControllerTable";

    public string notice { get; set; }
    public string baoku { get; set; }
    public string baokuprice { get; set; }

    public override void readFields(BmobInput input)
	{
		base.readFields (input);

        notice = input.getString("notice");
        baoku = input.getString("baoku");
        baokuprice = input.getString("baokuprice");
    }

    public override void write(BmobOutput output, bool all)
    {
        base.write (output, all);

        output.Put("notice", notice);
        output.Put("baoku", baoku);
        output.Put("baokuprice", baokuprice);
    }
}
