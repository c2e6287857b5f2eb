/*
 * Describes one mail record stored in a Bmob cloud table. readFields fills each property from the
 * same-named column of a fetched row, and write puts them back under those same names, each after
 * the base class has handled its own part. Every value is kept as a string, including the item
 * quantities.
 */
using cn.bmob.io;
using System.Collections.Generic;

public class EmailTable: BmobTable
{
    public string isnew { get; set; }//是否已领到奖励
    public string account { get; set; } //角色名称
    public string time { get; set; } //发送时间
    public string title { get; set; } //邮件标题
    public string content { get; set; } //内容
    public List<string> itemname = new List<string>();//物品名
    public List<string> itemnum = new List<string>();//数量

    public override void readFields(BmobInput input)
    {
        base.readFields(input);

        this.isnew = input.getString("isnew");
        this.account = input.getString("account");
        this.time = input.getString("time");
        this.title = input.getString("title");
        this.content = input.getString("content");
        // getList replaces the list made by the field initializer, so that empty list only lasts
        // until a row is read.
        this.itemname = input.getList<string>("itemname");
        this.itemnum = input.getList<string>("itemnum");
    }

    public override void write(BmobOutput output, bool all)
    {
        base.write(output, all);

        output.Put("isnew", this.isnew);
        output.Put("account", this.account);
        output.Put("time", this.time);
        output.Put("title", this.title);
        output.Put("content", this.content);
        output.Put("itemname", this.itemname);
        output.Put("itemnum", this.itemnum);
    }
}
