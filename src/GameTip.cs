/// <summary>
/// Public static strings for the status texts of the WeChat authorization and user-info flow, plus
/// a missing-client notice and a wait prompt; they are neither const nor readonly, so any code can
/// reassign them.
/// </summary>
class GameTip {
    public static string WEIXIN_AUTH_BEGIN = "开始微信授权";    //开始微信授权
    public static string WEIXIN_AUTH_ALREADY = "已经获取微信授权"; //已经获取微信授权
    public static string WEIXIN_AUTH_SUCCESS = "微信授权成功"; //微信授权成功
    public static string WEIXIN_AUTH_FAIL = "微信授权失败"; //微信授权失败
    public static string WEIXIN_AUTH_INFO = "获取微信授权信息"; //获取微信授权信息
    public static string WEIXIN_USER_SUCCESS = "获取用户信息成功"; //获取用户信息成功
    public static string WEIXIN_USER_FAIL = "获取用户信息失败"; //获取用户信息失败
    public static string WEIXIN_USER_INFO = "获取用户信息中"; //获取用户信息中

    public static string WEIXIN_PROCESS_END = "微信流程完毕"; //微信流程完毕

    public static string WEIXIN_CLIENT_INVALID = "未安装微信"; //未安装微信

    /// <summary>
    /// The only entry without a trailing comment; it is a generic wait prompt.
    /// </summary>
    public static string WEIXIN_WAITING = "请稍后...";
}
