// A pickup the player collects by touching it.
public interface ICollect {
	void Collect();
}
