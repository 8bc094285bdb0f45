/*
 * Holds the license session against a MySQL database. Login accepts a key only if a row has it
 * with an expiry date not before today; then Load remembers the key, marks the row logged in, and
 * reads its setting JSON plus every row of the shared API key table. SaveSetting and Logout reuse
 * the remembered key, so they only target the right row after a successful Login; before that they
 * use the initial empty key. Every call opens its own connection and disposes of it at the end.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MySqlConnector;

namespace common
{
    /// <summary>
    /// ライセンス認証と、サーバー(DB)に保存する設定・共有APIキー
    /// </summary>
    public class clsLicense
    {
        private readonly string strConnectionString;
        private string strLicenseKey = "";

        /// <summary>
        /// 保存されている設定(JSON)
        /// </summary>
        public string Sv_Setting { get; protected set; } = "";
        /// <summary>
        /// 共用サーバーのAPIキー
        /// </summary>
        public List<clsApiSpApi> Sv_ApiSpApi { get; protected set; } = new List<clsApiSpApi>();

        public clsLicense(string _connectionstring)
        {
            strConnectionString = _connectionstring;
        }

        /// <summary>
        /// ライセンス認証。有効期限内のライセンスキーなら、ログインして設定とAPIキーを読み込む
        /// </summary>
        public async Task<bool> Login(string _licensekey)
        {
            using (var con = await Open())
            using (var cmd = new MySqlCommand("SELECT COUNT(*) FROM license WHERE license_key = @license_key AND expiry_date >= CURDATE()", con))
            {
                cmd.Parameters.AddWithValue("@license_key", _licensekey);
                // MySqlConnector returns COUNT(*) as a long, hence the cast; an unknown or expired
                // key gives 0 and returns before anything is loaded or marked.
                if ((long)await cmd.ExecuteScalarAsync() == 0) return false;
            }

            await Load(_licensekey);
            return true;
        }

        /// <summary>
        /// 認証後の読み込み（ログイン状態にして、設定と共用APIキーを取得）
        /// </summary>
        protected async Task Load(string _licensekey)
        {
            strLicenseKey = _licensekey;

            // Runs on its own connection through Execute, before the reads; Logout sets the flag
            // back to 0.
            await Execute("UPDATE license SET logged_in = 1 WHERE license_key = @license_key");

            using (var con = await Open())
            {
                using (var cmd = new MySqlCommand("SELECT setting FROM license WHERE license_key = @license_key", con))
                {
                    cmd.Parameters.AddWithValue("@license_key", strLicenseKey);
                    // A NULL setting column and a missing row both end up as "" rather than null.
                    Sv_Setting = (await cmd.ExecuteScalarAsync()) as string ?? "";
                }

                var lstApi = new List<clsApiSpApi>();
                // Not filtered by license: every row of api_spapi is read, and a NULL in any of
                // the five columns makes GetString throw.
                using (var cmd = new MySqlCommand("SELECT clientid, clientsecret, accesskey, secretkey, refreshtoken FROM api_spapi", con))
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync())
                    {
                        lstApi.Add(new clsApiSpApi() { Clientid = reader.GetString(0), Clientsecret = reader.GetString(1), Accesskey = reader.GetString(2), Secretkey = reader.GetString(3), Refreshtoken = reader.GetString(4) });
                    }
                }
                // The property is replaced only after all rows are read, so a failure part way
                // through leaves the previous list in place.
                Sv_ApiSpApi = lstApi;
            }
        }

        /// <summary>
        /// 設定(JSON)を保存
        /// </summary>
        public async Task SaveSetting(string _setting)
        {
            await Execute("UPDATE license SET setting = @setting WHERE license_key = @license_key", _setting);
            // Updated only after the database write succeeds, so an exception leaves the old
            // value.
            Sv_Setting = _setting;
        }

        /// <summary>
        /// ログアウト
        /// </summary>
        public async Task Logout()
        {
            await Execute("UPDATE license SET logged_in = 0 WHERE license_key = @license_key");
        }

        private async Task<MySqlConnection> Open()
        {
            var con = new MySqlConnection(strConnectionString);
            await con.OpenAsync();
            return con;
        }

        /// <summary>
        /// Both parameters are added to every statement, whether or not its SQL uses them.
        /// </summary>
        private async Task Execute(string _sql, string _setting = null)
        {
            using (var con = await Open())
            using (var cmd = new MySqlCommand(_sql, con))
            {
                cmd.Parameters.AddWithValue("@license_key", strLicenseKey);
                cmd.Parameters.AddWithValue("@setting", _setting);
                await cmd.ExecuteNonQueryAsync();
            }
        }
    }

    /// <summary>
    /// 共用サーバーのAPIキー（api_spapi の1行）
    /// </summary>
    public class clsApiSpApi
    {
        public string Clientid { get; set; } = "";
        public string Clientsecret { get; set; } = "";
        public string Accesskey { get; set; } = "";
        public string Secretkey { get; set; } = "";
        public string Refreshtoken { get; set; } = "";
    }
}
