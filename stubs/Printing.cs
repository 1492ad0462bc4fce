// Stand-in for the maker's printing library: only what SchedulerControl declares.
namespace DevExpress.XtraPrinting {
    public interface IBasePrintable {
    }
    public interface IPrintable {
    }
}
