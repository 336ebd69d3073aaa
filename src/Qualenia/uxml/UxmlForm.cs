/*
 * Gathers form values from a UI hierarchy, walking it depth first and yielding name and value
 * pairs from input fields, dropdowns and toggles; UxmlBrowser posts these pairs for post: links.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace qualenia.uxml
{
    public static class UxmlForm
    {
        /// <summary>
        /// Lists direct children only; GetFormParameters recurses to go deeper.
        /// </summary>
        static IEnumerable<GameObject> GetChildren(this GameObject target)
        {
            for (int i = 0; i < target.transform.childCount; i++)
            {
                yield return target.transform.GetChild(i).gameObject;
            }
        }

        public static IEnumerable<KeyValuePair<string, string>> GetFormParameters(GameObject target)
        {
            // An inactive object is skipped together with its whole subtree, since the recursion
            // never reaches its children.
            if (!target.activeSelf)
            {
                yield break;
            }

            // An object holding several of these controls yields one pair for each, in the order
            // input field, dropdown, toggle, and all before its children.
            var inputField = target.GetComponent<InputField>();
            if (inputField != null)
            {
                // Keys are game object names, so two controls with the same name both yield pairs
                // under that key.
                yield return new KeyValuePair<string, string>(inputField.name, inputField.text);
            }

            var dropDown = target.GetComponent<Dropdown>();
            if (dropDown != null)
            {
                // A dropdown sends its selected index, for example "2", and a toggle sends "True"
                // or "False" as bool.ToString writes them.
                yield return new KeyValuePair<string, string>(dropDown.name, dropDown.value.ToString());
            }

            var toggle = target.GetComponent<Toggle>();
            if (toggle != null)
            {
                yield return new KeyValuePair<string, string>(toggle.name, toggle.isOn.ToString());
            }

            foreach(var ch in target.GetChildren())
            {
                foreach(var kv in GetFormParameters(ch))
                {
                    yield return kv;
                }
            }
        }
    }
}
