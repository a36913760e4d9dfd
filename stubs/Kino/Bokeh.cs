// Stand-in for Kino's Bokeh, a depth-of-field image effect (a renderer): only its focus target.
using UnityEngine;

namespace Kino
{
    public class Bokeh : MonoBehaviour
    {
        public Transform pointOfFocus;
    }
}
