/*
 * xUnit tests build a SchedulerControl over a new SchedulerStorage and check its internal fields
 * directly. One test hosts the control in a shown form and checks how construction wires up the
 * storage, services, keyboard handler, paint style, tooltip registration and both scroll bars. The
 * other tests change the look-and-feel style or drive a scroll bar through the Scroll helper, then
 * read the inner control's state. Each test makes its own control.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Native;
using Xunit;

public class SchedulerControlTests {
    // Raises the scroll bar's Scroll event as a user's drag does.
    static void Scroll(ScrollBar bar, int value) {
        // Reflection calls the protected OnScroll with a ThumbPosition event, so Scroll handlers
        // receive the value without a real mouse drag.
        typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, value) });
    }

    [Fact]
    public void InitializeBuildsEveryPart() {
        SchedulerStorage storage = new SchedulerStorage();
        using (Form form = new Form()) {
            SchedulerControl control = new SchedulerControl(storage);
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            // Showing the form matters because a WinForms control reports Visible as true only
            // while its parent is visible.
            form.Show();
            Assert.Same(storage, control.InnerControl.Storage);
            Assert.Same(control.InnerControl, ((IServiceProvider)control).GetService(typeof(InnerSchedulerControl)));
            Assert.Same(control.mouseHandler, ((IServiceProvider)control).GetService(typeof(SchedulerMouseHandler)));
            // Peek reads the top of the handler stack, which must be a normal handler bound to the
            // same inner control.
            NormalKeyboardHandler handler = Assert.IsType<NormalKeyboardHandler>(control.keyboardHandlers.Peek());
            Assert.Same(control.InnerControl, handler.InnerControl);
            Assert.Contains(control.paintStyle, control.paintStyles);
            Assert.Equal(control.lookAndFeel.Style, control.paintStyle.Style);
            Assert.True(control.AllowDrop);
            Assert.Contains(control, ToolTipController.DefaultController.ClientControls);
            Assert.True(control.Controls.Contains(control.dateTimeScrollBar) && control.dateTimeScrollBar.Visible);
            Assert.True(control.Controls.Contains(control.resourceNavigator) && control.resourceNavigator.Visible);
        }
    }

    [Fact]
    public void StyleChangePicksPaintStyle() {
        SchedulerControl control = new SchedulerControl(new SchedulerStorage());
        // Changing only the style is expected to switch paintStyle to a matching entry in
        // paintStyles.
        control.lookAndFeel.Style = LookAndFeelStyle.Skin;
        Assert.Equal(LookAndFeelStyle.Skin, control.paintStyle.Style);
        Assert.Contains(control.paintStyle, control.paintStyles);
    }

    [Fact]
    public void DateTimeScrollMovesVisibleStart() {
        SchedulerControl control = new SchedulerControl(new SchedulerStorage());
        DateTime start = control.InnerControl.Start;
        Scroll(control.dateTimeScrollBar, 3);
        // A thumb value of 3 moves the start three days forward, and the inner control and view
        // info must agree on it.
        Assert.Equal(start.AddDays(3), control.InnerControl.Start);
        Assert.Equal(start.AddDays(3), control.viewInfo.Start);
    }

    [Fact]
    public void ResourceNavigatorMovesFirstVisibleResource() {
        SchedulerControl control = new SchedulerControl(new SchedulerStorage());
        Scroll(control.resourceNavigator, 2);
        Assert.Equal(2, control.InnerControl.FirstVisibleResourceIndex);
    }
}
