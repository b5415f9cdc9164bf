namespace Dalvelia.Monitor.AppScheme
{
    /// <summary>
    /// 操作员权限: 1连接(查看) 2方案(启用,停用,执行,模拟) 3平台(全部及配置)
    /// </summary>
    public class PrivilegeType
    {
        public const int cAdvisor = 1;
        public const int cLink = 2;
        public const int cPlatform = 3;
    }
}
