/*
 * Calls clsSellingPartner directly, for requests the form itself does not exercise. Api builds a
 * client with a fixed client id, client secret and access key; the secret key and refresh token
 * can be overridden so a test can cause each kind of refusal. The tests check the parsed catalog
 * and offer results, or the HTTP status carried in SellingPartnerException.Message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using common.spapi;
using Xunit;

namespace amazonproduct.Tests
{
    /// <summary>
    /// 画面が使わない clsSellingPartner の呼び出し（スタンドインのAPIに対して）
    /// </summary>
    public class SellingPartnerTests
    {
        internal static clsSellingPartner Api(string _secretkey = "standinSecretAccessKey0000000000000001", string _refreshtoken = "Atzr|standin-refresh-token-0001")
            => new clsSellingPartner("amzn1.application-oa2-client.standin0001", "standin-client-secret-0001", "AKIASTANDIN00000001", _secretkey, _refreshtoken);

        [Fact]
        public async Task AccessTokenAndCheck_RefusedKeysThrowTheStatus()
        {
            var api = Api();
            // getAccessToken returns a tuple whose first item reports success, and it leaves the
            // token on access_token.
            var token = await api.getAccessToken();
            Assert.True(token.Item1);
            Assert.StartsWith("Atza|", api.access_token);
            Assert.Equal((true, 200), await api.Check());

            // リフレッシュトークン違いは400 (invalid_grant)、署名の鍵違いは403
            Assert.Equal("400", (await Assert.ThrowsAsync<SellingPartnerException>(() => Api(_refreshtoken: "Atzr|wrong").getAccessToken())).Message);
            Assert.Equal("403", (await Assert.ThrowsAsync<SellingPartnerException>(() => Api(_secretkey: "wrong").Check())).Message);
        }

        [Fact]
        public async Task GetCatalogItemFromEAN_FindsTheItem()
        {
            // Looking up one EAN returns a list, which here must hold exactly one item.
            var items = await Api().GetCatalogItemFromEAN("4512345678907");

            var item = Assert.Single(items);
            Assert.Equal("B0STAND001", item.ASIN);
            // 属性と identifiers の商品コードは重複を除いてまとめる
            Assert.Equal(new[] { "4901234567894", "0012345678905", "4512345678907" }, item.Identifiers.Select(i => i.value));
            // 画像はバリエーションごとに最大のもの
            Assert.Equal(new[] { "MAIN:1000", "PT01:500" }, item.images.Select(i => i.variant + ":" + i.height));
            Assert.Equal(new[] { "B0STAND002" }, item.relationships.parentAsins);
            Assert.Equal(new[] { "本体", "取扱説明書" }, item.included_components);
            // list_price is a decimal, so 2980 compares exactly.
            Assert.Equal(2980m, item.list_price);
        }

        [Fact]
        public async Task GetItemOfferFromASIN_ParsesOffersAndSkipsUnknownAsins()
        {
            // The unknown ASIN sits between two known ones, so the result must keep request order
            // and simply leave it out.
            var offers = await Api().GetItemOfferFromASIN(new List<string>() { "B0STAND001", "B0NOTEXIST", "B0STAND003" });

            Assert.Equal(new[] { "B0STAND001", "B0STAND003" }, offers.Select(o => o.ASIN));
            var offer = offers[0];
            // 条件(New)の出品数だけを合計する
            Assert.Equal(3, offer.OfferCount);
            Assert.Equal(2980m, offer.ListPrice);
            // SellerId のない出品は除く
            Assert.Equal(new[] { "A1STANDINSELLER1", "A1STANDINSELLER2" }, offer.Offers.Select(o => o.SellerId));
            Assert.True(offer.Offers[0].IsPrime);
            Assert.Equal(24, offer.Offers[0].ShippingTime.maximumHours);
            // The second offer's landed cost is listing price plus shipping: 2300 + 350 = 2650.
            Assert.Equal(2300m + 350m, offer.Offers[1].ListingPrice + offer.Offers[1].Shipping);
        }
    }
}
