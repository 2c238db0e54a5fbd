/*
 * Permissions for viewing assessments and adding reports and evaluations, numbered 0 to 2.
 */
namespace CommonUtility
{
    public enum AssessPermission
    {
        ASSESS_VIEW,
        ASSESS_REPORT_ADD,
        ASSESS_EVALUATE_ADD
    }
}
