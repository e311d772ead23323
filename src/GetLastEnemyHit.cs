/*
 * Shows the name of the enemy that last hit the player, in red, and leaves the label unchanged
 * when there is none.
 */
using TMPro;
using UnityEngine;

public class GetLastEnemyHit : MonoBehaviour
{
	private void Awake()
	{
		if (Singleton<GameManager>.Instance.LastEnemyHit != null)
		{
			GetComponent<TextMeshProUGUI>().SetText("Killed by <color=red>" + Singleton<GameManager>.Instance.LastEnemyHit.Name + "</color>");
		}
	}
}
