/*
 * Plain data classes for one catalog product as the program holds it. They carry JSON text beside
 * the parsed fields, the item and package measurements, lists of identifiers, images and browse
 * ranks, variation links, and a name-to-value map for remaining attributes. Every string and list
 * except AmazonIdentifier's and AmazonImage's constructor-set fields starts non-null, so readers
 * need no null checks. Numbers start at 0 and the release date at DateTime.MinValue, so these
 * types alone cannot tell a zero from a missing value.
 */
using System;
using System.Collections.Generic;

namespace common.spapi
{
    /// <summary>
    /// カタログの商品（重量はkg、寸法はcm）
    /// </summary>
    public class AmazonCatalogItem
    {
        /// <summary>
        /// Kept as text; nothing in these classes parses or checks it against the other fields.
        /// </summary>
        public string JSON { get; set; } = "";
        public string ASIN { get; set; } = "";
        public string item_name { get; set; } = "";
        public string product_description { get; set; } = "";
        public List<string> bullet_point { get; set; } = new List<string>();
        public string color { get; set; } = "";
        public string size { get; set; } = "";
        public string style { get; set; } = "";
        /// <summary>
        /// Stays 0 unless set, like every number in this class.
        /// </summary>
        public int item_package_quantity { get; set; } = 0;
        public decimal item_height { get; set; } = 0m;
        public decimal item_length { get; set; } = 0m;
        public decimal item_width { get; set; } = 0m;
        public decimal item_weight { get; set; } = 0m;
        public decimal package_height { get; set; } = 0m;
        public decimal package_length { get; set; } = 0m;
        public decimal package_width { get; set; } = 0m;
        public decimal package_weight { get; set; } = 0m;
        public string model_name { get; set; } = "";
        public string model_number { get; set; } = "";
        public string part_number { get; set; } = "";
        public string brand { get; set; } = "";
        public string manufacturer { get; set; } = "";
        public decimal list_price { get; set; } = 0m;
        public bool adultProduct { get; set; } = false;
        /// <summary>
        /// An item without a date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime releaseDate { get; set; } = DateTime.MinValue;
        public List<string> included_components { get; set; } = new List<string>();
        public List<AmazonIdentifier> Identifiers { get; set; } = new List<AmazonIdentifier>();
        public List<AmazonBrowseClassification> browseClassification { get; set; } = new List<AmazonBrowseClassification>();
        public List<AmazonImage> images { get; set; } = new List<AmazonImage>();
        public AmazonRelationships relationships { get; set; } = new AmazonRelationships();
        /// <summary>
        /// その他の項目（属性名、値）
        /// </summary>
        public Dictionary<string, string> KeyValue { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// 商品コード（EAN、JAN、UPC 等）
    /// </summary>
    public class AmazonIdentifier
    {
        public string type { get; set; }
        public string value { get; set; }

        /// <summary>
        /// No defaults here: type and value are exactly what the constructor receives, null
        /// included.
        /// </summary>
        public AmazonIdentifier(string _type, string _value)
        {
            type = _type;
            value = _value;
        }
    }

    /// <summary>
    /// 商品画像
    /// </summary>
    public class AmazonImage
    {
        public string variant { get; set; }
        public string link { get; set; }
        public int height { get; set; } = 0;
        public int width { get; set; } = 0;

        /// <summary>
        /// Height and width stay 0 unless set after construction.
        /// </summary>
        public AmazonImage(string _variant, string _link)
        {
            variant = _variant;
            link = _link;
        }
    }

    /// <summary>
    /// カテゴリーとランキング
    /// </summary>
    public class AmazonBrowseClassification
    {
        public string title { get; set; } = "";
        /// <summary>
        /// A default of 0 means an entry without a rank is indistinguishable from rank 0.
        /// </summary>
        public int rank { get; set; } = 0;
    }

    /// <summary>
    /// バリエーション（親ASIN、子ASIN、バリエーション属性）
    /// </summary>
    public class AmazonRelationships
    {
        /// <summary>
        /// All three lists start empty, so an item with no variations keeps them empty rather than
        /// null.
        /// </summary>
        public List<string> parentAsins { get; set; } = new List<string>();
        public List<string> childAsins { get; set; } = new List<string>();
        public List<string> attributes { get; set; } = new List<string>();
    }
}
