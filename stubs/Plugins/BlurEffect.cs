// Stand-in for the BlurEffect image effect of Unity's standard assets: nothing is rendered here, so
// the component only carries the enabled flag that the game switches.
public class BlurEffect : UnityEngine.MonoBehaviour
{
}
