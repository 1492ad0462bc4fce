/*
 * Ties the scheduler's parts together through events. Look-and-feel, appearance and
 * user-preference changes repaint, while inner-control changes first rebuild viewInfo from the
 * inner control's Start. The date and resource scroll bars pass their values to controllers, which
 * set Start or FirstVisibleResourceIndex on the inner control, and its Changed event then drives
 * that rebuild. Each field must be set before the Subscribe method or handler that reads it runs;
 * for example, OnDateTimeScroll needs dateTimeScrollController. All IServiceContainer and
 * IServiceProvider calls go to one private ServiceContainer, which AddServices also fills.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.LookAndFeel;
using DevExpress.LookAndFeel.Helpers;
using DevExpress.Utils;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler.Native;
using DevExpress.XtraScheduler.Printing;
using DevExpress.XtraScheduler.Services;

namespace DevExpress.XtraScheduler {
    public partial class SchedulerControl {
        protected internal SchedulerPrintStyleCollection printStyles;
        protected internal SchedulerInplaceEditControllerEx inplaceEditController;
        protected internal ColoredSkinElementCache coloredSkinElementCache;
        protected internal ControlUserLookAndFeel lookAndFeel;
        protected internal BatchUpdateHelper batchUpdateHelper;
        protected internal SchedulerPaintStyleCollection paintStyles;
        protected internal SchedulerPaintStyle paintStyle;
        protected internal SchedulerAppearance appearance;
        protected internal SchedulerOptionsLayout optionsLayout;
        /// <summary>
        /// This holds the visible start and first resource, and its Changed event rebuilds viewInfo
        /// and repaints.
        /// </summary>
        protected internal InnerSchedulerControl innerControl;
        protected internal SchedulerMouseHandler mouseHandler;
        protected internal SchedulerServices serviceAccessor;
        protected internal AppointmentChangeHelper appointmentChangeHelper;
        protected internal DragDropMode dragDropMode;
        protected internal SchedulerOptionsPrint optionsPrint;
        /// <summary>
        /// The newest handler from SetNewKeyboardHandler sits on top.
        /// </summary>
        protected internal Stack keyboardHandlers;
        protected internal SchedulerViewInfo viewInfo;
        protected internal HScrollBar dateTimeScrollBar;
        protected internal DateTimeScrollController dateTimeScrollController;
        protected internal ResourceScrollController resourceScrollController;
        protected internal VScrollBar resourceNavigator;
        /// <summary>
        /// The container is made without a parent provider, so lookups are not passed on to any
        /// outer container.
        /// </summary>
        readonly ServiceContainer services = new ServiceContainer();

        public SchedulerControl(SchedulerStorage storage) {
            Initialize(storage);
        }
        public InnerSchedulerControl InnerControl { get { return innerControl; } }

        protected internal virtual void SubscribeLookAndFeelEvents() {
            lookAndFeel.StyleChanged += OnLookAndFeelStyleChanged;
        }
        protected internal virtual void OnLookAndFeelStyleChanged(object sender, EventArgs e) {
            // paintStyle becomes null when no registered entry matches the current style, as
            // happens before RegisterPaintStyles has run.
            paintStyle = GetPaintStyle();
            Invalidate();
        }
        protected internal virtual void RegisterPaintStyles() {
            // This adds one entry per LookAndFeelStyle value, so GetPaintStyle finds a match for
            // any style once it has run. Running it twice adds duplicates, and Find returns the
            // first match.
            foreach (LookAndFeelStyle style in Enum.GetValues(typeof(LookAndFeelStyle)))
                paintStyles.Add(new SchedulerPaintStyle(style));
        }
        protected internal virtual SchedulerPaintStyle GetPaintStyle() {
            return paintStyles.Find(p => p.Style == lookAndFeel.Style);
        }
        protected internal virtual void SubscribeAppearanceEvents() {
            appearance.Changed += OnAppearanceChanged;
        }
        protected internal virtual void OnAppearanceChanged(object sender, EventArgs e) {
            Invalidate();
        }
        protected internal virtual SchedulerOptionsLayout CreateOptionsLayout() {
            return new SchedulerOptionsLayout();
        }
        protected internal virtual void SubscribeInnerControlEvents() {
            innerControl.Changed += OnInnerControlChanged;
        }
        protected internal virtual void OnInnerControlChanged(object sender, EventArgs e) {
            // The view info is rebuilt before Invalidate so that the repaint uses the new Start.
            CreateViewInfoForActiveView();
            Invalidate();
        }
        protected internal virtual SchedulerMouseHandler CreateMouseHandler() {
            return new SchedulerMouseHandler(this);
        }
        protected internal virtual void AddServices() {
            // ServiceContainer.AddService rejects a null instance and a type that was already
            // added. This must therefore run once, after innerControl, mouseHandler and
            // inplaceEditController exist.
            services.AddService(typeof(InnerSchedulerControl), innerControl);
            services.AddService(typeof(SchedulerMouseHandler), mouseHandler);
            services.AddService(typeof(SchedulerInplaceEditControllerEx), inplaceEditController);
        }
        protected internal virtual void CreateViewInfoForActiveView() {
            // The view info is built from Start alone, yet a resource scroll also raises Changed
            // and so rebuilds it.
            viewInfo = new SchedulerViewInfo(innerControl.Start);
        }
        protected internal virtual void CreateDateTimeScrollBar() {
            dateTimeScrollBar = new HScrollBar();
            dateTimeScrollBar.Dock = DockStyle.Bottom;
            Controls.Add(dateTimeScrollBar);
        }
        protected internal virtual void CreateDateTimeScrollController() {
            // The controller records innerControl.Start now as its origin, so creating it after
            // innerControl.Initialize makes scroll values count days from today.
            dateTimeScrollController = new DateTimeScrollController(innerControl);
        }
        protected internal virtual void SubscribeDateTimeScrollBarEvents() {
            dateTimeScrollBar.Scroll += OnDateTimeScroll;
        }
        protected internal virtual void OnDateTimeScroll(object sender, ScrollEventArgs e) {
            // NewValue is an absolute offset: a value of 3 sets Start to the controller's origin
            // plus three days, whatever the previous value was.
            dateTimeScrollController.Scroll(e.NewValue);
        }
        protected internal virtual void CreateResourceScrollController() {
            resourceScrollController = new ResourceScrollController(innerControl);
        }
        protected internal virtual void CreateResourceNavigator() {
            resourceNavigator = new VScrollBar();
            resourceNavigator.Dock = DockStyle.Right;
            Controls.Add(resourceNavigator);
        }
        protected internal virtual void SubscribeResourceNavigatorEvents() {
            resourceNavigator.Scroll += OnResourceNavigatorScroll;
        }
        protected internal virtual void OnResourceNavigatorScroll(object sender, ScrollEventArgs e) {
            // The scroll value becomes FirstVisibleResourceIndex directly, which raises Changed on
            // the inner control.
            resourceScrollController.Scroll(e.NewValue);
        }
        protected internal virtual void RegisterToolTipClientControl(ToolTipController controller) {
            controller.ClientControls.Add(this);
        }
        protected internal virtual void SubscribeSystemEvents() {
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
        }
        protected internal virtual void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e) {
            Invalidate();
        }
        protected internal virtual void InitializeKeyboardHandlerDefaults(KeyboardHandler handler) {
            // This gives the handler the same InnerSchedulerControl the control uses, so the
            // handler's actions reach the shared scheduler state.
            handler.InnerControl = innerControl;
        }
        protected internal virtual void SetNewKeyboardHandler(KeyboardHandler handler) {
            // Nothing is removed, so earlier handlers stay beneath the new one and the stack grows
            // by one per call.
            keyboardHandlers.Push(handler);
        }

        void ISupportInitialize.BeginInit() {
        }
        void ISupportInitialize.EndInit() {
        }
        void IServiceContainer.AddService(Type serviceType, object serviceInstance) {
            services.AddService(serviceType, serviceInstance);
        }
        void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote) {
            services.AddService(serviceType, serviceInstance, promote);
        }
        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback) {
            services.AddService(serviceType, callback);
        }
        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote) {
            services.AddService(serviceType, callback, promote);
        }
        void IServiceContainer.RemoveService(Type serviceType) {
            services.RemoveService(serviceType);
        }
        void IServiceContainer.RemoveService(Type serviceType, bool promote) {
            services.RemoveService(serviceType, promote);
        }
        object IServiceProvider.GetService(Type serviceType) {
            return services.GetService(serviceType);
        }
    }
}
