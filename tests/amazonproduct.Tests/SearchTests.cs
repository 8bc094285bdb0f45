/*
 * Drives frmApp through its search screen and checks either the CSV it saves or the message boxes
 * it shows. Each test calls Search, which clears the output folder and runs the form through
 * RunApp. It fills the keyword and ASIN boxes, can switch to the user's own API keys or press stop
 * mid-search, then reads the single saved file back, keyed by its asin column. A null result means
 * no file was written. Tests use that to confirm that input mistakes, refused keys or a declined
 * save leave nothing behind, while Messages collects every message box shown during the test.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using common;
using CsvHelper;
using Xunit;

namespace amazonproduct.Tests
{
    /// <summary>
    /// 商品検索から CSV 保存まで（スタンドインのAPIに対して）
    /// </summary>
    public class SearchTests : clsTestApp
    {
        /// <summary>
        /// Search appends the saved file's name to this prefix, so the assertion ties the
        /// completion message to the exact file that was found.
        /// </summary>
        private const string Saved = "商品情報を保存しました。\nファイル名：";

        /// <summary>
        /// 画面で検索し、保存された CSV の行（ASINごと）を返す
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> Search(clsLicense _license, string _keyword, string _asins = "", bool _stop = false, bool _ownkeys = false)
        {
            // Clearing output first means GetFiles below sees only this run's file, so
            // Assert.Single holds even when one test calls Search several times.
            if (Directory.Exists("output")) Directory.Delete("output", true);
            RunApp(_license, async form =>
            {
                // Five values fill all five key boxes in the order SetOwnKeys expects.
                if (_ownkeys) SetOwnKeys(form, "AKIASTANDIN00000001", "standinSecretAccessKey0000000000000001", "amzn1.application-oa2-client.standin0001", "standin-client-secret-0001", "Atzr|standin-refresh-token-0001");
                Control<TextBox>(form, "txtSearchKeyword").Text = _keyword;
                Control<TextBox>(form, "txtSearchAsin").Text = _asins;
                if (_stop)
                {
                    var stop = Control<Button>(form, "btnProgressStop");
                    // The search click is started but not awaited yet, so the stop button can be
                    // pressed while the search is still running.
                    var search = Click(form, "btnSearchStart");
                    // Waiting for the stop button to become enabled makes sure the stop lands
                    // during the search rather than before it starts.
                    await Until(() => stop.Enabled);
                    await Click(form, "btnProgressStop");
                    // Awaiting the search afterwards lets the progress panel close before the
                    // script ends and the form is closed.
                    await search;
                }
                else
                {
                    await Click(form, "btnSearchStart");
                }
            });

            // A missing output folder counts as no file, so refused or cancelled searches return
            // null instead of throwing.
            var files = Directory.Exists("output") ? Directory.GetFiles("output") : new string[0];
            if (files.Length == 0) return null;
            var sFile = Assert.Single(files);
            Assert.Contains(Saved + Path.GetFileName(sFile), Messages);
            // The file is decoded as Shift_JIS, so the Japanese text in the assertions only
            // matches if the app wrote that encoding.
            using (var csv = new CsvReader(new StreamReader(sFile, Encoding.GetEncoding("shift_jis")), CultureInfo.InvariantCulture))
            {
                // CsvHelper yields each dynamic record as a header-to-value dictionary; keying the
                // rows by asin means a repeated ASIN in the file would make ToDictionary throw.
                return csv.GetRecords<dynamic>().Select(r => ((IDictionary<string, object>)r).ToDictionary(p => p.Key, p => (string)p.Value)).ToDictionary(r => r["asin"]);
            }
        }

        [Fact]
        public void KeywordSearch_AllPagesToShiftJisCsv()
        {
            var rows = Search(new clsTestLicense(), "ボトル");

            // 24件 = 20件 + 4件の2ページ
            Assert.Equal(24, rows.Count);
            var row = rows["B0STAND001"];
            Assert.Equal("ステンレス ボトル 500ml", row["item_name"]);
            // JAN は 45/49 で始まる EAN のみ
            Assert.Equal("4901234567894\n4512345678907", row["jan"]);
            Assert.Equal("保温 6時間\n保冷 12時間", row["bullet_point"]);
            // Sizes and weights are compared as strings, so the number of decimals the app writes
            // is checked as well as the value.
            Assert.Equal(new[] { "7", "7.5", "22", "0.35" }, new[] { row["item_length(cm)"], row["item_width(cm)"], row["item_height(cm)"], row["item_weight(kg)"] });
            Assert.Equal(new[] { "8", "8.5", "24", "0.42" }, new[] { row["package_length(cm)"], row["package_width(cm)"], row["package_height(cm)"], row["package_weight(kg)"] });
            // 表示グループの順位が先、分類の順位が後
            Assert.Equal("ホーム＆キッチン\n水筒・マグボトル", row["category"]);
            Assert.Equal("0", row["adultProduct"]);

            // ポンド・インチの換算と、summaries からの補完
            row = rows["B0STAND002"];
            // 8.890 keeps three decimals while 10.16 keeps two, so these strings pin the app's
            // formatting of each converted value.
            Assert.Equal(new[] { "10.16", "8.890", "30.48", "0.90" }, new[] { row["item_length(cm)"], row["item_width(cm)"], row["item_height(cm)"], row["item_weight(kg)"] });
            Assert.Equal(new[] { "真空 ボトル 1L", "アクアライフ", "AL-1000", "AL1000-BK", "2", "1" }, new[] { row["item_name"], row["brand"], row["model_number"], row["part_number"], row["item_package_quantity"], row["adultProduct"] });
            // An item with no qualifying code still gets the jan column, written as an empty
            // string.
            Assert.Equal("", row["jan"]);
            Assert.Equal("アウトドア\nホーム＆キッチン", row["category"]);
        }

        [Fact]
        public void AsinSearch_ValidDistinctAsinsInGroupsOf20()
        {
            // The 25 valid codes are two batches of 20 and 5. The extra lines are a blank, a
            // lowercase copy, a code one character short, a duplicate and a code one character
            // long.
            var lines = Enumerable.Range(1, 25).Select(i => string.Format("B0STAND{0:000}", i)).ToList();
            lines.AddRange(new[] { "", "b0stand001", "B0STAND00", "B0STAND003", "B0STAND0030" });

            // The list is joined with CRLF, as text pasted on Windows would be.
            var rows = Search(new clsTestLicense(), "", string.Join("\r\n", lines));

            // Thirty lines give 25 rows, so none of the five extra lines adds a row.
            Assert.Equal(25, rows.Count);
            // 分類の順位がなければ summaries の分類、単位が不明な重量は 0
            Assert.Equal(new[] { "4549876543210", "コーヒーミル", "0" }, new[] { rows["B0STAND003"]["jan"], rows["B0STAND003"]["category"], rows["B0STAND003"]["item_weight(kg)"] });
        }

        [Fact]
        public void Keys_OwnKeysAndTheFirstSharedKeyThatPasses()
        {
            // Keys typed on the settings tab are used instead of the license's shared keys, and
            // the keyword matches exactly one item.
            Assert.Single(Search(new clsTestLicense(), "コーヒー", _ownkeys: true));

            // This key matches the working one except for its secret key, so it fails only once a
            // request is signed.
            var bad = new clsApiSpApi() { Clientid = "amzn1.application-oa2-client.standin0001", Clientsecret = "standin-client-secret-0001", Accesskey = "AKIASTANDIN00000001", Secretkey = "wrong", Refreshtoken = "Atzr|standin-refresh-token-0001" };
            var license = new clsTestLicense();
            Assert.Contains(license.Sv_ApiSpApi, k => k.Accesskey == "AKIASTANDIN00000002");
            // The working key sits between two failing ones, so a saved result shows the app moves
            // past a failing shared key to the next.
            license.SharedKeys = new List<clsApiSpApi>() { bad, license.Sv_ApiSpApi.First(k => k.Accesskey == "AKIASTANDIN00000002"), bad };
            Assert.Single(Search(license, "コーヒー"));

            // どの共用キーも通らない
            Messages.Clear();
            license.SharedKeys = new List<clsApiSpApi>() { bad };
            // With every shared key failing, the search saves nothing and shows only the
            // busy-server message.
            Assert.Null(Search(license, "コーヒー"));
            Assert.Equal(new[] { "共有サーバーが混雑しています。\nしばらく時間を置いてから利用してください。" }, Messages);
        }

        [Fact]
        public void Stop_AsksWhetherToSaveThePartialResults()
        {
            // Declining the save prompt must leave no file, even though items were already
            // fetched.
            Answer = s => DialogResult.No;
            Assert.Null(Search(new clsTestLicense(), "ボトル", "B0STAND003", _stop: true));
            Assert.Equal(new[] { "途中まで取得した商品情報があります。\n保存しますか？" }, Messages);

            // 保存する：キーワードの結果のみ（ASINの検索は行わない）
            Answer = s => DialogResult.Yes;
            var rows = Search(new clsTestLicense(), "ボトル", "B0STAND003", _stop: true);
            // At least 20 rows means the stop landed after the first keyword page; at most 24
            // allows both pages to have finished.
            Assert.InRange(rows.Count, 20, 24);
            Assert.DoesNotContain("B0STAND003", rows.Keys);
        }

        [Fact]
        public void Mistakes_ShowTheirMessagesAndSaveNothing()
        {
            var license = new clsTestLicense();
            // A keyword of only a space counts as no keyword.
            Assert.Null(Search(license, " "));
            // 2001 copies of a single ASIN still trigger the limit, so the count is taken before
            // duplicates are removed.
            Assert.Null(Search(license, "", string.Join("\n", Enumerable.Repeat("B0STAND001", 2001))));
            // A 1000-character keyword makes the request URI too long, and the resulting 414 is
            // shown as a general error with the code appended.
            Assert.Null(Search(license, new string('あ', 1000)));
            Assert.Equal(new[]
            {
                "キーワード、またはASINが指定されていません。\nどちらかを指定してから[商品検索開始]ボタンを押してください。",
                "一度に指定できるASINは2,000件までです。\n件数を減らして再度お試しください。",
                // URIが長すぎる (414)
                "エラーが発生しました。\nツールを再起動して利用してください。(414)",
            }, Messages);

            // 自分のAPIキー：未入力、認証できない
            Messages.Clear();
            RunApp(license, async form =>
            {
                // Only four values are set, so the refresh token box is left empty and the search
                // stops at the key check.
                SetOwnKeys(form, "AKIASTANDIN00000001", "standinSecretAccessKey0000000000000001", "amzn1.application-oa2-client.standin0001", "standin-client-secret-0001");
                Control<TextBox>(form, "txtSearchKeyword").Text = "ボトル";
                await Click(form, "btnSearchStart");
                // This time all five are set, but the refresh token is refused, which produces the
                // second message.
                SetOwnKeys(form, "AKIASTANDIN00000001", "standinSecretAccessKey0000000000000001", "amzn1.application-oa2-client.standin0001", "standin-client-secret-0001", "Atzr|wrong");
                await Click(form, "btnSearchStart");
            });
            Assert.Equal(new[]
            {
                "設定されていないAPIキーがあります。\n[設定]タブからAPIキーを設定してください。",
                "設定されたAPIキーが利用できませんでした。\n[設定]タブから有効なAPIキーを設定してください。",
            }, Messages);
            // Neither own-key attempt created the output folder.
            Assert.False(Directory.Exists("output"));
        }
    }
}
