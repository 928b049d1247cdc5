/// <summary>
/// Marks the character drawing components (UI_Chr, UI_Player).
/// </summary>
public interface ICharacterUI
{
}
