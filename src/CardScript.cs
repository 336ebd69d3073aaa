/*
 * Links a card's scene object to its game card. It names the object after the card, loads the card
 * art as the renderer's main texture, switches a glow prefab and particles on and off, and stores
 * a destination transform that PrepareToMove applies. Copies also keep the list of copy objects
 * and set IsCardCopy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CthulhuRealmsCore;

[Serializable]
public class CardScript : MonoBehaviour, ITransformDestination
{
    public IGameCard gameCard;
    public PrefabManager glow;
    public GameObject particles;
  
    public IList<GameObject> CopyCards;
    public bool IsCardCopy = false;

    public Texture Art
    {
        // Reading Renderer.material gives this renderer its own material instance, so a texture
        // change affects only this card.
        get { return gameObject.GetComponent<Renderer>().material.mainTexture; }
        set
        {
            gameObject.GetComponent<Renderer>().material.mainTexture = value;
        }
    }

    public void SetCard(IGameCard gc)
    {
        gameCard = gc;
        name = gc.Card.Name + " (" + gc.CardId + ")";
        Art = ArtResources.Instance.LoadCardArt(gc.Card.Name);
    }

    public void SetCardCopy(IGameCard gc, IList<GameObject> copycards)
    {
        gameCard = gc;
        name = gc.Card.Name + " (" + gc.CardId + ") COPY";
        CopyCards = copycards;
        IsCardCopy = true;
        var texture = ArtResources.Instance.LoadCardArt(gc.Card.Name);
        gameObject.GetComponent<Renderer>().material.mainTexture = texture;
    }

    public void GlowOn(GameObject glowfab)
    {
        glow.SetPrefab(glowfab);
        glow.Instantiate();
    }

    public void GlowOff()
    {
        glow.Destroy();
    }

    public void GlowAnim(bool state)
    {
        particles.SetActive(state);
        // Particles stay at unit scale on an unscaled card and grow to 1.4 when the card's scale
        // vector is longer than (1,1,1); any other scale leaves their scale unchanged.
        if (transform.localScale == Vector3.one)
        {
            particles.transform.localScale = Vector3.one;
        }
        if (transform.localScale.magnitude > Vector3.one.magnitude)
        {
            particles.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        }
    }

    #region ITransformDestination Members

    public TransformStruct Destination
    {
        get;
        set;
    }

    public void PrepareToMove()
    {
        Destination.SetTransform(transform);
    }

    #endregion
}
