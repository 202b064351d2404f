/*
 * Plays a click sound through the game's AudioModule when the Button on this object is clicked.
 * The listener is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour
{ 
    Button btn;
    public EButtonType ButtonType;
    void Awake()
    {
        btn = GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(ClickSound);
    }

    void OnDestroy()
    {
        if (btn != null)
            btn.onClick.RemoveListener(ClickSound);
    }

    void ClickSound()
    {
        var audioModule = ZalvaNor.Game.Game.Instance.GetModule<AudioModule>();
        // Normal and Close both play audio 2001; any other EButtonType value plays nothing.
        switch (ButtonType)
        {
            case EButtonType.Normal:
                audioModule.PlaySound(2001);
                break;
            case EButtonType.Close:
                audioModule.PlaySound(2001);
                break;
        }
    }
}
