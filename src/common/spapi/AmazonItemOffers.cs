/*
 * Data classes for the offers on one ASIN: JSON text, condition, offer count and list price, then
 * per offer the seller, prices, points, shipping window, fulfilment flags and seller feedback.
 * Strings and lists start non-null except SellerId, which the constructor sets, and all amounts
 * are decimal starting at 0.
 */
using System;
using System.Collections.Generic;

namespace common.spapi
{
    /// <summary>
    /// ASINごとの出品情報
    /// </summary>
    public class AmazonItemOffers
    {
        public string JSON { get; set; } = "";
        public string ASIN { get; set; } = "";
        public string ItemCondition { get; set; } = "";
        /// <summary>
        /// Stored separately; nothing here keeps it in step with Offers.Count.
        /// </summary>
        public int OfferCount { get; set; } = 0;
        public decimal ListPrice { get; set; } = 0m;
        public List<AmazonItemOffer> Offers { get; set; } = new List<AmazonItemOffer>();
    }

    /// <summary>
    /// 出品
    /// </summary>
    public class AmazonItemOffer
    {
        public string SellerId { get; set; }
        public decimal ListingPrice { get; set; } = 0m;
        public decimal Shipping { get; set; } = 0m;
        public decimal PointsNumber { get; set; } = 0m;
        public AmazonShippingTime ShippingTime { get; set; } = new AmazonShippingTime();
        public string ShipsFrom { get; set; } = "";
        public string SubCondition { get; set; } = "";
        public string ConditionNotes { get; set; } = "";
        public bool IsPrime { get; set; } = false;
        public bool IsFulfilledByAmazon { get; set; } = false;
        public int FeedbackCount { get; set; } = 0;
        public decimal SellerPositiveFeedbackRating { get; set; } = 0m;

        /// <summary>
        /// SellerId is the only value required up front; everything else keeps its default until
        /// set.
        /// </summary>
        public AmazonItemOffer(string _sellerid)
        {
            SellerId = _sellerid;
        }
    }

    /// <summary>
    /// 発送までの時間
    /// </summary>
    public class AmazonShippingTime
    {
        public int maximumHours { get; set; } = 0;
        public int minimumHours { get; set; } = 0;
        /// <summary>
        /// DateTime.MinValue stands in when no date is set.
        /// </summary>
        public DateTime availableDate { get; set; } = DateTime.MinValue;
        public string availabilityType { get; set; } = "";
    }
}
