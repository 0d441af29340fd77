using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A button that plays the button sound before its click listeners run.
/// </summary>
public class CustomButtonScript : Button
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        GameController.instance.soundController.Play(SoundController.Sounds.BUTTON);
        base.OnPointerClick(eventData);
    }
}
