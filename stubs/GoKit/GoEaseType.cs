// Stand-in for the GoKit tween library: the easing curves a tween can use.
public enum GoEaseType
{
	SineOut,
}
