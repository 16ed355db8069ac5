/*
 * Polls every frame until ManagerManager reports all managers initialized, then loads the Title
 * scene.
 */
using UnityEngine;

/// <summary>
/// TitleをLoadする処理が長いので
/// Startへ移動させるクラス
/// </summary>
public class StartBehaviour : MonoBehaviour {
    void Update() {
        if (ManagerManager.instance.isInitedAllManager) {
            Application.LoadLevel("Title");
        }
    }
}
