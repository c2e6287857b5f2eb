/*
 * Maps the Bmob table LimitTable to three string columns, Account, Identity and Times, which are
 * written and read under identical keys after the base-class step.
 */
using cn.bmob.io;

public class LimitTable : BmobTable
{
	/// <summary>
	/// Name of the server table this class maps to.
	/// </summary>
	public const string TABLENAME = "LimitTable";

    public string Account { get; set; }
    public string Identity { get; set; }
    public string Times { get; set; }

    //LimitTable 反序列化调用的方法
    public override void readFields(BmobInput input)
	{
		base.readFields (input);

        Account = input.getString("Account");
        Identity = input.getString("Identity");
        Times = input.getString("Times");

    }

    //LimitTable 序列化时调用的方法 all如果为真的话就生成所有的字段
    public override void write(BmobOutput output, bool all)
    {
        //调用父类的序列化方法
        base.write (output, all);

        output.Put("Account", Account);
        output.Put("Identity", Identity);
        output.Put("Times", Times);
    }
}
