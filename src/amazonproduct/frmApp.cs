/*
 * Drives a single form that restores saved API settings, looks up catalog items by keyword and/or
 * ASIN through a Selling Partner client, and writes the results to a timestamped Shift_JIS CSV in
 * an "output" folder. The license object is the hub: it supplies the saved settings JSON and the
 * shared key list, persists new settings, and is logged out on close. A click on the search button
 * validates input, obtains a checked client through GetSpApi, runs the keyword phase and then the
 * ASIN phase under one cancellation source, and hands the collected items to Save. ProgressView is
 * the one place that shows the busy overlay and locks the tabs, and it can be called from worker
 * threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using common;
using common.spapi;
using Csv;

namespace amazonproduct
{
    public partial class frmApp : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplied by the constructor and used by every server interaction here: settings load and
        /// save, the shared key pool, and logout.
        /// </summary>
        private clsLicense objLicense = null;
        /// <summary>
        /// Non-null only while a search is running; ProgressView and the stop button read it to
        /// decide whether stopping is possible, and the search handler clears it when it finishes.
        /// </summary>
        private CancellationTokenSource ctsCommon = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmApp(clsLicense _license)
        {
            InitializeComponent();

            this.objLicense = _license;

            // The window title is built from the assembly name and product version, replacing the
            // designer text.
            this.Text = string.Format("{0} Version.{1}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, Application.ProductVersion);
        }

        /// <summary>
        /// フォーム閉じる時
        /// </summary>
        private async void frmApp_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Logout is awaited before Application.Exit, so the exit call only happens once logout
            // has completed.
            await objLicense.Logout();
            
            // アプリ終了
            Application.Exit();
        }

        /// <summary>
        /// フォーム表示後
        /// </summary>
        private void frmApp_Shown(object sender, EventArgs e)
        {
            // Any parse error or missing property falls into the empty catch, so the controls set
            // before the failure keep their loaded values and the rest keep their designer
            // defaults.
            try
            {
                using (System.Text.Json.JsonDocument document = System.Text.Json.JsonDocument.Parse(this.objLicense.Sv_Setting))
                {
                    var _json = document.RootElement;

                    // Setting Checked raises rdoSp_CheckedChanged, so the key fields are enabled
                    // or disabled to match the restored mode.
                    this.rdoSpServer.Checked = _json.GetProperty("SpServer").GetBoolean();
                    this.rdoSpClient.Checked = _json.GetProperty("SpClient").GetBoolean();
                    this.txtSpAccessKeyId.Text = _json.GetProperty("AccessKeyId").GetString();
                    this.txtSpSecretAccessKey.Text = _json.GetProperty("SecretAccessKey").GetString();
                    this.txtSpClientId.Text = _json.GetProperty("ClientId").GetString();
                    this.txtSpClientSecret.Text = _json.GetProperty("ClientSecret").GetString();
                    this.txtSpRefreshtoken.Text = _json.GetProperty("Refreshtoken").GetString();
                }
            }
            catch { }
        }

        /// <summary>
        /// プログレス画面表示
        /// </summary>
        private void ProgressView(bool _enabled, string _message = "", int _max = 0, int _val = 0, bool _cancel = false)
        {
            // Invoke runs the update on the UI thread and waits for it; this lets Save call
            // ProgressView from inside Task.Run.
            this.Invoke((System.Windows.Forms.MethodInvoker)(() =>
            {
                this.lblProgressMessage.Text = _message;

                // A positive maximum switches to a block bar, for example _max 10 and _val 3 shows
                // three tenths filled; any other call goes back to marquee, which is what Save
                // gets by passing 0.
                if (_max > 0)
                {
                    this.pgbProgress.Style = ProgressBarStyle.Blocks;
                    this.pgbProgress.Maximum = _max;
                    this.pgbProgress.Value = _val;
                }
                else
                {
                    this.pgbProgress.Style = ProgressBarStyle.Marquee;
                }

                // With no search running the stop button is always disabled; once cancellation is
                // requested it stays disabled with the stopping text; otherwise _cancel decides.
                if (this.ctsCommon == null)
                {
                    this.btnProgressStop.Text = "中止";
                    this.btnProgressStop.Enabled = false;
                }
                else if (this.ctsCommon.IsCancellationRequested)
                {
                    this.btnProgressStop.Text = "中止しています";
                    this.btnProgressStop.Enabled = false;
                }
                else
                {
                    this.btnProgressStop.Text = "中止";
                    this.btnProgressStop.Enabled = _cancel;
                }

                // The overlay and the tab control are toggled together, so while the panel is
                // visible none of the tab inputs can be used.
                this.pnlProgress.Visible = _enabled;
                this.tabControl.Enabled = (!_enabled);
            }));

            // DoEvents lets the overlay repaint when this is called on the UI thread just before a
            // long await.
            Application.DoEvents();
        }

        /// <summary>
        /// ボタン：中止押下
        /// </summary>
        private void btnProgressStop_Click(object sender, EventArgs e)
        {
            // Only a running search can be stopped; Cancel signals the token that both search
            // calls and the later ThrowIfCancellationRequested checks observe.
            if (this.ctsCommon != null)
            {
                this.btnProgressStop.Text = "中止しています";
                this.btnProgressStop.Enabled = false;

                this.ctsCommon?.Cancel();
            }
        }

        /// <summary>
        /// ボタン：設定を保存する押下
        /// </summary>
        private async void btnSettingSave_Click(object sender, EventArgs e)
        {
            // JSONの作成
            var jsonData = new
            {
                SpServer = this.rdoSpServer.Checked,
                SpClient = this.rdoSpClient.Checked,
                AccessKeyId = this.txtSpAccessKeyId.Text.Trim(),
                SecretAccessKey = this.txtSpSecretAccessKey.Text.Trim(),
                ClientId = this.txtSpClientId.Text.Trim(),
                ClientSecret = this.txtSpClientSecret.Text.Trim(),
                Refreshtoken = this.txtSpRefreshtoken.Text.Trim()
            };
            // The property names serialized here are the same ones frmApp_Shown reads back, so
            // renaming one on either side breaks the restore for that value.
            var jsonString = System.Text.Json.JsonSerializer.Serialize(jsonData);

            // 保存
            ProgressView(true, "設定を保存しています。");
            // The overlay stays up with the tabs disabled until the save call completes.
            await this.objLicense.SaveSetting(jsonString);
            ProgressView(false);
        }

        /// <summary>
        /// ラジオボタン値変更後
        /// </summary>
        private void rdoSp_CheckedChanged(object sender, EventArgs e)
        {
            // All five key labels and boxes follow the client option only; in server mode they
            // stay disabled but keep their text, which is still saved.
            this.lblSpAccessKeyId.Enabled = this.rdoSpClient.Checked;
            this.txtSpAccessKeyId.Enabled = this.rdoSpClient.Checked;

            this.lblSpSecretAccessKey.Enabled = this.rdoSpClient.Checked;
            this.txtSpSecretAccessKey.Enabled = this.rdoSpClient.Checked;

            this.lblSpClientId.Enabled = this.rdoSpClient.Checked;
            this.txtSpClientId.Enabled = this.rdoSpClient.Checked;

            this.lblSpClientSecret.Enabled = this.rdoSpClient.Checked;
            this.txtSpClientSecret.Enabled = this.rdoSpClient.Checked;

            this.lblSpRefreshtoken.Enabled = this.rdoSpClient.Checked;
            this.txtSpRefreshtoken.Enabled = this.rdoSpClient.Checked;
        }

        /// <summary>
        /// ① 商品検索内容指定 > ボタン：商品検索開始押下
        /// </summary>
        private async void btnSearchStart_Click(object sender, EventArgs e)
        {
            // Collects results from both phases, keyword first and then ASIN, so the CSV can hold
            // items from both.
            var lstCatalogItem = new List<common.spapi.AmazonCatalogItem>();
            {
                // At least one of the two inputs must have non-blank text.
                if (string.IsNullOrWhiteSpace(this.txtSearchKeyword.Text.Trim()) && string.IsNullOrWhiteSpace(this.txtSearchAsin.Text.Trim()))
                {
                    MessageBox.Show("キーワード、またはASINが指定されていません。\nどちらかを指定してから[商品検索開始]ボタンを押してください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else if (this.txtSearchAsin.Lines.Length > 2000)
                {
                    MessageBox.Show("一度に指定できるASINは2,000件までです。\n件数を減らして再度お試しください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // In client mode all five keys must be filled; in server mode they are ignored.
                if (this.rdoSpClient.Checked)
                {
                    // APIキー未設定
                    if (string.IsNullOrWhiteSpace(this.txtSpAccessKeyId.Text.Trim()) || string.IsNullOrWhiteSpace(this.txtSpSecretAccessKey.Text.Trim()) || string.IsNullOrWhiteSpace(this.txtSpClientId.Text.Trim()) || string.IsNullOrWhiteSpace(this.txtSpClientSecret.Text.Trim()) || string.IsNullOrWhiteSpace(this.txtSpRefreshtoken.Text.Trim()))
                    {
                        MessageBox.Show("設定されていないAPIキーがあります。\n[設定]タブからAPIキーを設定してください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                try
                {
                    // Selling PartnerAPIインスタンスの生成
                    var objSP = await this.GetSpApi();
                    // Null means no credential passed its check; CancelException skips the search
                    // and lands in the empty catch below, which still resets state.
                    if (objSP == null)
                    {
                        if (this.rdoSpClient.Checked)
                        {
                            MessageBox.Show("設定されたAPIキーが利用できませんでした。\n[設定]タブから有効なAPIキーを設定してください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw new common.CancelException();
                        }
                        else
                        {
                            MessageBox.Show("共有サーバーが混雑しています。\nしばらく時間を置いてから利用してください。", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            throw new common.CancelException();
                        }
                    }

                    try
                    {
                        // A fresh source for each search, so an earlier stop does not affect this
                        // run.
                        this.ctsCommon = new System.Threading.CancellationTokenSource();

                        if (!string.IsNullOrWhiteSpace(this.txtSearchKeyword.Text.Trim()))
                        {
                            // Called by the search with a running count, which is shown with the
                            // keyword and enables the stop button.
                            var progress = new Action<int>((iCount) =>
                            {
                                ProgressView(true, string.Format("キーワード「{0}」で商品を検索しています。\n{1}件", this.txtSearchKeyword.Text.Trim(), iCount), _cancel: true);
                            });

                            // Both phases request the same included data set and pass the same
                            // token.
                            var lstTemp = await objSP.SearchFromKeyword(this.txtSearchKeyword.Text.Trim(), 20, "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", progress, this.ctsCommon.Token);
                            if (lstTemp.Count > 0)
                            {
                                lstCatalogItem.AddRange(lstTemp);
                            }

                            // After a stop, this throws so the ASIN phase is skipped and the inner
                            // catch swallows it.
                            this.ctsCommon.Token.ThrowIfCancellationRequested();
                        }

                        if (!string.IsNullOrWhiteSpace(this.txtSearchAsin.Text.Trim()))
                        {
                            // Each text box line becomes a candidate; lines failing IsAsin are
                            // dropped and exact duplicates removed, so "A\nA\nfoo" leaves one
                            // entry if IsAsin accepts "A".
                            var lstAsin = new List<string>(this.txtSearchAsin.Lines);
                            {
                                // Asinのみに絞込み
                                lstAsin = lstAsin.Where(s => common.Extensions.IsAsin(s)).ToList();

                                // ASIN重複除外
                                lstAsin = lstAsin.Distinct().ToList();
                            }

                            var progress = new Action<int>((iCount) =>
                            {
                                // The bar is in block mode with the filtered ASIN count as
                                // maximum, for example "3 / 10".
                                ProgressView(true, string.Format("指定したASINの商品情報を取得しています。\n{0} / {1}", iCount, lstAsin.Count), lstAsin.Count, iCount, _cancel: true);
                            });

                            // Items returned before a stop are still added, which lets a partial
                            // result be saved.
                            var lstTemp = await objSP.GetCatalogItemFromASIN(lstAsin, 20, "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", progress, this.ctsCommon.Token);
                            if (lstTemp.Count > 0)
                            {
                                lstCatalogItem.AddRange(lstTemp);
                            }

                            this.ctsCommon.Token.ThrowIfCancellationRequested();
                        }
                    }
                    catch(OperationCanceledException) { }

                    // タスク終了後に途中で処理を中止されていたら
                    if (this.ctsCommon.Token.IsCancellationRequested)
                    {
                        // After a stop with nothing collected, or if the user answers No,
                        // CancelException ends without saving; Yes falls through and saves the
                        // partial list.
                        if ((lstCatalogItem.Count == 0) || (MessageBox.Show(this, "途中まで取得した商品情報があります。\n保存しますか？", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No))
                        {
                            throw new common.CancelException();
                        }
                    }

                    // CSVに保存
                    var strFileName = await this.Save(lstCatalogItem);

                    // 結果メッセージ表示
                    if (File.Exists(Path.Combine("output", strFileName)))
                    {
                        // Opens the output folder in Explorer before the confirmation message box
                        // is shown.
                        if (Directory.Exists("output"))
                        {
                            System.Diagnostics.Process.Start("EXPLORER.EXE", "output");
                        }

                        MessageBox.Show(this, string.Format("商品情報を保存しました。\nファイル名：{0}", strFileName), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (common.spapi.SellingPartnerException ex)
                {
                    // The exception message is read as a status code; 200 shows nothing, 429 shows
                    // the busy message, other 4xx and 5xx codes show their own messages, and
                    // anything else shows nothing.
                    if (!string.IsNullOrWhiteSpace(ex.Message))
                    {
                        switch (ex.Message.ToInt(0))
                        {
                            case 200:
                                break;

                            case 429:
                                MessageBox.Show(this, "共有サーバーが混雑しています。\nしばらく時間を置いてから利用してください。(429)", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                break;

                            default:
                                {
                                    if (ex.Message.ToInt(0) >= 400 && ex.Message.ToInt(0) < 500)
                                    {
                                        MessageBox.Show(this, string.Format("エラーが発生しました。\nツールを再起動して利用してください。({0})", ex.Message), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                    else if (ex.Message.ToInt(0) >= 500 && ex.Message.ToInt(0) < 600)
                                    {
                                        MessageBox.Show(this, string.Format("サーバーがメンテナンス中のため利用できない状態です。\nしばらく時間を置いてから利用してください。({0})", ex.Message), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    }
                                }
                                break;
                        }
                    }
                }
                catch (common.CancelException) { }

                // Reached after success and after the handled exception types, so the stop button
                // returns to its idle state before the overlay is hidden.
                this.ctsCommon = null;
                ProgressView(false);
            }
        }

        /// <summary>
        /// Selling PartnerAPIインスタンスの生成
        /// </summary>
        private async Task<common.spapi.clsSellingPartner> GetSpApi()
        {
            // Shows the overlay during key checking; it stays visible until the caller hides it,
            // including when null is returned.
            ProgressView(true, "APIキーをチェックしています。");

            common.spapi.clsSellingPartner objSp = null;
            // Client mode tries only the on-screen keys; server mode tries the shared keys from
            // the license one by one.
            if (this.rdoSpClient.Checked)
            {
                // 画面に表示されている値を利用
                objSp = new common.spapi.clsSellingPartner(this.txtSpClientId.Text.Trim(), this.txtSpClientSecret.Text.Trim(), this.txtSpAccessKeyId.Text.Trim(), this.txtSpSecretAccessKey.Text.Trim(), this.txtSpRefreshtoken.Text.Trim());
                try
                {
                    // A client is returned only when Check reports success in Item1; a
                    // SellingPartnerException during the check counts as failure.
                    var check = await objSp.Check();
                    if (check.Item1)
                    {
                        return objSp;
                    }
                }
                catch(SellingPartnerException) { }
            }
            else
            {
                // DBに存在する共有APIを利用
                var lstKeys = from x in this.objLicense.Sv_ApiSpApi
                              orderby System.Guid.NewGuid()
                              select x;

                // Ordering by a new Guid shuffles the shared keys each time, so the first key
                // tried varies from search to search; the first key that passes is used.
                foreach (var item in lstKeys)
                {
                    objSp = new common.spapi.clsSellingPartner(item.Clientid, item.Clientsecret, item.Accesskey, item.Secretkey, item.Refreshtoken);
                    try
                    {
                        var check = await objSp.Check();
                        if (check.Item1)
                        {
                            return objSp;
                        }
                    }
                    catch(SellingPartnerException) { }
                }
            }

            // Null when no candidate passed, including when the shared list is empty.
            return null;
        }

        /// <summary>
        /// 商品情報をCSVに書き出し
        /// </summary>
        private async Task<string> Save(List<common.spapi.AmazonCatalogItem> _catalogitems)
        {
            // The timestamp goes down to milliseconds, so each save gets its own file name; the
            // name is returned even if writing fails.
            var strFileName = string.Format("商品情報_{0}.csv", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            {
                try
                {
                    // The folder is relative to the current working directory, and the file is
                    // written only after the folder exists.
                    if (Directory.Exists("output") == false)
                    {
                        Directory.CreateDirectory("output");
                    }

                    if (Directory.Exists("output"))
                    {
                        // 列名
                        var keys = new[] 	{
                                                "asin",
                                                "jan",
                                                "item_name",
                                                "product_description",
                                                "bullet_point",
                                                "color",
                                                "size",
                                                "style",
                                                "item_package_quantity",
                                                "item_height(cm)",
                                                "item_length(cm)",
                                                "item_width(cm)",
                                                "item_weight(kg)",
                                                "model_name",
                                                "model_number",
                                                "part_number",
                                                "adultProduct",
                                                "package_height(cm)",
                                                "package_length(cm)",
                                                "package_width(cm)",
                                                "package_weight(kg)",
                                                "brand",
                                                "manufacturer",
                                                "category"
                                            };

                        // 行
                        var iCount = 0;
                        // Each entry is one CSV row whose cells must follow the order of keys.
                        var rows = new List<string[]>();

                        // Starts at "0 / n"; passing 0 as maximum keeps the bar in marquee mode
                        // for the whole export.
                        ProgressView(true, string.Format("商品情報をCSVに書き出ししています。\n{0} / {1}", iCount, _catalogitems.Count), 0, 0, _cancel:false);

                        // Rows are built on a worker thread; ProgressView uses Invoke to reach the
                        // UI from here.
                        await Task.Run(() =>
                        {
                            foreach (var item in _catalogitems)
                            {
                                var tmpRow = new List<string>();
                                {
                                    // JAN
                                    var strJan = "";
                                    {
                                        // Keeps EAN identifiers, compared case-insensitively by
                                        // type, whose value starts with 45 or 49.
                                        var tmpJan = from i in item.Identifiers where (i.type.ToUpper() == "EAN".ToUpper()) && (i.value.StartsWith("45") || i.value.StartsWith("49")) select i;
                                        // Several matches become one cell with one value per line;
                                        // none gives an empty cell.
                                        strJan = string.Join("\n", from j in tmpJan select j.value);
                                    }

                                    // Category
                                    var strCategory = string.Join("\n", from b in item.browseClassification select b.title);

                                    // A null bullet_point list is written as an empty cell;
                                    // string.Join would throw and the catch would drop the item.
                                    try
                                    {
                                        // 各値セット
                                        tmpRow.Add(item.ASIN);
                                        // Cells from here on follow the column names in order;
                                        // adding, removing or moving one shifts every later
                                        // column.
                                        tmpRow.Add(strJan);
                                        tmpRow.Add(item.item_name);
                                        tmpRow.Add(item.product_description);
                                        tmpRow.Add(string.Join("\n", item.bullet_point ?? new List<string>()));
                                        tmpRow.Add(item.color);
                                        tmpRow.Add(item.size);
                                        tmpRow.Add(item.style);
                                        // Numeric fields are written with ToString, so their text
                                        // follows the current culture's number format.
                                        tmpRow.Add(item.item_package_quantity.ToString());
                                        tmpRow.Add(item.item_height.ToString());
                                        tmpRow.Add(item.item_length.ToString());
                                        tmpRow.Add(item.item_width.ToString());
                                        tmpRow.Add(item.item_weight.ToString());
                                        tmpRow.Add(item.model_name);
                                        tmpRow.Add(item.model_number);
                                        tmpRow.Add(item.part_number);
                                        // The flag is written as 1 or 0 rather than True or False.
                                        tmpRow.Add(item.adultProduct ? "1" : "0");
                                        tmpRow.Add(item.package_height.ToString());
                                        tmpRow.Add(item.package_length.ToString());
                                        tmpRow.Add(item.package_width.ToString());
                                        tmpRow.Add(item.package_weight.ToString());
                                        tmpRow.Add(item.brand);
                                        tmpRow.Add(item.manufacturer);
                                        tmpRow.Add(strCategory);

                                        // The row is added only after all 24 cells succeed; any
                                        // exception above drops this item from the CSV.
                                        rows.Add(tmpRow.ToArray());
                                    }
                                    catch (Exception) { }
                                }

                                // The counter advances for every item, including ones dropped by
                                // the catch, so the final count always equals the list size.
                                ProgressView(true, string.Format("商品情報をCSVに書き出ししています。\n{0} / {1}", ++iCount, _catalogitems.Count), 0, 0);
                            }
                        });

                        // CSV作成
                        var strCsv = Csv.CsvWriter.WriteToText(keys, rows, ',');
                        // The text is encoded as Shift_JIS when written.
                        File.WriteAllText(Path.Combine("output", strFileName), strCsv, Encoding.GetEncoding("shift_jis"));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in this method only shows a message; the caller then finds no
                    // file and shows no success message.
                    MessageBox.Show(this, string.Format("商品情報の保存でエラーが発生しました。\n{0}", ex.Message), System.Reflection.Assembly.GetExecutingAssembly().GetName().Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // The name is returned whether or not the file was written; the caller checks
            // File.Exists before reporting success.
            return strFileName;
        }
    }
}
