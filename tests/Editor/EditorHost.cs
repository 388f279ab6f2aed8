using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using Zalvazo.Devices;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEditor_Control;
using Zalvazo.ProfileEvents;

namespace Tests.Editor
{
    /// <summary>
    /// MainForm hosted as MainWindow.ProfileEditor_Initialized hosts it, in a form on its own UI
    /// thread, with MainWindow's part in the device events (SetDevice, ShowController) played here.
    /// </summary>
    public sealed class EditorHost : IDisposable
    {
        public Form Form;
        public MainForm Editor;
        Thread m_ui;

        public EditorHost()
        {
            // The constructor waits until Start has run on the UI thread; an exception there is
            // carried over and thrown again here.
            ManualResetEvent ready = new ManualResetEvent(false);
            Exception failure = null;
            m_ui = new Thread(delegate()
            {
                Form = new Form();
                // Start runs in Load, so the form's handle exists before anyone calls Invoke on
                // it.
                Form.Load += delegate
                {
                    try { Start(); }
                    catch (Exception e) { failure = e; }
                    ready.Set();
                };
                Application.Run(Form);
            });
            // WinForms needs an STA thread; as a background thread it never keeps the test process
            // alive.
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.IsBackground = true;
            m_ui.Start();
            ready.WaitOne();
            if (failure != null)
                throw failure;
        }

        /// <summary>
        /// Kept in fields so Dispose can unregister the very same delegates.
        /// </summary>
        Handler<SeedChangedArgs> m_seedChanged;
        Handler<DeviceChangeEventArgs> m_deviceChange;
        Handler<DeviceChangedArgs> m_deviceChanged;

        void Start()
        {
            EventsInstance.Events = new ProfileEventsClass();
            ProfileEventsClass events = (ProfileEventsClass)EventsInstance.Events;
            m_seedChanged = delegate(SeedChangedArgs a) { SetDevice(a.Seed); };
            // A device plugged or removed sends the current seed through SetDevice again.
            m_deviceChange = delegate(DeviceChangeEventArgs a) { SetDevice(Seeds.Instance.CurSeed); };
            m_deviceChanged = delegate(DeviceChangedArgs a)
            {
                // With no device the alias is Guid.Empty.
                Guid alias = a.Device == null ? Guid.Empty : TorontoDevice.GetAlias(a.Device.LinkName);
                Editor.ShowController(Seeds.Instance.CurBalias, alias);
            };
            events.SeedChanged.Register(m_seedChanged);
            events.HidDevicePluggedIn.Register(m_deviceChange);
            events.HidDeviceRemoved.Register(m_deviceChange);
            events.DeviceChanged.Register(m_deviceChanged);

            Editor = new MainForm();
            Editor.InitEvents(events);
            Editor.Dock = DockStyle.Fill;
            Form.ClientSize = new System.Drawing.Size(800, 600);
            Form.Controls.Add(Editor);
            Editor.CreateControl();
            Editor.ViewsVisible = true;     // as MainWindow does once it is visible
        }

        static void SetDevice(Seed seed)
        {
            // A null seed, or no plugged device with its balias, broadcasts DeviceChanged with a
            // null device.
            Device device = seed == null ? null : Seeds.Instance.FindPluggedInDeviceWithBalias(seed.Guid);
            EventsInstance.Events.DeviceChanged.Broadcast(new DeviceChangedArgs(device));
        }

        /// <summary>
        /// Runs an action on the UI thread, answering the modal dialogs it opens in turn: a
        /// string names the button to press ("accept" for the dialog's accept button), or gives
        /// the file a file dialog is to take (a path); a function does what it likes with the
        /// dialog and returns true once it has answered it.
        /// </summary>
        public void Do(Action action, params object[] answers)
        {
            Queue<object> queue = new Queue<object>(answers);
            string unexpected = null;
            Form.Invoke((MethodInvoker)delegate
            {
                // A WinForms timer still ticks on the UI thread while action sits in a modal
                // dialog's own loop, so each tick looks for the open modal form.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    Form dialog = Modal();
                    if (dialog == null)
                        return;
                    // A dialog with no answer left is closed, and reported once the action
                    // returns; an answer that returns false stays queued and is tried again 200 ms
                    // later.
                    if (queue.Count == 0)
                    {
                        unexpected = dialog.GetType().Name;
                        dialog.Close();
                    }
                    else if (Answer(dialog, queue.Peek()))
                        queue.Dequeue();
                };
                timer.Start();
                // Disposed in finally, so no timer outlives a failing action.
                try { action(); }
                finally { timer.Dispose(); }
            });
            // Checked only after Invoke returns, off the UI thread.
            if (unexpected != null)
                throw new Exception("unexpected dialog " + unexpected);
            if (queue.Count > 0)
                throw new Exception(queue.Count + " dialogs were not shown");
        }

        public T Get<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        /// <summary>
        /// Waits, with the UI thread running, until a condition holds.
        /// </summary>
        public bool WaitFor(Func<bool> condition)
        {
            // Up to 100 checks 100 ms apart, about ten seconds; the sleep is on the calling
            // thread, so the UI thread keeps running meanwhile.
            for (int i = 0; i < 100; i++)
            {
                if (Get(condition))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public void Click(string name, params object[] answers)
        {
            Do(delegate
            {
                // The first ToolStrip found under the editor, searching depth first.
                ToolStripItem item = ((ToolStrip)Find(Editor, typeof(ToolStrip))).Items[name];
                if (!item.Visible)
                    throw new Exception(name + " is not on screen");
                // A split button is pressed on its button part, not its drop-down.
                if (item is ToolStripSplitButton)
                    ((ToolStripSplitButton)item).PerformButtonClick();
                else
                    item.PerformClick();
            }, answers);
        }

        static Form Modal()
        {
            foreach (Form f in Application.OpenForms)
                if (f.Modal && f.Visible)
                    return f;
            return null;
        }

        static bool Answer(Form dialog, object answer)
        {
            Func<Form, bool> f = answer as Func<Form, bool>;
            if (f != null)
                return f(dialog);

            string text = (string)answer;
            if (text == "accept")
            {
                dialog.AcceptButton.PerformClick();
                return true;
            }
            // A '/' marks a file path; the name box is the last editable ComboBox of exactly that
            // type, so subclasses are passed over.
            if (text.Contains("/"))
            {
                ComboBox name = null;
                foreach (Control c in All(dialog))
                    if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox))
                        name = (ComboBox)c;
                name.Text = text;
                dialog.AcceptButton.PerformClick();
                return true;
            }
            // Ampersand mnemonics are dropped before the button text is compared; a false result
            // leaves the answer for the next tick.
            foreach (Control c in All(dialog))
                if (c is Button && c.Text.Replace("&", "") == text)
                {
                    ((Button)c).PerformClick();
                    return true;
                }
            return false;
        }

        public static Control Find(Control parent, Type type)
        {
            foreach (Control c in All(parent))
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        /// <summary>
        /// Depth first, each control before its children.
        /// </summary>
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        /// <summary>
        /// Closes as MainWindow closes: the editor gives up its device, then the window goes.
        /// </summary>
        public void Dispose()
        {
            Form.Invoke((MethodInvoker)delegate
            {
                // Marked clean, as AskForClose runs outside Do where no dialog could be answered.
                Editor.ProfileDocument.Doc.Title.IsDirty = false;
                Editor.AskForClose();
                Form.Close();
                EventsInstance.Events.SeedChanged.Unregister(m_seedChanged);
                EventsInstance.Events.HidDevicePluggedIn.Unregister(m_deviceChange);
                EventsInstance.Events.HidDeviceRemoved.Unregister(m_deviceChange);
                // Delegates compare by target and method, so the editor's own
                // Handler_DeviceChanged, rebuilt below, unregisters the one it put in.
                EventsInstance.Events.DeviceChanged.Unregister(m_deviceChanged);
                // The program ends here; in the test process the closed editor must open no
                // device for the tests that follow.
                EventsInstance.Events.DeviceChanged.Unregister((Handler<DeviceChangedArgs>)Delegate.CreateDelegate(typeof(Handler<DeviceChangedArgs>), Editor, "Handler_DeviceChanged"));
            });
        }
    }
}
