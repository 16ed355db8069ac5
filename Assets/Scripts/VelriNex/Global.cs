namespace VelriNex
{
    /// <summary>
    /// アプリケーション内のみで使うような使用にする
    /// Framework側から触る場合に使う
    /// </summary>
    public static class Global
    {
        public static bool isBackInterstitial = false;
    }


}
