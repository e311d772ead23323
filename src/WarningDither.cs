/*
 * Pulses the alpha of an Image or an Outline on this object between about 0.45 and 0.98.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningDither : MonoBehaviour
{
	[SerializeField]
	private DitherType ditherType;

	private float currentValue;

	/// <summary>
	/// At 0.7 alpha per second, one sweep of the roughly 0.53 range takes about 0.76 s.
	/// </summary>
	private float subtractValue = 0.7f;

	private bool upOrDown;

	private Image img;

	private Outline outline;

	private void Awake()
	{
		currentValue = 1f;
		// Only the component matching ditherType is fetched, and Update skips whichever reference
		// stays null.
		switch (ditherType)
		{
		case DitherType.Image:
			img = GetComponent<Image>();
			break;
		case DitherType.Outline:
			outline = GetComponent<Outline>();
			break;
		}
	}

	private void Update()
	{
		if (img != null)
		{
			img.color = new Color(img.color.r, img.color.g, img.color.b, currentValue);
		}
		if (outline != null)
		{
			outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, currentValue);
		}
		// The direction flips only past the thresholds, so the value slightly overshoots each
		// bound by one frame's step.
		if (currentValue < 0.45f)
		{
			upOrDown = true;
		}
		if (currentValue > 0.98f)
		{
			upOrDown = false;
		}
		if (upOrDown)
		{
			currentValue += subtractValue * Time.deltaTime;
		}
		if (!upOrDown)
		{
			currentValue -= subtractValue * Time.deltaTime;
		}
	}
}
