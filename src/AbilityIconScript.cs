/*
 * Builds the icon for an ability inside a UI parent, replacing whatever the parent held. Numeric
 * abilities load a sprite from Resources using a path of prefix plus amount, and other kinds clone
 * a dedicated prefab. A choice ability clones its own prefab and recursively fills that prefab's
 * first two children with the icons of its first two choices. Any ability flagged Abjure gets an
 * extra abjure-effect clone nested inside its icon.
 */
using UnityEngine;
using CthulhuRealmsCore;
using TMPro;
using UnityEngine.UI;
using com.belvaro;

public class AbilityIconScript : MonoBehaviour
{
    public GameObject imageIcon;
    public GameObject abjureIcon;
    public GameObject acquireAbjuredIcon;
    public GameObject destroyLocationIcon;
    public GameObject choiceIcon;
    public GameObject abjureEffect;

    /// <summary>
    /// Resource path prefixes; the amount is appended, so a sanity power of 2 loads icons/sanity_2.
    /// </summary>
    string manaResource = "icons/mana_";
    string combatResource = "icons/combat_";
    string sanityResource = "icons/sanity_";
    string drawResource = "icons/draw_";
    string discardResource = "icons/discard_";
    string drawDiscardResource = "icons/drawdiscard_";

    


    /// <summary>
    /// Reparents without keeping world position, then zeroes position, size delta and anchored
    /// position and resets scale. This makes the child's rect match its anchors inside the parent.
    /// </summary>
    private void SetupParent(GameObject o, GameObject parent)
    {
        o.gameObject.GetComponent<RectTransform>().SetParent(parent.transform, false);
        o.transform.localPosition = Vector3.zero;
        o.transform.localScale = Vector3.one;

        o.gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        o.gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }

    private GameObject createFab(GameObject prefab, GameObject parent, Ability ab)
    {
        GameObject o = Instantiate(prefab);
        return setupFab(o, parent, ab.Abjure);
    }

    /// <summary>
    /// The parent's old children are destroyed before o is attached. Destroy takes effect at the
    /// end of the frame, so the child count does not shrink during this loop and the indices stay
    /// valid.
    /// </summary>
    private GameObject setupFab(GameObject o, GameObject parent, bool addAbjure)
    {
        o.SetActive(true);
        if (addAbjure)
        {
            GameObject aj = Instantiate(abjureEffect);
            aj.SetActive(true);
            SetupParent(aj, o);
        }

        for (int i = 0; i < parent.transform.childCount; ++i)
        {
            Destroy(parent.transform.GetChild(i).gameObject);
        }

        SetupParent(o, parent);
        return o;
    }

    private GameObject createFab(string resname, GameObject parent, Ability ab)
    {
        GameObject o = Instantiate(imageIcon);
        Sprite s = Resources.Load<Sprite>(resname);
        // A missing sprite throws instead of showing an empty image.
        if (s == null)
        {
            throw new UnityException("Error loading "+resname);
        }
        o.GetComponent<Image>().sprite = s;
        return setupFab(o, parent, ab.Abjure);
    }

    private GameObject createFab(string res, int i, GameObject parent, Ability ab)
    {
        return createFab(res + i, parent, ab);
    }

    public GameObject CreateIcon(Ability ab, GameObject parent)
    {
        // The checks run in this order and the first matching type wins, so a type deriving from
        // an earlier one takes that earlier branch.
        if (ab is GainSanityAbility)
        {
            return createFab(sanityResource,  (ab as GainSanityAbility).Power, parent, ab);
        }
        if (ab is GainCombatAbility)
        {
            // Combat power is negated before building the path, so a power of -3 loads
            // icons/combat_3.
            return createFab(combatResource,  -(ab as GainCombatAbility).Power, parent, ab);
        }
        if (ab is GainConjuringPowerAbility)
        {
            return createFab(manaResource, (ab as GainConjuringPowerAbility).Power, parent, ab);
        }

        if (ab is AbjureCardAbility)
        {
            return createFab(abjureIcon, parent, ab);
        }
        if (ab is DrawCardAbility)
        {
            return createFab(drawResource, (ab as DrawCardAbility).Draw, parent, ab);
        }
        if (ab is DiscardCardAbility)
        {
            return createFab(discardResource, (ab as DiscardCardAbility).Discard, parent, ab);
        }
        if (ab is DrawDiscardCardAbility)
        {
            DrawDiscardCardAbility dd = ab as DrawDiscardCardAbility;
            // The path carries both amounts; draw 1 and discard 1 loads icons/drawdiscard_1_1.
            return createFab(drawDiscardResource+dd.Draw+"_" + dd.Discard, parent, ab);
        }

        if (ab is AcquireAbjuredCardAbility)
        {
            return createFab(acquireAbjuredIcon, parent, ab);
        }

        if (ab is DestroyLocationAbility)
        {
            return createFab(destroyLocationIcon, parent, ab);
        }

        if (ab is ChoiceAbility)
        {
            GameObject o = createFab(choiceIcon, parent, ab);
            ChoiceAbility choiceAbility = ab as ChoiceAbility;
            // Only the first two choices are drawn, into the prefab's first two children. Both the
            // prefab's children and the ability's choices must number at least two, and each
            // nested call clears its slot before attaching.
            CreateIcon(choiceAbility.Choices[0], o.transform.GetChild(0).gameObject);
            CreateIcon(choiceAbility.Choices[1], o.transform.GetChild(1).gameObject);
            return o;
        }

        // Any other ability type throws with its description.
        throw new UnityException("Unable to handle " + ab.GetDescription());
    }


}
