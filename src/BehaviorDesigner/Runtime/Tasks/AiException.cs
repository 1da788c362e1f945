using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	// <summary>
	// Exception Thrown from Behavior Tree
	// </summary>
/// <summary>
/// BM node execute 중 발생하는 에러에 대한 예외 처리.
/// </summary>
public class AiException : Exception {

    /// <summary>
    /// Carries only a message; no inner exception is kept.
    /// </summary>
    public AiException(string message) : base(message) { }

}
}
