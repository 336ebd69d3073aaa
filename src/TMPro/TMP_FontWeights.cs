/*
 * Serializable pair of a regular and an italic font asset for one font weight.
 */
using System;
using UnityEngine;


namespace TMPro
{
    [Serializable]
    public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }
}
