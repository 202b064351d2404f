/// <summary>
/// What a button is, for its click sound (ButtonSound). Stored in prefabs: the values must not change.
/// </summary>
public enum EButtonType
{
    Normal = 0,
    Close = 1,
    None = 2,
}
