/*
 * Keeps a character profile as one comma-separated line in Config.txt under persistentDataPath and
 * mirrors it in Properties. Every write goes through WriteConfig, which rewrites the whole file
 * and then rereads it, so Properties matches the file after each write. SetExp builds the
 * twelve-field profile when none exists, and otherwise changes only field 5. SetUnExperience
 * changes field 6, and GetAllExperience derives the experience needed for a level.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class ExperienceMgr : MonoBehaviour
{
    private static ExperienceMgr Inst;
    private string ConfigPath;
    public static ExperienceMgr Instance{
        get{
            return Inst;
        }
    }

    public List<string> Properties{get;private set;} //文件信息

    public string Exp{get;private set;}

    public DateTime ConfigCreateTime{get;private set;}

    public DateTime ConfigLastWriteTime{get;private set;}

    public float UpExp{get;private set;}

    private void Awake(){
        Inst = this;

        // The other members read ConfigPath, so none of them may run before this Awake has set it.
        ConfigPath=Application.persistentDataPath+"/Config.txt";
        Debug.Log(ConfigPath);
//获取文件内容
        ReadConfig();
        Exp = "0";
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    public void ReadConfig(){
        if(!File.Exists(ConfigPath)){
            // Dispose releases the handle that File.Create opens, so later writes can open the
            // file. On this first run Properties stays null, which SetExp treats as no profile.
            File.Create(ConfigPath).Dispose();
        }
        else{
            if(File.ReadAllText(ConfigPath)!=null){
                string info = File.ReadAllText(ConfigPath);
                // An empty file splits into one empty entry, giving Count 1. SetExp treats that
                // the same as a missing profile.
                Properties = new List<string>(info.Split(','));
                foreach(string aproperty in Properties){
                    Debug.Log(aproperty);
                }
            }
        }
    }

    public void WriteConfig(List<string> list){
        // The list's entries are joined in order, so the position of an entry in the file is its
        // index in Properties.
        File.WriteAllText(ConfigPath,String.Join(",",list.ToArray()));
        ReadConfig();
    }

    public void ClearConfig(){
        File.Delete(ConfigPath);
        Properties.Clear();
    }

    public void GetCreateTime(){
        ConfigCreateTime = File.GetCreationTime(ConfigPath);
        Debug.Log(ConfigCreateTime);
    }

    public DateTime GetLastWriteTime(){
        ConfigLastWriteTime = File.GetLastWriteTime(ConfigPath);
        return ConfigLastWriteTime;
    }

//角色当前等级满级经验计算公式，通过人物当前等级，0级时最大升级经验100
    public int GetAllExperience(int nowLevel){
        // The formula works out to 5·n² + 3·n + 100. Level 0 gives 100, and level 1 gives 2 + 3 +
        // 3 + 100 = 108.
        UpExp = Mathf.Pow(nowLevel,2)*2+Mathf.Pow(nowLevel,2)*3+nowLevel*3+100;
        return ((int)UpExp);
    }

    public void SetUnExperience(int value)
    {
        // This needs a profile with at least seven fields, such as the one SetExp builds.
        Properties[6] = value.ToString();
        WriteConfig(Properties);
    }

    //向配置文件中写入数据
    public void SetExp(string value)
    {
        // A list of one entry is what an empty file splits into, and ClearConfig leaves an empty
        // list, so null, an empty file and a cleared profile all mean no saved character yet.
        if (Properties == null || Properties.Count <= 1) {
            Exp = value; //未建档时记下灵元数
            // Field 7 starts at GetAllExperience(1) = 108. Field 10 holds the current time and
            // field 11 the start of tomorrow, both as date strings in the current culture.
            var list = new List<string> {
                "0",                            //人物总寿命增加初始寿命（Properties[0]）
                "0",                            //人物初始钱币（Properties[1]）
                "0",                            //人物初始快乐值（Properties[2]）
                "0",                            //人物额外经验（Properties[3]）
                "1",                            //人物初始等级（Properties[4]）
                Exp,                            //人物形象（Properties[5]）
                "0",                            //额外经验值 （Properties[6]）
                GetAllExperience(1).ToString(), //当前经验值（Properties[7]）
                "1",                            //宠物位置（Properties[8]）
                "1",                            //关卡数（Properties[9]）
                DateTime.Now.ToString(),        //程序开始运行时间（Properties[10]）
                DateTime.Today.AddHours(24).ToString(),//隔日时间（Properties[11]）
            };
            WriteConfig(list);

        }
        //不为空时，修改也只修改人物形象
        else{
            // value is already a string, so ToString returns the same text.
            Properties[5] = value.ToString();
            WriteConfig(Properties);
        }
    }
}
