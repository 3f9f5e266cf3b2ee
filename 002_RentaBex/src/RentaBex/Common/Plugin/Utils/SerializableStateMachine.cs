/*
 * Defines the data pieces of a state machine. ActionState pairs a name with enter, update and exit
 * callbacks. Transition links a start state to an end state, either through a bool condition or
 * through a duration, and tags the link with a TransitionType. Both classes only hold values
 * behind public setters, so the logic that calls the callbacks and checks the transitions must
 * live elsewhere.
 */
using System;

namespace RentaBex.Common.Plugin.Utils
{
    [Serializable]
    public class ActionState
    {
        public ActionState(string name, Action actionEnter, Action actionUpdate, Action actionExit)
        {
            Name = name;
            ActionEnter = actionEnter;
            ActionUpdate = actionUpdate;
            ActionExit = actionExit;
        }

        public string Name { get; set; }
        public Action ActionEnter { get; set; }
        public Action ActionUpdate { get; set; }
        public Action ActionExit { get; set; }
    }

    [Serializable]
    public class Transition
    {
        /// <summary>
        /// Builds a condition-driven transition. TransitionDuration keeps its default of 0.
        /// </summary>
        public Transition(ActionState actionStateStart, ActionState actionStateEnd, Func<bool> condition,
            TransitionType transitionType)
        {
            ActionStateStart = actionStateStart;
            ActionStateEnd = actionStateEnd;
            Condition = condition;
            TransitionType = transitionType;
        }

        /// <summary>
        /// Builds a timed transition. Condition is left null, so code reading a Transition has to
        /// tell which of the two constructors filled it.
        /// </summary>
        public Transition(ActionState actionStateStart, ActionState actionStateEnd, float transitionDuration,
            TransitionType transitionType)
        {
            ActionStateStart = actionStateStart;
            ActionStateEnd = actionStateEnd;
            TransitionDuration = transitionDuration;
            TransitionType = transitionType;
        }

        public ActionState ActionStateStart { get; set; }
        public ActionState ActionStateEnd { get; set; }
        public Func<bool> Condition { get; set; }
        public TransitionType TransitionType { get; set; }
        public float TransitionDuration { get; set; }
    }
}
