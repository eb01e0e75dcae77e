// Stand-in for TextMesh Pro's TextMeshPro: a text placed in the 3D world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
