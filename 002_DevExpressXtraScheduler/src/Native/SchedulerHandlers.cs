/*
 * The mouse, in-place edit and appointment-change helpers take the SchedulerControl and keep
 * nothing from it. KeyboardHandler only carries the InnerSchedulerControl that SchedulerControl
 * assigns to it.
 */
namespace DevExpress.XtraScheduler.Native {
    public class KeyboardHandler {
        public InnerSchedulerControl InnerControl;
    }
    public class NormalKeyboardHandler : KeyboardHandler {
    }
    public class SchedulerMouseHandler {
        public SchedulerMouseHandler(SchedulerControl control) {
        }
    }
    public class SchedulerInplaceEditControllerEx {
        public SchedulerInplaceEditControllerEx(SchedulerControl control) {
        }
    }
    public class AppointmentChangeHelper {
        public AppointmentChangeHelper(SchedulerControl control) {
        }
    }
}
