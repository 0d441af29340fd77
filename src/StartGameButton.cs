/*
 * A Button subclass that switches from the menu to gameplay on press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartGameButton : Button 
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        GameController.instance.UI.MenuToGameplay();
    }
}
