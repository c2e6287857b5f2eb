using cn.bmob.io;

/// <summary>
/// A chat row: the sender's shown name (Account), the message (kept under the key Password) and the
/// sender's username (ZhangHao).
/// </summary>
public class MyGameTable : BmobTable
{
	public const string TABLENAME = "MyGameTable";

    public string Account { get; set; }
    public string Message { get; set; }
    public string ZhangHao { get; set; }

    //MyGameTable 反序列化调用的方法
    public override void readFields(BmobInput input)
	{
		base.readFields (input);

        // The keys are case-sensitive and must match those in write.
        Account = input.getString("Account");
        Message = input.getString("Password");
        ZhangHao = input.getString("ZhangHao");
    }

    //MyGameTable 序列化时调用的方法 all如果为真的话就生成所有的字段
    public override void write(BmobOutput output, bool all)
    {
        //调用父类的序列化方法
        base.write (output, all);

        // These keys must stay in step with readFields.
        output.Put("Account", Account);
        output.Put("Password", Message);
        output.Put("ZhangHao", ZhangHao);
            
    }
}
