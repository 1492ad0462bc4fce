using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq.Helpers;
using DevExpress.XtraScheduler;

public class Row {
    public int Id { get; set; }
    public string Group { get; set; }
    public string Name { get; set; }
    public override string ToString() { return Id + " " + Group + " " + Name; }
}

// Prints rows by position and a position by key from a keyed cache over an in-memory list, then
// shows a SchedulerControl on a new storage until its Form is closed.
static class Program {
    [STAThread]
    static void Main() {
        List<Row> rows = Enumerable.Range(0, 500).Select(i => new Row { Id = i, Group = "G" + i % 4, Name = "Row " + i }).ToList();
        LinqServerModeSortDescription[] sort = { new LinqServerModeSortDescription(new OperandProperty("Group"), false) };
        LinqServerModeKeyedCache cache = new LinqServerModeKeyedCache(new LinqServerModeCacheCreationArgs(rows.AsQueryable(), new OperandProperty("Id"), sort, 1));
        Console.WriteLine("Count: " + cache.Count());
        foreach (int i in new[] { 0, 1, 300 })
            Console.WriteLine("Row " + i + ": " + cache.Indexer(i));
        Console.WriteLine("Position of key 42: " + cache.GetRowIndexByKey(42));

        Form form = new Form();
        form.Text = "SchedulerControl";
        SchedulerControl control = new SchedulerControl(new SchedulerStorage());
        control.Dock = DockStyle.Fill;
        form.Controls.Add(control);
        Application.Run(form);
    }
}
