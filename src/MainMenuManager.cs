/*
 * Answers the main menu's buttons. The Set methods store the chosen gamemode and map on
 * GameManager, where they outlast the scene change that GotoGame starts. Screens are swapped
 * through OpenSubmenu, which closes the open screen before opening the next one.
 */
using UnityEngine;

/// <summary>
/// Handles the screens of the main menu and the choice of map and gamemode
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector to the screen shown first, so that OpenSubmenu can close it; if it is
    /// left empty, the first call only opens.
    /// </summary>
    [SerializeField]
    private Submenu _openSubmenu;

    [SerializeField]
    private Submenu _customNightScreen;

    private GameManager _gameManager;
    private AudioManager _audioManager;

    private void Awake()
    {
        _gameManager = GameManager.Instance;
        _audioManager = AudioManager.Instance;
    }

    public void SetClassic() { _gameManager.Gamemode = Gamemode.Classic; }
    public void SetFun() { _gameManager.Gamemode = Gamemode.Fun; }
    public void SetRush() { _gameManager.Gamemode = Gamemode.Rush; }
    public void SetNightmare() { _gameManager.Gamemode = Gamemode.Nightmare; }
    public void SetCustom() { _gameManager.Gamemode = Gamemode.Custom; }

    public void SetParty() { _gameManager.Map = Map.PartyRoom; }
    public void SetFright() { _gameManager.Map = Map.Fright; }
    public void SetBedroom() { _gameManager.Map = Map.Bedroom; }
    public void SetHallway() { _gameManager.Map = Map.Hallway; }
    public void SetScooping() { _gameManager.Map = Map.Scooping; }

    public void GotoGame()
    {
        // SceneLoader ignores the call while a load is running, so a double click doesn't start a
        // second load.
        SceneLoader.Instance.LoadScene(Scenes.Game);
    }

    public void OpenSubmenu(Submenu submenu)
    {
        if (_openSubmenu != null)
        {
            _openSubmenu.Close();
        }

        _openSubmenu = submenu;
        submenu.Open();
    }

    public void GotoCustomNightScreen()
    {
        OpenSubmenu(_customNightScreen);
    }

    public void PlaySound(string sound)
    {
        _audioManager.PlaySFX(sound);
    }
}
