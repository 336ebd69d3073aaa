/*
 * Shows one button per available ability of the selected card and draws each button's icon through
 * AbilityIconScript. It records which ability each slot holds, so a button index can later be
 * turned into an AbilityInput activation. SetTarget with a card must run before ActivateAbility,
 * since the slot array is filled there.
 */
using UnityEngine;
using CthulhuRealmsCore;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using System.Linq;


public class AbilityButtons : MonoBehaviour
{
    public Button[] abilityButtons;
    private Ability[] abilitySel;

    public AbilityInput abilityInput;
    public AbilityIconScript icons;
    public IGameCard target;

    public void SetTarget(GameObject o)
    {
        // A null selection only hides the buttons; the previous target and slot array are kept.
        if (o == null)
        {
            foreach (Button b in abilityButtons)
            {
                b.gameObject.SetActive(false);
            }
            return;
        }

        target = o.GetComponent<CardScript>().gameCard;
        ShowAbilities(target);
    }

    public void ActivateAbility(int i)
    {
        this.abilityInput.ActivateAbility(abilitySel[i]);
    }

    private void ShowAbilities(IGameCard gc)
    {
        List<Ability> abilities = gc.AvailableAbilities;
        abilitySel = new Ability[abilityButtons.Length];

        for (int i = 0; i < abilityButtons.Length; ++i)
        {
            Button b = abilityButtons[i];

            // Abilities beyond the number of buttons are never shown; for example, five abilities
            // on four buttons leave the fifth without a button.
            if (i >= abilities.Count)
            {
                b.gameObject.SetActive(false);
                continue;
            }
            abilitySel[i] = abilities[i];
            b.gameObject.SetActive(true);
            icons.CreateIcon(abilities[i], b.gameObject);
        }

    }




}
