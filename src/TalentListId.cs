using System.Collections.Generic;

/// <summary>
/// 本局人生所带的灵根id，随每次请求发送
/// </summary>
public static class TalentListId
{
    public static List<int> _talentListId = new List<int>();
}
