/*
 * Describes one node of the server-mode group tree: its parent group, the absolute index of its
 * first data row, a child group list that starts as null, and a summary dictionary for this group.
 */
using System.Collections.Generic;

namespace DevExpress.Data.Linq.Helpers {
    public class LinqServerModeListSourceGroupInfo : ListSourceGroupInfo {
        public readonly LinqServerModeListSourceGroupInfo Parent;
        public int TopRecordIndex;
        public List<ListSourceGroupInfo> ChildrenGroups = null;
        public override Dictionary<object, object> Summary { get { return _Summary; } }
        
        private readonly Dictionary<object, object> _Summary = new Dictionary<object, object>();

        public LinqServerModeListSourceGroupInfo(LinqServerModeListSourceGroupInfo parent) {
            Parent = parent;
        }
    }
}
