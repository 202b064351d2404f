/*
 * Plays a click sound through the game's AudioModule whenever the Button on this object is
 * clicked. The sound ID is an inspector field, 3003 unless changed.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

[RequireComponent(typeof(Button))]
public class ButtonNormal : MonoBehaviour
{
    public int playId = 3003;
    Button btn;

    void Awake()
    {
        btn = GetComponent<Button>();
        if (btn != null)
            btn.onClick.AddListener(ClickSound);
    }

    void ClickSound()
    {
        ZalvaNor.Game.Game.Instance.GetModule<AudioModule>().PlaySound(playId);
    }

    void OnDestroy()
    {
        if (btn != null)
            btn.onClick.RemoveListener(ClickSound);
    }
}
