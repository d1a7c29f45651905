using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 工具类：游戏状态、时间戳与签名
/// </summary>
public static class Tools
{
    //游戏状态，顺序与GameMgr.GamePage一致
    public enum GameStates
    {
        Advice,
        Loading,
        Start,
        Talent,
        Property,
        Playing
    }

    //获取当前时间戳（秒）
    public static string GetTimeStamps()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
    }

    //MD5加密，返回小写十六进制
    public static string UserMd5(string str)
    {
        byte[] bytes = MD5.HashData(Encoding.UTF8.GetBytes(str));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in bytes)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
