/*
 * Each time the object is enabled, this image effect resets to a starting scale and alpha, then
 * grows and fades every frame until fully transparent, and finally deactivates itself so it can be
 * enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegHubHeart : MonoBehaviour
{
    public Vector3 startingScale;
    public float startingAlpha;
    public float scaleSpeed;
    public float alphaSpeed;

    private Image img;

    private void OnEnable()
    {
        img = GetComponent<Image>();
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        yield return new WaitForSeconds(0.01f);
        img.color = new Color(img.color.r, img.color.g, img.color.b, startingAlpha);
        img.transform.localScale = startingScale;
        // With startingAlpha 1 and alphaSpeed 2, alpha drops by 2 per second and the loop ends
        // after about half a second; an alphaSpeed of zero or less keeps it running.
        while (img.color.a > 0)
        {
            img.transform.localScale = new Vector3(img.transform.localScale.x + scaleSpeed * Time.deltaTime,
                                           img.transform.localScale.y + scaleSpeed * Time.deltaTime);
            img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a - alphaSpeed * Time.deltaTime);

            yield return null;
        }

        gameObject.SetActive(false);
    }
}
