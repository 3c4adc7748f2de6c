/*
 * Enumerates the Westgard rule outcomes a QC result can carry; members take the values 0 to 8 in
 * declaration order.
 */
namespace Bll
{
    /// <summary>
    /// 质控结果的Westgard判定状态(rule_status)
    /// </summary>
    public enum RuleStatus
    {
        WESTGARD_OK,
        WESTGARD_WARN,
        SYSTEM_ERROR,
        O1_3S,
        O2_2S,
        O2_2S_CROSS_LEVEL,
        OR_4S,
        OR_41S,
        OR_10S
    }
}
