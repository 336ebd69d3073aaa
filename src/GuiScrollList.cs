/*
 * Pages an object array across fixed sets of view slots. GuiScrollList keeps the array and a
 * scroll offset, and each Refresh hands both to the main view, the text views, the TextMesh Pro
 * views and the custom views. Each view fills slot i with element offset+i and blanks or hides
 * slots past the end. SetUnderlying resets the offset to 0, ScrollLeft and ScrollRight move it by
 * one page (the main view's slot count), and the scroll buttons show only when an earlier or later
 * page exists.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using System;

/// <summary>
/// Hides slots that have no element and hands each filled slot's element and GameObject to
/// setEvent, which does all the filling.
/// </summary>
[System.Serializable]
public class GuiScrollList_CustomView
{
    [SerializeField]
    public GameObject[] viewObjects;

    // Assign this in the inspector.
    [SerializeField]
    public GuiScrollList.SetGuiScrollListViewEvent setEvent;

    public void Refresh(int scrollIndex, object[] underlyingList)
    {
        for (int i = 0; i < viewObjects.Length; i++)
        {
            GameObject viewObject = viewObjects[i];

            int viewArrayIndex = i + scrollIndex;

            // With 3 slots, scrollIndex 3 and 5 elements, slots 0 and 1 show elements 3 and 4, and
            // slot 2 is hidden.
            if (viewArrayIndex >= underlyingList.Length)
            {
                viewObject.SetActive(false);
            }
            else
            {
                viewObject.SetActive(true);

                // Without a setEvent the slot is only activated and keeps whatever content it had.
                if (setEvent != null)
                {
                    setEvent.Invoke(underlyingList[viewArrayIndex], viewObjects[i]);
                }
            }
        }
    }
}


/// <summary>
/// Writes one named property of each element into a TextMesh Pro label and clears labels past the
/// end of the array.
/// </summary>
[System.Serializable]
public class GuiScrollList_TextMeshProView
{
    [SerializeField]
    public TMPro.TextMeshProUGUI[] viewObjects;

    [SerializeField]
    public string textProperty;

    public void Refresh(int scrollIndex, object[] underlyingList)
    {
        for (int i = 0; i < viewObjects.Length; i++)
        {
            TMPro.TextMeshProUGUI viewObject = viewObjects[i];

            int viewArrayIndex = i + scrollIndex;

            if (viewArrayIndex >= underlyingList.Length)
            {
                viewObject.text = string.Empty;
            }
            else
            {
                object o = underlyingList[viewArrayIndex];

                string text = ObjectHelper.GetString(o, textProperty);

                // The two sanity properties get special display: the sign sets the colour (green
                // above 0, red for 0 or below) and only the magnitude is shown, so -4 appears as a
                // red 4.
                if (textProperty == "PlayerSanity" || textProperty == "OpponentSanity")
                {
                    int sanity = -999;

                    if (int.TryParse(text, out sanity))
                    {
                        if (sanity > 0)
                        {
                            viewObject.faceColor = Color.green;
                        }
                        else
                        {
                            viewObject.faceColor = Color.red;
                        }

                        viewObject.text = Mathf.Abs(sanity).ToString();
                    }
                    else
                    {
                        // On a parse failure the label keeps its previous text and colour.
                        com.belvaro.QualeniaLogger.LogWarning("Cannot parse property [" + text + "]");
                    }
                }
                else
                {
                    // Every other property is always drawn in white.
                    viewObject.faceColor = Color.white;
                    viewObject.text = text;
                }
            }
        }
    }

}

/// <summary>
/// Uses the same slot mapping as the TextMesh Pro view, but for plain Unity UI Text and with no
/// colour handling.
/// </summary>
[System.Serializable]
public class GuiScrollList_TextView
{
    [SerializeField]
    public Text [] viewObjects;

    [SerializeField]
    public string textProperty;

    public void Refresh(int scrollIndex, object[] underlyingList)
    {
        for (int i = 0; i < viewObjects.Length; i++)
        {
            Text viewObject = viewObjects[i];

            int viewArrayIndex = i + scrollIndex;

            if (viewArrayIndex >= underlyingList.Length)
            {
                viewObject.text = string.Empty;
            }
            else
            {
                object o = underlyingList[viewArrayIndex];

                string text = ObjectHelper.GetString(o, textProperty);

                viewObject.text = text;
            }
        }
    }

}

public class GuiScrollList : MonoBehaviour 
{

    /// <summary>
    /// Refresh and RefreshScrollButtons read its Length, so it needs a value before any scroll;
    /// assigning it directly skips the Refresh that SetUnderlying does.
    /// </summary>
    public object[] underlyingList;

    /// <summary>
    /// Its slot count is the page size for scrolling and for the button checks; other views with
    /// more or fewer slots show overlapping or skipped elements between pages.
    /// </summary>
    public GuiScrollList_CustomView mainView;

    public GuiScrollList_TextView[] textViews;

    public GuiScrollList_TextMeshProView[] textMeshProViews;

    public GuiScrollList_CustomView[] customViews;

    public GameObject ScrollLeftButton;
    public GameObject ScrollRightButton;

    /// <summary>
    /// Array index of the element in the first slot; it stays a multiple of the page size while
    /// only the scroll methods change it.
    /// </summary>
    public int scrollIndex = 0;
    
    public void ScrollRight()
    {
        // There is no bound check here; going past the end is avoided only because the right
        // button is hidden on the last page.
        scrollIndex += mainView.viewObjects.Length;
        Refresh();
    }

    public void ScrollLeft()
    {
        scrollIndex -= mainView.viewObjects.Length;
        Refresh();
    }

    public void RefreshScrollButtons()
    {
        if (ScrollLeftButton != null)
        {
            ScrollLeftButton.SetActive(scrollIndex > 0);
        }

        if (ScrollRightButton != null)
        {
            // The button shows while a later page starts inside the array: with 3 slots and 7
            // elements, offset 3 gives 6 < 7 (shown), and offset 6 gives 9 (hidden).
            ScrollRightButton.SetActive((scrollIndex + mainView.viewObjects.Length) < underlyingList.Length);
        }
    }

    /// <summary>
    /// Turns a slot index from a view into the array index of the element it shows; slot 1 at
    /// offset 6 is element 7.
    /// </summary>
    public int RemapLocalIndex(int i)
    {
        return scrollIndex + i;
    }

    /// <summary>
    /// Runs the main view first, then each optional view group, then the buttons; the view arrays
    /// may be null, but the main view may not.
    /// </summary>
    void Refresh()
    {
        mainView.Refresh(scrollIndex, underlyingList);

        if(textViews != null)
        {
            foreach( GuiScrollList_TextView tv in textViews)
            {
                tv.Refresh(scrollIndex, underlyingList);
            }
        }

        if(textMeshProViews != null)
        {
            foreach( GuiScrollList_TextMeshProView tmpv in textMeshProViews)
            {
                tmpv.Refresh(scrollIndex, underlyingList);
            }
        }

        if(customViews != null)
        {
            foreach (GuiScrollList_CustomView cv in customViews)
            {
                cv.Refresh(scrollIndex, underlyingList);
            }
        }

        RefreshScrollButtons();
    }

    public void SetUnderlying(object[] ul)
    {
        underlyingList = ul;
        // A new list always starts at the first page.
        scrollIndex = 0;
        Refresh();
    }

    /// <summary>
    /// Concrete subclass of the generic UnityEvent so the inspector can serialize listeners that
    /// take the element and its slot GameObject.
    /// </summary>
    [Serializable]
    public class SetGuiScrollListViewEvent : UnityEvent<System.Object, GameObject> { }

}
