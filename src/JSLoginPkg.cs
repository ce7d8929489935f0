/// <summary>
/// Login request sent as JSON.
/// </summary>
public struct JSLoginPkg
{
    /// <summary>
    /// 是苹果MAC平台
    /// </summary>
    public bool usmacid;
    /// <summary>
    /// MAC用的ID
    /// </summary>
    public string maid;
    /// <summary>
    /// 用户名
    /// </summary>
    public string user;
    /// <summary>
    /// 密码
    /// </summary>
    public string pwd;

    //玩家编号
    public uint gid;

    //第几次登录
    public uint token;

    //再登陆前请求MAC过滤器是否可登录
    public string Reip;
}
