// Stand-in for Kino.Ramp (a camera colour-gradient effect): a plain component, nothing is rendered.
using UnityEngine;

namespace Kino
{
    public class Ramp : MonoBehaviour
    {
    }
}
