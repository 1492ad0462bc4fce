// Stand-in for the maker's utility library: only what SchedulerControl calls.
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.Utils {
    public interface IBatchUpdateable {
    }
    public interface IBatchUpdateHandler {
    }
    public interface IToolTipControlClient {
    }
    public class BatchUpdateHelper {
        public BatchUpdateHelper(IBatchUpdateHandler handler) {
        }
    }
    /// <summary>
    /// Keeps the controls that show its tooltips.
    /// </summary>
    public class ToolTipController {
        public static readonly ToolTipController DefaultController = new ToolTipController();
        public readonly List<Control> ClientControls = new List<Control>();
    }
}
