/*
 * Wraps the Amazon Selling Partner API for catalog search and batched offer lookup. Each API call
 * goes through Request, which first fetches a fresh access token from Login with Amazon via
 * getAccessToken. Request then adds the token header, signs the request with AWSSigV4Signer and
 * retries on HTTP 429. searchCatalogItems and getItemOffersBatch each wait on their own rate
 * limiter before calling Request, and rebuild that limiter from the x-amzn-RateLimit-Limit
 * response header. The public lookup methods group identifiers with Chunks(20), page through
 * results and turn the JSON into AmazonCatalogItem and AmazonItemOffers objects, while any status
 * of 400 or more surfaces as a SellingPartnerException.
 */
using ComposableAsync;
using Csv;
using RateLimiter;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using common.spapi.signature;

namespace common.spapi
{
    /// <summary>
    /// Holds one seller's credentials and the throttling state for each operation. Reusing one
    /// instance keeps the rate limiters and the learned intervals between calls, while a new
    /// instance starts again from the constructor's intervals. Every method that reaches the
    /// network ends in Request, so a failed token or API status of 400 or more throws instead of
    /// returning.
    /// </summary>
    internal class clsSellingPartner
    {
        #region Member
        /// <summary>
        /// Credentials fixed by the constructor. client_id, client_secret and refresh_token go to
        /// Login with Amazon in getAccessToken, while AccessKey and SecretKey go only into the
        /// AWSAuthenticationCredentials used to sign API requests. The protected setters mean only
        /// this class or a subclass can change them.
        /// </summary>
        public string client_id { get; protected set; } = "";
        public string client_secret { get; protected set; } = "";
        public string AccessKey { get; protected set; } = "";
        public string SecretKey { get; protected set; } = "";
        public string refresh_token { get; protected set; } = "";
        /// <summary>
        /// Shared between getAccessToken, which overwrites it on each successful token response,
        /// and Request, which reads it for the x-amz-access-token header. Request fetches a new
        /// token before every call, so the value is only as old as the last request. Calls running
        /// at once on one instance all write and read this same field.
        /// </summary>
        public string access_token { get; protected set; } = "";
        /// <summary>
        /// Default marketplace. searchCatalogItems adds it as marketplaceIds when the caller gave
        /// none, and GetItemOfferFromASIN writes it into every batched sub-request. Changing it
        /// affects only calls made afterwards.
        /// </summary>
        public string MarketplaceId { get; set; } = "A1VC38T7YXB528";
        /// <summary>
        /// Region placed in the signing credentials that Request builds. It has to match the region
        /// served by the SpApiEndpoint host for the signature to be accepted.
        /// </summary>
        public string AWSRegion { get; set; } = "us-west-2";

        /// <summary>
        /// Hosts of Login with Amazon and the API, from App.config (LwaEndpoint, SpApiEndpoint) when
        /// set, else Amazon's. Read once, before any call: under Mono the first query value that
        /// RestSharp URL-encodes loads System.Web, whose configuration then replaces appSettings.
        /// </summary>
        static readonly string LwaEndpoint = System.Configuration.ConfigurationManager.AppSettings["LwaEndpoint"] ?? "https://api.amazon.com";
        static readonly string SpApiEndpoint = System.Configuration.ConfigurationManager.AppSettings["SpApiEndpoint"] ?? "https://sellingpartnerapi-fe.amazon.com";

        /// <summary>
        /// One throttle per operation. Awaiting the field, which ComposableAsync makes possible,
        /// waits until the limiter allows another call. searchCatalogItems and getItemOffersBatch
        /// replace these objects when the API reports a different rate, so they should not be held
        /// elsewhere.
        /// </summary>
        RateLimiter.TimeLimiter rlSearchCatalogItems;
        RateLimiter.TimeLimiter rlItemOfferBatch;
        /// <summary>
        /// Current interval in seconds between calls for each limiter, starting at 1 s for catalog
        /// search and 15 s for the offer batch. Each is compared with the interval derived from the
        /// response header to decide whether its limiter must be rebuilt.
        /// </summary>
        double tsSearchCatalogItemsValue = 1.0d;
        double tsItemOfferBatchValue = 15.0d;
        #endregion

        #region constructor
        /// <summary>
        /// Stores the credentials as given, without checks. A blank or wrong value shows up only
        /// when getAccessToken or the signed request fails, and no network call is made here.
        /// </summary>
        public clsSellingPartner(string _clientid, string _clientsecret, string _accesskey, string _secretkey, string _refreshtoken)
        {
            client_id = _clientid;
            client_secret = _clientsecret;
            AccessKey = _accesskey;
            SecretKey = _secretkey;
            refresh_token = _refreshtoken;

            // Both limiters allow one call per interval. The first catalog search passes at once
            // and later ones are spaced 1 s apart until a rate header changes that; offer batches
            // start 15 s apart.
            rlSearchCatalogItems = RateLimiter.TimeLimiter.GetFromMaxCountByInterval(1, TimeSpan.FromSeconds(tsSearchCatalogItemsValue));
            rlItemOfferBatch = RateLimiter.TimeLimiter.GetFromMaxCountByInterval(1, TimeSpan.FromSeconds(tsItemOfferBatchValue));
        }
        #endregion

        #region LWAAuth

        /// <summary>
        /// Trades the refresh token for an access token at LwaEndpoint and stores it in
        /// access_token. Returns the success flag, the HTTP status, the raw body and the response
        /// headers. Success needs a successful response, a body that parses as JSON and a string
        /// access_token property. A 200 response without that property returns false and leaves the
        /// previous access_token in place.
        /// </summary>
        public async Task<(bool, int, string, List<Parameter>)> getAccessToken()
        {
            bool bSuccess = false;
            int iStatusCode = 0;
            string sResponse = "";
            List<Parameter> lstHeaders = new List<Parameter>();

            // A new RestClient is created per call, and the path /auth/o2/token is appended to
            // LwaEndpoint, whose value was read when the class was first used.
            var client = new RestClient(LwaEndpoint);
            var request = new RestRequest("/auth/o2/token", Method.Post);
            // With Method.Post these four name and value pairs are sent as a URL-encoded form
            // body. The third argument asks RestSharp to encode each value, so characters such as
            // + or / in the refresh token or secret reach the server unchanged.
            request.AddParameter("grant_type", "refresh_token", true);
            request.AddParameter("refresh_token", refresh_token, true);
            request.AddParameter("client_id", client_id, true);
            request.AddParameter("client_secret", client_secret, true);

            var result = await client.ExecuteAsync(request);
            // A failed request or an empty or blank body skips parsing and leaves bSuccess false.
            // The status is still read below.
            if (result.IsSuccessful == true && !string.IsNullOrWhiteSpace(result.Content))
            {
                JsonDocument? jdoc = null;
                // A body that is not valid JSON is swallowed here and leaves jdoc null, so
                // malformed content reads as a failed token call rather than an exception.
                try { jdoc = JsonDocument.Parse(result.Content); } catch { }
                if (jdoc != null)
                {
                    var jroot = jdoc.RootElement;
                    if (jroot.TryGetProperty("access_token", out JsonElement jvalAccessToken) && jvalAccessToken.ValueKind == JsonValueKind.String)
                    {
                        // Overwrites the shared field that Request reads. The returned tuple does
                        // not carry the token itself.
                        access_token = jvalAccessToken.GetString();

                        bSuccess = true;
                    }
                }
            }
            // Status, body and headers are copied whatever the outcome. If Headers is null the
            // list constructor throws and the catch keeps the empty list, but status and body are
            // already set by then.
            try
            {
                iStatusCode = (int)result.StatusCode;
                sResponse = result.Content;
                lstHeaders = new List<Parameter>(result.Headers);
            }
            catch { }

            // Any status of 400 or more throws SellingPartnerException carrying only the numeric
            // status as text, for example 401 for a refresh token that is no longer accepted. In
            // that case the body never reaches the caller. A status below 400 with no token falls
            // through and returns false.
            if (400 <= iStatusCode) throw new SellingPartnerException(iStatusCode.ToString());

            return (bSuccess, iStatusCode, sResponse, lstHeaders);
        }
        #endregion

        #region Request
        /// <summary>
        /// Sends one signed call to SpApiEndpoint after obtaining a fresh token and returns the
        /// same four-part tuple as getAccessToken. For GET, entries in _params become query string
        /// values. Otherwise a key named JSON in any case becomes a raw JSON body and other keys
        /// become form fields. If the token call fails without throwing, its status and body are
        /// returned instead.
        /// </summary>
        protected async Task<(bool, int, string, List<Parameter>)> Request(string _path, System.Collections.Specialized.NameValueCollection _params, Method _method = Method.Post)
        {
            bool bSuccess = false;
            int iStatusCode = 0;
            string sResponse = "";
            List<Parameter> lstHeaders = new List<Parameter>();

            // A token is requested on every call, so each API request costs two HTTP round trips.
            // getAccessToken may already throw here for a status of 400 or more.
            var token = await getAccessToken();
            // Only Item1 is checked. The header below reads access_token from the field that this
            // successful call has just set.
            if (token.Item1)
            {
                var client = new RestClient(SpApiEndpoint);
                var request = new RestRequest(_path, _method);
                // Added before signing, so the header is already on the request that the signer
                // receives.
                request.AddHeader("x-amz-access-token", access_token);

                // A null collection is allowed and sends the request with no parameters.
                if (_params != null)
                {
                    foreach (string sKey in _params.AllKeys)
                    {
                        // GET takes priority, so every key goes to the query string, including one
                        // named json. For example keywords=amazon and pageSize=1 become
                        // ?keywords=amazon&pageSize=1, with each value URL-encoded.
                        if (_method == Method.Get)
                        {
                            request.AddParameter(sKey, _params[sKey], ParameterType.QueryString, true);
                        }
                        else if (sKey.ToUpper() == "JSON")
                        {
                            // For other methods, a key equal to JSON ignoring case makes its value
                            // the request body. GetItemOfferFromASIN relies on this by passing its
                            // serialized batch under the lower-case key json.
                            request.RequestFormat = DataFormat.Json;
                            request.AddParameter("application/json", _params[sKey], ParameterType.RequestBody, true);
                        }
                        else
                        {
                            // Any other key on a non-GET request becomes an ordinary parameter,
                            // which RestSharp sends as a form field.
                            request.AddParameter(sKey, _params[sKey], true);
                        }
                    }
                }

                // Signing credentials are built per call from the fields, so a change to AWSRegion
                // takes effect on the next request.
                AWSAuthenticationCredentials credentials = new AWSAuthenticationCredentials() { AccessKeyId = AccessKey, SecretKey = SecretKey, Region = AWSRegion };
                // Signing comes after every header and parameter has been added, and anything
                // added to the request after this line would not be part of what was signed. The
                // host is taken from SpApiEndpoint, so a configured endpoint is signed under its
                // own host.
                request = new AWSSigV4Signer(credentials).Sign(request, client.Options.BaseUrl.Host);

                RestResponse? response = null;
                // Makes up to three attempts. A 429 Too Many Requests response waits one second
                // and resends the same signed request object. Any other status, success or error,
                // ends the loop at once.
                for (int iRetry = 0; iRetry < 3; iRetry++)
                {
                    response = await client.ExecuteAsync(request);
                    if (response.StatusCode != (HttpStatusCode)429) break;

                    // The delay follows each 429, including the third, so a request throttled
                    // every time takes about three seconds before the 429 is reported.
                    await Task.Delay(1000);
                }

                // response is null only if the loop body never ran, which cannot happen with three
                // iterations. The check guards the dereferences below.
                if (response != null)
                {
                    // IsSuccessful comes straight from RestSharp, so a 2xx with an empty body
                    // still counts as success. Callers parse the body themselves.
                    bSuccess = response.IsSuccessful;
                    iStatusCode = (int)response.StatusCode;
                    sResponse = response.Content;
                    try
                    {
                        lstHeaders = new List<Parameter>(response.Headers);
                    }
                    catch { }
                }
            }
            else
            {
                // A token failure that did not throw leads here. No API call is made, and the
                // token endpoint's status and body are returned in place of the API's.
                bSuccess = false;
                iStatusCode = token.Item2;
                sResponse = token.Item3;
                lstHeaders = new List<Parameter>();
            }

            // Same rule as in getAccessToken: any status of 400 or more becomes a
            // SellingPartnerException, including a 429 that persisted through all three attempts.
            // Callers therefore only ever get back success or a status below 400.
            if (400 <= iStatusCode) throw new SellingPartnerException(iStatusCode.ToString());

            return (bSuccess, iStatusCode, sResponse, lstHeaders);
        }
        #endregion

        #region CatalogItems
        /// <summary>
        /// Runs one catalog search page through the catalog search limiter and Request as a GET,
        /// then adjusts the limiter to the rate the API reports. The caller's collection is
        /// modified: marketplaceIds is added when absent and stays in it afterwards. So repeated
        /// calls with the same collection, as in CallSearchCatalogItems, add it only once.
        /// </summary>
        public async Task<(bool, int, string, List<Parameter>)> searchCatalogItems(System.Collections.Specialized.NameValueCollection _params)
        {
            //アクセス制限を回避
            if (!_params.AllKeys.Contains("marketplaceIds")) _params.Add("marketplaceIds", MarketplaceId);
            // Waits until the limiter allows a call. The limiter is shared by every catalog search
            // on this instance, including Check.
            await rlSearchCatalogItems;

            var response = await Request("/catalog/2022-04-01/items", _params, Method.Get);
            // When there are no headers, as on Request's token-failure path with its empty list,
            // the limiter is left as it is.
            if (response.Item4 != null && response.Item4.Count > 0)
            {
                // The header name is matched exactly, case included, and the first matching header
                // is used.
                RestSharp.Parameter? pHeaderRateLimitLimit = response.Item4.Where((h) => h.Name == "x-amzn-RateLimit-Limit")?.FirstOrDefault();
                if (pHeaderRateLimitLimit != null)
                {
                    // The allowed rate in requests per second is turned into seconds per request
                    // with a 1.5 margin. For example a header of 2 gives 1.5 / 2 = 0.75 s, and a
                    // header of 0.5 gives 3 s between calls.
                    var tsNew = 1.5d / clsCommon.StringToDouble(pHeaderRateLimitLimit.Value.ToString());
                    if (tsNew != tsSearchCatalogItemsValue)
                    {
                        // The limiter object is replaced rather than changed. A call already
                        // awaiting the old object keeps the old schedule.
                        rlSearchCatalogItems = RateLimiter.TimeLimiter.GetFromMaxCountByInterval(1, TimeSpan.FromSeconds(tsNew));

                        // The new limiter has no record of the call just made, so this wait keeps
                        // at least one interval before the next call it lets through. At 0.75 s it
                        // waits 750 ms, and the cast truncates to whole milliseconds.
                        await Task.Delay((int)(tsNew * 1000));

                        // Recorded after the wait, so the next comparison uses the rate now in
                        // force. An unchanged header skips both the rebuild and the wait.
                        tsSearchCatalogItemsValue = tsNew;
                    }
                }
            }

            // The tuple from Request is returned unchanged. Statuses of 400 or more never reach
            // here because Request threw.
            return response;
        }

        /// <summary>
        /// Keyword search across all result pages through CallSearchCatalogItems. pageSize sets
        /// items per page, not a total. _progress receives the running count of items received
        /// after each page.
        /// </summary>
        public async Task<List<AmazonCatalogItem>> SearchFromKeyword(string _keywords, int _pagesize = 20, string _includeddata = "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", Action<int>? _progress = null, CancellationToken _ct = default)
        {
            // A fresh collection per call, so the pageToken and marketplaceIds keys that later
            // calls add do not carry over into other searches.
            System.Collections.Specialized.NameValueCollection _params = new()
            {
                { "keywords", _keywords },
                { "includedData", _includeddata },
                { "pageSize", _pagesize.ToString() }
            };

            return await CallSearchCatalogItems(_params, _progress, _ct);
        }

        /// <summary>
        /// Single-ASIN shortcut that wraps the ASIN in a one-element list and calls the list
        /// overload with the given page size, data sets and progress callback.
        /// </summary>
        public async Task<List<AmazonCatalogItem>> GetCatalogItemFromASIN(string _asin, int _pagesize = 20, string _includeddata = "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", Action<int>? _progress = null, CancellationToken _ct = default)
            => await GetCatalogItemFromASIN(new List<string>() { _asin }, _pagesize, _includeddata, _progress);
        /// <summary>
        /// Looks up catalog items for many ASINs with one paged search per group from Chunks(20),
        /// and concatenates the results in group order. Progress here counts identifiers sent
        /// rather than items received. If Chunks(20) yields groups of 20, 20 and 5 for 45 ASINs,
        /// the callback sees 20, 40 and 45.
        /// </summary>
        public async Task<List<AmazonCatalogItem>> GetCatalogItemFromASIN(List<string> _asins, int _pagesize = 20, string _includeddata = "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", Action<int>? _progress = null, CancellationToken _ct = default)
        {
            List<AmazonCatalogItem> lstAmazonCatalogItem = new List<AmazonCatalogItem>();
            int iCount = 0;

            foreach (var lstAsin in _asins.Chunks(20))
            {
                // The group's ASINs are joined with commas into the single identifiers value, so
                // ASINs a and b become "a,b".
                string sAsins = string.Join(",", lstAsin);

                // identifiersType tells the search how to read the identifiers value. A new
                // collection per group keeps one group's pageToken out of the next.
                System.Collections.Specialized.NameValueCollection _params = new()
                {
                    { "identifiers", sAsins },
                    { "identifiersType", "ASIN" },
                    { "includedData", _includeddata },
                    { "pageSize", _pagesize.ToString() }
                };

                // Progress is not passed down, so paging inside a group does not report; the outer
                // loop reports once per group instead.
                lstAmazonCatalogItem.AddRange(await CallSearchCatalogItems(_params, null, _ct));

                iCount += lstAsin.Count();
                if (_progress != null) _progress(iCount);
                // Cancellation is checked only after a whole group has been fetched and parsed, so
                // that group's items and all earlier results are still returned.
                if (_ct.IsCancellationRequested) break;
            }

            return lstAmazonCatalogItem;
        }

        /// <summary>
        /// Single-EAN shortcut over the list overload, built the same way as the ASIN version.
        /// </summary>
        public async Task<List<AmazonCatalogItem>> GetCatalogItemFromEAN(string _ean, int _pagesize = 20, string _includeddata = "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", Action<int>? _progress = null, CancellationToken _ct = default)
            => await GetCatalogItemFromEAN(new List<string>() { _ean }, _pagesize, _includeddata, _progress);
        /// <summary>
        /// Same grouping, progress and cancellation pattern as GetCatalogItemFromASIN, with
        /// identifiersType EAN. Results are built from what the API returns and each is tagged with
        /// its ASIN. Nothing links an item back to the EAN that found it.
        /// </summary>
        public async Task<List<AmazonCatalogItem>> GetCatalogItemFromEAN(List<string> _eans, int _pagesize = 20, string _includeddata = "attributes,dimensions,identifiers,images,productTypes,relationships,salesRanks,summaries", Action<int>? _progress = null, CancellationToken _ct = default)
        {
            List<AmazonCatalogItem> lstAmazonCatalogItem = new List<AmazonCatalogItem>();
            int iCount = 0;

            foreach (var lstEAN in _eans.Chunks(20))
            {
                string sEANs = string.Join(",", lstEAN);

                System.Collections.Specialized.NameValueCollection _params = new()
                {
                    { "identifiers", sEANs },
                    { "identifiersType", "EAN" },
                    { "includedData", _includeddata },
                    { "pageSize", _pagesize.ToString() }
                };

                lstAmazonCatalogItem.AddRange(await CallSearchCatalogItems(_params, null, _ct));

                iCount += lstEAN.Count();
                if (_progress != null) _progress(iCount);
                if (_ct.IsCancellationRequested) break;
            }

            return lstAmazonCatalogItem;
        }

        /// <summary>
        /// Pages through one search and then parses every page. The first phase calls
        /// searchCatalogItems repeatedly, storing each successful raw body and feeding
        /// pagination.nextToken back as pageToken. The second phase parses the stored bodies into
        /// one AmazonCatalogItem per item that has an asin. Because parsing comes after paging,
        /// cancellation stops further requests but still returns the pages already fetched.
        /// </summary>
        async Task<List<AmazonCatalogItem>> CallSearchCatalogItems(System.Collections.Specialized.NameValueCollection _param, Action<int>? _progress = null, CancellationToken _ct = default)
        {
            List<AmazonCatalogItem> lstAmazonCatalogItem = new List<AmazonCatalogItem>();
            List<string> lstResponseData = new List<string>();
            string sNextToken = "";
            int iReceiveData = 0;

            // The loop runs at least once and continues while the last page supplied a non-blank
            // next token.
            do
            {
                #region 初期化
                // Cleared on each pass, so a page that fails or lacks pagination ends the loop
                // instead of repeating the previous token.
                sNextToken = "";
                #endregion

                // Uses and modifies _param, adding marketplaceIds and pageToken to the caller's
                // collection.
                var response = await searchCatalogItems(_param);
                if (response.Item1)
                {
                    // The body is kept for the second phase only when Item1 is true. A non-success
                    // status below 400 ends the loop with no data from that page.
                    lstResponseData.Add(response.Item3);

                    JsonDocument? jdoc = null;
                    try { jdoc = JsonDocument.Parse(response.Item3); } catch { }
                    if (jdoc != null)
                    {
                        var jroot = jdoc.RootElement;

                        // nextToken is taken only when it is a JSON string. A null token or a
                        // missing pagination object ends paging.
                        if (jroot.TryGetProperty("pagination", out JsonElement jvalPagination)
                            && jvalPagination.TryGetProperty("nextToken", out JsonElement jvalNextToken)
                            && jvalNextToken.ValueKind == JsonValueKind.String
                            )
                        {
                            sNextToken = jvalNextToken.GetString();
                        }

                        // Running total for progress: with pages of 20, 20 and 7 items, the
                        // callback sees 20, 40 and 47. GetArrayLength expects items to be an
                        // array.
                        if (jroot.TryGetProperty("items", out JsonElement jvalItems))
                        {
                            iReceiveData = iReceiveData + jvalItems.GetArrayLength();
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(sNextToken))
                    {
                        // The old token is removed first because NameValueCollection.Add appends
                        // to an existing key. Otherwise the indexer would return both tokens
                        // joined by a comma.
                        if (_param.AllKeys.Contains("pageToken")) _param.Remove("pageToken");
                        _param.Add("pageToken", sNextToken);
                    }
                }
                // Called after every pass, even for a failed page, with the cumulative item count.
                if (_progress != null) _progress(iReceiveData);
                // Checked before the loop condition, so cancellation stops after the current page
                // and falls through to parsing.
                if (_ct.IsCancellationRequested) break;

            } while (!string.IsNullOrWhiteSpace(sNextToken));

            // Second phase: each stored page is parsed again from its text, and a page that fails
            // to parse is skipped silently.
            if (lstResponseData.Count > 0)
            {
                foreach (string sResponse in lstResponseData)
                {
                    JsonDocument? jdoc = null;
                    try { jdoc = JsonDocument.Parse(sResponse); } catch { }
                    if (jdoc != null)
                    {
                        var jroot = jdoc.RootElement;

                        // A page whose items property is missing, not an array or empty
                        // contributes nothing.
                        if (jroot.TryGetProperty("items", out JsonElement jvalItems)
                            && jvalItems.ValueKind == JsonValueKind.Array
                            && jvalItems.GetArrayLength() > 0
                            )
                        {
                            foreach (var jitem in jvalItems.EnumerateArray())
                            {
                                // An item without an asin is dropped. Everything below builds one
                                // result for each item that has one.
                                if (jitem.TryGetProperty("asin", out JsonElement jvalAsin))
                                {
                                    // JSON keeps the whole item's raw text, and ASIN is stored
                                    // upper-cased. GetString followed by ToUpper needs asin to be
                                    // a JSON string.
                                    AmazonCatalogItem amazonCatalogItem = new AmazonCatalogItem() { JSON = jitem.ToString(), ASIN = jvalAsin.GetString().ToUpper() };
                                    #region attributes
                                    // Each attribute is an array. For the single-valued fields
                                    // below only element 0 is read, and a field that is absent,
                                    // not an array or empty keeps the item's default.
                                    if (jitem.TryGetProperty("attributes", out JsonElement jvalattributes))
                                    {
                                        // Weight is normalised to kilograms from the first entry's
                                        // unit and value, and both must be present.
                                        if (
                                            jvalattributes.TryGetProperty("item_weight", out JsonElement jvalitem_weight)
                                            && jvalitem_weight.ValueKind == JsonValueKind.Array
                                            && jvalitem_weight.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalitem_weight[0].TryGetProperty("unit", out JsonElement baseitem_weightUnit))
                                            {
                                                if (jvalitem_weight[0].TryGetProperty("value", out JsonElement baseitem_weightWeight))
                                                {
                                                    // Unit names are compared in lower case. Kilograms
                                                    // are taken as is, grams are divided by 1000 and
                                                    // pounds are multiplied by 0.45, so 250 grams gives
                                                    // 0.25 and 2 pounds gives 0.90. Any other unit
                                                    // leaves item_weight unchanged.
                                                    switch (baseitem_weightUnit.GetString().ToLower())
                                                    {
                                                        case "kilograms":
                                                            amazonCatalogItem.item_weight = baseitem_weightWeight.GetDecimal();
                                                            break;

                                                        case "grams":
                                                            amazonCatalogItem.item_weight = baseitem_weightWeight.GetDecimal() / 1000;
                                                            break;

                                                        case "pounds":
                                                            amazonCatalogItem.item_weight = baseitem_weightWeight.GetDecimal() * 0.45m;
                                                            break;
                                                    }
                                                }
                                            }
                                        }

                                        // Package weight follows the same rule as item weight and
                                        // goes into package_weight.
                                        if (
                                            jvalattributes.TryGetProperty("item_package_weight", out JsonElement jvalitem_package_weight)
                                            && jvalitem_package_weight.ValueKind == JsonValueKind.Array
                                            && jvalitem_package_weight.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalitem_package_weight[0].TryGetProperty("unit", out JsonElement baseitem_package_weightUnit))
                                            {
                                                if (jvalitem_package_weight[0].TryGetProperty("value", out JsonElement baseitem_package_weightWeight))
                                                {
                                                    switch (baseitem_package_weightUnit.GetString().ToLower())
                                                    {
                                                        case "kilograms":
                                                            amazonCatalogItem.package_weight = baseitem_package_weightWeight.GetDecimal();
                                                            break;

                                                        case "grams":
                                                            amazonCatalogItem.package_weight = baseitem_package_weightWeight.GetDecimal() / 1000;
                                                            break;

                                                        case "pounds":
                                                            amazonCatalogItem.package_weight = baseitem_package_weightWeight.GetDecimal() * 0.45m;
                                                            break;
                                                    }
                                                }
                                            }
                                        }

                                        // Item dimensions are normalised to centimetres for
                                        // length, width and height separately. A dimension with a
                                        // missing unit or value is skipped while the others still
                                        // apply.
                                        if (
                                            jvalattributes.TryGetProperty("item_dimensions", out JsonElement jvalitem_dimensions)
                                            && jvalitem_dimensions.ValueKind == JsonValueKind.Array
                                            && jvalitem_dimensions.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalitem_dimensions[0].TryGetProperty("length", out JsonElement item_dimensionsLength)
                                                && item_dimensionsLength.TryGetProperty("unit", out JsonElement item_dimensionsLengthUnit)
                                                && item_dimensionsLength.TryGetProperty("value", out JsonElement item_dimensionsLengthLength)
                                                )
                                            {
                                                // Centimeters are kept, millimeters are divided by
                                                // 10 and inches are multiplied by 2.54. So 4 inches
                                                // becomes 10.16 and 35 millimeters becomes 3.5,
                                                // while other units leave the field as it was.
                                                switch (item_dimensionsLengthUnit.GetString().ToLower())
                                                {
                                                    case "centimeters":
                                                        amazonCatalogItem.item_length = item_dimensionsLengthLength.GetDecimal();
                                                        break;

                                                    case "millimeters":
                                                        amazonCatalogItem.item_length = item_dimensionsLengthLength.GetDecimal() / 10;
                                                        break;

                                                    case "inches":
                                                        amazonCatalogItem.item_length = item_dimensionsLengthLength.GetDecimal() * 2.54m;
                                                        break;
                                                }
                                            }

                                            if (jvalitem_dimensions[0].TryGetProperty("width", out JsonElement item_dimensionsWidth)
                                                && item_dimensionsWidth.TryGetProperty("unit", out JsonElement item_dimensionsWidthUnit)
                                                && item_dimensionsWidth.TryGetProperty("value", out JsonElement item_dimensionsWidthWidth)
                                                )
                                            {
                                                switch (item_dimensionsWidthUnit.GetString().ToLower())
                                                {
                                                    case "centimeters":
                                                        amazonCatalogItem.item_width = item_dimensionsWidthWidth.GetDecimal();
                                                        break;

                                                    case "millimeters":
                                                        amazonCatalogItem.item_width = item_dimensionsWidthWidth.GetDecimal() / 10;
                                                        break;

                                                    case "inches":
                                                        amazonCatalogItem.item_width = item_dimensionsWidthWidth.GetDecimal() * 2.54m;
                                                        break;
                                                }
                                            }

                                            if (jvalitem_dimensions[0].TryGetProperty("height", out JsonElement item_dimensionsHeight)
                                                && item_dimensionsHeight.TryGetProperty("unit", out JsonElement item_dimensionsHeightUnit)
                                                && item_dimensionsHeight.TryGetProperty("value", out JsonElement item_dimensionsHeightHeight)
                                                )
                                            {
                                                switch (item_dimensionsHeightUnit.GetString().ToLower())
                                                {
                                                    case "centimeters":
                                                        amazonCatalogItem.item_height = item_dimensionsHeightHeight.GetDecimal();
                                                        break;

                                                    case "millimeters":
                                                        amazonCatalogItem.item_height = item_dimensionsHeightHeight.GetDecimal() / 10;
                                                        break;

                                                    case "inches":
                                                        amazonCatalogItem.item_height = item_dimensionsHeightHeight.GetDecimal() * 2.54m;
                                                        break;
                                                }
                                            }
                                        }

                                        // Package dimensions use the same per-axis conversion into
                                        // package_length, package_width and package_height.
                                        if (jvalattributes.TryGetProperty("item_package_dimensions", out JsonElement jvalitem_package_dimensions)
                                            && jvalitem_package_dimensions.ValueKind == JsonValueKind.Array
                                            && jvalitem_package_dimensions.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalitem_package_dimensions[0].TryGetProperty("length", out JsonElement item_package_dimensionsLength)
                                                && item_package_dimensionsLength.TryGetProperty("unit", out JsonElement item_package_dimensionsLengthUnit)
                                                && item_package_dimensionsLength.TryGetProperty("value", out JsonElement item_package_dimensionsLengthLength)
                                                )
                                            {
                                                switch (item_package_dimensionsLengthUnit.GetString().ToLower())
                                                {
                                                    case "centimeters":
                                                        amazonCatalogItem.package_length = item_package_dimensionsLengthLength.GetDecimal();
                                                        break;

                                                    case "millimeters":
                                                        amazonCatalogItem.package_length = item_package_dimensionsLengthLength.GetDecimal() / 10;
                                                        break;

                                                    case "inches":
                                                        amazonCatalogItem.package_length = item_package_dimensionsLengthLength.GetDecimal() * 2.54m;
                                                        break;
                                                }
                                            }

                                            if (jvalitem_package_dimensions[0].TryGetProperty("width", out JsonElement item_package_dimensionsWidth)
                                                && item_package_dimensionsWidth.TryGetProperty("unit", out JsonElement item_package_dimensionsWidthUnit)
                                                && item_package_dimensionsWidth.TryGetProperty("value", out JsonElement item_package_dimensionsWidthWidth)
                                                )
                                            {
                                                switch (item_package_dimensionsWidthUnit.GetString().ToLower())
                                                {
                                                    case "centimeters":
                                                        amazonCatalogItem.package_width = item_package_dimensionsWidthWidth.GetDecimal();
                                                        break;

                                                    case "millimeters":
                                                        amazonCatalogItem.package_width = item_package_dimensionsWidthWidth.GetDecimal() / 10;
                                                        break;

                                                    case "inches":
                                                        amazonCatalogItem.package_width = item_package_dimensionsWidthWidth.GetDecimal() * 2.54m;
                                                        break;
                                                }
                                            }

                                            if (jvalitem_package_dimensions[0].TryGetProperty("height", out JsonElement item_package_dimensionsHeight)
                                                && item_package_dimensionsHeight.TryGetProperty("unit", out JsonElement item_package_dimensionsHeightUnit)
                                                && item_package_dimensionsHeight.TryGetProperty("value", out JsonElement item_package_dimensionsHeightHeight)
                                                )
                                            {
                                                switch (item_package_dimensionsHeightUnit.GetString().ToLower())
                                                {
                                                    case "centimeters":
                                                        amazonCatalogItem.package_height = item_package_dimensionsHeightHeight.GetDecimal();
                                                        break;

                                                    case "millimeters":
                                                        amazonCatalogItem.package_height = item_package_dimensionsHeightHeight.GetDecimal() / 10;
                                                        break;

                                                    case "inches":
                                                        amazonCatalogItem.package_height = item_package_dimensionsHeightHeight.GetDecimal() * 2.54m;
                                                        break;
                                                }
                                            }
                                        }

                                        // Only the first product_description entry is used.
                                        // GetString is called without a kind check, so the value
                                        // is expected to be a JSON string.
                                        if (jvalattributes.TryGetProperty("product_description", out JsonElement jvalproduct_description)
                                            && jvalproduct_description.ValueKind == JsonValueKind.Array
                                            && jvalproduct_description.GetArrayLength() > 0
                                            )
                                        {
                                            if (
                                                jvalproduct_description[0].TryGetProperty("value", out JsonElement product_descriptionvalue)
                                                )
                                            {
                                                amazonCatalogItem.product_description = product_descriptionvalue.GetString();
                                            }
                                        }

                                        // Unlike the single-valued fields, every bullet_point
                                        // entry with a non-blank value is appended, keeping the
                                        // array's order.
                                        if (
                                            jvalattributes.TryGetProperty("bullet_point", out JsonElement jvalbullet_point)
                                            && jvalbullet_point.ValueKind == JsonValueKind.Array
                                            && jvalbullet_point.GetArrayLength() > 0
                                            )
                                        {
                                            foreach (var jbullet_point in jvalbullet_point.EnumerateArray())
                                            {
                                                if (
                                                    jbullet_point.TryGetProperty("value", out JsonElement jbullet_pointvalue)
                                                    && !string.IsNullOrWhiteSpace(jbullet_pointvalue.GetString())
                                                    )
                                                {
                                                    amazonCatalogItem.bullet_point.Add(jbullet_pointvalue.GetString());
                                                }
                                            }
                                        }

                                        // Collects identifiers that the attributes give as type
                                        // and value pairs, with the type upper-cased. Pairs with a
                                        // blank type or value are skipped.
                                        if (jvalattributes.TryGetProperty("externally_assigned_product_identifier", out JsonElement jvalExternallyAssignedProductIdentifier))
                                        {
                                            if (jvalExternallyAssignedProductIdentifier.ValueKind == JsonValueKind.Array
                                                && jvalExternallyAssignedProductIdentifier.GetArrayLength() > 0
                                                )
                                            {
                                                foreach (var jExternallyAssignedProductIdentifier in jvalExternallyAssignedProductIdentifier.EnumerateArray())
                                                {
                                                    if (jExternallyAssignedProductIdentifier.TryGetProperty("type", out JsonElement jvaType)
                                                        && jExternallyAssignedProductIdentifier.TryGetProperty("value", out JsonElement jvaValue)
                                                        && !string.IsNullOrWhiteSpace(jvaType.GetString())
                                                        && !string.IsNullOrWhiteSpace(jvaValue.GetString())
                                                        )
                                                    {
                                                        amazonCatalogItem.Identifiers.Add(new AmazonIdentifier(jvaType.GetString().ToUpper(), jvaValue.GetString()));
                                                    }
                                                }
                                            }
                                            // Duplicates are removed by the concatenation of type
                                            // and value, keeping the first occurrence and its
                                            // position. The identifiers section further down adds
                                            // more and, when present, repeats this step over the
                                            // combined list.
                                            if (amazonCatalogItem.Identifiers.Count() > 1)
                                            {
                                                amazonCatalogItem.Identifiers = new List<AmazonIdentifier>(amazonCatalogItem.Identifiers.GroupBy(i => i.type + i.value).Select(i => i.First()));
                                            }
                                        }

                                        // Every included_components entry with a non-blank value
                                        // is appended in order.
                                        if (jvalattributes.TryGetProperty("included_components", out JsonElement jvalIncludeComponent)
                                            && jvalIncludeComponent.ValueKind == JsonValueKind.Array
                                            && jvalIncludeComponent.GetArrayLength() > 0
                                            )
                                        {
                                            foreach (var jIncludeComponent in jvalIncludeComponent.EnumerateArray())
                                            {
                                                if (jIncludeComponent.TryGetProperty("value", out JsonElement jvaValue)
                                                    && !string.IsNullOrWhiteSpace(jvaValue.GetString())
                                                    )
                                                {
                                                    amazonCatalogItem.included_components.Add(jvaValue.GetString());
                                                }
                                            }
                                        }

                                        // list_price keeps only the numeric value of the first
                                        // entry; no currency is read.
                                        if (
                                            jvalattributes.TryGetProperty("list_price", out JsonElement jvallist_price)
                                            && jvallist_price.ValueKind == JsonValueKind.Array
                                            && jvallist_price.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvallist_price[0].TryGetProperty("value", out JsonElement list_price))
                                            {
                                                amazonCatalogItem.list_price = list_price.GetDecimal();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("model_name", out JsonElement jvalmodel_name)
                                            && jvalmodel_name.ValueKind == JsonValueKind.Array
                                            && jvalmodel_name.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalmodel_name[0].TryGetProperty("value", out JsonElement model_name))
                                            {
                                                amazonCatalogItem.model_name = model_name.GetString();
                                            }
                                        }

                                        // The quantity is read as an int. A value of 0 or an
                                        // absent field lets the summaries fallback supply
                                        // packageQuantity later.
                                        if (
                                            jvalattributes.TryGetProperty("item_package_quantity", out JsonElement jvalitem_package_quantity)
                                            && jvalitem_package_quantity.ValueKind == JsonValueKind.Array
                                            && jvalitem_package_quantity.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalitem_package_quantity[0].TryGetProperty("value", out JsonElement item_package_quantity))
                                            {
                                                amazonCatalogItem.item_package_quantity = item_package_quantity.GetInt32();
                                            }
                                        }

                                        // brand and the string fields after it each take the first
                                        // entry's value. Any field left blank here can be filled
                                        // from the first summary further down.
                                        if (
                                            jvalattributes.TryGetProperty("brand", out JsonElement jvalbrand)
                                            && jvalbrand.ValueKind == JsonValueKind.Array
                                            && jvalbrand.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalbrand[0].TryGetProperty("value", out JsonElement brand))
                                            {
                                                amazonCatalogItem.brand = brand.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("part_number", out JsonElement jvalpart_number)
                                            && jvalpart_number.ValueKind == JsonValueKind.Array
                                            && jvalpart_number.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalpart_number[0].TryGetProperty("value", out JsonElement part_number))
                                            {
                                                amazonCatalogItem.part_number = part_number.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("color", out JsonElement jvalcolor)
                                            && jvalcolor.ValueKind == JsonValueKind.Array
                                            && jvalcolor.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalcolor[0].TryGetProperty("value", out JsonElement color))
                                            {
                                                amazonCatalogItem.color = color.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("manufacturer", out JsonElement jvalmanufacturer)
                                            && jvalmanufacturer.ValueKind == JsonValueKind.Array
                                            && jvalmanufacturer.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalmanufacturer[0].TryGetProperty("value", out JsonElement manufacturer))
                                            {
                                                amazonCatalogItem.manufacturer = manufacturer.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("model_number", out JsonElement jvalmodel_number)
                                            && jvalmodel_number.ValueKind == JsonValueKind.Array
                                            && jvalmodel_number.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalmodel_number[0].TryGetProperty("value", out JsonElement model_number))
                                            {
                                                amazonCatalogItem.model_number = model_number.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("item_name", out JsonElement jvalitem_name)
                                            && jvalitem_name.ValueKind == JsonValueKind.Array
                                            && jvalitem_name.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalitem_name[0].TryGetProperty("value", out JsonElement item_name))
                                            {
                                                amazonCatalogItem.item_name = item_name.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("size", out JsonElement jvalsize)
                                            && jvalsize.ValueKind == JsonValueKind.Array
                                            && jvalsize.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalsize[0].TryGetProperty("value", out JsonElement size))
                                            {
                                                amazonCatalogItem.size = size.GetString();
                                            }
                                        }

                                        if (
                                            jvalattributes.TryGetProperty("style", out JsonElement jvalstyle)
                                            && jvalstyle.ValueKind == JsonValueKind.Array
                                            && jvalstyle.GetArrayLength() > 0
                                            )
                                        {
                                            if (jvalstyle[0].TryGetProperty("value", out JsonElement style))
                                            {
                                                amazonCatalogItem.style = style.GetString();
                                            }
                                        }

                                        #region その他の項目
                                        // Copies every attribute into KeyValue as one string,
                                        // including those already mapped above. An object gives
                                        // its value property. An array gives the value of its
                                        // first object element that has a non-blank one. Anything
                                        // else gives its text, so color
                                        // [{"value":"Red"},{"value":"Blue"}] stores color = Red.
                                        foreach (var pAttribute in jvalattributes.EnumerateObject())
                                        {
                                            // A name already present is skipped, so the first
                                            // value stored for a name wins and Add is never called
                                            // twice with the same key.
                                            if (amazonCatalogItem.KeyValue.ContainsKey(pAttribute.Name)) continue;

                                            if (pAttribute.Value.ValueKind == JsonValueKind.Object)
                                            {
                                                string sValue = "";
                                                foreach (var p in pAttribute.Value.EnumerateObject())
                                                {
                                                    // The property name is compared ignoring case, so
                                                    // Value and VALUE also match.
                                                    if (p.Name.ToLower() == "value".ToLower())
                                                    {
                                                        sValue = p.Value.ToString();
                                                        break;
                                                    }
                                                }
                                                // An object with no value property, or with a blank
                                                // one, adds nothing for that name.
                                                if (!string.IsNullOrWhiteSpace(sValue)) amazonCatalogItem.KeyValue.Add(pAttribute.Name, sValue);
                                            }
                                            else
                                            if (pAttribute.Value.ValueKind == JsonValueKind.Array)
                                            {
                                                // Scanning stops at the first array element that
                                                // yields a non-blank value, and elements that are
                                                // not objects are passed over.
                                                string sValue = "";
                                                foreach (var vArray in pAttribute.Value.EnumerateArray())
                                                {
                                                    if (vArray.ValueKind == JsonValueKind.Object)
                                                    {
                                                        foreach (var p in vArray.EnumerateObject())
                                                        {
                                                            if (p.Name.ToLower() == "value".ToLower())
                                                            {
                                                                sValue = p.Value.ToString();
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sValue)) break;
                                                }
                                                if (!string.IsNullOrWhiteSpace(sValue)) amazonCatalogItem.KeyValue.Add(pAttribute.Name, sValue);
                                            }
                                            else
                                            {
                                                // Scalars are stored through JsonElement.ToString: a
                                                // string gives its unquoted text, a boolean gives
                                                // True or False, a number gives its raw text and
                                                // null gives an empty string.
                                                amazonCatalogItem.KeyValue.Add(pAttribute.Name, pAttribute.Value.ToString());
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion

                                    #region salesRanks
                                    // Sales ranks become the browseClassification list. Each
                                    // displayGroupRanks entry is inserted at the front and each
                                    // classificationRanks entry is appended at the end. So display
                                    // groups A then B with classifications C then D give B, A, C,
                                    // D.
                                    if (jitem.TryGetProperty("salesRanks", out JsonElement jvalsalesRanks)
                                        && jvalsalesRanks.ValueKind == JsonValueKind.Array
                                        && jvalsalesRanks.GetArrayLength() > 0
                                        )
                                    {
                                        foreach (var jsalesRank in jvalsalesRanks.EnumerateArray())
                                        {
                                            if (jsalesRank.TryGetProperty("displayGroupRanks", out JsonElement jvaldisplayGroupRanks)
                                                && jvaldisplayGroupRanks.ValueKind == JsonValueKind.Array
                                                && jvaldisplayGroupRanks.GetArrayLength() > 0
                                                )
                                            {
                                                foreach (var jcategoryRank in jvaldisplayGroupRanks.EnumerateArray())
                                                {
                                                    if (jcategoryRank.TryGetProperty("title", out JsonElement jvaltitle))
                                                    {
                                                        if (jcategoryRank.TryGetProperty("rank", out JsonElement jvalrank))
                                                        {
                                                            // The title must be present or the entry is skipped.
                                                            // A missing rank is stored as 0, and a present one
                                                            // must be an integer for GetInt32.
                                                            amazonCatalogItem.browseClassification.Insert(0, new AmazonBrowseClassification() { title = jvaltitle.GetString(), rank = jvalrank.GetInt32() });
                                                        }
                                                        else
                                                        {
                                                            amazonCatalogItem.browseClassification.Insert(0, new AmazonBrowseClassification() { title = jvaltitle.GetString(), rank = 0 });
                                                        }
                                                    }
                                                }
                                            }

                                            // Classification ranks keep their order by being
                                            // appended after all display-group entries.
                                            if (jsalesRank.TryGetProperty("classificationRanks", out JsonElement jvalclassificationRanks)
                                                && jvalclassificationRanks.ValueKind == JsonValueKind.Array
                                                && jvalclassificationRanks.GetArrayLength() > 0
                                                )
                                            {
                                                foreach (var jcategoryRank in jvalclassificationRanks.EnumerateArray())
                                                {
                                                    if (jcategoryRank.TryGetProperty("title", out JsonElement jvaltitle))
                                                    {
                                                        if (jcategoryRank.TryGetProperty("rank", out JsonElement jvalrank))
                                                        {
                                                            amazonCatalogItem.browseClassification.Add(new AmazonBrowseClassification() { title = jvaltitle.GetString(), rank = jvalrank.GetInt32() });
                                                        }
                                                        else
                                                        {
                                                            amazonCatalogItem.browseClassification.Add(new AmazonBrowseClassification() { title = jvaltitle.GetString(), rank = 0 });
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    #region identifiers
                                    // Identifiers from this section are added to those taken from
                                    // attributes, with the type upper-cased. Each element of the
                                    // outer array holds its own identifiers list, and all of them
                                    // are read.
                                    if (jitem.TryGetProperty("identifiers", out JsonElement jvalidentifiers))
                                    {
                                        if(jvalidentifiers.ValueKind == JsonValueKind.Array
                                            && jvalidentifiers.GetArrayLength() > 0
                                            )
                                        {
                                            foreach (var jMarketplaceAsin in jvalidentifiers.EnumerateArray())
                                            {
                                                if (jMarketplaceAsin.TryGetProperty("identifiers", out JsonElement jvalIdentifier)
                                                    && jvalIdentifier.ValueKind == JsonValueKind.Array
                                                    && jvalIdentifier.GetArrayLength() > 0
                                                    )
                                                {
                                                    foreach (var jIdentifier in jvalIdentifier.EnumerateArray())
                                                    {
                                                        if (jIdentifier.TryGetProperty("identifierType", out JsonElement jvalType)
                                                            && jIdentifier.TryGetProperty("identifier", out JsonElement jvalValue)
                                                            && !string.IsNullOrWhiteSpace(jvalType.GetString())
                                                            && !string.IsNullOrWhiteSpace(jvalValue.GetString())
                                                            )
                                                        {
                                                            amazonCatalogItem.Identifiers.Add(new AmazonIdentifier(jvalType.GetString().ToUpper(), jvalValue.GetString()));
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Second removal of duplicates, over the combined list, by
                                        // type plus value with the first occurrence kept. It runs
                                        // only when the item has an identifiers property.
                                        if (amazonCatalogItem.Identifiers.Count() > 1)
                                        {
                                            amazonCatalogItem.Identifiers = new List<AmazonIdentifier>(amazonCatalogItem.Identifiers.GroupBy(i => i.type + i.value).Select(i => i.First()));
                                        }
                                    }
                                    #endregion

                                    #region images
                                    // Images from every entry are gathered, then reduced to one
                                    // per variant.
                                    if (jitem.TryGetProperty("images", out JsonElement jvalimages))
                                    {
                                        if (jvalimages.ValueKind == JsonValueKind.Array
                                            && jvalimages.GetArrayLength() > 0
                                            )
                                        {
                                            foreach (var jMarketplaceImages in jvalimages.EnumerateArray())
                                            {
                                                if (jMarketplaceImages.TryGetProperty("images", out JsonElement jvalImage)
                                                    && jvalImage.ValueKind == JsonValueKind.Array
                                                    && jvalImage.GetArrayLength() > 0
                                                    )
                                                {
                                                    foreach (var jImages in jvalImage.EnumerateArray())
                                                    {
                                                        // An image is created only when both variant and
                                                        // link exist. Height and width are optional and keep
                                                        // AmazonImage's defaults when absent.
                                                        AmazonImage amazonImage = null;
                                                        if (
                                                            jImages.TryGetProperty("variant", out JsonElement jvalVariant)
                                                            && jImages.TryGetProperty("link", out JsonElement jvalLink)
                                                            )
                                                        {
                                                            amazonImage = new AmazonImage(jvalVariant.GetString(), jvalLink.GetString());
                                                        }

                                                        if (amazonImage != null)
                                                        {
                                                            if (jImages.TryGetProperty("height", out JsonElement jvalheight))
                                                            {
                                                                amazonImage.height = jvalheight.GetInt32();
                                                            }
                                                            if (jImages.TryGetProperty("width", out JsonElement jvalwidth))
                                                            {
                                                                amazonImage.width = jvalwidth.GetInt32();
                                                            }
                                                            amazonCatalogItem.images.Add(amazonImage);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (amazonCatalogItem.images.Count() > 1)
                                        {
                                            // Sorting by height plus width, largest first, makes
                                            // the GroupBy below keep the largest image of each
                                            // variant. For MAIN at 500x500 and 75x75, only the
                                            // 500x500 image remains. Groups come out in order of
                                            // their first element, so the result is sorted by each
                                            // variant's largest image.
                                            amazonCatalogItem.images = new List<AmazonImage>(amazonCatalogItem.images.OrderByDescending(i => i.height + i.width));
                                            amazonCatalogItem.images = new List<AmazonImage>(amazonCatalogItem.images.GroupBy(i => i.variant).Select(i => i.First()));
                                        }

                                    }
                                    #endregion

                                    #region relationships
                                    // Only the first relationships entry and the first
                                    // relationship inside it are read; further entries are
                                    // ignored.
                                    if (jitem.TryGetProperty("relationships", out JsonElement jvalrelationships)
                                        && jvalrelationships.ValueKind == JsonValueKind.Array
                                        && jvalrelationships.GetArrayLength() > 0
                                        )
                                    {
                                        JsonElement jRelationship1 = jvalrelationships[0];
                                        if (jRelationship1.TryGetProperty("relationships", out JsonElement jvalrelationship)
                                            && jvalrelationship.ValueKind == JsonValueKind.Array
                                            && jvalrelationship.GetArrayLength() > 0
                                            )
                                        {
                                            JsonElement jRelationship2 = jvalrelationship[0];

                                            // Parent ASINs, child ASINs and variation theme
                                            // attribute names are appended as strings in array
                                            // order.
                                            if (jRelationship2.TryGetProperty("parentAsins", out JsonElement jvalparentAsins)
                                                && jvalparentAsins.ValueKind == JsonValueKind.Array
                                                && jvalparentAsins.GetArrayLength() > 0
                                                )
                                            {
                                                foreach(var jparentAsin in jvalparentAsins.EnumerateArray())
                                                {
                                                    amazonCatalogItem.relationships.parentAsins.Add(jparentAsin.GetString());
                                                }
                                            }
                                            if (jRelationship2.TryGetProperty("childAsins", out JsonElement jvalchildAsins)
                                                && jvalchildAsins.ValueKind == JsonValueKind.Array
                                                && jvalchildAsins.GetArrayLength() > 0
                                                )
                                            {
                                                foreach (var jchildAsin in jvalchildAsins.EnumerateArray())
                                                {
                                                    amazonCatalogItem.relationships.childAsins.Add(jchildAsin.GetString());
                                                }
                                            }

                                            // variationTheme must be an object containing an
                                            // attributes array, whose names are appended to
                                            // relationships.attributes.
                                            if (jRelationship2.TryGetProperty("variationTheme", out JsonElement jvalvariationTheme)
                                                && jvalvariationTheme.TryGetProperty("attributes", out JsonElement jvalthemeattributes)
                                                && jvalthemeattributes.ValueKind == JsonValueKind.Array
                                                && jvalthemeattributes.GetArrayLength() > 0
                                                )
                                            {
                                                foreach (var jattribute in jvalthemeattributes.EnumerateArray())
                                                {
                                                    amazonCatalogItem.relationships.attributes.Add(jattribute.GetString());
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    #region summaries
                                    // The first summary supplies adultProduct and releaseDate
                                    // directly. It fills the string fields only where attributes
                                    // left them blank, so attribute values take precedence.
                                    if (jitem.TryGetProperty("summaries", out JsonElement jvalsummaries)
                                        && jvalsummaries.ValueKind == JsonValueKind.Array
                                        && jvalsummaries.GetArrayLength() > 0
                                    )
                                    {
                                        if (jvalsummaries[0].TryGetProperty("adultProduct", out JsonElement jvaladultProduct))
                                        {
                                            amazonCatalogItem.adultProduct = jvaladultProduct.GetBoolean();
                                        }

                                        if (jvalsummaries[0].TryGetProperty("releaseDate", out JsonElement jvalreleaseDate))
                                        {
                                            // GetDateTime accepts only an ISO 8601 date string.
                                            amazonCatalogItem.releaseDate = jvalreleaseDate.GetDateTime();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.item_name) && jvalsummaries[0].TryGetProperty("itemName", out JsonElement jvalitemName))
                                        {
                                            amazonCatalogItem.item_name = jvalitemName.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.brand) && jvalsummaries[0].TryGetProperty("brand", out JsonElement jvalbrand))
                                        {
                                            amazonCatalogItem.brand = jvalbrand.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.part_number) && jvalsummaries[0].TryGetProperty("partNumber", out JsonElement jvalpartNumber))
                                        {
                                            amazonCatalogItem.part_number = jvalpartNumber.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.model_number) && jvalsummaries[0].TryGetProperty("modelNumber", out JsonElement jvalmodelNumber))
                                        {
                                            amazonCatalogItem.model_number = jvalmodelNumber.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.manufacturer) && jvalsummaries[0].TryGetProperty("manufacturer", out JsonElement jvalmanufacturer))
                                        {
                                            amazonCatalogItem.manufacturer = jvalmanufacturer.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.color) && jvalsummaries[0].TryGetProperty("color", out JsonElement jvalcolor))
                                        {
                                            amazonCatalogItem.color = jvalcolor.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.size) && jvalsummaries[0].TryGetProperty("size", out JsonElement jvalsize))
                                        {
                                            amazonCatalogItem.size = jvalsize.GetString();
                                        }

                                        if (string.IsNullOrWhiteSpace(amazonCatalogItem.style) && jvalsummaries[0].TryGetProperty("style", out JsonElement jvalstyle))
                                        {
                                            amazonCatalogItem.style = jvalstyle.GetString();
                                        }

                                        // This fallback tests for 0 rather than for blank, so an
                                        // attribute quantity of 0 is also replaced.
                                        if ((amazonCatalogItem.item_package_quantity == 0) && jvalsummaries[0].TryGetProperty("packageQuantity", out JsonElement jvalpackageQuantity))
                                        {
                                            amazonCatalogItem.item_package_quantity = jvalpackageQuantity.GetInt32();
                                        }

                                        // The summary's browseClassification is used only when
                                        // sales ranks produced nothing, and it becomes a single
                                        // entry with rank 0.
                                        if (amazonCatalogItem.browseClassification.Count() == 0 && jvalsummaries[0].TryGetProperty("browseClassification", out JsonElement jvalbrowseClassification) && jvalbrowseClassification.TryGetProperty("displayName", out JsonElement jvaldisplayName))
                                        {
                                            amazonCatalogItem.browseClassification.Add(new AmazonBrowseClassification() { title = jvaldisplayName.GetString(), rank = 0 });
                                        }

                                        #region その他の項目
                                        // Unlike the fields above, every summary object is
                                        // scanned, and its properties go into KeyValue by the same
                                        // rules as attributes. Names already stored from
                                        // attributes or an earlier summary are kept, so an
                                        // itemName from the first summary is not replaced by the
                                        // second.
                                        foreach (var pSummary in jvalsummaries.EnumerateArray())
                                        {
                                            if (pSummary.ValueKind != JsonValueKind.Object)
                                                continue;

                                            foreach (var pValue in pSummary.EnumerateObject())
                                            {
                                                if (amazonCatalogItem.KeyValue.ContainsKey(pValue.Name)) continue;

                                                if (pValue.Value.ValueKind == JsonValueKind.Object)
                                                {
                                                    string sValue = "";
                                                    foreach (var p in pValue.Value.EnumerateObject())
                                                    {
                                                        if (p.Name.ToLower() == "value".ToLower())
                                                        {
                                                            sValue = p.Value.ToString();
                                                            break;
                                                        }
                                                    }
                                                    if(!string.IsNullOrWhiteSpace(sValue))amazonCatalogItem.KeyValue.Add(pValue.Name, sValue);
                                                }
                                                else
                                                if (pValue.Value.ValueKind == JsonValueKind.Array)
                                                {
                                                    string sValue = "";
                                                    foreach (var pArray in pValue.Value.EnumerateArray())
                                                    {
                                                        if (pArray.ValueKind == JsonValueKind.Object)
                                                        {
                                                            foreach (var p in pArray.EnumerateObject())
                                                            {
                                                                if (p.Name.ToLower() == "value".ToLower())
                                                                {
                                                                    sValue = p.Value.ToString();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        if (!string.IsNullOrWhiteSpace(sValue)) break;
                                                    }
                                                    if (!string.IsNullOrWhiteSpace(sValue)) amazonCatalogItem.KeyValue.Add(pValue.Name, sValue);
                                                }
                                                else
                                                {
                                                    // Scalar summary values are stored as text, so a
                                                    // boolean adultProduct becomes True or False.
                                                    amazonCatalogItem.KeyValue.Add(pValue.Name, pValue.Value.ToString());
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion

                                        // Every item that had an asin is added, even when none of
                                        // the sections above were present.
                                        lstAmazonCatalogItem.Add(amazonCatalogItem);
                                }
                            }
                        }
                    }
                }
            }

            // Items appear in page order and, within a page, in the API's order. The same ASIN on
            // two pages yields two entries.
            return lstAmazonCatalogItem;
        }
        #endregion

        #region ItemOffersBatch
        /// <summary>
        /// Sends one batch of offer requests through the offer batch limiter and Request as a POST.
        /// It then adjusts the limiter from the rate header in the same way as searchCatalogItems,
        /// and the tuple is returned unchanged.
        /// </summary>
        public async Task<(bool, int, string, List<Parameter>)> getItemOffersBatch(System.Collections.Specialized.NameValueCollection _params)
        {
            //アクセス制限を回避
            await rlItemOfferBatch;

            // The params hold a single json key, so Request sends its value as the JSON body.
            var response = await Request("/batches/products/pricing/v0/itemOffers", _params, Method.Post);
            if (response.Item4 != null && response.Item4.Count > 0)
            {
                RestSharp.Parameter? pHeaderRateLimitLimit = response.Item4.Where((h) => h.Name == "x-amzn-RateLimit-Limit")?.FirstOrDefault();
                if (pHeaderRateLimitLimit != null)
                {
                    // Same conversion as for catalog search: a header of 0.5 gives 1.5 / 0.5 = 3
                    // s, which replaces the starting 15 s, and the next batch waits that long.
                    var tsNew = 1.5d / clsCommon.StringToDouble(pHeaderRateLimitLimit.Value.ToString());
                    if (tsNew != tsItemOfferBatchValue)
                    {
                        rlItemOfferBatch = RateLimiter.TimeLimiter.GetFromMaxCountByInterval(1, TimeSpan.FromSeconds(tsNew));

                        await Task.Delay((int)(tsNew * 1000));

                        tsItemOfferBatchValue = tsNew;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Single-ASIN shortcut over the list overload, passing the cancellation token through.
        /// </summary>
        public async Task<List<AmazonItemOffers>> GetItemOfferFromASIN(string _asin, string _itemcondition = "New", Action<int>? _progress = null, CancellationToken _ct = default)
            => await GetItemOfferFromASIN(new List<string>() { _asin }, _itemcondition, _progress, _ct);
        /// <summary>
        /// Fetches offers for many ASINs with one batch request per group from Chunks(20), each
        /// batch waiting on the offer limiter. _itemcondition goes into every sub-request, and
        /// offer counts are later matched against the condition the payload reports. Progress
        /// counts ASINs sent, and cancellation is checked after each whole batch.
        /// </summary>
        public async Task<List<AmazonItemOffers>> GetItemOfferFromASIN(List<string> _asins, string _itemcondition = "New", Action<int>? _progress = null, CancellationToken _ct = default)
        {
            List<AmazonItemOffers> lstAmazonItemOffer = new List<AmazonItemOffers>();
            int iCount = 0;

            foreach (var lstAsin in _asins.Chunks(20))
            {
                // リクエストを作成
                JsonArray jarrayRequests = new JsonArray();
                foreach (var sAsin in lstAsin)
                {
                    // One sub-request per ASIN, addressed by its URI path and carrying its own
                    // marketplace and condition.
                    jarrayRequests.Add(new JsonObject()
                    {
                        { "uri", $"/products/pricing/v0/items/{sAsin}/offers" },
                        { "method", "GET" },
                        { "MarketplaceId", MarketplaceId },
                        { "ItemCondition", _itemcondition },
                    });
                }

                // リクエストのJson文字列化
                string sJson = JsonSerializer.Serialize(new JsonObject() { { "requests", jarrayRequests } });

                // The serialized body, shaped like
                // {"requests":[{"uri":"/products/pricing/v0/items/<ASIN>/offers","method":"GET",...}]},
                // travels under the key json. Request recognises that key ignoring case and sends
                // the value as the raw body.
                System.Collections.Specialized.NameValueCollection _params = new()
                {
                    { "json", sJson }
                };

                // Results are appended in response order. An ASIN whose sub-response has no
                // payload ASIN is simply absent.
                lstAmazonItemOffer.AddRange(await CallGetItemOffersBatch(_params));

                iCount += lstAsin.Count();
                if (_progress != null) _progress(iCount);
                if (_ct.IsCancellationRequested) break;
            }

            return lstAmazonItemOffer;
        }

        /// <summary>
        /// Sends one batch and parses its responses array into one AmazonItemOffers per
        /// sub-response that carries body.payload.ASIN. A body that fails to parse, or a
        /// non-success status below 400, yields an empty list.
        /// </summary>
        async Task<List<AmazonItemOffers>> CallGetItemOffersBatch(System.Collections.Specialized.NameValueCollection _param)
        {
            List<AmazonItemOffers> lstAmazonItemOffer = new List<AmazonItemOffers>();

            var response = await getItemOffersBatch(_param);
            if (response.Item1)
            {
                JsonDocument? jdoc = null;
                try { jdoc = JsonDocument.Parse(response.Item3); } catch { }
                if (jdoc != null)
                {
                    var jroot = jdoc.RootElement;

                    // A responses property that is missing, not an array or empty gives an empty
                    // list.
                    if (jroot.TryGetProperty("responses", out JsonElement jvalresponses)
                        && jvalresponses.ValueKind == JsonValueKind.Array
                        && jvalresponses.GetArrayLength() > 0
                        )
                    {
                        foreach (var jresponse in jvalresponses.EnumerateArray())
                        {
                            // Sub-responses are independent. One that lacks a payload or ASIN is
                            // skipped while the rest are still parsed.
                            if (jresponse.TryGetProperty("body", out JsonElement jvalbody)
                                && jvalbody.TryGetProperty("payload", out JsonElement jvalpayload)
                                && jvalpayload.TryGetProperty("ASIN", out JsonElement jvalasin)
                            )
                            {
                                // JSON keeps the whole payload's text, and the ASIN is upper-cased
                                // as for catalog items.
                                AmazonItemOffers amazonItemOffer = new AmazonItemOffers() { JSON = jvalpayload.ToString(), ASIN = jvalasin.GetString().ToUpper() };

                                if (jvalpayload.TryGetProperty("ItemCondition", out JsonElement jvalItemCondition))
                                {
                                    amazonItemOffer.ItemCondition = jvalItemCondition.GetString();
                                }

                                if (jvalpayload.TryGetProperty("Summary", out JsonElement jvalsummary))
                                {
                                    // Offer counts are summed only when ItemCondition is known,
                                    // over every NumberOfOffers entry whose condition equals it
                                    // ignoring case. For New with entries new 2, new 3 and used 4,
                                    // the sum added to OfferCount is 5.
                                    if (!string.IsNullOrWhiteSpace(amazonItemOffer.ItemCondition)
                                        && jvalsummary.TryGetProperty("NumberOfOffers", out JsonElement jvalNumberOfOffers)
                                        && jvalNumberOfOffers.ValueKind == JsonValueKind.Array
                                        && jvalNumberOfOffers.GetArrayLength() > 0
                                        )
                                    {
                                        foreach(var jNumberOfOffer in jvalNumberOfOffers.EnumerateArray())
                                        {
                                            if (jNumberOfOffer.TryGetProperty("condition", out JsonElement jvalCondition)
                                                && jNumberOfOffer.TryGetProperty("OfferCount", out JsonElement jvalOfferCount)
                                                && (amazonItemOffer.ItemCondition.ToUpper() == jvalCondition.GetString().ToUpper())
                                                )
                                            {
                                                amazonItemOffer.OfferCount += jvalOfferCount.GetInt32();
                                            }
                                        }
                                    }

                                    // The summary ListPrice gives only Amount; no currency is
                                    // read.
                                    if (jvalsummary.TryGetProperty("ListPrice", out JsonElement jvallistPrice)
                                        && jvallistPrice.TryGetProperty("Amount", out JsonElement jvalAmount)
                                        )
                                    {
                                        amazonItemOffer.ListPrice = jvalAmount.GetDecimal();
                                    }
                                }

                                // Each offer with a SellerId becomes an AmazonItemOffer. Every
                                // other property is optional and keeps the object's default when
                                // absent.
                                if (jvalpayload.TryGetProperty("Offers", out JsonElement jvaloffers)
                                    && jvaloffers.ValueKind == JsonValueKind.Array
                                    && jvaloffers.GetArrayLength() > 0
                                    )
                                {
                                    foreach (var joffer in jvaloffers.EnumerateArray())
                                    {
                                        if (joffer.TryGetProperty("SellerId", out JsonElement jvalSellerId))
                                        {
                                            AmazonItemOffer aoffer = new AmazonItemOffer(jvalSellerId.GetString());

                                            if (joffer.TryGetProperty("ListingPrice", out JsonElement jvallistingPrice)
                                                && jvallistingPrice.TryGetProperty("Amount", out JsonElement jvalAmount)
                                                )
                                            {
                                                aoffer.ListingPrice = jvalAmount.GetDecimal();
                                            }

                                            // Shipping and PointsNumber are read as decimals
                                            // separately from ListingPrice, and no total is
                                            // computed.
                                            if (joffer.TryGetProperty("Shipping", out JsonElement jvalShipping)
                                                && jvalShipping.TryGetProperty("Amount", out JsonElement jvalShippig)
                                                )
                                            {
                                                aoffer.Shipping = jvalShippig.GetDecimal();
                                            }

                                            if (joffer.TryGetProperty("Points", out JsonElement jvalPoints)
                                                && jvalPoints.TryGetProperty("PointsNumber", out JsonElement jvalPointsNumber)
                                                )
                                            {
                                                aoffer.PointsNumber = jvalPointsNumber.GetDecimal();
                                            }

                                            // The ShippingTime fields are read independently.
                                            // availableDate goes through GetDateTime, which
                                            // accepts only ISO 8601 text.
                                            if (joffer.TryGetProperty("ShippingTime", out JsonElement jvalShippingTime))
                                            {
                                                if (jvalShippingTime.TryGetProperty("maximumHours", out JsonElement jvalmaximumHours))
                                                    aoffer.ShippingTime.maximumHours = jvalmaximumHours.GetInt32();
                                                if (jvalShippingTime.TryGetProperty("minimumHours", out JsonElement jvalminimumHours))
                                                    aoffer.ShippingTime.minimumHours = jvalminimumHours.GetInt32();
                                                if (jvalShippingTime.TryGetProperty("availableDate", out JsonElement jvalavailableDate))
                                                    aoffer.ShippingTime.availableDate = jvalavailableDate.GetDateTime();
                                                if (jvalShippingTime.TryGetProperty("availabilityType", out JsonElement jvalavailabilityType))
                                                    aoffer.ShippingTime.availabilityType = jvalavailabilityType.GetString();
                                            }

                                            if (joffer.TryGetProperty("ShipsFrom", out JsonElement jvalShipsFrom)
                                                && jvalShipsFrom.TryGetProperty("Country", out JsonElement jvalCountry)
                                                )
                                            {
                                                aoffer.ShipsFrom = jvalCountry.GetString();
                                            }

                                            if (joffer.TryGetProperty("SubCondition", out JsonElement jvalSubCondition))
                                            {
                                                aoffer.SubCondition = jvalSubCondition.GetString();
                                            }

                                            if (joffer.TryGetProperty("ConditionNotes", out JsonElement jvalConditionNotes))
                                            {
                                                aoffer.ConditionNotes = jvalConditionNotes.GetString();
                                            }

                                            // IsPrime is nested inside PrimeInformation, while
                                            // IsFulfilledByAmazon sits directly on the offer.
                                            if (joffer.TryGetProperty("PrimeInformation", out JsonElement jvalPrimeInformation)
                                                && jvalPrimeInformation.TryGetProperty("IsPrime", out JsonElement jvalIsPrime))
                                            {
                                                aoffer.IsPrime = jvalIsPrime.GetBoolean();
                                            }

                                            if (joffer.TryGetProperty("IsFulfilledByAmazon", out JsonElement jvalIsFulfilledByAmazon))
                                            {
                                                aoffer.IsFulfilledByAmazon = jvalIsFulfilledByAmazon.GetBoolean();
                                            }

                                            // FeedbackCount and the positive rating are each
                                            // optional inside SellerFeedbackRating.
                                            if (joffer.TryGetProperty("SellerFeedbackRating", out JsonElement jvalSellerFeedbackRating))
                                            {
                                                if (jvalSellerFeedbackRating.TryGetProperty("FeedbackCount", out JsonElement jvalFeedbackCount))
                                                {
                                                    aoffer.FeedbackCount = jvalFeedbackCount.GetInt32();
                                                }
                                                if (jvalSellerFeedbackRating.TryGetProperty("SellerPositiveFeedbackRating", out JsonElement jvalSellerPositiveFeedbackRating))
                                                {
                                                    aoffer.SellerPositiveFeedbackRating = jvalSellerPositiveFeedbackRating.GetDecimal();
                                                }
                                            }

                                            amazonItemOffer.Offers.Add(aoffer);
                                        }
                                    }
                                }

                                // A payload with an ASIN is added even when it has no offers or
                                // summary.
                                lstAmazonItemOffer.Add(amazonItemOffer);
                            }
                        }
                    }
                }
            }

            return lstAmazonItemOffer;
        }
        #endregion


        /// <summary>
        /// Light credential check: one keyword search that asks only for summaries and one item per
        /// page. Returns the success flag and status from searchCatalogItems. A token or API status
        /// of 400 or more throws SellingPartnerException instead of returning false. It waits on
        /// the catalog search limiter and may adjust it like any other search.
        /// </summary>
        public async Task<(bool, int)> Check()
        {
            var _params = new System.Collections.Specialized.NameValueCollection()
            {
                { "keywords", "amazon" },
                { "includedData", "summaries" },
                { "pageSize", "1" }

            };

            // The collection is fresh on each call, so the marketplaceIds key that
            // searchCatalogItems adds does not persist between checks.
            var result = await searchCatalogItems(_params);

            return (result.Item1, result.Item2);
        }
    }
}
