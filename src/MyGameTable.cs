using cn.bmob.io;

/// <summary>
/// Maps to the same server table name as GameTable but uses different columns, so both classes read
/// and write rows in one table.
/// </summary>
public class MyGameTable : BmobTable
{
	public const string TABLENAME = "GameTable";

    public string Account { get; set; }
    public string Password { get; set; }
    public string ZhangHao { get; set; }

    //GameTable 反序列化调用的方法
    public override void readFields(BmobInput input)
	{
		base.readFields (input);

        // The keys are case-sensitive and must match those in write.
        Account = input.getString("Account");
        Password = input.getString("Password");
        ZhangHao = input.getString("ZhangHao");
    }

    //GameTable 序列化时调用的方法 all如果为真的话就生成所有的字段
    public override void write(BmobOutput output, bool all)
    {
        //调用父类的序列化方法
        base.write (output, all);

        // These keys must stay in step with readFields.
        output.Put("Account", Account);
        output.Put("Password", Password);
        output.Put("ZhangHao", ZhangHao);
            
    }
}
