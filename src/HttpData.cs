using System.Collections.Generic;

//请求灵根列表
public class HttpData
{
    public int id;
    public string time;
    public string sign;
}

//请求QQ群链接
public class HttpDataYears
{
    public string deviceId;
    public string time;
    public string sign;
}

//点赞踩
public class HttpDataLike
{
    public int id;
    public string deviceId;
    public int liketype;
    public string sign;
    public string time;
}

//用户访问时长
public class AppQuitData
{
    public string time;
    public string sign;
    public string deviceId;
    public int alltime;
    public int endtime;
}

//支线年份
public class BranYearsList
{
    public List<int> data;
}

//灵根列表返回，data为静态，解析后各界面共用
public class TalentHttpData
{
    public int code;
    public string msg;
    public static List<TalentItem> data = new List<TalentItem>();
}

public class TalentItem
{
    public int id;
    public string name;
    public string content;
    public int weight;
}

//人生剧情请求
public struct MainHttpRequestData
{
    public int id;
    public int pid;
    public int mainId;
    public int years;
    public int optionId;
    public string time;
    public string sign;
    public string deviceId;
    public string jump;
    public int isProfession;
    public int profession;
    public int str;
    public int wit;
    public int mag;
    public int fam;
    public int phy;
    public int lick;
    public int agi;
    public int charm;
    public List<int> branYears;
    public List<int> tanlen;
}

//人生剧情返回
public struct MainHttpListData
{
    public int code;
    public string msg;
    public MainHttpData data;
}

public class MainHttpData
{
    public int id;
    public int pid;
    public int years;
    public int type;
    public int ismain;
    public string jump;
    public int optionId;
    public int isProfession;
    public int profession;
    public int istalentId;
    public int str;
    public int wit;
    public int mag;
    public int fam;
    public int phy;
    public int lick;
    public int agi;
    public int charm;
    public string content;
    public string tag;
    public string author;
    public int like;
    public int dislike;
    public List<string> islike;
    public List<string> isdislike;
    public MainHttpOption yes;
    public MainHttpOption no;
}

//选项
public class MainHttpOption
{
    public int optionId;
    public string content;
}
