// Stand-in for Coffee.UIEffects: the shine effect, which only holds whether it is enabled.
using UnityEngine;

namespace Coffee.UIEffects
{
    public class UIShiny : MonoBehaviour { }
}
