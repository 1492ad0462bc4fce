/*
 * Group fields: depth, rows in the group, group value, and an abstract summary map.
 */
using System.Collections.Generic;

namespace DevExpress.Data {
    public abstract class ListSourceGroupInfo {
        public int Level;
        public int ChildDataRowCount;
        public object GroupValue;
        public abstract Dictionary<object, object> Summary { get; }
    }
}
