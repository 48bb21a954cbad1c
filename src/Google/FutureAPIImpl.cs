using UnityEngine;

namespace Google
{
  /// <summary>
  /// Implementation behind a future: exposes whether the task
  /// is pending, its status and its result.
  /// </summary>
  internal interface FutureAPIImpl<T>
  {
      /// <summary>
      /// Gets whether the task is pending.
      /// </summary>
      bool Pending { get; }

      /// <summary>
      /// Gets the status of the task.
      /// </summary>
      GoogleSignInStatusCode Status { get; }

      /// <summary>
      /// The result of the task, valid if
      /// it has finished and has completed
      /// (otherwise the value is undefined).
      /// </summary>
      T Result { get; }
  }
}
