// Stand-in for the maker's menu library: only what SchedulerControl declares.
namespace DevExpress.Utils.Menu {
    public interface IDXManagerPopupMenu {
    }
}
