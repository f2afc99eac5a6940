/*
 * One tab of action buttons. On Awake it creates a hidden ActionButton for each game action whose
 * category matches its lowercased object name, and the general tab also takes actions with no
 * category. A button is shown only while all its action's requirements pass. UpdateAllButtons
 * checks this in full on start, enable and game restart, and per-requirement callbacks check it
 * while the tab is enabled. Enabling or disabling toggles raycasts, alpha, animator triggers and
 * the children's active state, and each frame the no-actions text is shown exactly when no button
 * is active.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Category : MonoBehaviour {
    [SerializeField] private GameObject m_actionButtonPrefab;

    private Animator m_animator;
    private CanvasGroup m_canvasGroup;
    [SerializeField] private bool m_categoryEnabled;

    [SerializeField] private bool m_addAtBegin;

    private readonly List<ActionButton> m_allButtons = new List<ActionButton>();
    private LayoutGroup m_group;

    [SerializeField] private TMPro.TextMeshProUGUI m_noActionsText;

    [SerializeField]
    public string Name { get; set; }

    public bool CategoryEnabled {
        get { return m_categoryEnabled; }
        set { m_categoryEnabled = value; }
    }

    private void Awake() {
        m_group = GetComponentInChildren<VerticalLayoutGroup>();
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_animator = GetComponent<Animator>();
        // Enable runs here before Name is set and before the buttons exist, so its
        // UpdateAllButtons has nothing to check yet; Start makes the first real pass.
        if (CategoryEnabled) {
            Enable();
        } else {
            Disable();
        }

        Name = gameObject.name.ToLower();
        if (m_noActionsText != null) {
            m_noActionsText.gameObject.SetActive(true);
        }

        InitButtons();

        GameController.OnGameRestart += UpdateAllButtons;
    }

    protected virtual void Start() {
        UpdateAllButtons();
    }

    public void Enable() {
        CategoryEnabled = true;
        m_canvasGroup.blocksRaycasts = true;
        m_canvasGroup.alpha = 1;
        ActiveChilds();
        UpdateAllButtons();
        m_animator.SetTrigger("EnableScreen");
    }

    public void Disable() {
        CategoryEnabled = false;
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.alpha = 0;
        m_animator.SetTrigger("DisableScreen");
        DeactiveChilds();
    }

    public void ActiveChilds() {
        foreach (Transform child in transform) {
            if (!child.gameObject.activeSelf) {
                child.gameObject.SetActive(true);
            }
        }
    }

    public void DeactiveChilds() {
        foreach (Transform child in transform) {
            if (child.gameObject.activeSelf) {
                child.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void InitButtons() {
        foreach (KeyValuePair<string, GameAction> e in GameData.Actions) {
            GameAction a = e.Value;
            // Categories are compared in lowercase; actions with an empty category go only to the
            // tab named general.
            if (a.Category.ToLower() == Name || (Name == "general" && a.Category == string.Empty)) {
                ActionButton button = CreateButton(a);
                InitRequirementsDelegate(button);
            }
        }
    }

    protected virtual ActionButton CreateButton(GameAction action) {
        ActionButton button = Instantiate(m_actionButtonPrefab).GetComponent<ActionButton>();
        // The button is created inactive, so the Action setter's refreshes skip or hide labels
        // until the button is shown.
        button.gameObject.SetActive(false);
        button.Action = action;
        button.SetText(LanguageController.GetStringByID(action.ID));
        button.SetDescription(LanguageController.GetStringByID(action.ID + "_desc", false, false));
        button.name = action.ID;
        // Passing false keeps the prefab's local layout under the layout group; with m_addAtBegin,
        // later actions end up above earlier ones.
        button.transform.SetParent(m_group.transform, false);
        if (m_addAtBegin) {
            button.transform.SetAsFirstSibling();
        }

        m_allButtons.Add(button);
        return button;
    }

    protected virtual void InitRequirementsDelegate(ActionButton btn) {
        foreach (Requirement requirement in btn.Action.Requirements) {
            // A failing requirement hides the button at once, while a passing one shows it only if
            // every requirement passes. Changes while the tab is disabled are ignored and picked
            // up by UpdateAllButtons on Enable.
            requirement.OnRequirementResultChanged += changedRequirement => {
                if (!CategoryEnabled) {
                    return;
                }

                if (!changedRequirement.Check()) {
                    if (btn.gameObject.activeSelf) {
                        btn.gameObject.SetActive(false);
                    }
                } else if (btn.Action.CheckRequirements() && !btn.gameObject.activeSelf) {
                    btn.gameObject.SetActive(true);
                }
            };
        }
    }

    protected virtual void UpdateAllButtons() {
        foreach (ActionButton button in m_allButtons) {
            bool requirementsPass = button.Action.CheckRequirements();
            if (requirementsPass && !button.gameObject.activeSelf) {
                button.gameObject.SetActive(true);
            } else if (!requirementsPass && button.gameObject.activeSelf) {
                button.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void Update() {
        bool atLeastOneIsActive = false;
        foreach (ActionButton button in m_allButtons) {
            if (button.gameObject.activeSelf) {
                atLeastOneIsActive = true;
                break;
            }
        }

        if (m_noActionsText != null) {
            if (atLeastOneIsActive && m_noActionsText.gameObject.activeSelf) {
                m_noActionsText.gameObject.SetActive(false);
            } else if (!atLeastOneIsActive && !m_noActionsText.gameObject.activeSelf) {
                m_noActionsText.gameObject.SetActive(true);
            }
        }
    }
}
