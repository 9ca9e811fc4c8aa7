// Stand-in for the DevExpress WinForms controls: thin subclasses of the WinForms controls with the
// properties the program sets, the splash screen manager, message box, skins and default appearance.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        public static bool Registered { get; private set; }
        /// <summary>
        /// Only records that it was called and adds no skins, unlike DevExpress, where this makes
        /// the bonus skins available by name.
        /// </summary>
        public static void Register() { Registered = true; }
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        public static bool FormSkinsEnabled { get; private set; }
        /// <summary>
        /// Only sets the flag, so form title bars and borders keep the plain Windows look, whereas
        /// in DevExpress this lets the skin paint them.
        /// </summary>
        public static void EnableFormSkins() { FormSkinsEnabled = true; }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static readonly UserLookAndFeel Default = new UserLookAndFeel();
        public string SkinName { get; private set; }
        /// <summary>
        /// Only stores the name and repaints nothing, while DevExpress applies the skin to every
        /// control that uses the default look and feel.
        /// </summary>
        public void SetSkinStyle(string skinName) { SkinName = skinName; }
    }
}

namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
    }

    /// <summary>Colours and font of a control; applied to the owning control when set.</summary>
    public class AppearanceObject
    {
        private readonly Control _owner;
        private Color _backColor, _foreColor;
        private Font _font;

        public AppearanceObject() : this(null) { }
        public AppearanceObject(Control owner) { _owner = owner; Options = new AppearanceOptions(); }

        /// <summary>The font that new DevExpress forms and controls start with.</summary>
        public static Font DefaultFont { get; set; }

        public AppearanceOptions Options { get; private set; }
        public Color BackColor { get { return _backColor; } set { _backColor = value; Apply(c => c.BackColor = value); } }
        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; Apply(c => c.ForeColor = value); } }
        public Font Font { get { return _font; } set { _font = value; Apply(c => c.Font = value); } }

        private void Apply(Action<Control> set)
        {
            if (_owner == null) return;
            try { set(_owner); }
            catch (ArgumentException) { } // e.g. a transparent colour on a text box
        }
    }
}

namespace DevExpress.XtraBars
{
    public class BarAndDockingController
    {
        public static readonly BarAndDockingController Default = new BarAndDockingController();
        public BarAppearances AppearancesBar { get; } = new BarAppearances();
    }

    public class BarAppearances
    {
        public Font ItemsFont { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Combo, Ellipsis, Glyph, OK, Close }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; private set; }
    }

    public class EditorButtonCollection : System.Collections.ObjectModel.Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Controls;

    public enum ImageLocation { Default, TopCenter, MiddleCenter, MiddleLeft, MiddleRight }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            // In this stub only forms read DefaultFont, and only when they are created; the
            // editors and buttons here ignore it, whereas in DevExpress it is the default font of
            // all its controls.
            if (AppearanceObject.DefaultFont != null) Font = AppearanceObject.DefaultFont;
        }
        public ImageLayout BackgroundImageLayoutStore { get { return BackgroundImageLayout; } set { BackgroundImageLayout = value; } }
        public Image BackgroundImageStore { get { return BackgroundImage; } set { BackgroundImage = value; } }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// Shows a standard WinForms message box, not a skinned DevExpress one.
        /// </summary>
        public static DialogResult Show(string text) { return MessageBox.Show(text); }
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }

    /// <summary>The editor settings of a text box, applied to it as they are set.</summary>
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        protected readonly Control Owner;
        private BorderStyles _borderStyle;

        public RepositoryItemTextEdit(Control owner) { Owner = owner; Appearance = new AppearanceObject(owner); }

        public AppearanceObject Appearance { get; private set; }
        public BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                var box = Owner as TextBox;
                if (box != null) box.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            }
        }
        public int MaxLength { get { return (Owner as TextBox)?.MaxLength ?? 0; } set { if (Owner is TextBox) ((TextBox)Owner).MaxLength = value; } }
        public char PasswordChar { get { return (Owner as TextBox)?.PasswordChar ?? '\0'; } set { if (Owner is TextBox) ((TextBox)Owner).PasswordChar = value; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Settings of an editor with buttons (a drop-down); Click is raised when the editor is clicked.</summary>
    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit(Control owner) : base(owner) { Buttons = new EditorButtonCollection(); }
        public EditorButtonCollection Buttons { get; private set; }
        public TextEditStyles TextEditStyle { get; set; }
        public event EventHandler Click;
        public void RaiseClick(object sender, EventArgs e) { Click?.Invoke(sender, e); }
    }

    public class TextEdit : TextBox
    {
        public TextEdit() { Properties = new RepositoryItemTextEdit(this); }
        public RepositoryItemTextEdit Properties { get; private set; }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; private set; }
        public BorderStyles ButtonStyle { get; set; }
        public ImageLocation ImageLocation { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItemTextEdit
    {
        public RepositoryItemCheckEdit(Control owner) : base(owner) { }
        public string Caption { get { return Owner.Text; } set { Owner.Text = value; } }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }
        public RepositoryItemCheckEdit Properties { get; private set; }
    }
}

namespace DevExpress.XtraSplashScreen
{
    /// <summary>A splash form; commands sent to the manager reach ProcessCommand.</summary>
    public class SplashScreen : Form
    {
        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }

        public virtual void ProcessCommand(Enum cmd, object arg) { }
    }

    /// <summary>Shows one splash form at a time; it may be closed or sent commands from any thread.</summary>
    public class SplashScreenManager
    {
        private SplashScreen _form;

        public static SplashScreenManager Default { get; private set; }

        public bool IsSplashFormVisible
        {
            get { var f = _form; return f != null && !f.IsDisposed; }
        }

        /// <summary>
        /// Builds and shows the form on the calling thread and ignores both fade flags, whereas
        /// DevExpress runs the splash form on a thread of its own and can fade it in and out.
        /// </summary>
        public static void ShowForm(Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            if (Default != null && Default.IsSplashFormVisible)
                throw new InvalidOperationException("Splash Form has already been displayed.");
            var form = (SplashScreen)Activator.CreateInstance(splashFormType);
            Default = new SplashScreenManager { _form = form };
            form.Show();
            form.Refresh();
        }

        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            SplashScreen form = Default == null ? null : Default._form;
            if (form == null || form.IsDisposed)
            {
                if (throwExceptionIfAlreadyClosed)
                    throw new InvalidOperationException("Splash Form has already been closed.");
                return;
            }
            Default._form = null;
            // Disposed rather than closed: a form kept disabled by a modal dialog ignores Close.
            Action close = () => { form.Hide(); form.Dispose(); };
            if (form.InvokeRequired)
                form.BeginInvoke(close);
            else
                close();
        }

        public void SendCommand(Enum cmd, object arg)
        {
            SplashScreen form = _form;
            if (form == null || form.IsDisposed) return;
            Action run = () => { form.ProcessCommand(cmd, arg); form.Refresh(); };
            if (form.InvokeRequired)
                form.BeginInvoke(run);
            else
                run();
        }
    }
}
