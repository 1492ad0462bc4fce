/*
 * Builds the scheduler control in one fixed order. Initialize sets up painting, style collections,
 * look-and-feel and appearance, then creates and initializes the inner control that the outer
 * control wraps. Services, storage, keyboard handlers, view info, scrolling and the resource
 * navigator are wired only after the inner control exists, because the service accessor and the
 * storage assignment go through it. The Create methods are virtual factories that subclasses can
 * override to supply their own parts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.LookAndFeel.Helpers;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Serializing;
using DevExpress.XtraPrinting;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler.Native;
using DevExpress.XtraScheduler.Printing;
using DevExpress.XtraScheduler.Services;
namespace DevExpress.XtraScheduler {
    #region SchedulerControl
    public partial class SchedulerControl : Control, ISupportLookAndFeel, ISupportInitialize, IToolTipControlClient, IBatchUpdateable, IBatchUpdateHandler, IDXManagerPopupMenu, IPrintable, IBasePrintable, IXtraSerializable, IXtraSerializableLayout, IXtraSerializableLayoutEx, IInnerSchedulerControlOwner, ISupportAppointmentEdit, IServiceContainer, IServiceProvider {
        protected internal virtual void Initialize(SchedulerStorage storage) {
            // ResizeRedraw repaints the whole control on resize, and AllPaintingInWmPaint with
            // OptimizedDoubleBuffer paints into an off-screen buffer without a separate background
            // erase, which reduces flicker.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.printStyles = new SchedulerPrintStyleCollection();
            this.inplaceEditController = CreateInplaceEditorController();
            this.coloredSkinElementCache = new ColoredSkinElementCache();
            this.lookAndFeel = new ControlUserLookAndFeel(this);
            SubscribeLookAndFeelEvents();
            this.batchUpdateHelper = new BatchUpdateHelper(this);
            this.paintStyles = new SchedulerPaintStyleCollection();
            // Styles are registered before one is picked, so GetPaintStyle runs against a filled
            // collection.
            RegisterPaintStyles();
            this.paintStyle = GetPaintStyle();
            this.appearance = new SchedulerAppearance();
            SubscribeAppearanceEvents();
            this.optionsLayout = CreateOptionsLayout();
            this.innerControl = CreateInnerControl();
            // The inner control is initialized right after creation and before its events are
            // subscribed.
            this.innerControl.Initialize();
            SubscribeInnerControlEvents();
            this.mouseHandler = CreateMouseHandler();
            AddServices();
            this.serviceAccessor = new SchedulerServices(this.innerControl);
            // The storage is assigned only after services are added and the accessor exists.
            InnerControl.SetStorageCore(storage);
            InitializeKeyboardHandlers();
            CreateViewInfoForActiveView();
            CreateDateTimeScrollBar();
            CreateDateTimeScrollController();
            SubscribeDateTimeScrollBarEvents();
            CreateResourceScrollController();
            CreateResourceNavigator();
            SubscribeResourceNavigatorEvents();
            this.appointmentChangeHelper = CreateAppointmentChangeHelper();
            // Enables the control to accept dropped data, with drag and drop starting in standard
            // mode.
            this.AllowDrop = true;
            this.dragDropMode = DragDropMode.Standard;
            // Registers the control with the shared default tooltip controller.
            RegisterToolTipClientControl(ToolTipController.DefaultController);
            this.optionsPrint = new SchedulerOptionsPrint();
            SubscribeSystemEvents();
        }
        protected internal virtual InnerSchedulerControl CreateInnerControl() {
            return new InnerSchedulerControl(this);
        }
        protected internal virtual SchedulerInplaceEditControllerEx CreateInplaceEditorController() {
            return new SchedulerInplaceEditControllerEx(this);
        }
        protected virtual AppointmentChangeHelper CreateAppointmentChangeHelper() {
            return new AppointmentChangeHelper(this);
        }
        protected internal virtual void InitializeKeyboardHandlers() {
            // Each call replaces the stack, so any handlers pushed earlier are dropped and the
            // normal handler, given its defaults first, becomes the current one.
            this.keyboardHandlers = new Stack();
            NormalKeyboardHandler normalKeyboardHandler = new NormalKeyboardHandler();
            InitializeKeyboardHandlerDefaults(normalKeyboardHandler);
            SetNewKeyboardHandler(normalKeyboardHandler);
        }
    }
    #endregion
}
