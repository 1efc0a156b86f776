// Stand-in for TextMeshPro's TMP_Text: a component that holds the text it would draw. Own code.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
    }
}
