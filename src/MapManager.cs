/*
 * Activates the map object whose Type matches GameManager.Map and hides the others. The selected
 * map's path start nodes and placement zones are then passed to EnemyManager and TowerManager.
 */
using UnityEngine;

public class MapManager : MonoBehaviour
{
    [SerializeField] private MapStructure[] _maps;
    private MapStructure _curMap;

    private GameManager _gameManager;
    private EnemyManager _enemyManager;
    private TowerManager _towerManager;

    private void Awake()
    {
        _gameManager = GameManager.Instance;

        // All maps are hidden first, so only the selected one stays active; if several maps share
        // the type, the last one becomes _curMap.
        foreach (MapStructure map in _maps)
        {
            map.MapObject.SetActive(false);
        }

        foreach (MapStructure map in _maps)
        {
            if (map.Type == _gameManager.Map)
            {
                map.MapObject.SetActive(true);
                _curMap = map;
            }
        }

        _enemyManager = GameObject.FindObjectOfType<EnemyManager>();
        _towerManager = GameObject.FindObjectOfType<TowerManager>();

        _enemyManager.StartingPathNodes = _curMap.startingPathNodes;
        _towerManager.NoPlacementZone = _curMap.NoPlacementZone;
        _towerManager.TablePlacementZone = _curMap.TablePlacementZone;
    }
}
