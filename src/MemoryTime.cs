/*
 * Writes a fixed integer to MemoryTime.txt under persistentDataPath and reads it back. SecReadTxt
 * returns 0 when the file is absent. Both branches of SecMemoryTxt overwrite the file with
 * timeStamp, so after a write the stored value is always that constant.
 */
using UnityEngine;
using System.IO;

public static class MemoryTime {
    public static void SecMemoryTxt()
    {
        if (!File.Exists(_memoryPathT)) // 判断文件是否已经存在，不存在则创建并写入
        { 
            File.WriteAllText(_memoryPathT, timeStamp.ToString());
          
        }
        else
        { 
            File.WriteAllText(_memoryPathT, timeStamp.ToString());
        }
        Debug.Log("存储：" + _memoryPathT);
    }

    private static string _memoryPathT = Application.persistentDataPath + "/MemoryTime.txt";
    static int timeStamp = 1634486400;

    public static int SecReadTxt() 
    {
        if (!File.Exists(_memoryPathT))
        {
            return 0;
        }
        else
        { 
            Debug.Log("读取：" + _memoryPathT);
            // int.Parse throws if the file holds anything but a whole number.
            return int.Parse(File.ReadAllText(_memoryPathT));
        }
    }
}
