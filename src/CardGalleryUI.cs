/*
 * Gallery screen that steps a card counter between 1 and 50 with next and previous buttons and
 * shows it as "current/total". Button listeners are added when the screen is enabled and removed
 * when it is disabled, so enabling it again does not add them twice.
 */
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class CardGalleryUI : UiScreen
{
    [SerializeField]
    private Button m_coreSetButton;
    [SerializeField]
    private Button m_allButton;
    [SerializeField]
    private Button m_nextButton;
    [SerializeField]
    private Button m_previusButton;

    [SerializeField]
    private Text m_cardText;
    
    /// <summary>
    /// Starts at 1 and is kept between 1 and the total by SetCardText.
    /// </summary>
    int currentCard = 1;

    private void OnEnable()
    {
        m_coreSetButton.onClick.AddListener(OnCoreSetButtonClick);
        m_allButton.onClick.AddListener(OnAllButtonClick);

        m_nextButton.onClick.AddListener(OnNextCardButtonClick);
        m_previusButton.onClick.AddListener(OnPreviousCardButtonClick);
    }

    private void OnDisable()
    {
        m_coreSetButton.onClick.RemoveListener(OnCoreSetButtonClick);
        m_allButton.onClick.RemoveListener(OnAllButtonClick);
        
        m_nextButton.onClick.RemoveListener(OnNextCardButtonClick);
        m_previusButton.onClick.RemoveListener(OnPreviousCardButtonClick);
    }
    /// <summary>
    /// Clamps the value to 1 through totalCard before storing it: from 50, next gives 51, which is
    /// stored as 50 and shown as "50/50"; from 1, previous gives 0, shown as "1/50".
    /// </summary>
    private void SetCardText(int currentCard, int totalCard)
    {
        if (currentCard < 1)
        {
            currentCard = 1;
        }
        else if (currentCard > totalCard)
        {
            currentCard = totalCard;
        }
        this.currentCard = currentCard;


        m_cardText.text = currentCard.ToString() + "/" + totalCard.ToString();
    }

    public void OnCoreSetButtonClick()
    {

    }
    public void OnAllButtonClick()
    {

    }

    public void OnNextCardButtonClick()
    {
        // The counter is raised before the call, and SetCardText then clamps it.
        SetCardText(++currentCard, 50);
    }
    public void OnPreviousCardButtonClick()
    {
        SetCardText(--currentCard, 50);
    }
}
