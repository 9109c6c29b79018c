using Hosts;
using S9AppFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the stand-ins once, in-process, on a copy of tests/data, and runs forms as the
    /// program does, answering the message boxes that they show.
    /// </summary>
    static class StandIns
    {
        private static readonly Lazy<string> data = new Lazy<string>(start);

        // The program's one thread: Mono's WinForms posts Application.Exit to the thread that
        // first used it.
        private static readonly TaskScheduler programThread = new ProgramThreadScheduler();

        public static string Data
        {
            get { return data.Value; }
        }

        private static string start()
        {
            string copy = Path.Combine(Path.GetTempPath(), "ixretix-tests-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            new SqlServerHost(copy).Start();
            new MongoHost(copy).Start();
            new WebHost(copy).Start();
            Environment.SetEnvironmentVariable("DOMAIN_GROUPS_FILE", Path.Combine(copy, "domain.txt"));
            Environment.SetEnvironmentVariable("USER", "tester");
            return copy;
        }

        public static void PointAtServer()
        {
            S9Logic.Data.SQL.getSQLSettings("Server=127.0.0.1;User ID=ixretix;Password=standin;");
        }

        public static void PointAtDocumentDatabase()
        {
            S9Logic.Data.SQL.getSQLSettings("Server=127.0.0.1;Database=IXDOCS;User ID=ixretix;Password=standin;");
        }

        /// <summary>
        /// Runs the form on its own thread with Application.Run, as Program does, calls whenShown
        /// once it shows, and gives the text of each message box, answered with answer.
        /// </summary>
        public static List<string> RunProgram(Func<Form> createForm, Action<Form> whenShown, DialogResult answer = DialogResult.Yes)
        {
            List<string> texts = new List<string>();
            HashSet<Form> answered = new HashSet<Form>();
            FieldInfo text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (new System.Threading.Timer(state =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.GetType().Name == "MessageBoxForm" && form.IsHandleCreated && answered.Add(form))
                    {
                        lock (texts)
                            texts.Add((string)text.GetValue(form));
                        form.BeginInvoke((Action)(() => form.DialogResult = answer));
                    }
                }
            }, null, 200, 200))
            {
                Task run = Task.Factory.StartNew(() =>
                {
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    ProgramContext context = new ProgramContext();
                    SynchronizationContext.SetSynchronizationContext(context);
                    Form form = createForm();
                    form.Shown += (sender, e) => whenShown(form);
                    Application.Run(form);
                    // The program's process would end here; its forms go with it.
                    foreach (Form left in Application.OpenForms.Cast<Form>().ToArray())
                        left.Dispose();
                    context.Ended = true;
                    // A quit message left in the thread's queue would end the next program at once.
                    using (Form flush = new Form { ShowInTaskbar = false, Opacity = 0 })
                    using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
                    {
                        timer.Tick += (sender, e) => flush.Close();
                        timer.Start();
                        Application.Run(flush);
                    }
                }, CancellationToken.None, TaskCreationOptions.None, programThread);
                if (!run.Wait(TimeSpan.FromMinutes(2)))
                    throw new TimeoutException("The program did not end.");
            }
            return texts;
        }

        private class ProgramThreadScheduler : TaskScheduler
        {
            private readonly System.Collections.Concurrent.BlockingCollection<Task> tasks = new System.Collections.Concurrent.BlockingCollection<Task>();

            public ProgramThreadScheduler()
            {
                Thread thread = new Thread(() => { foreach (Task task in tasks.GetConsumingEnumerable()) TryExecuteTask(task); }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

            protected override void QueueTask(Task task) { tasks.Add(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return false; }
            protected override IEnumerable<Task> GetScheduledTasks() { return tasks.ToArray(); }
        }

        /// <summary>
        /// Posts to the program's thread while its Application.Run lasts and drops what comes
        /// after, as a process that has ended would.
        /// </summary>
        private class ProgramContext : SynchronizationContext
        {
            private readonly Control marshal = new Control();
            public bool Ended;

            public ProgramContext() { marshal.CreateControl(); }
            public override void Post(SendOrPostCallback callback, object state) { marshal.BeginInvoke((Action)(() => { if (!Ended) callback(state); })); }
            public override void Send(SendOrPostCallback callback, object state) { marshal.Invoke(callback, state); }
        }

        public static T Control<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
