using System;

namespace common.spapi
{
    /// <summary>
    /// Selling Partner API のエラー。Message はHTTPステータスコード
    /// </summary>
    public class SellingPartnerException : Exception
    {
        public SellingPartnerException(string _message) : base(_message)
        {
        }
    }
}
