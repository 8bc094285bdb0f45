using System;

namespace common
{
    /// <summary>
    /// 処理の中止（メッセージ表示済み、または利用者が取り消し）
    /// </summary>
    public class CancelException : Exception
    {
    }
}
