// Stand-in for the NGUI user-interface library: a label keeps its text; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text { get; set; }
}
