/*
 * Wraps a delegate as a task item. Run passes the item itself to the delegate, so it can reach
 * Configuration and WriteLog. When no delegate is set, Run reports failure.
 */
using System;

namespace SccmManager.Loader.Model.Setup {
  public class ActionTaskItem : TaskItemBase {
    public Func<ITaskItem, bool> Action { get; }

    #region Konstruktoren

    public ActionTaskItem(string name, ClientSetupConfiguration configuration, Func<ITaskItem, bool> action) : base(name, configuration) {
      Action = action;
    }

    public ActionTaskItem(string name, ClientSetupConfiguration configuration, Func<ITaskItem, bool> action, EventHandler<LogItem> log) : base(name, configuration, log) {
      Action = action;
    }

    #endregion

    public override bool Run() => Action?.Invoke(this) ?? false;
  }
}
