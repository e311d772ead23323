// Stand-in for TextMeshPro's TextMeshProUGUI (keeps the text). Own code written from this project's
// callers, not TextMeshPro's.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public class TextMeshProUGUI : Graphic
{
	[field: SerializeField] public string text { get; set; } = "";
	public void SetText(string sourceText) => text = sourceText;
}
