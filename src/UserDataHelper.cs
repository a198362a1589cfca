/*
 * Holds the logged-in user's fields as statics and keeps the user's saved plans in a plans table
 * in UserScene.db under the user folder.
 */
using System;
using System.Data;

/// <summary>
/// 当前登录用户的信息与用户数据库
/// </summary>
public static class UserDataHelper
{
    #region 用户信息
    public static string User_Name = string.Empty, Brand = string.Empty, Brand_Name = string.Empty, Role = string.Empty, Permissions = string.Empty,
        Loginway = string.Empty, PeopleName = string.Empty, PhoneNumber = string.Empty, Sex = string.Empty;
    public static DateTime ExpirationTime;
    #endregion

    #region 用户数据库
    /// <summary>
    /// Also prepended to the insert and select text, creating the table first if it is missing.
    /// </summary>
    const string CreatPlans = "CREATE TABLE IF NOT EXISTS plans(plan_name TEXT PRIMARY KEY, scene_id TEXT, scene_number TEXT, time TEXT);";

    static string DataBase { get { return GlobeClass.GetUser_FilePath() + "/UserScene.db"; } }

    public static void CreatUserSceneDataBase()
    {
        DataHelper.Execute(DataBase, CreatPlans);
    }

    /// <summary>
    /// 保存方案记录（同名方案覆盖）
    /// </summary>
    public static void InsertPlan(string planName, string sceneId, string sceneNumber, string time)
    {
        // plan_name is the primary key, so OR REPLACE swaps out an old row of that name; the four
        // values go in as @p0 to @p3 in column order.
        DataHelper.Execute(DataBase, CreatPlans + "INSERT OR REPLACE INTO plans VALUES(@p0, @p1, @p2, @p3)", planName, sceneId, sceneNumber, time);
    }

    /// <summary>
    /// 所有方案记录，新的在前
    /// </summary>
    public static DataTable SelectAllPlan()
    {
        // Sorted on the time column as text.
        return DataHelper.Execute(DataBase, CreatPlans + "SELECT * FROM plans ORDER BY time DESC");
    }
    #endregion
}
