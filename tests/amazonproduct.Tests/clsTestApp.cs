/*
 * Provides the shared test harness: collection ordering, a license backed by a real MySQL row, and
 * a base class that runs frmApp on one reused STA thread with a message loop. RunApp passes work
 * to that thread through RunUi, shows the form, runs a script once it is shown and then closes it.
 * Meanwhile a 50 ms timer records each message box's text in Messages and answers it through
 * Answer. Tests reach private controls by reflection, and Click waits until the progress panel
 * hides. Tests run one at a time because the UI thread, working directory and database are shared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using amazonproduct;
using common;
using MySqlConnector;
using Xunit;
using Xunit.Abstractions;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("amazonproduct.Tests.clsLicenseTestsFirst", "amazonproduct.Tests")]

namespace amazonproduct.Tests
{
    /// <summary>
    /// 起動(Program.Main)の設定読み込みはAPI呼び出しより前に行う。Mono では RestSharp が最初に
    /// クエリをURLエンコードした時に System.Web が読み込まれ、以後 App.config の設定が読めなくなる
    /// </summary>
    public class clsLicenseTestsFirst : ITestCollectionOrderer
    {
        /// <summary>
        /// OrderBy is stable, so collections whose name ends in .LicenseTests come first and the
        /// rest keep their given order.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> _collections)
            => _collections.OrderBy(c => c.DisplayName.EndsWith(".LicenseTests") ? 0 : 1);
    }

    /// <summary>
    /// 期限切れのライセンス行を作り、認証後の状態（Load）から始めるテスト用ライセンス
    /// </summary>
    public class clsTestLicense : clsLicense
    {
        /// <summary>
        /// Read once, when the type is first used, from the amazonproduct connection string in the
        /// config file.
        /// </summary>
        public static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["amazonproduct"].ConnectionString;
        public readonly string LicenseKey;

        public clsTestLicense(string _setting = null, string _licensekey = null) : base(ConnectionString)
        {
            // Without a given key, a fresh TEST- key built from a GUID keeps each instance's row
            // separate from earlier runs.
            LicenseKey = _licensekey ?? "TEST-" + Guid.NewGuid().ToString("N");
            // The row is inserted already expired, with the optional setting; passing an existing
            // key reuses that row and inserts nothing.
            if (_licensekey == null) Sql("INSERT INTO license (license_key, expiry_date, setting) VALUES (@key, '2000-01-01', @value)", _setting);
            // A constructor cannot await, so Load is blocked on until the license state is ready.
            Load(LicenseKey).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Write-only hook that replaces the shared key list filled during construction, letting a
        /// test choose which keys the app tries and in what order.
        /// </summary>
        public List<clsApiSpApi> SharedKeys { set { Sv_ApiSpApi = value; } }

        public object Column(string _column) => Sql("SELECT " + _column + " FROM license WHERE license_key = @key");

        public object Sql(string _sql, object _value = null)
        {
            using (var con = new MySqlConnection(ConnectionString))
            using (var cmd = new MySqlCommand(_sql, con))
            {
                con.Open();
                cmd.Parameters.AddWithValue("@key", LicenseKey);
                // @value is added to every command, so the same helper serves both the INSERT and
                // plain SELECTs.
                cmd.Parameters.AddWithValue("@value", _value);
                // ExecuteScalar returns the first column of the first row, or null for a statement
                // with no result set, such as the INSERT.
                return cmd.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// 画面をプログラムと同じようにメッセージループで動かし、メッセージボックスを読んで閉じる
    /// </summary>
    public abstract class clsTestApp : IDisposable
    {
        /// <summary>
        /// Captured before the constructor changes the directory, so Dispose can restore it.
        /// </summary>
        private readonly string strPreviousDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// xUnit makes a new instance per test, so messages start empty for each test unless a test
        /// clears them itself.
        /// </summary>
        protected readonly List<string> Messages = new List<string>();
        /// <summary>メッセージボックスへの答え（既定は OK / Yes）</summary>
        protected Func<string, DialogResult> Answer = s => DialogResult.Yes;

        protected clsTestApp()
        {
            // テストごとの作業フォルダ（output はここに作られる）
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "amazonproduct-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = strPreviousDirectory;
        }

        // Mono の Application.Exit() は最初のUIスレッドのキューに WM_QUIT を送るため、UIスレッドは1つを使い回す
        private static readonly BlockingCollection<Action> queueUi = new BlockingCollection<Action>();
        static clsTestApp()
        {
            // The consuming loop blocks until work is queued and runs each action in turn; as a
            // background thread it does not keep the process alive.
            var thread = new Thread(() => { foreach (var action in queueUi.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            // WinForms needs a single-threaded apartment for its forms and message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// UIスレッドで _start を実行し、Application.Exit() までメッセージループを回す
        /// </summary>
        protected void RunUi(Action _start)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            queueUi.Add(() =>
            {
                // A box may still be open on the next tick after its answer is set, and this set
                // keeps it from being recorded twice.
                var handled = new HashSet<Form>();
                var timer = new System.Windows.Forms.Timer() { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && handled.Add(f)).ToList())
                    {
                        // The box text is read from the message box form's private msgbox_text
                        // field, so this depends on that field existing.
                        var sText = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                        Messages.Add(sText);
                        // Setting DialogResult on a modal form closes it and returns that result
                        // to the code that showed it.
                        box.DialogResult = Answer(sText);
                    }
                };
                timer.Start();
                // Exceptions are caught here so they can be rethrown on the test thread instead of
                // ending the UI thread's loop.
                try { _start(); } catch (Exception ex) { error = ex; }
                timer.Dispose();
                done.Set();
            });
            // After 40 seconds the test fails, with the messages seen so far and every open form,
            // including frmApp's progress label, to show where it stuck.
            if (!done.Wait(TimeSpan.FromSeconds(40))) throw new TimeoutException("the message loop did not end: " + string.Join(" / ", Messages) + " / " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.Text + (f is frmApp app ? ":" + Control<Label>(app, "lblProgressMessage").Text : ""))));
            // The UI thread's exception becomes the inner exception, keeping its original stack
            // trace.
            if (error != null) throw new TargetInvocationException(error);
        }

        /// <summary>
        /// frmApp を表示して _script を実行し、画面を閉じる（FormClosing → Logout → Application.Exit）
        /// </summary>
        protected void RunApp(clsLicense _license, Func<frmApp, Task> _script)
        {
            Exception error = null;
            RunUi(() =>
            {
                var form = new frmApp(_license);
                // The script starts on Shown, so controls already exist and the script runs inside
                // the message loop.
                form.Shown += async (s, e) =>
                {
                    try { await _script(form); } catch (Exception ex) { error = ex; }
                    // The form is closed even after a failure; per the summary above, closing
                    // leads to Application.Exit, which is the only thing ending Application.Run
                    // below.
                    form.Close();
                };
                form.Show();
                // Application.Run with no form argument returns only once Application.Exit is
                // called.
                Application.Run();
            });
            // Script failures are caught separately from RunUi's, because the script runs later
            // from an event handler.
            if (error != null) throw new TargetInvocationException(error);
        }

        /// <summary>
        /// Reads frmApp's private control field by name; a name with no such field makes GetField
        /// return null and the call throw.
        /// </summary>
        protected static T Control<T>(frmApp _form, string _name) where T : Control
            => (T)typeof(frmApp).GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_form);

        /// <summary>
        /// 自分のAPIキーを選び、キー（アクセスキーID、シークレット、クライアントID、機密情報、リフレッシュトークンの順）を入力
        /// </summary>
        protected static void SetOwnKeys(frmApp _form, params string[] _keys)
        {
            Control<RadioButton>(_form, "rdoSpClient").Checked = true;
            var names = new[] { "txtSpAccessKeyId", "txtSpSecretAccessKey", "txtSpClientId", "txtSpClientSecret", "txtSpRefreshtoken" };
            // Only as many boxes as values are given get filled, in the order of names, so passing
            // four leaves the refresh token untouched.
            for (var i = 0; i < _keys.Length; i++) Control<TextBox>(_form, names[i]).Text = _keys[i];
        }

        /// <summary>
        /// ボタンを押し、処理中パネルが消えるまで待つ
        /// </summary>
        protected static async Task Click(frmApp _form, string _button)
        {
            // The protected OnClick is called by reflection, which raises the button's Click event
            // as if the user had clicked it.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Control<Button>(_form, _button), new object[] { EventArgs.Empty });
            // The click handlers are asynchronous, so completion is detected by the progress panel
            // hiding; if it never shows, this returns at once.
            await Until(() => !Control<Panel>(_form, "pnlProgress").Visible);
        }

        protected static async Task Until(Func<bool> _condition)
        {
            // Checks every 50 ms: 1201 waits make about 60 seconds, so RunUi's 40-second limit
            // usually ends a stuck test first.
            for (var i = 0; !_condition(); i++)
            {
                if (i > 1200) throw new TimeoutException();
                // Awaiting on the UI thread returns to it afterwards, so the message loop keeps
                // handling events between checks.
                await Task.Delay(50);
            }
        }
    }
}
