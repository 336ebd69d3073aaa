/*
 * Pairs a name with a prefab object; UxmlContext also builds these from its child objects.
 */
using System;
using UnityEngine;

namespace qualenia.uxml
{
    [Serializable]
    public class UxmlPrefab
    {
        public string Name;
        public GameObject Prefab;
    }
}
