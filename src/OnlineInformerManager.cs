/*
 * Shows the online player count in a small informer that can open a menu for starting an online
 * game. Network code calls the static UpdateStatus, which stores the count and matching flag in
 * shared static fields and restarts the tagged informer's Start. Start then destroys the informer
 * for logged-out users, or schedules UpdateVisualStatus one second later. UpdateVisualStatus may
 * also destroy it on the battle board, fades it in, refreshes the count and runs the icon and
 * matching animations. A saved preference decides whether the informer stays on the battle board,
 * and the checkbox shows its opposite.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class OnlineInformerSettings
{
    public static bool EnableInBattleboard
    {
        get
        {
            return _enableInBattleboard.Value;
        }
        set
        {
            _enableInBattleboard.Value = value;
        }
    }

    static PrefBool _enableInBattleboard = new PrefBool("Informer-EnableInBattleboard", true, true);
}

public class OnlineInformerManager : MonoBehaviour
{
    public UiNavManager navManager;
    public TMPro.TextMeshProUGUI counterText;
    public UnityEngine.UI.Image activeCircle;
    public UnityEngine.UI.Image icon;
    public CanvasGroup canvasGroup;
    public GameObject mainPopup;
    public GameObject helpPopup;
    public Toggle hideDuringGameplayCheckbox;
    private int _matchingAnimCounter = 0;
    /// <summary>
    /// Static, so the value from UpdateStatus survives until an informer instance reads it.
    /// </summary>
    static private bool _isMatchingNow = false; 
    /// <summary>
    /// -1 means no status has arrived yet, and UpdateVisualStatus shows nothing until it changes.
    /// </summary>
    private static int _playersOnline = -1;

    public static void UpdateStatus(int playersOnline, bool isMatchingNow)
    {
        _playersOnline = playersOnline;
        _isMatchingNow = isMatchingNow;

        // Only the informer found by its tag is refreshed; with none in the scene the values are
        // just stored for the next one.
        var informer = GameObject.FindWithTag("InfoPanelTag");
        if (informer != null)
        {
            var manager = informer.GetComponent<OnlineInformerManager>();
            if (manager != null)
            {
                manager.Start();
            }
        }
    }

    #region Unity events

    private void Awake()
    {
        // The checkbox reads "hide", so it shows the inverse of the enable setting.
        hideDuringGameplayCheckbox.isOn = !OnlineInformerSettings.EnableInBattleboard;
    }

    private void Start()
    {
        if (!LoginInfo.Instance.IsLoggedIn)
        {
            Destroy(gameObject);
        }
        else
        {
            // Called by name after one second, so renaming UpdateVisualStatus also needs this
            // string changed.
            Invoke("UpdateVisualStatus", 1);
        }
    }

    #endregion

    #region Animations
    public void UpdateVisualStatus()
    {
        if (SceneManager.GetActiveScene().name.ToLower() == "battleboard")
        {
            var bb = FindObjectOfType<BattleBoard>();
            // In a "ws" battle the informer is removed.
            if (bb != null && bb.gameMode == "ws")
            {
                Destroy(gameObject);
                return;
            }
            // In any other battle it is removed when the user chose to hide it during gameplay.
            if (bb != null && !OnlineInformerSettings.EnableInBattleboard)
            {
                Destroy(gameObject);
                return;
            }
        }

        if (_playersOnline == -1)
        {
            return;
        }

        // The informer starts invisible and fades to full opacity over one second on its first
        // update.
        if (canvasGroup.alpha == 0)
        {
            DOTween.To(() => canvasGroup.alpha, a => canvasGroup.alpha = a, 1, 1);
        }
        // Punch the counter only when the number changes; the scale is restored to one once the
        // tween completes.
        if (counterText.text != _playersOnline.ToString())
        {
            counterText.transform.DOPunchScale(new Vector3(1.05f, 1.05f, 1), 0.5f, 5, 1).OnComplete(() =>
            {
                counterText.transform.localScale = Vector3.one;
            });
        }
        counterText.text = _playersOnline.ToString();
        StartCoroutine(IconAnimation());

        // The counter is non-zero while a matching animation runs, which keeps a second one from
        // starting on top of it.
        if (_matchingAnimCounter == 0 && _isMatchingNow)
        {
            StartCoroutine(MatchingAnimation());
        }
    }

    System.Collections.IEnumerator IconAnimation()
    {
        // A negative x scale mirrors the icon for 0.3 seconds as a quick flip.
        icon.transform.localScale = new Vector3(-1, 1, 1);
        yield return new WaitForSeconds(0.3f);
        icon.transform.localScale = new Vector3(1, 1, 1);
    }

    System.Collections.IEnumerator MatchingAnimation()
    {
        // Clearing the flag means a later update only restarts the animation if a new status says
        // matching again.
        _isMatchingNow = false;
        // Ten cycles of three 0.5 second steps, so the animation lasts about 15 seconds.
        while (_matchingAnimCounter < 10)
        {
            _matchingAnimCounter++;
            activeCircle.enabled = true;
            activeCircle.rectTransform.DOLocalRotate(new Vector3(0, 0, Random.Range(100, 400)), 1.5f, RotateMode.LocalAxisAdd);

            // Setting 0.8f max because white color in bad combination with background
            Color aColor = activeCircle.color;
            DOTween.To(() => aColor.a, (a) => {
                aColor.a = a;
                activeCircle.color = aColor;
            } , 0.1f, 0.5f);
            Color cColor = icon.color;
            Color rColor = new Color(Random.Range(0f, 0.8f), Random.Range(0f, 0.8f), Random.Range(0f, 0.8f));
            DOTween.To(() => cColor, (c) => icon.color = c, rColor, 0.5f);
            yield return new WaitForSeconds(0.5f);

            DOTween.To(() => aColor.a, (a) => {
                aColor.a = a;
                activeCircle.color = aColor;
            }, Random.Range(0.1f, 0.5f), 0.5f);
            rColor = new Color(Random.Range(0f, 0.8f), Random.Range(0f, 0.8f), Random.Range(0f, 0.8f));
            DOTween.To(() => cColor, (c) => icon.color = c, rColor, 0.5f);
            yield return new WaitForSeconds(0.5f);

            DOTween.To(() => aColor.a, (a) => {
                aColor.a = a;
                activeCircle.color = aColor;
            }, 0.5f, 0.5f);
            DOTween.To(() => cColor, (c) => icon.color = c, Color.black, 0.5f);
            yield return new WaitForSeconds(0.5f);
        }

        // Hiding the circle and zeroing the counter lets the next matching status start a new run.
        activeCircle.enabled = false;
        _matchingAnimCounter = 0;
    }
    #endregion

    #region Interface events

    public void OnInformerClick()
    {
        // Clicking while either popup is open closes both; otherwise the main popup opens.
        if(mainPopup.activeInHierarchy || helpPopup.activeInHierarchy)
        {
            ClosePopups();
        }
        else
        {
            ShowMainPopup();
        }
    }

    public void OnHelpButtonClick()
    {
        ShowHelpPopup();
    }

    public void CloseHelpPopup()
    {
        ShowMainPopup();
    }

    public void ClosePopups()
    {
        mainPopup.SetActive(false);
        helpPopup.SetActive(false);

        // Refreshes the count, since it may have changed while a popup covered the informer.
        UpdateVisualStatus();
    }

    public void PlayOnlineClick()
    {
        string screenName = "StartWsGame";
        // Players who have not purchased are sent to the purchase screen instead of the online
        // game setup.
        if(!LoginInfo.Instance.Purchased)
        {
            screenName = "PurchaseScreen";
        }

        if (SceneManager.GetActiveScene().name.ToLower() == "battleboard")
        {
            // On the battle board the new screen replaces the current one rather than stacking on
            // it.
            navManager.PopAndPushScreen(screenName);
        }
        else
        {
            navManager.PushScreen(screenName);
        }
    }

    public void OnEnableCheckboxClick(bool value)
    {
        // The checkbox means "hide", so its value is stored inverted.
        OnlineInformerSettings.EnableInBattleboard = !value;
    }

    #endregion

    #region Internal functions

    void ShowMainPopup()
    {
        helpPopup.SetActive(false);
        mainPopup.SetActive(true);
        // Moves the popup under the informer's parent and centres it there.
        mainPopup.transform.SetParent(transform.parent);
        mainPopup.transform.localPosition = Vector3.zero;
    }

    void ShowHelpPopup()
    {
        mainPopup.SetActive(false);
        helpPopup.SetActive(true);
        helpPopup.transform.SetParent(transform.parent);
        helpPopup.transform.localPosition = Vector3.zero;
    }

    #endregion
}
