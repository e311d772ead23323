using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Attached to each button when skills are displayed
/// </summary>
public class SkillButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    [SerializeField]
    private SkillMenuManager _skillMenuManager;

    /// <summary>
    /// The skill ID of this skill
    /// </summary>
    [SerializeField]
    private int _skillID;

    private Image _button;
    private Image _icon;
    private SkillManager _skillManager;
    private Skill _skill;

    private RectTransform _rect;

    private void Awake()
    {
        _skillManager = SkillManager.Instance;

        _button = GetComponent<Image>();
        // Expects the icon Image on the first child.
        _icon = transform.GetChild(0).GetComponent<Image>();
        _rect = GetComponent<RectTransform>();

        _skill = _skillManager.GetSkill(_skillID);

        // Every button hears every change, and OnDestroy unsubscribes.
        _skillManager.OnSkillStatusChange += OnSkillStatusChange;

        GetColor();
    }

    //something changed, don't know what but it probably didn't reference you
    private void OnSkillStatusChange(Skill skill)
    {
        //if they're not the first, and things are getting a bit weird, change stuff
        if (_skill.Position != SkillTreePosition.First && !SkillFunctions.IsSkillValid(_skill))
        {
            //if the skill before them is locked, lock them too
            if (_skillManager.IsSkillLocked(
                _skill.Group, (SkillTreePosition)((int)_skill.Position - 1)))
            {
                // This only runs for a non-first skill that is Locked or lower. The cast assumes
                // positions in a group are consecutive ints. It becomes Inaccessible when the
                // previous position is locked.
                _skill.Proficiency = SkillProficiency.Inaccessible;
            }
            else
            {
                // The previous skill is usable, so this one can be learned but is not learned yet.
                _skill.Proficiency = SkillProficiency.Locked;
            }
        }

        // Recolours on every event because the argument is ignored.
        GetColor();
    }

    /// <summary>
    /// Override of the pointerclick function to handle learning/unlearning skills with right and left mouse buttons
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        //pc stuff
        if (!Application.isMobilePlatform)
        {
            // On desktop a left click learns and a right click unlearns. Other buttons do nothing.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _skillMenuManager.Learn(_skillID, _rect);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                _skillMenuManager.Unlearn(_skillID);
            }
        }
        else
        {
            // Mobile has no right click, so a tap only selects and the menu handles learning.
            _skillMenuManager.SelectSkill(_skillID, _rect);
        }
    }

    private void GetColor()
    {
        switch (_skill.Proficiency)
        {
            // Any proficiency not listed keeps the current colours.
            default:
                break;

            case SkillProficiency.Inaccessible:
                _button.color = _skillManager.InaccessibleSkillColor;
                _icon.color = _skillManager.InaccessibleSkillColor;
                break;

            case SkillProficiency.Locked:
                _button.color = _skillManager.LockedSkillColor;
                _icon.color = _skillManager.LockedSkillColor;
                break;

            case SkillProficiency.Basic:
                _button.color = _skillManager.BasicSkillColor;
                _icon.color = _skillManager.BasicSkillColor;
                break;

            case SkillProficiency.Mastered:
                _button.color = _skillManager.MasteredSkillColor;
                _icon.color = _skillManager.MasteredSkillColor;
                break;
        }
    }

    private void OnDestroy()
    {
        Singleton<SkillManager>.Instance.OnSkillStatusChange -= OnSkillStatusChange;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering shows this skill's info without changing anything.
        _skillMenuManager.SetInfo(_skill);
    }
}
