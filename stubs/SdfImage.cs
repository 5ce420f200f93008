// Stand-in for the signed-distance-field image renderer: draws as a plain Image.
public class SdfImage : UnityEngine.UI.Image
{
}
