/*
 * A trap that follows the cursor until it is placed, then damages enemies that touch it and wears
 * out. Init resets the hat's state and starts Place. Each frame, Place moves the hat under the
 * cursor and tints the ghost white or red depending on whether it overlaps the no-placement zone
 * or towers. A left click reports the hat to the holder, while a middle click or Escape asks the
 * holder to cancel. After placement, each enemy that enters costs one health and changes the
 * sprite, and the hat is destroyed at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PartyHats : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _ghost;
    [SerializeField] private Sprite[] _levels;

    private int _health = 5;
    private int _damage;
    private bool _placeable;
    private bool _placed;
    private SpriteRenderer _spriteRenderer;
    private TowerManager _towerManager;
    private Collider2D _collider;
    private PartyHatsHolder _partyHatsHolder;
    private Vector3 _offset = new Vector3(0, 0, 10);
    private LayerMask _towerLayer;
    private WaitForSeconds _placeDelay = new WaitForSeconds(0.05f);

    public int Health { get { return _health; } }
    public bool Placed { get { return _placed; } }

    public void Init(PartyHatsHolder partyHatsHolder, TowerManager towerManager)
    {
        _placed = false;
        _health = 5;
        _damage = 4;

        _partyHatsHolder = partyHatsHolder;
        _towerManager = towerManager;
        _collider = GetComponent<Collider2D>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _towerLayer = LayerMask.GetMask("Towers");

        StartCoroutine(Place());
    }

    public IEnumerator Place()
    {
        while (!_placed)
        {
            if (this == null)
                yield break;

            transform.position = _towerManager.Camera.ScreenToWorldPoint(Input.mousePosition) + _offset;

            if (_collider.IsTouching(_towerManager.NoPlacementZone) || _collider.IsTouchingLayers(_towerLayer))
            {
                _placeable = false;
            }
            else
            {
                _placeable = true;
            }

            if (_placeable && !_placed)
            {
                _ghost.color = Color.white;
            }

            if (!_placeable && !_placed)
            {
                _ghost.color = Color.red;
            }

            if (_placeable && Input.GetMouseButtonDown(0))
            {
                // After the 0.05 s wait, only the no-placement zone is checked again; if the hat
                // now overlaps it, the loop continues and waits for another click.
                yield return _placeDelay;

                if (_collider.IsTouching(_towerManager.NoPlacementZone))
                    continue;
                _partyHatsHolder.Place(this);
                _ghost.enabled = false;
                _placed = true;
            }

            if (Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.Escape))
            {
                _partyHatsHolder.CancelPlacing(this);
                // Stops this loop; CancelPlacing has already queued the object for destruction.
                StopAllCoroutines();
            }

            yield return null;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (!_placed) return;
        if (collider.tag != "Enemy") return;

        collider.GetComponent<EnemyLogic>().TakeDamage(_damage, false);
        _health--;

        if (_health <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            // Health 1 to 4 selects sprite index 0 to 3, so _levels needs at least four entries;
            // for example, the second hit leaves health 3 and shows _levels[2].
            _spriteRenderer.sprite = _levels[_health - 1];
        }
    }
}
