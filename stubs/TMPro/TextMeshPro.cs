// Stand-in for TMPro.TextMeshProUGUI and TMPro.TextMeshPro (TextMesh Pro): the UI text and the world-space text.
namespace TMPro
{
    /// <summary>
    /// Adds nothing to TMP_Text here, unlike TextMesh Pro.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
