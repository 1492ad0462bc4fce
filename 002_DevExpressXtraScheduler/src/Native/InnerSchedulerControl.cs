using System;

namespace DevExpress.XtraScheduler.Native {
    public interface IInnerSchedulerControlOwner {
    }
    /// <summary>
    /// The scheduler's state apart from its window: the storage, the visible start and the first
    /// visible resource. Changed is raised when either of the last two is set.
    /// </summary>
    public class InnerSchedulerControl {
        SchedulerStorage storage;
        DateTime start;
        int firstVisibleResourceIndex;

        public InnerSchedulerControl(IInnerSchedulerControlOwner owner) {
        }
        public SchedulerStorage Storage { get { return storage; } }
        public DateTime Start {
            get { return start; }
            set { start = value; RaiseChanged(); }
        }
        public int FirstVisibleResourceIndex {
            get { return firstVisibleResourceIndex; }
            set { firstVisibleResourceIndex = value; RaiseChanged(); }
        }
        public event EventHandler Changed;

        public virtual void Initialize() {
            start = DateTime.Today;
        }
        public virtual void SetStorageCore(SchedulerStorage storage) {
            this.storage = storage;
        }
        void RaiseChanged() {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }
    /// <summary>
    /// Moves the visible start by as many days from where it began as the scroll bar's value.
    /// </summary>
    public class DateTimeScrollController {
        readonly InnerSchedulerControl innerControl;
        readonly DateTime start;

        public DateTimeScrollController(InnerSchedulerControl innerControl) {
            this.innerControl = innerControl;
            start = innerControl.Start;
        }
        public virtual void Scroll(int value) {
            innerControl.Start = start.AddDays(value);
        }
    }
    public class ResourceScrollController {
        readonly InnerSchedulerControl innerControl;

        public ResourceScrollController(InnerSchedulerControl innerControl) {
            this.innerControl = innerControl;
        }
        public virtual void Scroll(int value) {
            innerControl.FirstVisibleResourceIndex = value;
        }
    }
}
