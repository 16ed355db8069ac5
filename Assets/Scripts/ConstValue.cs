//ゲームの定数
public static class ConstValue {

	//charaNum/itemNumの鍵がかかっている値(-1)、その下(-2)は未知
	public const int COST_NONE = -1;

	//フロア表のチャレンジモードの列
	public const int S_MODE = 5;
}
