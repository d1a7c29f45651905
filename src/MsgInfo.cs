/*
 * Static lists shared for the whole process. TalentData adds its selected entries to _talentData
 * and removes them again.
 */
using System.Collections.Generic;
using UnityEngine;

//存储信息类
public static class MsgInfo {
    public static List<TalentData> _talentData = new List<TalentData>();
    public static List<MainHttpData> resetMsg = new List<MainHttpData>();
}
