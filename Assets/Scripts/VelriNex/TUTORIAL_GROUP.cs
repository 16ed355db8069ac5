namespace VelriNex
{
    // チュートリアルの種類(App.isTutorialの添字)
    public enum TUTORIAL_GROUP
    {
        FIRST = 0,  // 初回
        SHOP,       // ショップ
        HISTORY,    // ヒストリー
        SHARE,      // シェア
    }
}
