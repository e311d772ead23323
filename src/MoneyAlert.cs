using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how much the money changed and fades out
/// </summary>
public class MoneyAlert : MonoBehaviour
{
    [SerializeField] private float _duration = 1f;

    private Text _text;

    private void Awake()
    {
        _text = GetComponent<Text>();
    }

    public void Create(string alert)
    {
        _text.DOKill();
        _text.text = alert;
        _text.color = alert.StartsWith("+") ? Color.green : Color.red;
        _text.DOFade(0f, _duration);
    }
}
