using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZMonitor.Core;
using System.Windows.Forms;
using System.Threading;
using Xunit;

// The program's configuration, language and monitor settings are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZMonitor.Tests
{
    /// <summary>
    /// Stands in for the UI thread: the gateway worker posts its callbacks here and the test runs them.
    /// </summary>
    public class QueueContext : SynchronizationContext
    {
        private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

        public readonly List<string> Messages = new List<string>();

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        /// <summary>The callback handed to the program: records each message.</summary>
        public void Callback(object state)
        {
            Messages.Add(state as string);
        }

        /// <summary>Runs the posted callbacks until a recorded message starts with prefix; returns it.</summary>
        public string RunUntil(string prefix, int timeout_ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout_ms);
            while (true)
            {
                string found = Messages.Find(m => m != null && m.StartsWith(prefix));
                if (found != null)
                {
                    Messages.Remove(found);
                    return found;
                }
                KeyValuePair<SendOrPostCallback, object> item;
                if (!queue.TryTake(out item, end - DateTime.Now > TimeSpan.Zero ? end - DateTime.Now : TimeSpan.Zero))
                    throw new TimeoutException("no " + prefix + " in: " + string.Join(" | ", Messages));
                item.Key(item.Value);
            }
        }

        /// <summary>Adds a device of this type to the project, its callbacks recorded here; it is added without error.</summary>
        public TreeNode<ZBDevice> Add(ProjectRoot root, TreeNode<ZBDevice> parent, DeviceDescriptor type, byte address)
        {
            string err;
            TreeNode<ZBDevice> node = root.AddNewDeviceToProject(parent, type, address, Callback, out err);
            Assert.Equal("", err);
            return node;
        }

        public static QueueContext Install()
        {
            QueueContext ctx = new QueueContext();
            SetSynchronizationContext(ctx);
            return ctx;
        }
    }

    /// <summary>
    /// Drives the program's windows as a user does: their handlers, and their dialogs answered when they show.
    /// </summary>
    public static class UI
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly Queue<KeyValuePair<string, Action<Form>>> expected = new Queue<KeyValuePair<string, Action<Form>>>();
        private static readonly HashSet<Form> answered = new HashSet<Form>();
        private static System.Windows.Forms.Timer timer;

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, Any).Invoke(o, args);
        }

        /// <summary>Runs a click handler: handler(null, EventArgs.Empty).</summary>
        public static void Click(object o, string handler)
        {
            Call(o, handler, null, EventArgs.Empty);
        }

        /// <summary>Runs the message loop until done() holds.</summary>
        public static void Pump(Func<bool> done, int timeout_ms = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout_ms);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>The next dialog of this type (by type name) that shows is handed to act, in the order expected.</summary>
        public static void Expect(string type, Action<Form> act)
        {
            expected.Enqueue(new KeyValuePair<string, Action<Form>>(type, act));
            if (timer != null)
                return;
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                if (expected.Count == 0)
                    return;
                KeyValuePair<string, Action<Form>> next = expected.Peek();
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.GetType().Name == next.Key && x.Visible && !answered.Contains(x));
                if (f == null)
                    return;
                expected.Dequeue();
                answered.Add(f);
                next.Value(f);
            };
            timer.Start();
        }

        public static bool AllAnswered { get { return expected.Count == 0; } }

        /// <summary>Answers the next message box with the button of this text, remembering its message.</summary>
        public static void AnswerMessageBox(string button, List<string> messages = null)
        {
            Expect("MessageBoxForm", f =>
            {
                if (messages != null)
                    messages.Add(Get<string>(f, "msgbox_text"));
                Get<Button[]>(f, "buttons").First(b => b != null && b.Text.Replace("&", "") == button).PerformClick();
            });
        }

        /// <summary>Answers the next button dialog (e.g. ZMessageBox) with the button of this result.</summary>
        public static void AnswerDialog(string type, DialogResult result)
        {
            Expect(type, f => All(f).OfType<Button>().First(b => b.DialogResult == result).PerformClick());
        }

        /// <summary>A control and all the controls inside it.</summary>
        public static IEnumerable<Control> All(Control c)
        {
            return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));
        }

        /// <summary>Answers the next open or save file dialog with this file.</summary>
        public static void AnswerFileDialog(string file)
        {
            // Mono's file dialog opens on the desktop folder and stops on a message when it is missing.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            Expect("DialogForm", f =>
            {
                FileDialog d = (FileDialog)f.GetType().GetFields(Any).First(x => typeof(CommonDialog).IsAssignableFrom(x.FieldType)).GetValue(f);
                // The controls are private fields of FileDialog, which GetType() of the subclass does not list.
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(d)).Text = file;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(d)).PerformClick();
            });
        }
    }
    /// <summary>
    /// A main window started as the program starts it, closed without saving after each test; its jobs run
    /// through its own handlers with the device tree, against the stand-ins.
    /// </summary>
    public abstract class MainWindowTest : IDisposable
    {
        protected readonly MainForm form;
        protected readonly ProjectRoot root;
        protected readonly DevicesTreeView devices;
        protected readonly TreeView tree;

        protected MainWindowTest()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            LanguageManager.currentLanguage = "EN";
            form = new MainForm(null);
            form.Show();
            root = UI.Get<ProjectRoot>(form, "treeRoot");
            devices = UI.Get<DevicesTreeView>(form, "treeView");
            tree = UI.Get<TreeView>(devices, "treeView1");
        }

        public void Dispose()
        {
            CloseWithoutSaving(form);
        }

        protected static void CloseWithoutSaving(MainForm f)
        {
            if (UI.Get<ProjectRoot>(f, "treeRoot").ToBeSaved)
                UI.AnswerDialog("ZMessageBox", DialogResult.No);
            f.Close();
            f.Dispose();
        }

        /// <summary>The nodes below n, depth first.</summary>
        protected static IEnumerable<TreeNode> Below(TreeNode n)
        {
            return n.Nodes.Cast<TreeNode>().SelectMany(c => new[] { c }.Concat(Below(c)));
        }

        protected TreeNode NodeOf(ZBDevice dev)
        {
            return Below(tree.Nodes["root"]).First(n => ((TreeNode<ZBDevice>)n.Tag).Value == dev);
        }

        /// <summary>Adds a device under the selected node with the New device dialog; waits for its first read.</summary>
        protected ZBDevice AddDevice(string type, string address)
        {
            int before = root.Flatten().Count();
            ExpectNewDevice(type, address);
            form.DeviceAddNewEvent();
            Assert.Equal(before + 1, root.Flatten().Count());
            ZBDevice dev = devices.SelectedDevice;
            UI.Pump(() => !dev.WaitUpdate || dev.LastCommError != 0);
            return dev;
        }

        /// <summary>The next New device dialog (add or change) gets this type, address and, when given, TCP port,
        /// then OK; offered, when given, receives the types it lists.</summary>
        protected static void ExpectNewDevice(string type, string address, string tcp_port = null, List<string> offered = null)
        {
            UI.Expect("NewDeviceForm", f =>
            {
                if (offered != null)
                    offered.AddRange(UI.Get<List<DeviceDescriptor>>(f, "types").Select(d => d.Name));
                UI.Get<ListBox>(f, "listBoxType").SelectedIndex = UI.Get<List<DeviceDescriptor>>(f, "types").FindIndex(x => x.Name == type);
                UI.Get<TextBox>(f, "textBoxAddress").Text = address;
                if (tcp_port != null)
                    UI.Get<TextBox>(f, "textBoxTcpPort").Text = tcp_port;
                UI.Click(f, "buttonOK_Click");
            });
        }

        protected ToolStripItem Tool(string name)
        {
            return UI.Get<ToolStripItem>(form, name);
        }
    }
}
