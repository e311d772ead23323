/*
 * Holds the list of tabs in a group and the colours they share.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabMaster : MonoBehaviour
{
	public Tab[] tabs;

	public ColorBlock colors;
}
