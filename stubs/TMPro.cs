// Stand-in for TextMeshPro's TMPro, not the package: a text label is a component holding its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
