// Stand-in for the maker's serializing library: only what SchedulerControl declares.
namespace DevExpress.Utils.Serializing {
    public interface IXtraSerializable {
    }
    public interface IXtraSerializableLayout {
    }
    public interface IXtraSerializableLayoutEx {
    }
}
