/*
 * Holds one public Text reference, assignable in the Inspector, for a score display.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayUIController : MonoBehaviour
{
    public Text scoreField;
}
