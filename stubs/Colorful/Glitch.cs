// Stand-in for Colorful.Glitch (Colorful FX): the glitch camera effect, switched on and off through enabled; no image effect.
using UnityEngine;

namespace Colorful
{
    public class Glitch : MonoBehaviour
    {
    }
}
