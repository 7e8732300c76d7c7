/*
 * Empty serializable class with no members.
 */
using UnityEngine;

namespace RegularStateMachine
{
    [System.Serializable]
    public class BaseState
    {
    }
}
