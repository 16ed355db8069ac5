/*
 * Drives the special-attack gauge button. Each frame it sets the Image fill from App.spAttackTimer
 * against App.spAttackMax, makes the Button interactable and runs a flash cycle once the timer
 * reaches zero, and reloads the gauge sprite whenever App.spAttackID changes. image and effect are
 * both fetched from the same Image component, so the fill and the flash colour act on one Image,
 * while the child SpriteRenderer shares the sprite and the flash alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class EffectGage : MonoBehaviour
{
    int id = 1;
    private Image image;
    private Image effect;
    private Button button;
    private SpriteRenderer chlidSR;
    private bool isTouchAble;

    private float flashTimer;
    private int flashAnimCnt;

	// Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();
        chlidSR = transform.GetComponentInChildren<SpriteRenderer>();
        button = GetComponent<Button>();
        effect = GetComponent<Image>();
        id = App.spAttackID;
        flashTimer = 0.0f;
        flashAnimCnt = 0;

        UpdateEffectGageSprite();
    }

    // Update is called once per frame
    void Update()
    {
        // While the menu is open the gauge freezes, including its fill and interactability.
        if (App.isMenuOpen) return;
        if (isTouchAble)
        {
            FlashAnim();
        }

        // The fill grows as the timer counts down; e.g. a timer of 30 against a max of 120 gives
        // 0.75.
        effect.fillAmount = 1.0f - (App.spAttackTimer / App.spAttackMax);
        if (App.spAttackTimer <= 0.0f)
        {
            isTouchAble = true;
            button.interactable = true;
        }
        else
        {
            isTouchAble = false;
            button.interactable = false;
            // Hides the child sprite while the gauge is still charging.
            chlidSR.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

        if (id != App.spAttackID)
        {
            id = App.spAttackID;
            UpdateEffectGageSprite();
        }
    }

    /// <summary>
    /// ゲージが満タンの際に色が明滅する処理
    /// </summary>
	void FlashAnim()
    {
        flashTimer += Time.deltaTime;
        // Each step waits just over 0.05 s of accumulated frame time, and a full cycle is three
        // steps.
        if (flashTimer > 0.05f)
        {
            flashTimer = 0.0f;
            switch (flashAnimCnt)
            {
                case 0:
                    image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    chlidSR.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    flashAnimCnt++;
                    break;
                case 1:
                    image.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
                    chlidSR.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
                    flashAnimCnt++;
                    break;
                case 2:
                    // Step 2 changes no colour, so the faint alpha is held for an extra interval
                    // before the cycle returns to full.
                    flashAnimCnt = 0;
                    break;
            }
        }
    }
    /// <summary>
    /// ゲージの画像を更新
    /// </summary>
    void UpdateEffectGageSprite()
    {
        // id is formatted to two digits; e.g. 3 loads Image/UI/bt_effect03 from Resources, and the
        // same sprite goes to the Image and the child renderer.
        Sprite newImage = Resources.Load<Sprite>(string.Format("Image/UI/bt_effect{0:D2}", id));
        image.sprite = newImage;
        chlidSR.sprite = newImage;
    }
}
