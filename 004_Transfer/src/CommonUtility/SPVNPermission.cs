/*
 * Twelve permissions, numbered 0 to 11 in declared order, covering view, add, delete, reset, audit
 * and print actions in the CHOOSE, DECLARE and LREPORT groups.
 */
namespace CommonUtility
{
    public enum SPVNPermission
    {
        SPVN_CHOOSE_VIEW,
        SPVN_CHOOSE_ADD,
        SPVN_CHOOSE_DEL,
        SPVN_CHOOSE_RESET,
        SPVN_DECLARE_VIEW,
        SPVN_DECLARE_ADD,
        SPVN_DECLARE_AUDIT,
        SPVN_DECLARE_PRINT,
        SPVN_LREPORT_PRINT,
        SPVN_LREPORT_ADD,
        SPVN_LREPORT_VIEW,
        SPVN_LREPORT_AUDIT
    }
}
