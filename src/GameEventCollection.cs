// Delayed game events: each action runs once its delay of game time has passed.
using System.Collections.Generic;

/// <summary>
/// Counts down in the game loop's steps, so pauses and hit-stops hold the events back.
/// </summary>
public class GameEventCollection {
	class GameEvent {
		public float timeLeft;
		public System.Action callback;
	}

	List<GameEvent> events = new List<GameEvent>();

	public void CreateNewEvent(float delay, System.Action callback) {
		events.Add(new GameEvent { timeLeft = delay, callback = callback });
	}

	public void RunEvents(float timeStep) {
		// Due events are taken out before any runs, so an event made by a callback waits for the
		// next step.
		List<GameEvent> due = new List<GameEvent>();
		foreach (GameEvent gameEvent in events) {
			gameEvent.timeLeft -= timeStep;
			if (gameEvent.timeLeft <= 0) { due.Add(gameEvent); }
		}
		foreach (GameEvent gameEvent in due) {
			events.Remove(gameEvent);
			gameEvent.callback();
		}
	}
}
