/*
 * A type with no members that SchedulerControl holds in printStyles.
 */
namespace DevExpress.XtraScheduler.Printing {
    public class SchedulerPrintStyleCollection {
    }
}
