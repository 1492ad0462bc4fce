/*
 * These scheduler types have no members except SchedulerAppearance's Changed event, which
 * SchedulerControl answers by repainting.
 */
using System;

namespace DevExpress.XtraScheduler {
    public interface ISupportAppointmentEdit {
    }
    public enum DragDropMode { Standard }
    public class SchedulerStorage {
    }
    public class SchedulerAppearance {
        public event EventHandler Changed;
    }
    public class SchedulerOptionsLayout {
    }
    public class SchedulerOptionsPrint {
    }
}
