/*
 * Holds the settings a UXML build reads: the click callback, which defaults to Debug.Log, a
 * fallback sprite, named prefabs, sprites and the decorators run around each build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace qualenia.uxml
{
    public class UxmlContext : MonoBehaviour
    {
        public Action<string> ClickHandler = Debug.Log;
        public Sprite DefaultSprite;
        public UxmlPrefab[] Prefabs;
        public Sprite[] Sprites;

        /// <summary>
        /// Not serialized, so it starts empty and Awake fills it from components.
        /// </summary>
        [NonSerialized]
        public UxmlCustomProcessor[] Decorators = new UxmlCustomProcessor[] { };

        IEnumerable<GameObject> GetChildren()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                yield return transform.GetChild(i).gameObject;
            }
        }

        /// <summary>
        /// Adds each direct child as a prefab named after its game object and each
        /// UxmlCustomProcessor on this object as a decorator, after any prefabs set in the
        /// inspector.
        /// </summary>
        public void Awake()
        {
            // Merge in child prefabs
            Prefabs = Prefabs
                .Concat(GetChildren().Select(g => new UxmlPrefab { Name = g.name, Prefab = g })).ToArray();

            // Merge in child decorators
            Decorators = Decorators.Concat(gameObject.GetComponents<UxmlCustomProcessor>()).ToArray();
        }
    }
}
