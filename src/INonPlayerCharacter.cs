// A character the player talks to by punching it (a body tagged "Merchant").
/// <summary>
/// PlayerController calls StartConversation when its punch meets the body.
/// </summary>
public interface INonPlayerCharacter
{
	void StartConversation();
}
