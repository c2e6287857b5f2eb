/*
 * Maps a row of the Bmob table GameTable to six string properties. readFields fills them from the
 * input and write puts them back under the same keys, each after the base-class call, so renaming
 * a key on only one side breaks the round trip.
 */
using cn.bmob.io;

public class GameTable : BmobTable
{
	/// <summary>
	/// Must match the table name on the Bmob server.
	/// </summary>
	public const string TABLENAME = "GameTable";

    /// <summary>
    /// All six values are strings, so even numeric-looking values such as point are written and
    /// read as text.
    /// </summary>
    public string username { get; set; }
    public string dateTime { get; set; }
    public string point { get; set; }
    public string wulin { get; set; }
    public string trade { get; set; }
    public string sell { get; set; }

    //GameTable 反序列化调用的方法
    public override void readFields(BmobInput input)
	{
		base.readFields (input);

        this.username = input.getString("username");
        this.dateTime = input.getString("dateTime");
        this.point = input.getString("point");
        this.wulin = input.getString("wulin");
        this.trade = input.getString("trade");
        this.sell = input.getString("sell");
    }

    //GameTable 序列化时调用的方法 all如果为真的话就生成所有的字段
    public override void write(BmobOutput output, bool all)
    {
        //调用父类的序列化方法
        base.write (output, all);

        output.Put ("username", this.username);
        output.Put ("dateTime", this.dateTime);
        output.Put ("point", this.point);
        output.Put ("wulin", this.wulin);
        output.Put ("trade", this.trade);
        output.Put ("sell", this.sell);
    }
}
