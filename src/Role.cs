/*
 * Holds the logged-in operator's number, name and privilege level. AppScheme fills it on login and
 * passes the same instance to the scheme manager and form. The privilege starts at the advisor
 * level.
 */
namespace Dalvelia.Monitor.AppScheme
{
    /// <summary>
    /// 操作员类
    /// </summary>
    public class Role
    {
        /// <summary>
        /// 操作员工号
        /// </summary>
        private string m_optNo;

        /// <summary>
        /// 操作员名称
        /// </summary>
        private string m_optName;

        /// <summary>
        /// 操作员权限管理1连接2方案3平台
        /// </summary>
        private int m_privilege;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Role()
        {
            // This is the default before any login, so menus built from an untouched Role show
            // only what the advisor level gets.
            m_privilege = PrivilegeType.cAdvisor;
        }

        /// <summary>
        /// 设置工号属性
        /// </summary>
        public string optNo
        {
            get 
            {
                return m_optNo;
            }
            set
            {
                m_optNo = value;
            }
        }

        /// <summary>
        /// 设置操作员名称属性
        /// </summary>
        public string optName
        {
            get
            {
                return m_optName;
            }
            set
            {
                // The assert only fires in debug builds; release builds accept an empty name.
                System.Diagnostics.Debug.Assert(value != "");
                m_optName = value;
            }
        }

        /// <summary>
        /// 设置操作员权限属性
        /// </summary>
        public int privilege
        {
            get
            {
                return m_privilege;
            }
            set
            {
                // In debug builds only values from cAdvisor to cPlatform inclusive pass; release
                // builds skip the check.
                System.Diagnostics.Debug.Assert(value >= PrivilegeType.cAdvisor && value <= PrivilegeType.cPlatform);
                m_privilege = value;
            }
        }

    }
}
