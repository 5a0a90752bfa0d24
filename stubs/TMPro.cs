/*
 * Stand-in for the TextMeshPro text components: their text, and the canvas they draw on.
 */
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";

        /// <summary>
        /// The Canvas on this object or the nearest one above it.
        /// </summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.TryGetComponent(out Canvas c))
                        return c;
                }
                return null;
            }
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
