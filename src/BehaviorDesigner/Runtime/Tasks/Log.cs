/*
 * Defines a behavior tree action that holds a shared text value and a shared error flag; OnUpdate
 * reports Success on its first tick, and OnReset sets the text to empty and the flag to false.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Log is a simple task which will output the specified text and return success. It can be used for debugging.")]
    [TaskIcon("{SkinColor}LogIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=16")]
    public class Log : Action
    {
        [Tooltip("Text to output to the log")]
        public SharedString text;
        [Tooltip("Is this text an error?")]
        public SharedBool logError;

        /// <summary>
        /// Finishes in a single tick; neither text nor logError is read here.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
        
        public override void OnReset()
        {
            text = string.Empty;
            logError = false;
        }
    }
}
