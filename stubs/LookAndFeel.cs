// Stand-in for the maker's look-and-feel library: only what SchedulerControl calls.
namespace DevExpress.LookAndFeel {
    public interface ISupportLookAndFeel {
    }
    public enum LookAndFeelStyle { Flat, Style3D, Skin }
}
