/// <summary>
/// Forwards clicks on "choice_" objects to scene_Story.ChoiceFunction, with the number taken after
/// the first underscore ("choice_2" gives 2).
/// </summary>
public class Scene_storyClickEvent : EventManager
{
    public Scene_story scene_Story;

    public override void OnClick(UnityEngine.GameObject gui)
    {
        if (gui.name.Contains("choice_"))
        {
            int choiceNo = int.Parse(gui.name.Split('_')[1]);
            scene_Story.ChoiceFunction(gui, choiceNo);
        }
    }
}
