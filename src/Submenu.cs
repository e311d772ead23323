using UnityEngine;

/// <summary>
/// A screen of the main menu
/// </summary>
public class Submenu : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
