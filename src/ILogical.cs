// Something the game loop runs through a body: the body that moves and collides for it.
public interface ILogical {
	ArcadeBody GetControllingBody();
}
