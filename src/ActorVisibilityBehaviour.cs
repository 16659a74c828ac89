/// <summary>
/// Two choices for hiding an actor: detach it from its layer, or mark it invisible.
/// </summary>
public enum ActorVisibilityBehaviour
{
	AddRemoveFromLayer,
	SetInVisible,
}
