/*
 * Holds the InnerSchedulerControl it was constructed with in a read-only field.
 */
using DevExpress.XtraScheduler.Native;

namespace DevExpress.XtraScheduler.Services {
    public class SchedulerServices {
        public readonly InnerSchedulerControl InnerControl;

        public SchedulerServices(InnerSchedulerControl innerControl) {
            InnerControl = innerControl;
        }
    }
}
