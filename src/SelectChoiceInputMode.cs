/*
 * Input mode offering a choice among abilities. On activation it fades the panel in over fadeTime
 * and builds an icon on the button at each index of AbChoices. SelectChoice and Cancel forward the
 * result to OnChoice and OnCancel. Every card reports "NotSelectable" while this mode is active.
 */
using UnityEngine;
using System;
using CthulhuRealmsCore;
using UnityEngine.UI;
using DG.Tweening;

public class SelectChoiceInputMode : QualeniaInputMode {
    public Action OnCancel;
    public Action<Ability> OnChoice;
    public Ability[] AbChoices;
    public Button[] buttons;

    public CanvasGroup fadeGroup;
    public RawImage cardImage;
    public Text text;

    public float fadeTime = 0.5f;

    public override string EvaluateState(GameObject o) {
        return "NotSelectable";
    }


    public override void Activate() {
        base.Activate();
        AbilityIconScript ic = FindObjectOfType<AbilityIconScript>();
        fadeGroup.alpha = 0;

        DOTween.To(() => fadeGroup.alpha, (x) => fadeGroup.alpha = x, 1, fadeTime);

        // buttons needs at least as many entries as AbChoices, because button i stands for
        // AbChoices[i] through SelectChoice(i).
        for (int i=0;i<AbChoices.Length;++i) {
            GameObject icon = ic.CreateIcon(AbChoices[i], buttons[i].gameObject);
        }
    }

    public override void Deactivate() {
        base.Deactivate();
        foreach (Button b in buttons) {
            b.interactable = true;
        }
    }

    public void SelectChoice(int n) {
        OnChoice(AbChoices[n]);
    }

    public void Cancel() {
        OnCancel();
    }
}
