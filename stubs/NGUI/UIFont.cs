// Stand-in for NGUI's UIFont: a font component known by its name. Nothing is rendered.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
