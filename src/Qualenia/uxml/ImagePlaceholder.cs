/*
 * Only holds inspector-assigned references to an Image and an AspectRatioFitter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace qualenia.uxml
{
    public class ImagePlaceholder : MonoBehaviour
    {
        public Image target;
        public AspectRatioFitter fitter;
    }
}
