/*
 * Builds Unity UI object trees from XML elements. Generate is the entry point and recurses over
 * child elements: for each element GenerateGraphic instantiates a prefab registered under the
 * element's tag name, and Decorate copies attributes onto whichever UI components that object has.
 * The object is then parented, and SetupTransforms stretches it over its parent before applying
 * layout attributes. Attribute values are plain strings: comma-separated numbers for vectors and
 * colors, and '+' between the parts of a flag set or gradient. The UxmlContext supplies prefabs,
 * sprites, the click handler and extra decorators, which run after the built-in handling.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using TMPro;

namespace qualenia.uxml
{
    public static class Uxml
    {
        /// <summary>
        /// Calls f with the attribute's text only when the attribute exists, so an absent attribute
        /// leaves whatever value the component already had.
        /// </summary>
        public static void Optional(this XmlElement el, string name, Action<string> f)
        {
            if (el.HasAttribute(name)) f(el.GetAttribute(name));
        }

        /// <summary>
        /// The GetAttr overloads return the default only when the attribute is absent; a present
        /// but malformed value throws from the parser instead of falling back.
        /// </summary>
        public static string GetAttr(this XmlElement el, string name, string def)
        {
            return el.HasAttribute(name) ? el.GetAttribute(name) : def;
        }

        public static int GetAttr(this XmlElement el, string name, int def)
        {
            return el.HasAttribute(name) ? int.Parse(el.GetAttribute(name)) : def;
        }

        public static bool GetAttr(this XmlElement el, string name, bool def)
        {
            return el.HasAttribute(name) ? bool.Parse(el.GetAttribute(name)) : def;
        }

        public static Vector4 GetAttr(this XmlElement el, string name, Vector4 def)
        {
            return el.HasAttribute(name) ? ParseVector4(el.GetAttribute(name)) : def;
        }

        public static Color GetAttrColor(this XmlElement el, string name, Color def)
        {
            return el.HasAttribute(name) ? ParseColor(el.GetAttribute(name)) : def;
        }

        /// <summary>
        /// Generic fallback for enum types, parsed by member name ignoring case. The int, bool,
        /// string and Vector4 overloads take precedence for those types, and colors go through
        /// GetAttrColor.
        /// </summary>
        public static T GetAttr<T>(this XmlElement el, string name, T def)
        {
            return el.HasAttribute(name) ? (T) Enum.Parse(typeof(T), el.GetAttribute(name), true) : def;
        }

        /// <summary>
        /// Combines '+'-separated enum names into one flag value by OR-ing each name onto the
        /// default's integer value. For example "Bold+Italic" with a Normal default gives
        /// Bold|Italic. The default is never cleared, only added to, and an unknown name throws.
        /// </summary>
        public static T ParseAddAttr<T>(string intext, T def) where T : struct, IConvertible
        {
            var v = Convert.ToInt32(def);
            var ss = intext.Split('+');
            foreach (var s in ss)
            {
                var flag = (T) Enum.Parse(typeof(T), s, true);
                v |= Convert.ToInt32(flag);
            }

            return (T) (object) v;
        }

        public static T GetAddAttr<T>(this XmlElement el, string name, T def) where T : struct, IConvertible
        {
            return el.HasAttribute(name) ? ParseAddAttr(el.GetAttribute(name), def) : def;
        }

        /// <summary>
        /// Expects four colors separated by '+', each in ParseColor's comma form, passed in
        /// VertexGradient constructor order: top-left, top-right, bottom-left, bottom-right. Fewer
        /// than four parts throws.
        /// </summary>
        public static VertexGradient ParseVertexGradient(string intext)
        {
            var spl = intext.Split('+');
            return new VertexGradient(ParseColor(spl[0]), ParseColor(spl[1]), ParseColor(spl[2]), ParseColor(spl[3]));
        }

        /// <summary>
        /// Acts only when the attribute exists and the object already has the component; nothing is
        /// added.
        /// </summary>
        private static void SetString<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, string> f)
        {
            if (el.HasAttribute(attr))
            {
                var c = go.GetComponent<TComponent>();
                if (c != null) f(go.GetComponent<TComponent>(), el.GetAttribute(attr));
            }
        }

        /// <summary>
        /// Unlike SetString, adds the component when it is missing, so the attribute alone is
        /// enough to make it appear.
        /// </summary>
        private static void CreateString<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, string> f) where TComponent : Component
        {
            if (el.HasAttribute(attr))
            {
                var c = go.GetComponent<TComponent>();
                if (c == null) c = go.AddComponent<TComponent>();
                f(c, el.GetAttribute(attr));
            }
        }

        private static void SetInt<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, int> f)
        {
            SetString<TComponent>(go, el, attr, (t, s) => f(t, int.Parse(s)));
        }

        private static void SetFloat<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, float> f)
        {
            SetString<TComponent>(go, el, attr, (t, s) => f(t, float.Parse(s)));
        }

        private static void SetBool<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, bool> f)
        {
            SetString<TComponent>(go, el, attr, (t, s) => f(t, bool.Parse(s)));
        }

        private static void CreateFloat<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, float> f) where TComponent : Component
        {
            CreateString<TComponent>(go, el, attr, (t, s) => f(t, float.Parse(s)));
        }

        /// <summary>
        /// The callback ignores its string argument and re-reads the same attribute, which yields
        /// the identical value.
        /// </summary>
        private static void SetEnum<TComponent, TEnum>(this GameObject go, XmlElement el, string attr, Action<TComponent, TEnum> f)
        {
            SetString<TComponent>(go, el, attr,
                (TComponent t, string s) => f(t, (TEnum) Enum.Parse(typeof(TEnum), el.GetAttribute(attr), true)));
        }

        private static void CreateEnum<TComponent, TEnum>(this GameObject go, XmlElement el, string attr, Action<TComponent, TEnum> f)
            where TComponent : Component
        {
            CreateString<TComponent>(go, el, attr,
                (TComponent t, string s) => { f(t, (TEnum) Enum.Parse(typeof(TEnum), el.GetAttribute(attr), true)); });
        }

        /// <summary>
        /// The ParseVectorN helpers read the first N comma-separated floats; extra parts are
        /// ignored and missing parts throw.
        /// </summary>
        private static Vector3 ParseVector3(string s)
        {
            var sep = s.Split(',');
            return new Vector3(float.Parse(sep[0]),
                float.Parse(sep[1]),
                float.Parse(sep[2]));
        }

        private static Vector2 ParseVector2(string s)
        {
            var sep = s.Split(',');
            return new Vector2(float.Parse(sep[0]),
                float.Parse(sep[1]));
        }

        private static Vector4 ParseVector4(string s)
        {
            var sep = s.Split(',');
            return new Vector4(float.Parse(sep[0]),
                float.Parse(sep[1]),
                float.Parse(sep[2]),
                float.Parse(sep[3]));
        }

        private static Color NewColor(Vector4 v)
        {
            return new Color(v.x, v.y, v.z, v.w);
        }

        /// <summary>
        /// The three-component Color constructor sets alpha to 1, so "1,0,0" gives opaque red.
        /// </summary>
        private static Color NewColor(Vector3 v)
        {
            return new Color(v.x, v.y, v.z);
        }

        /// <summary>
        /// Tries four components first and then three. "1,0,0" fails the four-part parse with an
        /// index error, is caught, and succeeds as RGB. Any input that fails both parses ends in
        /// the ArgumentException below.
        /// </summary>
        public static Color ParseColor(string s)
        {
            try
            {
                return NewColor(ParseVector4(s));
            }
            catch
            {
            }

            try
            {
                return NewColor(ParseVector3(s));
            }
            catch
            {
            }

            throw new ArgumentException("Unable to parse color " + s);
        }

        private static void SetColor<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, Color> f)
        {
            SetString<TComponent>(go, el, attr, (t, s) => f(t, ParseColor(s)));
        }

        private static void SetVector2<TComponent>(this GameObject go, XmlElement el, string attr, Action<TComponent, Vector2> f)
        {
            SetString<TComponent>(go, el, attr, (t, s) => f(t, ParseVector2(s)));
        }

        public static Sprite GetSprite(this UxmlContext ctx, string image, Vector4 border)
        {
            Sprite spr;
            if (image.StartsWith("res://"))
            {
                spr = Resources.Load<Sprite>(image.Substring(6));
                if (spr == null)
                {
                    var tx = Resources.Load<Texture2D>(image.Substring(6));
                    if (tx)
                    {
                        spr = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0.5f, 0.5f));
                    }
                }

                return spr == null ? ctx.DefaultSprite : spr;
            }

            if (image.StartsWith("http://") || image.StartsWith("https://"))
            {
                // A null result means the image is unavailable, and the default sprite stands in.
                var data = UxmlImages.LoadCachedImage(ctx, image);
                if (data == null)
                {
                    return ctx.DefaultSprite;
                }

                // The 1x1 size is only a starting point; LoadImage resizes the texture to the
                // decoded image's dimensions.
                Texture2D tex = new Texture2D(1, 1);
                tex.LoadImage(data);
                return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f, 0, SpriteMeshType.Tight, border);
            }
            // Name matching ignores case. An unmatched non-empty name falls back to the default
            // sprite, while an empty name returns the match result itself, which is null unless
            // some sprite's name is empty.
            spr = ctx.Sprites.FirstOrDefault(t => t.name.ToLowerInvariant() == image.ToLowerInvariant());
            return !string.IsNullOrEmpty(image) && spr == null ? ctx.DefaultSprite : spr;
        }

        public static void WithComponent<T>(this GameObject go, Action<T> f)
        {
            var c = go.GetComponent<T>();
            if (c != null) f(c);
        }

        /// <summary>
        /// ColorBlock is a struct, so it is edited as a copy and assigned back.
        /// </summary>
        public static void SetColor(this Button b, Func<ColorBlock, ColorBlock> f)
        {
            b.colors = f(b.colors);
        }

        /// <summary>
        /// Each WithComponent block runs only if the object has that component, so one element may
        /// configure several. Inside a block, attributes read with GetAttr always overwrite the
        /// prefab's value, using the default when absent, while Optional ones leave it untouched.
        /// </summary>
        public static GameObject Decorate(this UxmlContext ctx, GameObject go, XmlElement el)
        {
            go.WithComponent<Text>(t =>
            {
                t.text = el.GetAttr("text", string.Empty);
                t.fontSize = el.GetAttr("fontsize", 16);
                t.fontStyle = el.GetAttr("fontstyle", FontStyle.Normal);
                t.alignment = el.GetAttr("alignment", TextAnchor.MiddleCenter);
                el.Optional("color", s => t.color = ParseColor(s));
                t.verticalOverflow = el.GetAttr("verticaloverflow", VerticalWrapMode.Overflow);
                t.horizontalOverflow = el.GetAttr("horizontaloverflow", HorizontalWrapMode.Overflow);
                // bestfit is "min,max", e.g. "10,40" gives sizes 10 to 40. Without it, best fit is
                // explicitly switched off.
                if (el.HasAttribute("bestfit"))
                {
                    var v = ParseVector2(el.GetAttribute("bestfit"));
                    t.resizeTextForBestFit = true;
                    t.resizeTextMinSize = (int) v.x;
                    t.resizeTextMaxSize = (int) v.y;
                }
                else
                {
                    t.resizeTextForBestFit = false;
                }

                if (el.HasAttribute("shadow"))
                {
                    // Adds a new Shadow on every call rather than reusing an existing one.
                    var sh = t.gameObject.AddComponent<Shadow>();
                    sh.effectDistance = ParseVector2(el.GetAttribute("shadow"));
                    sh.effectColor = el.GetAttrColor("shadowcolor", new Color(0, 0, 0, 0.5f));
                }
            });
            go.WithComponent<TextMeshProUGUI>(t =>
            {
                t.text = el.GetAttr("text", string.Empty);
                t.fontSize = el.GetAttr("fontsize", 16);
                // fontstyle here accepts flag combinations such as "Bold+Italic" via GetAddAttr,
                // unlike the single-name form used for legacy Text.
                t.fontStyle = el.GetAddAttr("fontstyle", FontStyles.Normal);
                t.alignment = el.GetAttr("alignment", TextAlignmentOptions.Top);
                el.Optional("color", s => t.color = ParseColor(s));
                el.Optional("outlinecolor", s => t.outlineColor = ParseColor(s));
                el.Optional("outlinewidth", s => t.outlineWidth = float.Parse(s));
                if (el.HasAttribute("shadow"))
                {
                    t.fontMaterial.EnableKeyword("UNDERLAY_ON");
                    // The four shadow numbers are the underlay's x offset, y offset, dilate and
                    // softness, in that order.
                    var v = ParseVector4(el.GetAttribute("shadow"));
                    t.fontMaterial.SetFloat("_UnderlayOffsetX", v[0]);
                    t.fontMaterial.SetFloat("_UnderlayOffsetY", v[1]);
                    t.fontMaterial.SetFloat("_UnderlayDilate", v[2]);
                    t.fontMaterial.SetFloat("_UnderlaySoftness", v[3]);
                    t.fontMaterial.SetColor("_UnderlayColor", el.GetAttrColor("shadowcolor", new Color(0, 0, 0, 0.5f)));
                }

                if (el.HasAttribute("gradient"))
                {
                    t.enableVertexGradient = true;
                    t.colorGradient = ParseVertexGradient(el.GetAttribute("gradient"));
                }
            });
            go.WithComponent<Image>(t =>
            {
                // sprite.border only takes effect for http images; the other sources ignore the
                // border argument.
                el.Optional("image", v => t.sprite = ctx.GetSprite(v, el.GetAttr("sprite.border", Vector4.zero)));
                el.Optional("image.color", v => t.color = ParseColor(v));
                el.Optional("image.preserveaspect", v =>
                {
                    t.type = Image.Type.Simple;
                    t.preserveAspect = Convert.ToBoolean(v);
                });
            });
            // Same image attributes as for Image, applied to the placeholder's target image;
            // aspectratio is applied only when a fitter is present.
            go.WithComponent<ImagePlaceholder>(t =>
            {
                el.Optional("image", v => t.target.sprite = ctx.GetSprite(v, el.GetAttr("sprite.border", Vector4.zero)));
                el.Optional("image.color", v => t.target.color = ParseColor(v));
                el.Optional("image.preserveaspect", v =>
                {
                    t.target.type = Image.Type.Simple;
                    t.target.preserveAspect = Convert.ToBoolean(v);
                });
                el.Optional("image.aspectratio", v =>
                {
                    if (t.fitter != null) t.fitter.aspectRatio = float.Parse(v);
                });
            });
            go.WithComponent<Button>(t =>
            {
                // Text and its color go to the first Text found under the button.
                el.Optional("text", v => t.GetComponentInChildren<Text>().text = v);
                el.Optional("text.color", v => t.GetComponentInChildren<Text>().color = ParseColor(v));
                // The onclick attribute is read when the click happens, not when the listener is
                // added. Each Decorate call adds one more listener, and an absent attribute passes
                // "nohandler".
                t.onClick.AddListener(() =>
                {
                    ctx.ClickHandler(el.GetAttr("onclick", "nohandler"));
                });
                t.interactable = el.GetAttr("interactable", true);
                el.Optional("color.highlight", v => t.SetColor(c => { c.highlightedColor = ParseColor(v); return c; }));
                el.Optional("color.normal", v => t.SetColor(c => { c.normalColor = ParseColor(v); return c; }));
                el.Optional("color.pressed", v => t.SetColor(c => { c.pressedColor = ParseColor(v); return c; }));
            });
            go.WithComponent<Dropdown>(t =>
            {
                // Options are comma-separated labels; with no attribute the dropdown gets the
                // single option "NoOption". value is the selected index.
                t.options = el.GetAttr("options", "NoOption").Split(',').Select(s => new Dropdown.OptionData(s)).ToList();
                t.value = el.GetAttr("value", 0);
            });
            go.WithComponent<Toggle>(t =>
            {
                t.GetComponentInChildren<Text>().text = el.GetAttr("text", string.Empty);
                // The toggle starts on unless ison says otherwise.
                t.isOn = bool.Parse(el.GetAttr("ison", "true"));
            });
            go.WithComponent<ScrollRect>(t =>
            {
                t.horizontal = el.GetAttr("horizontal", false);
                t.vertical = el.GetAttr("vertical", false);
                t.scrollSensitivity = float.Parse(el.GetAttr("sensitivity", "50"));
            });
            go.WithComponent<InputField>(t =>
            {
                t.text = el.GetAttr("text", string.Empty);
                ((Text) t.placeholder).text = el.GetAttr("placeholder", string.Empty);
                t.contentType = el.GetAttr("contenttype", InputField.ContentType.Standard);
            });
            // The vertical and horizontal layout blocks differ only in the forcewidth default:
            // true here, false for horizontal.
            go.WithComponent<VerticalLayoutGroup>(t =>
            {
                t.spacing = el.GetAttr("spacing", 0);
                t.childAlignment = el.GetAttr("alignment", TextAnchor.UpperLeft);
                t.childControlHeight = el.GetAttr("controlheight", true);
                t.childControlWidth = el.GetAttr("controlwidth", true);
                t.childForceExpandHeight = el.GetAttr("forceheight", false);
                t.childForceExpandWidth = el.GetAttr("forcewidth", true);
                var padding = el.GetAttr("padding", Vector4.zero);
                // padding is written as left, top, right, bottom, but RectOffset takes left,
                // right, top, bottom, hence the x, z, y, w order. "4,8,12,16" gives left 4, top 8,
                // right 12, bottom 16.
                t.padding = new RectOffset((int) padding.x, (int) padding.z, (int) padding.y, (int) padding.w);
            });
            go.WithComponent<HorizontalLayoutGroup>(t =>
            {
                t.spacing = el.GetAttr("spacing", 0);
                t.childAlignment = el.GetAttr("alignment", TextAnchor.UpperLeft);
                t.childControlHeight = el.GetAttr("controlheight", true);
                t.childControlWidth = el.GetAttr("controlwidth", true);
                t.childForceExpandHeight = el.GetAttr("forceheight", false);
                t.childForceExpandWidth = el.GetAttr("forcewidth", false);
                var padding = el.GetAttr("padding", Vector4.zero);
                t.padding = new RectOffset((int) padding.x, (int) padding.z, (int) padding.y, (int) padding.w);
            });

            // Custom decorators run after all built-in handling, so they can override any value
            // set above.
            foreach (var customProcessor in ctx.Decorators)
            {
                customProcessor.ProcessElement(ctx, go, el);
            }

            return go;
        }

        public static void SetupTransforms(this UxmlContext ctx, GameObject go, XmlElement el)
        {
            // Resets the object to fill its parent exactly (full anchors, zero offsets, unit
            // scale), then lets attributes override. An element with no transform attributes
            // therefore covers its parent's whole rect.
            var r = go.GetComponent<RectTransform>();
            r.anchorMin = Vector2.zero;
            r.anchorMax = Vector2.one;
            r.offsetMin = Vector2.zero;
            r.offsetMax = Vector2.zero;
            r.transform.localScale = Vector3.one;
            go.SetVector2<RectTransform>(el, "sizedelta", (t, v) => t.sizeDelta = v);
            go.SetVector2<RectTransform>(el, "anchoredposition", (t, v) => t.anchoredPosition = v);
            go.SetVector2<RectTransform>(el, "anchormin", (t, v) => t.anchorMin = v);
            go.SetVector2<RectTransform>(el, "anchormax", (t, v) => t.anchorMax = v);
            go.SetVector2<RectTransform>(el, "pivot", (t, v) => t.pivot = v);
            // LayoutElement and ContentSizeFitter are added on demand when one of their attributes
            // is present.
            go.CreateFloat<LayoutElement>(el, "flexiblewidth", (t, v) => t.flexibleWidth = v);
            go.CreateFloat<LayoutElement>(el, "flexibleheight", (t, v) => t.flexibleHeight = v);
            go.CreateFloat<LayoutElement>(el, "preferredwidth", (t, v) => t.preferredWidth = v);
            go.CreateFloat<LayoutElement>(el, "preferredheight", (t, v) => t.preferredHeight = v);
            go.CreateEnum<ContentSizeFitter, ContentSizeFitter.FitMode>(el, "verticalfit", (t, v) => t.verticalFit = v);
            go.CreateEnum<ContentSizeFitter, ContentSizeFitter.FitMode>(el, "horizontalfit",
                (t, v) => t.horizontalFit = v);
            // Keeps the existing object name when no name attribute is given.
            go.name = el.GetAttr("name", go.name);
            go.SetActive(true);
        }

        public static GameObject GenerateGraphic(this UxmlContext ctx, XmlElement el)
        {
            // Prefabs are matched by exact, case-sensitive tag name.
            var prefab = ctx.Prefabs.FirstOrDefault(p => p.Name == el.Name);
            if (prefab == null)
            {
                var placeholder = new GameObject();
                placeholder.AddComponent<RectTransform>();
                placeholder.name = "MissingContextPrefab";
                return placeholder;
            }

            return UnityEngine.Object.Instantiate(prefab.Prefab);
        }

        /// <summary>
        /// Builds the element's object, builds all its children recursively, and only then parents
        /// it. Transforms, post-processors and scroll positions are applied after parenting,
        /// because the stretch-to-parent layout needs the parent.
        /// </summary>
        public static void Generate(this UxmlContext ctx, XmlElement el, GameObject parent)
        {
            // Decoration happens before children exist, so decorators see only the object
            // instantiated from the prefab.
            GameObject go = ctx.Decorate(ctx.GenerateGraphic(el), el);
            // Reference to the correct child parent
            GameObject parentReference = go;
            // Check for ScrollRect component
            ScrollRect scroll = go.GetComponent<ScrollRect>();
            if(scroll != null)
            {
                // Reference viewport to be used for instantiation
                parentReference = scroll.viewport.gameObject;
                // Clears whatever content the prefab's viewport held so the XML children replace
                // it.
                for (int i = 0; i < parentReference.transform.childCount; i++)
                {
                    UnityEngine.Object.Destroy(parentReference.transform.GetChild(i).gameObject);
                }
                // Destroy is deferred to the end of the frame, so the children are also detached
                // immediately. That way childCount is zero before new children are added, and
                // GetChild(0) below finds generated content rather than prefab content.
                parentReference.transform.DetachChildren();
            }

            foreach (var childNode in el.ChildNodes.OfType<XmlElement>())
            {
                ctx.Generate(childNode, parentReference);
            }
            // Only the first generated child becomes the scroll content; later siblings stay in
            // the viewport without being scrolled.
            if (scroll != null && parentReference.transform.childCount > 0)
                scroll.content = parentReference.transform.GetChild(0).GetComponent<RectTransform>();
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = Vector3.zero;
            ctx.SetupTransforms(go, el);

            foreach (var customProcessor in ctx.Decorators)
            {
                customProcessor.PostProcessElement(ctx, go, el);
            }

            // Scroll positions are set last, after content and transforms are in place; each
            // applies only if the object has a ScrollRect.
            go.SetFloat<ScrollRect>(el, "vscrollto", (t, v) => t.verticalNormalizedPosition = v);
            go.SetFloat<ScrollRect>(el, "hscrollto", (t, v) => t.horizontalNormalizedPosition = v);
        }
    }
}
