using UnityEngine;

/// <summary>
/// Makes the one instance of T on first use.
/// </summary>
public class FSMCreateInstance<T> where T : new()
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}

public class State
{
    public enum TransitionState
    {
        NONE,
        GAME_REQUEST_STATE
    }
}

/// <summary>
/// The game's state machine: the state that the game-play scene is in.
/// </summary>
public class GameFSM
{
    public State.TransitionState eCurrentState = State.TransitionState.NONE;

    public void Transit(State.TransitionState _state, object _data)
    {
        Debug.Log("Game state: " + eCurrentState + " -> " + _state);
        eCurrentState = _state;
    }
}
