/*
 * Checks the license key from the app settings through clsLicense.Login before showing anything.
 * On refusal it shows an error box and ends; otherwise it opens frmApp with the logged-in license
 * and runs the message loop.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace amazonproduct
{
    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // ライセンス認証
            var objLicense = new common.clsLicense(ConfigurationManager.ConnectionStrings["amazonproduct"].ConnectionString);
            // A database error is thrown from here as an exception rather than returned as false.
            if (!objLicense.Login(ConfigurationManager.AppSettings["LicenseKey"]).GetAwaiter().GetResult())
            {
                MessageBox.Show("ライセンスの認証に失敗しました。\nライセンスキーをご確認ください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // 画面を閉じた時の Application.Exit() まで動かす
            new frmApp(objLicense).Show();
            Application.Run();
        }
    }
}
