// Stand-in for the maker's look-and-feel library: only what SchedulerControl calls.
using System;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel.Helpers {
    public class ControlUserLookAndFeel {
        LookAndFeelStyle style;

        public ControlUserLookAndFeel(Control owner) {
        }
        public LookAndFeelStyle Style {
            get { return style; }
            set {
                style = value;
                if (StyleChanged != null) StyleChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler StyleChanged;
    }
    public class ColoredSkinElementCache {
    }
}
