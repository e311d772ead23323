/*
 * Drives the skill tree menu: selecting a skill button moves a selector frame onto it and rebinds
 * the Learn and Forget buttons to that skill's ID. Learn and Unlearn pick a sound from the skill's
 * current state, then call SkillManager to make the actual change and refresh the point counter. A
 * successful learn plays a fading, growing trail over the pressed button. SetInfo writes the name,
 * costs and descriptions into the text panels.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class SkillMenuManager : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _skillNameText;
    [SerializeField]
    private TextMeshProUGUI _skillDescText;
    [SerializeField]
    private TextMeshProUGUI _skillPointsText;
    [Space]
    [SerializeField]
    private Image _skillButtonTrail;
    [SerializeField]
    private Button _learnButton;
    [SerializeField]
    private Button _forgetButton;
    [SerializeField]
    private RectTransform _skillButtonSelector;

    private SkillManager _skillManager;
    private AudioManager _audioManager;

    private RectTransform _skillButtonTrailRect;

    /// <summary>
    /// Both singletons must exist by the time this menu awakes. Hides the trail at once with a
    /// zero-duration fade, hides the selection, and shows skill 0's info.
    /// </summary>
    private void Awake() {
        _skillManager = Singleton<SkillManager>.Instance;
        _audioManager = Singleton<AudioManager>.Instance;

        _skillButtonTrailRect = _skillButtonTrail.GetComponent<RectTransform>();

        _skillButtonTrail.DOFade(0, 0);
        ResetSkillSelection();
        SetInfo(_skillManager.GetSkill(0));
    }

    /// <summary>
    /// Sounds are chosen from the state before SkillManager.Learn runs, since that call changes
    /// points and proficiency. A Mastered skill matches none of the checks and plays nothing.
    /// Example: 2 points, BasicCost 3, Locked skill plays Error, Learn returns false, no trail.
    /// </summary>
    public void Learn(int ID, RectTransform skillButtonPos) {
        if (_skillManager.GetSkill(ID).Proficiency == SkillProficiency.Inaccessible) {
            _audioManager.PlaySFX("Error");
        }
        else if (_skillManager.SkillPoints < _skillManager.GetSkill(ID).BasicCost 
            && _skillManager.GetSkill(ID).Proficiency == SkillProficiency.Locked) {
            _audioManager.PlaySFX("Error");
        }
        else if (_skillManager.SkillPoints < _skillManager.GetSkill(ID).MasteredCost
            && _skillManager.GetSkill(ID).Proficiency == SkillProficiency.Basic) {
            _audioManager.PlaySFX("Error");
        }

        if (_skillManager.SkillPoints >= _skillManager.GetSkill(ID).BasicCost 
            && _skillManager.GetSkill(ID).Proficiency == SkillProficiency.Locked) {
            _audioManager.PlaySFX("LearnSkill");
        }
        if (_skillManager.SkillPoints >= _skillManager.GetSkill(ID).MasteredCost
            && _skillManager.GetSkill(ID).Proficiency == SkillProficiency.Basic) {
            _audioManager.PlaySFX("LearnSkill");
        }

        // The trail plays only when the step actually happened.
        if (_skillManager.Learn(ID)) {
            TweenTrail(ID, skillButtonPos);
        }
        
        _skillPointsText.SetText("Skill Points: <color=#34a4eb>" + _skillManager.SkillPoints + "</color>");        
    }

    public void Unlearn(int ID) {
        if (_skillManager.GetSkill(ID).Proficiency == SkillProficiency.Inaccessible) {
            _audioManager.PlaySFX("Error");
        }
        else if (_skillManager.GetSkill(ID).Proficiency == SkillProficiency.Locked) {
            _audioManager.PlaySFX("Error");
        }
        else if (SkillFunctions.IsSkillValid(_skillManager.GetSkill(ID))) {
            _audioManager.PlaySFX("UnlearnSkill");
        }

        _skillManager.Unlearn(ID);
        _skillPointsText.SetText("Skill Points: <color=#34a4eb>" + _skillManager.SkillPoints + "</color>");
    }

    public void SetInfo(Skill skill) {
        // Drops the first three characters of the name; a name shorter than three throws
        // ArgumentOutOfRangeException.
        _skillNameText.SetText(skill.Name.Substring(3).ToUpper());
        _skillDescText.SetText("BASIC: <color=yellow>" + skill.BasicCost + " Points</color>\n" 
                                + skill.BasicDescription + "\n\n"
                                + "MASTERED: <color=yellow>" + skill.MasteredCost + " Points</color>\n"
                                + skill.MasteredDescription);
        _skillPointsText.SetText("Skill Points: <color=#34a4eb>" + _skillManager.SkillPoints + "</color>");
    }

    /// <summary>
    /// Reparenting onto the button and copying its anchors and size makes the trail cover it
    /// exactly.
    /// </summary>
    private void TweenTrail(int skillID, RectTransform pos) {
        _skillButtonTrail.transform.SetParent(pos.transform);

        _skillButtonTrailRect.anchorMin = pos.anchorMin;
        _skillButtonTrailRect.anchorMax = pos.anchorMax;
        _skillButtonTrailRect.anchoredPosition = Vector2.zero;
        _skillButtonTrailRect.sizeDelta = pos.sizeDelta;

        // Zero-duration tweens snap opacity to 0.7 and scale to 1, then the trail fades to 0 while
        // growing to 1.5 over 0.75 s.
        _skillButtonTrail.DOFade(0.7f, 0);
        _skillButtonTrail.transform.DOScale(Vector3.one, 0);
        _skillButtonTrail.DOFade(0, 0.75f);
        _skillButtonTrail.transform.DOScale(Vector3.one * 1.5f, 0.75f);
    }

    public void SelectSkill(int ID, RectTransform rect) {
        // Clearing earlier listeners keeps the buttons bound only to the latest selection; without
        // it one click would act on every skill selected before.
        _learnButton.onClick.RemoveAllListeners();
        _forgetButton.onClick.RemoveAllListeners();

        _learnButton.gameObject.SetActive(true);
        _forgetButton.gameObject.SetActive(true);
        _skillButtonSelector.gameObject.SetActive(true);
        _skillButtonSelector.transform.SetParent(rect.transform);

        _skillButtonSelector.anchorMin = rect.anchorMin;
        _skillButtonSelector.anchorMax = rect.anchorMax;
        _skillButtonSelector.anchoredPosition = Vector2.zero;
        _skillButtonSelector.sizeDelta = rect.sizeDelta;
        // Slightly larger than the button so the frame shows around its edge.
        _skillButtonSelector.localScale = new Vector2(1.08f, 1.08f);

        // The closures capture this call's ID and rect.
        _learnButton.onClick.AddListener(() => {
            Learn(ID, rect);
        });
        _forgetButton.onClick.AddListener(() => {
            Unlearn(ID);
        });
    }

    /// <summary>
    /// Hides the selector and both action buttons and drops their listeners, so nothing can be
    /// learned or forgotten until the next SelectSkill.
    /// </summary>
    public void ResetSkillSelection() {
        _skillButtonSelector.gameObject.SetActive(false);
        
        _learnButton.onClick.RemoveAllListeners();
        _forgetButton.onClick.RemoveAllListeners();
        _learnButton.gameObject.SetActive(false);
        _forgetButton.gameObject.SetActive(false);
    }
}
