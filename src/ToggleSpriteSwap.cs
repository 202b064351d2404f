/*
 * Shows one of two transforms according to an on/off state and flips that state on each click of
 * the required Button. Only clicks raise onValueChanged; Initialize and the IsOn setter update the
 * visuals silently.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode too, where Awake can run before onTrans and offTrans are assigned.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class ToggleSpriteSwap : MonoBehaviour
{
	[SerializeField]
	private bool isOn = true;

	[SerializeField]
	private Button btnToggle;

	[SerializeField]
	private Transform onTrans;

	[SerializeField]
	private Transform offTrans;

	private Button button;

	public bool IsOn
	{
		get
		{
			return isOn;
		}
		set
		{
			isOn = value;
			UpdateValue();
		}
	}

	public event Action<bool> onValueChanged;

	private void Awake()
	{
		if (onTrans && offTrans)
		{
			UpdateValue();
		}
    }

	public void Initialize(bool value)
	{
		isOn = value;
		UpdateValue();
	}

    private void Start()
    {
        button = GetComponent<Button>();
        // The Button's own visual transition is switched off, so only the two transforms change
        // what the player sees.
        button.transition = Selectable.Transition.None;
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
		isOn = !isOn;
        UpdateValue();
        onValueChanged?.Invoke(this.isOn);
	}


    private void UpdateValue()
    {
		onTrans.gameObject.SetActive(isOn);
		offTrans.gameObject.SetActive(!isOn);
	}
}
