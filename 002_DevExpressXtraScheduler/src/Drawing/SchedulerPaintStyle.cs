using System;
using System.Collections.Generic;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraScheduler.Drawing {
    public class SchedulerPaintStyle {
        public readonly LookAndFeelStyle Style;

        public SchedulerPaintStyle(LookAndFeelStyle style) {
            Style = style;
        }
    }
    public class SchedulerPaintStyleCollection : List<SchedulerPaintStyle> {
    }
    /// <summary>
    /// What the active view shows, built from the inner control's state.
    /// </summary>
    public class SchedulerViewInfo {
        public readonly DateTime Start;

        public SchedulerViewInfo(DateTime start) {
            Start = start;
        }
    }
}
