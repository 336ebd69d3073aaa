/*
 * Declares the gallery screen as a UiScreen with no added behavior.
 */
using UnityEngine;

public class CardGalleryScreen : UiScreen {

}
