/*
 * Extends BmobUser with game fields that write sends and readFields reads back under matching
 * keys, each after the base-class call. name, mima and isblock are strings; money, booknum,
 * skillnum, zhanli and leitai are BmobInt values read with getInt; File travels under the
 * lowercase key file.
 */
using cn.bmob.io;

public class GameUser : BmobUser
{
    public string name { get; set; }
    public BmobInt money { get; set; }
    public BmobInt booknum { get; set; }
    public BmobInt skillnum { get; set; }
    public BmobInt zhanli { get; set; }
    public BmobInt leitai { get; set; }
    public string mima { get; set; }
    public BmobFile File { get; set; }
    public string isblock { get; set; }

    //GameUser 序列化时调用的方法 all如果为真的话就生成所有的字段
    public override void write(BmobOutput output, bool all)
    {
        //调用父类的序列化方法
        base.write(output, all);

        output.Put("name", this.name);

        output.Put("money", money);

        output.Put("booknum", booknum);
        output.Put("skillnum", skillnum);
        output.Put("zhanli", zhanli);
        output.Put("leitai", leitai);
        output.Put("mima", this.mima);
        // The cast to IBmobWritable selects the Put overload for writable objects, and the key
        // file matches the one read in readFields.
        output.Put("file", (IBmobWritable)File);
        output.Put("isblock", this.isblock);
    }

    //GameUser 反序列化调用的方法
    public override void readFields(BmobInput input)
    {
        base.readFields(input);

        this.name = input.getString("name");
        this.money = input.getInt("money");
        this.booknum = input.getInt("booknum");
        this.skillnum = input.getInt("skillnum");
        this.zhanli = input.getInt("zhanli");
        this.leitai = input.getInt("leitai");
        this.mima = input.getString("mima");
        this.File = input.Get<BmobFile>("file");
        this.isblock = input.getString("isblock");
    }

}
