/*
 * Keeps the local SQLite file AllScene.db in the app folder, with a single remembered login row,
 * per-user account details keyed by name, and downloaded scenes keyed by id. Every call opens its
 * own connection through Execute and binds arguments positionally as @p0, @p1 and so on.
 * CreateAllSceneDataBase has to run before the other methods, which expect the tables to exist.
 */
using System;
using System.Data;
using System.Linq;
using Mono.Data.Sqlite;

/// <summary>
/// 本地数据库：登录用户、用户信息、场景
/// </summary>
public static class DataHelper
{
    #region 数据库
    /// <summary>
    /// The path is rebuilt on every access from the current app file path.
    /// </summary>
    static string DataBase { get { return GlobeClass.GetApp_FilePath() + "/AllScene.db"; } }

    /// <summary>
    /// 执行SQL，参数依次为@p0、@p1...，返回查询结果
    /// </summary>
    public static DataTable Execute(string dataBase, string sql, params object[] args)
    {
        // The connection and command are disposed when the call returns; the filled DataTable
        // keeps its rows without them.
        using (SqliteConnection conn = new SqliteConnection("Data Source=" + dataBase))
        using (SqliteCommand cmd = conn.CreateCommand())
        {
            conn.Open();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                // Null arguments are bound as SQL NULL, which SetScene relies on for its COALESCE.
                // The position decides the name: the second argument is always @p1.
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            DataTable table = new DataTable();
            // Fill also runs statements that return no rows, which then yield an empty table, so
            // one method serves queries and writes.
            new SqliteDataAdapter(cmd).Fill(table);
            return table;
        }
    }

    static DataTable Run(string sql, params object[] args)
    {
        return Execute(DataBase, sql, args);
    }

    public static void CreateAllSceneDataBase()
    {
        // All three statements run in one command, and IF NOT EXISTS makes repeated calls
        // harmless.
        Run("CREATE TABLE IF NOT EXISTS login_user(id INTEGER PRIMARY KEY, name TEXT, password TEXT);" +
            "CREATE TABLE IF NOT EXISTS user_info(name TEXT PRIMARY KEY, password TEXT, brand TEXT, brand_name TEXT, permissions TEXT, expiration TEXT, role TEXT, offline_num TEXT);" +
            "CREATE TABLE IF NOT EXISTS scenes(id TEXT PRIMARY KEY, scene_number TEXT, scene_path TEXT, scene_clicksum INTEGER);");
    }
    #endregion

    #region 登录用户
    /// <summary>
    /// 记住的用户名和DES密码，没有时为两个空字符串
    /// </summary>
    public static string[] GetLoginUser()
    {
        DataTable dt = Run("SELECT name, password FROM login_user WHERE id = 1");
        // A NULL column turns into an empty string through ToString.
        return dt.Rows.Count > 0 ? new string[] { dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString() } : new string[] { string.Empty, string.Empty };
    }

    public static void SetLoginUser(string name, string password)
    {
        // The id is fixed at 1, so saving a user replaces the one remembered before.
        Run("INSERT OR REPLACE INTO login_user VALUES(1, @p0, @p1)", name, password);
    }
    #endregion

    #region 用户信息
    /// <summary>
    /// {密码MD5, 品牌, 品牌名, 权限, 到期时间, 角色, 离线登录次数}，没有记录时为null
    /// </summary>
    public static string[] GetUserInformation(string name)
    {
        DataTable dt = Run("SELECT password, brand, brand_name, permissions, expiration, role, offline_num FROM user_info WHERE name = @p0", name);
        // ItemArray follows the SELECT order, so index 0 is the password and index 6 is
        // offline_num.
        return dt.Rows.Count > 0 ? dt.Rows[0].ItemArray.Select(o => o.ToString()).ToArray() : null;
    }

    public static void SetUserInformation(string name, string password, string brand, string brandName, string permissions, string expiration, string role, string offlineNum)
    {
        // VALUES fills columns in table order, starting with name; the arguments must stay in that
        // order.
        Run("INSERT OR REPLACE INTO user_info VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", name, password, brand, brandName, permissions, expiration, role, offlineNum);
    }

    public static void SetOfflineNum(string name, string offlineNum)
    {
        // If no row exists for the name, nothing changes.
        Run("UPDATE user_info SET offline_num = @p1 WHERE name = @p0", name, offlineNum);
    }
    #endregion

    #region 场景
    /// <summary>
    /// 记录场景（路径相对GlobeClass.GetApp_FilePath()），点击数取GlobeClass.SceneClicks，没有时保留原值
    /// </summary>
    public static void SetScene(string id, string number, string path)
    {
        // The click count is taken only when SceneClicks exists and has this id; otherwise null is
        // bound.
        object clicks = GlobeClass.SceneClicks != null && GlobeClass.SceneClicks.Contains(id) ? GlobeClass.SceneClicks[id] : null;
        // COALESCE takes the new count, else the row's current count (read before the replace),
        // else 0. If id "5" already has 7 clicks and no new count is given, it stays at 7; a new
        // id starts at 0.
        Run("INSERT OR REPLACE INTO scenes VALUES(@p0, @p1, @p2, COALESCE(@p3, (SELECT scene_clicksum FROM scenes WHERE id = @p0), 0))", id, number, path, clicks);
    }

    public static DataTable GetSceneClick()
    {
        return Run("SELECT id, scene_clicksum FROM scenes");
    }

    public static DataTable SelectAllScene()
    {
        return Run("SELECT id, scene_number, scene_path, scene_clicksum FROM scenes");
    }

    public static DataTable SelectSceneBySceneNumber(string number)
    {
        // The match on scene number is exact.
        return Run("SELECT id, scene_number, scene_path FROM scenes WHERE scene_number = @p0", number);
    }
    #endregion
}
